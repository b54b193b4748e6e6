/*
 * Builds the developer action sheet and holds the handlers its items call. These cover logging
 * configuration, clearing, viewing and sharing, feature toggles, the color wheel page and three
 * numbered test actions. Show only registers the items and displays the sheet; each handler runs
 * when its item is picked.
 */
using System;
using System.Threading;
using Selmerel.Core.DevConsole;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// DevelopmentActions
    /// </summary>
    public static class DevelopmentActions
    {
        /// <summary>
        /// Show
        /// </summary>
        public static void Show()
        {
            var m = SelmerelNavigation.Current.CreateActionSheet();

            m.AddCancel();

            m.AddItem("Logging: Configure", LoggingConfigureHandler);
            m.AddItem("Logging: Clear", LoggingClearHandler);
            m.AddItem("Logging: View", LoggingViewHandler);
            m.AddItem("Logging: Share file", LoggingShareFileHandler);
            m.AddItem("Diagnostics: Features", DiagnosticsDevFeaturesHandler);
            m.AddItem("Color wheel rendering", ColorWheelRenderingHandler);
            // All three numbered items share DevAction1Handler and differ only in the number
            // passed in, which selects the branch.
            m.AddItem("DevAction1", () => DevAction1Handler(1));
            m.AddItem("DevAction2", () => DevAction1Handler(2));
            m.AddItem("DevAction3", () => DevAction1Handler(3));

            m.Display();
        }

        /// <summary>
        /// DevAction1Handler
        /// </summary>
        private static async void DevAction1Handler(int action)
        {
            try
            {
                if (action == 1)
                {
                    SelmerelNavigation.Current.ShowPopup(new WifiNetworksPopup());
                }
                else if (action == 2)
                {
                    // Sends with a new cancellation source that is not kept anywhere here, then
                    // prints the awaited result to the console.
                    Console.WriteLine(await NodeSender.SendUniverseNum(new CancellationTokenSource(), 65535));
                }
                else if (action == 3)
                {
                    WifiSender.SendGetNetworkList();
                    Console.WriteLine("done");
                }
            }
            catch (Exception ex)
            {
                // Any failure stops at Debugger.Break and is not displayed or logged here.
                System.Diagnostics.Debugger.Break();
            }
        }

        static void LoggingConfigureHandler() => AppFeatures.ConfigureLoggingFeatures();

        static void LoggingClearHandler() => Logger.Clear();

        static async void LoggingShareFileHandler()
        {
            string fullPath = SelmerelFileTools.LoggerFileOutputFile;
            // Nothing is shared when no file exists at the logger path.
            if (!System.IO.File.Exists(fullPath))
                return;

            await Share.RequestAsync(new ShareFileRequest(new ShareFile(fullPath)));
        }

        static void LoggingViewHandler()
        {
            string log = Logger.GetContent();
            string path = SelmerelFileTools.LoggerFileOutputFile;
            // The log text is read once, so the page shows a snapshot. Passing the path gives that
            // page its file-share button.
            var page = new DevelopmentTextPage(title: "Log", text: log, path);
            SelmerelNavigation.Current.PushAsync(page);
        }

        static void DiagnosticsDevFeaturesHandler() => AppFeatures.ConfigureDevFeatures();

        static async void ColorWheelRenderingHandler()
        {
            // The page opens only if the confirmation alert returns true.
            if (!await SelmerelNavigation.Current.DisplayConfirmationAlert())
                return;

            var page = new DeveloperColorWheelRenderingPage();
            await SelmerelNavigation.Current.PushAsync(page);
        }
    }
}
