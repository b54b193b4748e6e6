/*
 * Holds the state of one product row on the lights firmware update page. It turns the product's
 * device counts and broadcast state into title, info and button texts, and handles button presses.
 * Refresh rebuilds all texts and actions and raises change notifications for the bound view.
 * DoAction decodes a button number using the same state order that BuildActions used to label the
 * buttons: a running broadcast first, then lights waiting to reset, then version choices. Start
 * actions ask for confirmation and then send either a bridge firmware upload or a light broadcast
 * through the shared updater.
 */
using System.Timers;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightProductViewModel : ViewModelBase
    {
        const string TAG = "LightFirmwareUpdate/LightProductViewModel";
        
        public Product Product { get; }
        public string ProductName => Product.Name;
        public ProductKey ProdKey => new ProductKey(Product.Id, Product.HwRev);
        public int DevicesCountTotal => Product.Devices.CountTotal;
        public int DevicesCountLatest => Product.Devices.CountLatest;
        public int DevicesCountToReset => Product.Devices.CountToReset;
        public int DevicesCountResetting => Product.Devices.CountResetting;
        public int DevicesCountNotLatest => Product.Devices.CountNotLatest;
        public string DevicesLatestVersions => Product.Devices.LatestVersions;
        public string DevicesNotLatestVersions => Product.Devices.NotLatestVersions;
        public bool IsLightsBroadcasting => Product.Devices.LightsBroadcast.IsBroadcasting();
        /// <summary>
        /// BroadcastProgress is a percentage, so 42 becomes 0.42 for the progress bar.
        /// </summary>
        public double LightsBroadcastProgress => Product.Devices.LightsBroadcast.BroadcastProgress / 100.0f;
            
        public string InfoText { get; private set; }
        public string TitleText { get; private set; }
        public LightProductActions Actions { get; private set; }
        public bool Peripheral { get; }
        
        private LightsFirmwareUpdater Updater => CoreService.Current.LightsUpdater;

        readonly LightProductListView _list;
        FirmwareVersionActions _versions;
        
        public LightProductViewModel(LightProductListView parent, Product product, bool isPeripheral)
        {
            _list = parent;
            Product = product;
            Peripheral = isPeripheral;
            // The constructor fills all texts, so a new row shows content before its first timer
            // refresh.
            Refresh();
        }
        
        public void Refresh()
        {
            if (Peripheral)
            {
                RefreshFoxPeripheral();
            }
            else
            {
                RefreshForLight();
            }

            OnPropertyChanged(nameof(TitleText));
            OnPropertyChanged(nameof(InfoText));
            OnPropertyChanged(nameof(IsLightsBroadcasting));
            // Progress is only announced while broadcasting. Otherwise the bound bar keeps its
            // last value but is hidden.
            if (IsLightsBroadcasting)
            {
                OnPropertyChanged(nameof(LightsBroadcastProgress));
            }
            // Actions is announced last. The view then rebuilds its buttons from the new actions
            // object.
            OnPropertyChanged(nameof(Actions));
        }

        private void RefreshFoxPeripheral()
        {
            TitleText = ProductName + "\n(directly connected)";
            InfoText = BuildInfoTextForPeripheral();
            // Version choices must be loaded before BuildActions, which reads _versions.
            _versions = FirmwareUpdateVersionsHelper.GetTextAndVersions(Product); 
            Actions = BuildActions();
        }

        void RefreshForLight()
        {
            TitleText = $"{ProductName} {DevicesCountTotal} {Localization.Current.general_light_s}";
            InfoText = BuildInfoTextForLight();
            _versions = FirmwareUpdateVersionsHelper.GetTextAndVersions(Product);
            Actions = BuildActions();
        }

        string BuildInfoTextForPeripheral()
        {
            // Returns an empty string when no bridge is current. The info label is then blank
            // rather than failing.
            var peripheral = BridgeData.Current.CurrentBridge;
            if (peripheral == null)
            {
                Logger.Info(TAG, $"peripheral == null");
                return "";
            }
            var currentVersion = CoreService.Current.FirmwareVersion;
            var currentVersionText = currentVersion.VersionStringUser;
            var text = $"{peripheral.Name} {currentVersionText}";
            return text;
        }

        string BuildInfoTextForLight()
        {
            var builder = new StringBuilder();
            // Builds one line per state. A pending reset hides the "to update" line: 3 up to date,
            // 0 to reset and 2 outdated gives two lines, but 1 to reset instead gives the reset
            // line and no outdated line.
            if (DevicesCountLatest > 0)
            {
                builder.AppendLine($"{DevicesCountLatest} {Localization.Current.general_light_s} {Localization.Current.lights_update_up_to_date} ({DevicesLatestVersions})");
            }
            if (DevicesCountToReset > 0)
            {
                builder.AppendLine($"{DevicesCountToReset} {Localization.Current.general_light_s} {Localization.Current.lights_update_to_reset}");
            }
            else if (DevicesCountNotLatest > 0)
            {
                builder.AppendLine($"{DevicesCountNotLatest} {Localization.Current.general_light_s} {Localization.Current.lights_update_to_update} ({DevicesNotLatestVersions})");
            }
            if (DevicesCountResetting > 0)
            {
                builder.AppendLine($"{DevicesCountResetting} resetting/installing update now...");
            }
            if (IsLightsBroadcasting)
            {
                // Progress is turned back into a whole percent, so 0.427 shows as 42%.
                builder.AppendLine($"{Localization.Current.lights_update_uploading}: {(int)(LightsBroadcastProgress * 100)}%");
            }
            return builder.ToString();
        }

        LightProductActions BuildActions()
        {
            var actions = new LightProductActions();
            // These checks come in the same order as DoAction, so the text shown on button 1
            // matches what pressing it does.
            if (IsLightsBroadcasting)
            {
                actions.Text1 = "Stop Update";
            }
            else if (DevicesCountToReset > 0)
            {
                actions.Text1 = "Reboot and Install Update";
            }
            else if (DevicesCountResetting == 0 && !SelmerelPref.AutoUpdate)
            {
                if (_versions == null)
                {
                    // Pauses only when a debugger is attached. The returned actions then carry no
                    // texts.
                    Debugger.Break();
                }
                else if (_versions.Latest != null || _versions.Last != null || _versions.Custom != null)
                {
                    if (_versions.Latest != null)
                    {
                        actions.Text1 = _versions.Latest.Text;
                    }
                    if (_versions.Last != null)
                    {
                        actions.Text2 = _versions.Last.Text;
                    }
                    if (_versions.Custom != null)
                    {
                        actions.Text3 = _versions.Custom.Text;
                    }
                }
            }
            return actions;
        }

        public void DoAction(int action)
        {
            // Does nothing while the app is in offline mode, as decided by AppModeHelper.
            if (AppModeHelper.CheckForOfflineMode())
            {
                return;
            }
            // While broadcasting, only button 1 (stop) is valid. Any other number pauses under a
            // debugger and is ignored.
            if (IsLightsBroadcasting)
            {
                if (action != 1)
                {
                    Debugger.Break();
                    return;
                }
                DoStopAction();
                return;
            }
            if (DevicesCountToReset > 0)
            {
                if (action != 1)
                {
                    Debugger.Break();
                    return;
                }
                DoRebootAction();
                return;
            }
            if (DevicesCountResetting == 0 && !SelmerelPref.AutoUpdate)
            {
                if (_versions == null)
                {
                    Debugger.Break();
                    return;
                }
                
                DoStartAction(action);
                return;
            }
            Debugger.Break();
        }

        void DoStartAction(int action)
        {
            // Action 1 and any unknown number fall back to the latest version, so Latest is the
            // starting value.
            var type = FirmwareUpdateTypes.Latest;
            var versionAndText = _versions.Latest;
            switch (action)
            {
                case 1:
                {
                    type = FirmwareUpdateTypes.Latest;
                    versionAndText = _versions.Latest;
                    break;
                }
                case 2:
                {
                    type = FirmwareUpdateTypes.Last;
                    versionAndText = _versions.Last;
                    break;
                }
                case 3:
                {
                    type = FirmwareUpdateTypes.Custom;
                    versionAndText = _versions.Custom;
                    break;
                }
                default:
                {
                    Debugger.Break();
                    break;
                }
            }
            DoStartAction(versionAndText.Version, type);
        }

        void DoStartAction(FirmwareVersion version, FirmwareUpdateTypes type)
        {
            if (Peripheral)
            {
                DoStartActionForPeripheral(version);
                return;
            }
            DoStartActionForLight(version, type);
        }

        async void DoStartActionForPeripheral(FirmwareVersion version)
        {
            var message = Utils.Esp32OrBox("JaldaLin will stop all background task and start SelmerelBox firmware " + version.VersionStringUser + " upload to it. After uploading SelmerelBox will be disconnected and connected again. Continue?");
                
            var confirmation = await SelmerelNavigation.Current.DisplayConfirmationAlert(message);
            if (!confirmation) return;
                
            // Returns to the root page before the upload starts. The message warns that the bridge
            // will disconnect and connect again.
            await SelmerelNavigation.PopToRootAsync();
            await BridgeService.Current.UploadSpecificVersion(version);
        }

        async void DoStartActionForLight(FirmwareVersion version, FirmwareUpdateTypes type)
        {
            if (type == FirmwareUpdateTypes.Latest)
            {
                // Compares the newest build reported among this product's devices with the target.
                // If any light runs a newer build, the user chooses whether to update only older
                // lights or also to downgrade.
                var buildVersion = FirmwareVersion.CreateFromVersionNumber(Product.Devices.MaxBuildNumber);
                if (buildVersion.CompareTo(version) > 0)
                {
                    var message = "SOME LIGHTS HAVE NEWER VERSION.\n\n" +
                                  "YOU CAN UPDATE ONLY OLDER VERSIONS OR ALSO DOWNGRADE NEWER VERSIONS\n\n" +
                                  "Please only do this if lights previously worked with the old version.";
                    var result = await SelmerelNavigation.Current.CreateAlert().SetTitle("WARNING!").SetMessage(message)
                        .AddAccept("Only update").AddDestruction("Downgrade").AddCancel("Cancel").Display();
                    if (result == (int)SelmerelAlert.Result.Cancel) return;
                    // Choosing Downgrade keeps the same version but changes the type to Last,
                    // which the updater receives. Accept keeps Latest.
                    if (result == (int)SelmerelAlert.Result.Destruction) type = FirmwareUpdateTypes.Last;
                }
            }
            else if (type == FirmwareUpdateTypes.Last)
            {
                var confirmation = await SelmerelNavigation.Current.DisplayConfirmationAlert("WARNING!", "YOU ARE DOWNGRADING TO AN OLDER VERSION.\n\n" +
                    "Please only do this if lights previously worked with the old version.");
                if (!confirmation) return;
            } 
            else if (type == FirmwareUpdateTypes.Custom)
            {
                var confirmation = await SelmerelNavigation.Current.DisplayConfirmationAlert("WARNING!", "YOU ARE CHANGING TO A CUSTOM VERSION.\n\n" +
                "THIS MAY ALSO DOWNGRADE YOUR LIGHTS IF NEEDED.\n\n" +
                                                                                 "Please only do this if it was confirmed by the Selmerel support.");
                if (!confirmation) return;
            }
                        
            // A second prompt always follows the type-specific warning. Its wording depends on
            // whether the shared updater is already busy.
            var message2 = Updater.IsWorking ? 
                "Stop running other update and start this one?" : 
                "Start update?";
            var confirmation2 = await SelmerelNavigation.Current.DisplayConfirmationAlert(message2);
            if (!confirmation2) return;
                        
            // Any running broadcast is stopped before this one starts, because the updater is
            // shared by all rows.
            if (Updater.IsWorking) 
                Updater.StopBroadcast();
                
            Updater.RunBroadcast(Product, version, type);
            // Refreshes right away so this row shows the broadcast state without waiting for the
            // page timer.
            Refresh();
        }

        async void DoStopAction()
        {
            var confirmation = await SelmerelNavigation.Current.DisplayConfirmationAlert();
            if (!confirmation) return;
            
            // Stopping a broadcast also turns auto update off, so the update does not restart by
            // itself.
            if (SelmerelPref.AutoUpdate)
            {
                SelmerelPref.AutoUpdate = false;
            }
            // The list is told before the updater stops, so the page can resync its auto switch
            // with the cleared preference.
            _list.OnBroadcastStopped();
            Updater.StopBroadcast();
            Refresh();
        }
        
        async void DoRebootAction()
        {
            var confirmation = await SelmerelNavigation.Current.DisplayConfirmationAlert();
            if (!confirmation) return;
            
            Logger.Info(TAG, $"Product:{Product}");
            // Asks the updater to reboot this product's lights so they install the update already
            // on them. This matches the "to reset" count that enabled this action.
            Updater.InstallAvailableUpdate(Product);
            
            Refresh();
        }
    }
}
