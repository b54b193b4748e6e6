/*
 * Finds resources embedded in this assembly and returns them as streams, strings, files written to
 * disk or Xamarin.Forms image sources. Every lookup except the image one goes through
 * GetResourcePath, which matches names by suffix against a list of resource names built on first
 * use. When asked, it first tries a name carrying the current locale. GetResourceStream turns that
 * path into an open stream, and the string and file helpers build on it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class ResourceHelper
    {
        /// <summary>
        /// Filled on the first read of Resources and kept for the rest of the process.
        /// </summary>
        static List<string> _resources;

        static Assembly Assembly => typeof(ResourceHelper).GetTypeInfo().Assembly;

        static List<string> Resources
        {
            get
            {
                if (_resources == null)
                {
                    _resources = Assembly.GetManifestResourceNames().ToList();
                }

                return _resources;
            }
        }

        /// <summary>
        /// Matching is by suffix, so any resource whose full name ends with the given text can
        /// match, and the first one in list order wins.
        /// </summary>
        static string GetResourcePath(string name, bool localized = false)
        {
            if (name == null)
            {
                Debugger.Break();
                return null;
            }
            string path = null;
            if (localized)
            {
                var locale = Localization.Current.ID;
                var nameWithoutExt = Path.GetFileNameWithoutExtension(name);
                var ext = Path.GetExtension(name);
                // For example, "help.txt" with locale ID "fr" becomes "help_fr.txt".
                var localizedFileName = $"{nameWithoutExt}_{locale}{ext}";
                path = Resources.FirstOrDefault(resourceName => resourceName.EndsWith(localizedFileName, StringComparison.InvariantCulture));
            }
            // Falls back to the plain name when localization is off or no localized resource
            // matched.
            if (path == null)
            {
                path = Resources.FirstOrDefault(resourceName => resourceName.EndsWith(name, StringComparison.InvariantCulture));
            }
            return path;
        }

        public static string GetResourceAsFile(string name, string cache, bool localized = false)
        {
            string filePath = Path.Combine(cache, name);

            // The old copy is deleted before the stream is checked, so a missing resource still
            // removes it.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            using (var stream = GetResourceStream(name, localized))
            {
                if (stream == null)
                {
                    Debugger.Break();
                    return null;
                }

                using (var file = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(file);
                }
            }

            return filePath;
        }

        public static Stream GetResourceStream(string name, bool localized = false)
        {
            var path = GetResourcePath(name, localized);
            // Returns null for a null name or when no resource name matches.
            if (string.IsNullOrEmpty(path))
            {
                Debugger.Break();
                return null;
            }
            Stream stream = Assembly.GetManifestResourceStream(path);
            if (stream == null)
            {
                Debugger.Break();
            }
            return stream;
        }

        public static string GetResourceAsString(string fileName, bool localized = false)
        {
            using (Stream stream = GetResourceStream(fileName, localized))
            {
                if (stream == null)
                {
                    return null;
                }

                // Disposing the reader also closes the resource stream.
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public static ImageSource GetImageSource(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                Debugger.Break();
            }
            // Builds the full resource ID, for example the assembly's simple name followed by
            // ".Resources.Images.logo.png". An empty name still reaches this call.
            return ImageSource.FromResource(Assembly.GetName().Name + ".Resources.Images." + name, Assembly);
        }

        public static IEnumerable<string> GetAllResources()
        {
            // Returns the cached list itself, not a copy.
            return Resources;
        }
    }
}
