/*
 * Handles URLs the app is opened with. A URL with the app scheme, or with the player scheme when
 * IsNext is set, is routed by action name to blackout, player, tool or extras handling. Any URL
 * not handled there is treated as a file path: the file is copied into the cache directory and
 * passed to the resolved IImporter. OpenUrl returns false only when an argument is null; errors
 * during import still return true.
 */
using System;
using System.IO;
using Selmerel.Components;
using Selmerel.Core.DevConsole;
using JaldaLin.Messages;
using Xamarin.Essentials;

namespace JaldaLin
{
    public static class DeepLinkParser
    {
        public static bool OpenUrl(string urlAbsoluteString, string urlPath)
        {
            try
            {
                if (urlAbsoluteString == null || urlPath == null)
                {
                    System.Diagnostics.Debugger.Break();
                    return false;
                }

                // JALDALIN DEEP LINK
                if (OnOpenUrl(urlAbsoluteString))
                    return true;

                // a.) Delete the old file then copy the file from it's current location to our working folder.
                string filename = Path.GetFileName(urlPath);
                
                string cacheDir = FileSystem.CacheDirectory;
                // The copy keeps its file name. Any earlier copy with that name is deleted first,
                // because File.Copy without overwrite throws if the target exists.
                string newFile = Path.Combine(cacheDir, filename);
                if (File.Exists(newFile))
                {
                    File.Delete(newFile);
                }
                File.Copy(urlPath, newFile);

                // b.) Import the new file
                using (var stream = File.Open(newFile, FileMode.Open))
                {
                    // The using block closes the stream before CheckForImport runs.
                    SelmerelContainer.Current.Resolve<IImporter>().ImportStream(stream);
                }

                SelmerelContainer.Current.Resolve<IImporter>().CheckForImport();
            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
            }

            return true;
        }

        // https://docs.microsoft.com/en-us/xamarin/essentials/app-links

        static bool OnOpenUrl(string url)
        {
            // The app scheme depends on the IsNext flag, and the player scheme is accepted only
            // when IsNext is set.
            var scheme = (SystemInfo.Current.IsNext) ? "asteranext://" : "jaldalin://";

            if (url == null)
                return false;

            bool result = false;
            if (url.StartsWith(scheme))
            {
                // The scheme prefix is stripped, so the handler sees only action?parameters.
                url = url.Remove(0, scheme.Length);
                result = OnAppDeepLink(url);
            }
            else if (url.StartsWith("pelrezo://") && SystemInfo.Current.IsNext)
            {
                url = url.Remove(0, "pelrezo://".Length);
                result = OnPlayerDeepLink(url);
            }

            return result;
        }

        static bool OnAppDeepLink(string url)
        {
            // Expects action?parameters; for example, blackout?x gives the action blackout and the
            // parameters x. Any text after a second '?' is dropped.
            var parts = url.Split('?');
            var action = parts[0];
            var parameters = parts[1];

            if (action == "blackout")
            {
                Blackout.ProcessBlackoutUrl(parameters, false);
            }
            else if (action == "blackout-light")
            {
                Blackout.ProcessBlackoutUrl(parameters, true);
            }

            // Blackout actions run on every build yet fall through to return false. Every action
            // on a build without IsNext also returns false.
            if (!SystemInfo.Current.IsNext)
                return false;

            if (action == "player")
            {
                AppNavigation.Current.StartPlayer(parameters, true);
                return true;
            }
            else if (action == "scantool")
            {
                AppNavigation.Current.StartTool(parameters);
                return true;
            }
            else if (action == "extras")
            {
                // Any value other than enable turns both extras off; ReloadData is then sent
                // through SelmerelMessaging.
                var status = parameters == "enable";
                SelmerelPref.extras_player = status;
                SelmerelPref.extras_tool = status;
                SelmerelMessaging.Current.Send(new ReloadData());

                return true;
            }

            return false;
        }

        static bool OnPlayerDeepLink(string url)
        {
            AppNavigation.Current.StartPlayer(url, true);
            return true;
        }
    }
}
