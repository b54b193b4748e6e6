/*
 * Runs at app start: it shows a "..." placeholder and, on appearing, prepares the core and
 * database. Where needed it restores a backup, and then starts the app. A backup is restored when
 * a config is given or, on a cold start, when the database had to be reset. The finally block runs
 * whether or not that work threw. It either asks the user to connect to the bridge named in the
 * backup, or starts the core, and then it refreshes observers and starts navigation.
 */
using Selmerel.Connection.Forms;

namespace JaldaLin
{
    using System;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class SelmerelSplashPage : ContentPage
    {
        private readonly BackupConfig _config;

        public SelmerelSplashPage(BackupConfig config)
        {
            SelmerelSizes.Init();
            EffectsRepository.Init();

            _config = config;
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Colors.Black;
            Content = new Grid
            {
                Children = { new SelmerelLabel { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Text = "..."} }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Process();
        }

        private async void Process()
        {
            // A cold start is detected by a null CoreService. It decides whether the core and
            // database are initialized here and whether SelectProgram runs at the end.
            var starting = CoreService.Current == null;
            string runtimeBridgeName = null;
            var disconnected = false;
            var restoreBackup = false;
            var isLight = false;
            try
            {
                if (starting)
                {
                    AppInit.InitCore();
                }

                await Task.Run(() =>
                {
                    // On a cold start the result of PrepareDatabaseIfNeeded replaces this value,
                    // so a provided config decides the restore only when the core already exists.
                    restoreBackup = _config != null; // use config if provided
                    if (starting)
                    {
                        restoreBackup = PrepareDatabaseIfNeeded();
                    }
                });

                if (restoreBackup)
                {
                    // If online, the light flag is read before the bridge is disconnected. It is
                    // used later for the wait and for StartCore.
                    if (SystemInfo.Current.IsOnline)
                    {
                        isLight = BridgeData.Current.IsLight();
                        await BridgeService.Current.Disconnect(true);
                        disconnected = true;
                    }

                    var runtimeData = RestoreBackup();
                    runtimeBridgeName = runtimeData.RuntimeBridgeName;
                }

                Console.WriteLine("finishing splash");
            }
            catch (Exception e)
            {
                // Any failure is only shown as an alert, and the finally block still starts the
                // app.
                await DisplayAlert(string.Empty, e.Message, "OK");
            }
            finally
            {
                // When the backup names a bridge other than the last connected one, connection
                // instructions are shown instead of starting the core.
                if (!string.IsNullOrEmpty(runtimeBridgeName) && !runtimeBridgeName.Equals(SelmerelPref.last_connected_name))
                {
                    await TakeControlOnBridge(runtimeBridgeName);
                }
                else
                {
                    if (disconnected)
                    {
                        SelmerelPref.offline_mode = false; // reset offline mode
                        if (isLight)
                        {
                            // After disconnecting from a light bridge, the code waits 7000 ms
                            // before StartCore is called with true.
                            await Task.Delay(7000);
                        }
                    }
                    AppInit.StartCore(disconnected && isLight);
                }
                MasterBrightnessPref.UpdateTargetsObserver_PrefMasteraBrightness_from_SelmerelPref();
                DataService.Instance.RefreshTargetObserver();
                AppNavigation.Current.StartApp();
                if (!starting)
                {
                    DataService.Instance.SelectProgram();
                }
            }
        }

        /// <summary>
        /// Returns true only when the database had to be reset. A matching version returns false
        /// with no changes, and an upgrade also returns false. The version stamp is written after
        /// either an upgrade or a reset.
        /// </summary>
        private bool PrepareDatabaseIfNeeded()
        {
            var db_ver = DataService.Instance.Connection.GetDatabaseVersion();
            if (db_ver == SelmerelConnection.DB_VERSION) return false;

            var upgrade = DataService.Instance.Connection.CanBeUpgraded(db_ver);
            if (upgrade)
            {
                DataService.Instance.Connection.UpgradeDatabase(db_ver);
            }
            else
            {
                DataService.Instance.Connection.ResetDatabase();
            }
            DataService.Instance.Connection.SetDatabaseVersion();

            return !upgrade;
        }

        private BackupInfo RestoreBackup()
        {
            // get stream from backup path or from app resources
            Stream stream = null;
            // With no Path, the bundled "settings.jaldalin" resource is read; otherwise the file
            // at Path is. The using block disposes the stream once ReadXml returns.
            if (_config.Path == null)
            {
                stream = ResourceHelper.GetResourceStream("settings.jaldalin");
            }
            else
            {
                stream = File.OpenRead(_config.Path);
            }

            using (stream)
            {
                var bi = BackupManager.ReadXml(stream, (int)_config.LoadMode, (int)_config.OverwriteMode, _config.ProgramPages);
                return bi;
            }
        }

        private async Task TakeControlOnBridge(string name)
        {
            // Without an initialized bridge service, only a not-supported alert is shown.
            if (!BridgeService.Current.IsInitialized)
            {
                await SelmerelNavigation.Current.DisplayAlert(LocalizationTodo.feature_not_supported);
                return;
            }

            var key = BridgeHelper.GetProductKey(name);
            if (key.ProdId == 0)
            {
                System.Diagnostics.Debugger.Break();
            }

            var isLight = ProductId.IsLight(key);
            var sb = new StringBuilder();

            sb.Append("Please open sidebar menu and try to connect to " + name + " Bluetooth bridge.");

            // Non-light bridges also get a PIN line in the message, generated from the bridge
            // name.
            if (!isLight)
            {
                sb.AppendLine();
                var pin = BridgePin.GenerateBluetooth(name);
                sb.Append("If asked for PIN please use " + pin);
            }
            await SelmerelNavigation.Current.DisplayAlert(sb.ToString());
        }
    }
}
