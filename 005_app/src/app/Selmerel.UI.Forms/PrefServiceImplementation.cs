/*
 * Implements IPrefService on top of Xamarin.Essentials Preferences and keeps every value in one
 * named store. Each Get returns the stored value for the key, or the supplied default when the key
 * is absent. Each Set writes straight through. There are overloads for string, bool, int, long and
 * float.
 */
using Xamarin.Essentials;

namespace JaldaLin
{
    public class PrefServiceImplementation : IPrefService
    {
        /// <summary>
        /// This is the shared store name for all keys. Renaming it leaves values saved under the
        /// old name out of reach.
        /// </summary>
        const string FILE_NAME = "selmerel_shared_pref";

        #region IPrefService implementation

        public string Get(string key, string defaultValue)
        {
            return Preferences.Get(key, defaultValue, FILE_NAME);
        }

        public bool Get(string key, bool defaultValue)
        {
            return Preferences.Get(key, defaultValue, FILE_NAME);
        }

        public int Get(string key, int defaultValue)
        {
            return Preferences.Get(key, defaultValue, FILE_NAME);
        }

        public long Get(string key, long defaultValue)
        {
            return Preferences.Get(key, defaultValue, FILE_NAME);
        }

        public float Get(string key, float defaultValue)
        {
            return Preferences.Get(key, defaultValue, FILE_NAME);
        }

        public void Set(string key, string value)
        {
            Preferences.Set(key, value, FILE_NAME);
        }

        public void Set(string key, bool value)
        {
            Preferences.Set(key, value, FILE_NAME);
        }

        public void Set(string key, int value)
        {
            Preferences.Set(key, value, FILE_NAME);
        }

        public void Set(string key, long value)
        {
            Preferences.Set(key, value, FILE_NAME);
        }

        public void Set(string key, float value)
        {
            Preferences.Set(key, value, FILE_NAME);
        }

        #endregion
    }
}
