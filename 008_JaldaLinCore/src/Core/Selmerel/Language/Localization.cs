/*
 * Chooses one Language instance and culture from the saved or system language id, then serves
 * texts by reflecting on that instance's public fields. Init must run first; until then Current
 * and the culture are null, so Localize, Format and the time properties fail. A missing key that
 * starts with program_ is retried under a program_tile name, and otherwise the key itself is
 * returned.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Globalization;
using System.Linq;

namespace JaldaLin
{
    public static class Localization
    {
        private static Language _current;
        private static CultureInfo _culture;

        public static bool Time24Format {
            get {
                // A pattern carrying the AM/PM designator tt, such as h:mm tt, gives false; HH:mm
                // gives true.
                return !_culture.DateTimeFormat.ShortTimePattern.Contains("tt");
            }
        }
        public static string ShortTimePattern {
            get {
                return _culture.DateTimeFormat.ShortTimePattern;
            }
        }

        public static Language Current => _current;
        public static string Format(string format, params object[] args) => string.Format(_culture, format, args);
        public static CultureInfo CurrentCulture => _culture;

        public static void Init(string lastSelectedLanguageId, string systemLanguageId)
        {
            string languageId = lastSelectedLanguageId;
            // An empty saved id falls back to the system id unless that id is zh. In that case
            // languageId stays empty, the switch takes default, and English is used.
            if (string.IsNullOrEmpty(languageId) && systemLanguageId != "zh")
            {
                languageId = systemLanguageId;
            }

            switch (languageId)
            {
                case "de":
                    _current = new GermanLanguage("de");
                    break;
                case "fr":
                    _current = new FrenchLanguage("fr");
                    break;
                case "es":
                    _current = new SpainLanguage("es");
                    break;
                case "ru":
                    _current = new RussianLanguage("ru");
                    break;
                case "zh":
                    _current = new ChineseLanguage("zh");
                    break;
                default:
                    _current = new EnglishLanguage("en");
                    break;
            }

            // The switch sets ID to one of six fixed ids, so the culture name is known. The
            // culture is applied to the calling thread only.
            _culture = new CultureInfo(_current.ID);
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _culture;
        }

        public static string Localize(string key)
        {
            if (key == null) return string.Empty;
            string result = GetFieldValue(key);
            if (result == null)
            {
                if (key.StartsWith("program_"))
                {
                    var first = key.IndexOf('_');
                    var last = key.LastIndexOf('_');
                    if (first >= 0 && last >= 0)
                    {
                        // Example: for program_fire_3, first is 7 and last is 12, so the slice is
                        // _fire, giving program_tile_fire.
                        key = $"program_tile{key.Substring(first, last - first)}";
                        result = GetFieldValue(key);
                    }
                }
                if (result == null)
                {
                    result = key;
                }
            }

            return result;
        }

        private static string GetFieldValue(string key)
        {
            // GetField(string) matches only public fields, by exact case-sensitive name, on the
            // runtime type.
            FieldInfo field =
                Current.GetType().GetField(key);

            if (field == null)
                return null;
            return (string)Current.GetType().InvokeMember(
                                    field.Name,
                                    BindingFlags.GetField,
                                    null,
                                    Current,
                                    null);
        }
    }
}
