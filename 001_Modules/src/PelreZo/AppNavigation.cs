using System;
using System.Linq;
using PelreZo;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class AppNavigation
    {
        private const String TAG = "App/AppNavigation";

        private static AppNavigation _current = null;
        public static AppNavigation Current => _current ?? (_current = new AppNavigation());

        private Application CurrentApplication => Application.Current;

        /// <summary>
        /// The saved app_mode decides the start: player, tool, or the splash page by default.
        /// </summary>
        public void StartSplash(BackupConfig config = null)
        {
            Logger.Info(TAG);

            DmxProfileRepository.Init();

            AppInit.InitLocalization();

            var mode = SelmerelPref.app_mode;
            Logger.Info(TAG, $"App mode: {mode}");
            switch (mode)
            {
                case AppMode.Player:
                    StartPlayer(null, true);
                    break;
                case AppMode.Tool:
                    StartTool();
                    break;
                default:
                    var splashPage = new SelmerelSplashPage(config);
                    // The first start creates the NavigationPage. Later calls keep it, swap the
                    // splash in as the root, and pop everything above it.
                    if (CurrentApplication.MainPage == null)
                    {
                        CurrentApplication.MainPage = new NavigationPage(splashPage);
                    }
                    else
                    {
                        var oldPage = CurrentApplication.MainPage.Navigation.NavigationStack.FirstOrDefault();
                        CurrentApplication.MainPage.Navigation.InsertPageBefore(splashPage, oldPage);
                        CurrentApplication.MainPage.Navigation.RemovePage(oldPage);
                        CurrentApplication.MainPage.Navigation.PopToRootAsync(false);
                    }
                    break;
            }
        }

        private void EnableDebugRainbows(bool shouldUseDebugRainbows)
        {
            var style = new Style(typeof(ContentPage))
            {
                BaseResourceKey = "DebugRainbow",
                ApplyToDerivedTypes = true,
                Setters = {
                    new Setter { Property = DebugRainbow.ShowColorsProperty, Value = shouldUseDebugRainbows }
                }
            };

            if (Xamarin.Forms.Application.Current.Resources.ContainsKey(typeof(ContentPage).FullName))
            {
                Xamarin.Forms.Application.Current.Resources.Remove(typeof(ContentPage).FullName);
            }
            Xamarin.Forms.Application.Current.Resources.Add(style);
        }

        public void StartApp()
        {
            Logger.Info(TAG);

            var corePage = new SelmerelCorePage();
            // Expects MainPage to be a NavigationPage with a root page, as StartSplash leaves it.
            // The core page becomes the new root and PopToRoot removes the old one.
            var oldPage = CurrentApplication.MainPage.Navigation.NavigationStack.FirstOrDefault();
            CurrentApplication.MainPage.Navigation.InsertPageBefore(corePage, oldPage);
            CurrentApplication.MainPage.Navigation.PopToRootAsync(false);
            CurrentApplication.MainPage.SetValue(NavigationPage.BarBackgroundColorProperty, Color.Black);
            CurrentApplication.MainPage.SetValue(NavigationPage.BarTextColorProperty, Color.White);
        }

        public void StartPlayer(String url = null, Boolean prepareUrl = true, Boolean hidden = false)
        {
            Logger.Info(TAG);
            // If the top page is already a player, only the URL is opened and no new page is
            // built.
            var currentPlayerPage = CurrentApplication.MainPage?.Navigation?.NavigationStack?.LastOrDefault() as IMainPagePlayer;
            if (currentPlayerPage != null)
            {
                currentPlayerPage.OpenUrl(url);
                return;
            }
            // A null page means creation was refused or failed, and MainPage is left unchanged.
            var page = CreatePlayerPage(url, hidden);
            if (page != null)
            {
                CurrentApplication.MainPage = page;
            }
        }

        public void StartTool(String url = null)
        {
            Logger.Info(TAG);
            var page = CreateToolPage(url);
            if (page != null)
            {
                CurrentApplication.MainPage = page;
            }
        }

        private Page CreatePlayerPage(String url = null, Boolean hidden = false)
        {
            Logger.Info(TAG);
            if (!CheckDisconnected()) return null;
            var page = SelmerelContainer.Current.Resolve<IMainPagePlayer>();
            if (page == null) return null;

            try
            {
                // hidden passes null instead of IntoDefaultMode, so the player gets no exit
                // action.
                page.Init(hidden ? null : (Action)IntoDefaultMode);
                page.OpenUrl(url);
                // Preferences are written only after Init and OpenUrl succeed, so a failure leaves
                // app_mode unchanged. Player mode also forces the screen to stay on.
                SelmerelPref.extras_player = true;
                SelmerelPref.app_mode = AppMode.Player;
                SelmerelPref.screen_keepalive = true;
                DeviceDisplay.KeepScreenOn = SelmerelPref.screen_keepalive;
                return new NavigationPage(page as Page);
            }
            catch (Exception e)
            {
                System.Diagnostics.Debugger.Break();
            }
            return null;
        }

        private Page CreateToolPage(String url = null)
        {
            Logger.Info(TAG);
            if (!CheckDisconnected()) return null;
            var page = SelmerelContainer.Current.Resolve<IMainPageScanTool>();
            if (page == null) return null;

            try 
            { 
                page.Init(IntoDefaultMode);
                // Written only after Init succeeds, so a failed tool page leaves app_mode as it
                // was.
                SelmerelPref.extras_tool = true;
                SelmerelPref.app_mode = AppMode.Tool;
                return new NavigationPage(page as Page);
            }
            catch (Exception e)
            {
                System.Diagnostics.Debugger.Break();
            }
            return null;
        }

        /// <summary>
        /// Player and tool modes need the bridge disconnected. While online, an alert is shown
        /// without waiting for it and false is returned.
        /// </summary>
        private static Boolean CheckDisconnected()
        {
            if (SystemInfo.Current.IsOnline)
            {
                SelmerelNavigation.Current.DisplayAlert(LocalizationTodo.TODO("Disconnect current bridge first."));
                return false;
            }
            return true;
        }

        private async void IntoDefaultMode()
        {
            Logger.Info(TAG);

            if (await SelmerelNavigation.Current.DisplayConfirmationAlert("Are you sure you want get back to the JaldaLin?"))
            {
                // app_mode is reset to Default before StartSplash, so the splash does not route
                // straight back into player or tool mode.
                SelmerelPref.app_mode = AppMode.Default;
                Current.StartSplash(new BackupConfig());
            }
        }
    }

}
