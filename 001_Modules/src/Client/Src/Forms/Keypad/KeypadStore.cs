/*
 * Keeps named light selections in one JSON file, as a dictionary from name to a list of light
 * entities. Every call reads the whole file again. Store adds one entry and rewrites the complete
 * file, and Load returns the entry for a name.
 */
using JaldaLin.Keypad;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    public static class KeypadStore
    {
        private const string TAG = "KeypadLogging/KeypadStore";

        public static void Store(IEnumerable<ILight> selection, string name)
        {
            Logger.Info(TAG);
            var lights = GetStore();
            // Names are unique and matched case-sensitively; storing an existing name throws and
            // leaves the file untouched.
            if (lights.ContainsKey(name))
                throw new Exception("The store already contains " + name);
            var lightEntities = selection.Cast<LightEntity>();
            lights.Add(name, lightEntities);
            var stringResult = JsonConvert.SerializeObject(lights, Formatting.Indented);
            System.IO.File.WriteAllText(SelmerelFileTools.KeypadStoreFile, stringResult);
        }

        private static Dictionary<string, IEnumerable<LightEntity>> GetStore()
        {
            Logger.Info(TAG);
            string filename = SelmerelFileTools.KeypadStoreFile;
            // With no file yet the store is empty, so the first Store creates the file and Load
            // throws for any name.
            if (!System.IO.File.Exists(filename))
            {
                return new Dictionary<string, IEnumerable<LightEntity>>();
            }

            var lights = System.IO.File.ReadAllText(filename);
            var result = JsonConvert.DeserializeObject<Dictionary<string, IEnumerable<LightEntity>>>(lights);
            return result;
        }

        public static IEnumerable<ILight> Load(string name)
        {
            Logger.Info(TAG);
            var lightList = GetStore();
            if (!lightList.ContainsKey(name))
            {
                throw new Exception("Store with name " + name + " was not found");
            }

            var result = lightList[name];
            return result;
        }
    }
}
