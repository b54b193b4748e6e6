/*
 * Carries out keypad commands against the app. Each method translates keypad lights to app lights
 * through KeypadAdapter.ToApp and then calls the identify helper, the named store or the runtime
 * command sender. Each method first logs the tag alone as an entry marker.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JaldaLin.Keypad;

namespace JaldaLin
{
    public class CommandExecutorApp: ICommandExecutor
    {
        private const string TAG = "KeypadLogging/CommandExecutorApp";

        public void ExecuteSelect(List<KeypadLight> selection)
        {
            Logger.Info(TAG);
            var appLights = KeypadAdapter.ToApp(selection);
            LightIdentifyHelper.SetIdentifyForLights(appLights, true);
        }

        public void ExecuteClear()
        {
            Logger.Info(TAG);
            // Clear turns identify off for every light in KeypadData.Lights, not only for a
            // selection.
            var appLights = KeypadAdapter.ToApp(KeypadData.Lights);
            LightIdentifyHelper.SetIdentifyForLights(appLights, false);
        }

        public void ExecuteStore(List<KeypadLight> selection, string name)
        {
            Logger.Info(TAG);
            var appLights = KeypadAdapter.ToApp(selection);
            KeypadStore.Store(appLights, name);
            Logger.Info(TAG, $"Store {name} saved to {SelmerelFileTools.KeypadStoreFile}");
        }

        public Task ExecuteLoad(string name)
        {
            Logger.Info(TAG);
            // Load throws when the name is absent from the store; here the loaded lights are only
            // counted for the log.
            var light = KeypadStore.Load(name);
            Logger.Info(TAG, $"store: {name}, count: {light.Count()}");
            return null;
        }

        public void ExecuteRuntime(List<KeypadLight> selection, int runtimeValue)
        {
            Logger.Info(TAG);
            // Both checks throw before any command is sent: one for an empty selection, one for a
            // value of 0 or below.
            if (!selection.Any())
                throw new System.Exception("Runtime selection was empty");
            if (runtimeValue < 1)
                throw new System.Exception("Runtime value cannot be negative");
            
            var appLights = KeypadAdapter.ToApp(selection);
            LightCommandSender.LedRuntime(appLights.Select(l=>l.Uuid), runtimeValue);
        }
    }
}
