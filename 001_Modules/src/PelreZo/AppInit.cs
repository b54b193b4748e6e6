using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelreZo;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Extensions.DependencyInjection;

using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace JaldaLin
{
    public static class AppInit
    {
        private const String TAG = "App/AppInit";

        /// <summary>
        /// Builds the provider once. Registrations added to the collection after Setup2 are not
        /// seen by it.
        /// </summary>
        public static void InitServices(IServiceCollection services)
        {
            Logger.Info(TAG);

            // Pages are transient, so each resolve creates a new page instance.
            services.AddTransient<IMainPagePlayer, PelreZo.PlayerPage>();
            services.AddTransient<IMainPageScanTool, JalreZo.ScanPage>();

            services.AddSingleton<IRemoteControl, RemoteControl>();
            services.AddSingleton<ISelmerelMessaging, SelmerelMessagingImplementation>();
            services.AddSingleton<IImporter, Importer>();
            services.AddSingleton<IUserActions_Connection, UserActions_Connection_Implementation>();
            services.AddSingleton<IUserActions_Api, UserActions_Api_Implementation>();
            services.AddSingleton<IUserActions_Test, UserActions_Test_Implementation>();
            services.AddSingleton<ITiamatService, TiamatServiceImplementation>();
            services.AddSingleton<IPrefService, PrefServiceImplementation>();
            services.AddSingleton<ISystemInfo, SystemInfoImplementation>();
            services.AddSingleton<ISelmerelNavigation, SelmerelNavigationImplementation>();
            SelmerelContainer.Setup2(services.BuildServiceProvider());
        }

        public static void Init()
        {
            Logger.Info(TAG);

            SelmerelNavigationMessageBroker.Init();
            AppFeatures.Init();
            SelmerelColors.Init(SystemInfo.Current.IsNext);

            Logger.Init(new LoggerStringBuilderOutput());

            var dbPath = SelmerelFileTools.GetDatabasePath();
            // The indexed colour lists come from the embedded indexedcolor.json and have to be
            // loaded before the data service initializes with them.
            var listIndexedColors = Newtonsoft.Json.JsonConvert.DeserializeObject<List<IndexedColorList>>(ResourceHelper.GetResourceAsString("indexedcolor.json"));
            DataService.Instance.Initialize(dbPath, listIndexedColors);
            MapService.Instance.Initialize();
            // Changing the target stops transmission and clears the core cache.
            DataService.Instance.OnTargetSelectionChangedHandler += DataServiceTargetSelectionChangedHandler;

            TapSyncHelper.TapSyncInterval = SelmerelPref.sp_tap_sync_interval;

            // StartSplash also loads DMX profiles and localization, and it may switch straight
            // into player or tool mode.
            AppNavigation.Current.StartSplash(new BackupConfig());

            // Product and Firmware repositories
            ProductRepositoryHelper.Init();
        }

        private static void DataServiceTargetSelectionChangedHandler(object sender, EventArgs args)
        {
            CoreService.Current.StopTransmit(true);
            CoreService.Current.ClearCache();
        }

        public static void InitLocalization()
        {
            Logger.Info(TAG);
            var lastSelectedLanguage = SelmerelPref.last_selected_language;
            // Both the saved language and the system language are passed, and Localization.Init
            // chooses between them.
            var autoDetectedLanguage = SelmerelContainer.Current.Resolve<INativeService>().GetSystemLanguage();
            Localization.Init(lastSelectedLanguage, autoDetectedLanguage);
        }

        public static void InitCore()
        {
            Logger.Info(TAG);

            DeviceDisplay.KeepScreenOn = SelmerelPref.screen_keepalive;
            GridConfiguration.SetSmallTiles(SelmerelPref.small_tiles);

            var appBuild = SelmerelPref.app_build;
            // Hints are reset when the stored build differs from the running one. The running
            // build is then stored, so the reset happens once per new build.
            HintsTracking.Reset(!SystemInfo.Current.AppBuild.Equals(appBuild));
            SelmerelPref.app_build = SystemInfo.Current.AppBuild;

            // BridgeService must exist before CoreService, which is given its current instance.
            BridgeService.Init();
            CoreService.Init(BridgeService.Current);
        }

        public static void StartCore(Boolean withPause)
        {
            Logger.Info(TAG);

            // Does nothing if InitCore has not created the bridge service yet.
            BridgeService.Current?.OnStartCore(withPause);
        }

        /// <summary>
        /// Sets IsForeground directly without sending the ForegroundState message that sleep and
        /// resume send. Downloads and remote-control autostart wait 2 seconds after start.
        /// </summary>
        public static async void OnStart()
        {
            Logger.Info(TAG);
            SystemInfo.Current.IsForeground = true;
            SelmerelContainer.Current.Resolve<INativeService>().SetOrientationLock(SelmerelPref.lock_orientation);
            SelmerelContainer.Current.Resolve<ITiamatService>().OnAppStart();
            await Task.Delay(2000);
            DownloadManager.Start();
            if (SelmerelPref.remotecontrol_autostart)
            {
                SelmerelContainer.Current.Resolve<IRemoteControl>().StartStop();
            }
        }

        public static void OnSleep()
        {
            Logger.Info(TAG);
            OnForegroundStateChanged(false);
        }

        public static void OnResume()
        {
            Logger.Info(TAG);
            OnForegroundStateChanged(true);
            // Resume restarts the core without the pause.
            StartCore(false);
            SelmerelContainer.Current.Resolve<ITiamatService>().OnAppResume();
        }

        private static void OnForegroundStateChanged(Boolean isForeground)
        {
            SystemInfo.Current.IsForeground = isForeground;
            SelmerelMessaging.Current.Send(new Messages.ForegroundState(isForeground));
        }
    }
}
