/*
 * Builds the settings sidebar as a vertical stack of switches and buttons. Most handlers write a
 * SelmerelPref value, and several then restart the app through StartSplash so the new layout,
 * language or size takes effect. The talkback and region handlers ask the owning container to
 * refresh its views instead. The constructor ends by calling Refresh, RefreshIdiomButton and
 * RefreshLanguageButton, so every control starts out matching the stored state.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Selmerel;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SidebarSettingsView : SidebarVerticalStackLayout
    {
        readonly ISidebarContainer _container;
        readonly SwitchWithLabelTouch _talkback;
        readonly SwitchWithLabel _keepAlive;
        readonly TextButton _updateButton;
        readonly TextButton _idiomButton;
        readonly TextButton _languageButton;
        readonly SwitchWithLabel _noAutoBpm;
        readonly SidebarButton _rfRegionButton;
        readonly TextButton _extrasToolButton;
        readonly TextButton _extrasPlayerButton;

        public SidebarSettingsView(ISidebarContainer container)
        {
            _container = container;

            _talkback = new SwitchWithLabelTouch(
                Localization.Current.sidebar_talkback_plus,
                SelmerelPref.talkbackplus,
                TalkbackSwitchTouchActionHandler
            );
            Children.Add(_talkback);

            _keepAlive = new SwitchWithLabel(
                Localization.Current.sidebar_keep_screen_on,
                SelmerelPref.screen_keepalive
            );
            _keepAlive.Switch.Toggled += KeepaliveSwitchToggledHandler;
            Children.Add(_keepAlive);

            // Starts with a placeholder text; Refresh, called at the end of the constructor, sets
            // the real text, which depends on talkbackplus.
            _updateButton = new SidebarButton { Text = "---" };
            _updateButton.Clicked += UpdateButtonHandler;
            Children.Add(_updateButton);

            var quickstartButton = new SidebarButton
            {
                Text = Localization.Current.sidebar_show_quickstart
            };
            quickstartButton.Clicked += QuickstartButtonHandler;
            Children.Add(quickstartButton);

            var factoryResetButton = new SidebarButton
            {
                Text = AppInfo.ToNext(Localization.Current.sidebar_factory_reset)
            };
            factoryResetButton.Clicked += FactoryResetButtonHandler;
            Children.Add(factoryResetButton);

            var backupAndRestoreButton = new SidebarButton
            {
                Text = Localization.Current.sidebar_backup_and_restore
            };
            backupAndRestoreButton.Clicked += BackupAndRestoreButtonHandler;
            Children.Add(backupAndRestoreButton);

            _rfRegionButton = new SidebarButton
            {
                Text = Localization.Current.rf_region_popup_title + " (" + RadioFreqRegionTools.GetRegionName(SelmerelPref.sp_rf_region) + ")"
            };
            _rfRegionButton.Clicked += ChangeRegionButtonHandler;
            Children.Add(_rfRegionButton);

            _idiomButton = new SidebarButton();
            _idiomButton.Clicked += IdiomButtonClickedHandler;
            Children.Add(_idiomButton);

            _languageButton = new SidebarButton();
            _languageButton.Clicked += LanguageButtonClickedHandler;
            Children.Add(_languageButton);

            // Shown only in developer mode.
            var m_scaleFactorButton = new SidebarButton
            {
                Text = "Font Size",
                IsVisible = SystemInfo.Current.DeveloperMode
            };
            m_scaleFactorButton.Clicked += FontsizeButtonOnClickedHandler;
            Children.Add(m_scaleFactorButton);

            // True when no_auto_bpm is stored or the bridge is not a box. It fills the same
            // constructor slot that other SwitchWithLabel calls fill with a stored preference, and
            // Refresh later overwrites the switch state with TapSyncHelper.NoAutoBpm.
            bool isVisible = SelmerelPref.no_auto_bpm || !BridgeData.Current.IsBox();
            _noAutoBpm = new SwitchWithLabel(Localization.Current.sidebar_disable_auto_bpm, isVisible);

            // A transparent box placed in cell (1,0) of the switch row. Its touch effect sends
            // taps there to NoAutoBpmSwitchTouchActionHandler.
            var box = new BoxView();
            box.BackgroundColor = Color.Transparent;

            var noAutoBpmSwitchTouchActionEffect = new TouchEffect();
            box.Effects.Add(noAutoBpmSwitchTouchActionEffect);
            noAutoBpmSwitchTouchActionEffect.TouchAction += NoAutoBpmSwitchTouchActionHandler;
            _noAutoBpm.Children_Add(box, 1, 0);

            Children.Add(_noAutoBpm);

            var sceneDeletesTargetSelectionButton = new SwitchWithLabel(
                Localization.Current.sidebar_scene_deletes_target_selection,
                SelmerelPref.scene_deletes_target_selection
            );
            sceneDeletesTargetSelectionButton.Switch.Toggled += SceneDeletesTargetSelectionSwitchToggledHandler;
            Children.Add(sceneDeletesTargetSelectionButton);

            var lockOrientationButton = new SwitchWithLabel(
                "Lock UI Orientation",
                SelmerelPref.lock_orientation
            );
            lockOrientationButton.Switch.Toggled += LockOrientationToggledHandler;
            Children.Add(lockOrientationButton);

            var useSmallTiles = new SwitchWithLabel(
                "Small Tiles",
                SelmerelPref.small_tiles
            );
            useSmallTiles.Switch.Toggled += SmallTilesToggledHandler;
            Children.Add(useSmallTiles);

            var useNamePages = new SwitchWithLabel(
                "Name Pages",
                SelmerelPref.name_pages
            );
            useNamePages.Switch.Toggled += NamePagesToggledHandler;
            Children.Add(useNamePages);

            // The firmware page v2 switch is added only in developer mode; in other modes it is
            // never created.
            if (SystemInfo.Current.DeveloperMode)
            {
                var lightsV2 = new SwitchWithLabel("Lights firmware update page v2", SelmerelPref.lights_firmware_page_v2);
                lightsV2.Switch.Toggled += LightsFirmwareUpdatePageV2ToggledHandler;
                Children.Add(lightsV2);
            }

            Children.Add(new SidebarRemoteControlButton());

            _extrasPlayerButton = new SidebarButton { Text = "Exhibition Player" };
            _extrasPlayerButton.Clicked += ExtrasPlayerClickedHandler;
            Children.Add(_extrasPlayerButton);

            _extrasToolButton = new SidebarButton { Text = "Scan Tool" };
            _extrasToolButton.Clicked += ExtrasToolClickedHandler;
            Children.Add(_extrasToolButton);

            Refresh();
            RefreshIdiomButton();
            RefreshLanguageButton();
        }

        /// <summary>
        /// Each item sets ScaleFactor to its factor; for example, "125%" stores 1.25. After the
        /// sheet's Display call returns, the app restarts at once, without the 300 ms delay the
        /// private StartSplash adds.
        /// </summary>
        private async void FontsizeButtonOnClickedHandler(object sender, EventArgs e)
        {
            Action<float> action = (val) =>
            {
                SelmerelPref.ScaleFactor = val;
            };
            await SelmerelNavigation.Current.CreateActionSheet()
                .SetTitle("scale factor")
                .AddItem("80%", () => action(0.8f))
                .AddItem("100%", () => action(1))
                .AddItem("125%", () => action(1.25f))
                .AddItem("150%", () => action(1.5f))
                .AddItem("175%", () => action(1.75f))
                .AddItem("200%", () => action(2))
                .Display();
            AppNavigation.Current.StartSplash();
        }

        private void ExtrasPlayerClickedHandler(object sender, EventArgs e)
        {
            AppNavigation.Current.StartPlayer();
        }

        private void ExtrasToolClickedHandler(object sender, EventArgs e)
        {
            AppNavigation.Current.StartTool();
        }

        private void LightsFirmwareUpdatePageV2ToggledHandler(object sender, ToggledEventArgs e)
        {
            SelmerelPref.lights_firmware_page_v2 = e.Value;
        }

        /// <summary>
        /// The restart applies the new tile size.
        /// </summary>
        private void SmallTilesToggledHandler(object sender, ToggledEventArgs e)
        {
            GridConfiguration.SetSmallTiles(e.Value);
            StartSplash();
        }

        private void NamePagesToggledHandler(object sender, ToggledEventArgs e)
        {
            SelmerelPref.name_pages = e.Value;
            StartSplash();
        }

        /// <summary>
        /// Stores the preference, then passes the stored value to the native service so the lock
        /// takes effect immediately.
        /// </summary>
        private void LockOrientationToggledHandler(object sender, ToggledEventArgs e)
        {
            SelmerelPref.lock_orientation = e.Value;
            SelmerelContainer.Current.Resolve<INativeService>().SetOrientationLock(SelmerelPref.lock_orientation);
        }

        /// <summary>
        /// Acts only when the touch is released. When CoreService reports that talkback is
        /// required, nothing changes. Otherwise the dialog text is chosen by the current
        /// talkbackplus state, and a Cancel leaves everything unchanged.
        /// </summary>
        private async void TalkbackSwitchTouchActionHandler(object sender, TouchActionEventArgs e)
        {
            if (e.Type != TouchActionType.Released)
            {
                return;
            }
            if (CoreService.Current.TalkbackRequired())
            {
                if (!_talkback.Switch.IsToggled)
                {
                    Debugger.Break();
                }
                return;
            }

            string title = SelmerelPref.talkbackplus
                ? Localization.Current.sidebar_talkback_title_disable
                : Localization.Current.sidebar_talkback_title_enable;
            string message = SelmerelPref.talkbackplus
                ? Localization.Current.sidebar_talkback_message_disable
                : Localization.Current.sidebar_talkback_message_enable;

            bool isConfirm = await SelmerelNavigation.Current.CreateAlert()
              .SetTitle(title)
              .SetMessage(message)
              .DisplayConfirmationOkCancel();

            if (!isConfirm)
            {
                return;
            }

            // On confirmation, all lights are deleted first. Talkback is then set to the opposite
            // of the switch's current state, and the container refreshes its views.
            DataService.Instance.DeleteAllLights();
            CoreService.Current.SetTalkback(!_talkback.Switch.IsToggled);
            _container.RefreshViews();
        }

        /// <summary>
        /// Stores the setting and applies it to the display at once.
        /// </summary>
        private void KeepaliveSwitchToggledHandler(object sender, ToggledEventArgs e)
        {
            SelmerelPref.screen_keepalive = e.Value;
            DeviceDisplay.KeepScreenOn = e.Value;
        }

        /// <summary>
        /// With talkbackplus on, the background update page opens. Otherwise the offline check can
        /// stop the handler before the legacy update page is pushed.
        /// </summary>
        private async void UpdateButtonHandler(object sender, EventArgs e)
        {
            if (SelmerelPref.talkbackplus)
            {
                await SelmerelNavigation.Current.PushAsync(new UpdatePage());
            }
            else
            {
                if (AppModeHelper.CheckForOfflineMode())
                {
                    return;
                }

                await SelmerelNavigation.Current.PushAsync(new LegacyUpdateMainPage());
            }
        }

        /// <summary>
        /// Resets hint tracking and switches to the Menu tab. When a bridge is connected it shows
        /// the Announce hint; otherwise it shows the Connect hint anchored at the hamburger.
        /// </summary>
        private void QuickstartButtonHandler(object sender, EventArgs e)
        {
            HintsTracking.Reset(true);
            SelmerelNavigation.Current.ShowTab((int)TabBar.Menu);

            if (BridgeData.Current.IsConnected)
            {
                SelmerelNavigation.Current.ShowHint(Hint.Announce);
            }
            else
            {
                SelmerelNavigation.Current.ShowHint(Hint.Connect, HintAnchors.Hamburger);
            }
        }

        /// <summary>
        /// Runs only after confirmation. It resets the preferences and both filters, then restarts
        /// with a config whose LoadMode keeps every flag of ALL except LIGHTS. OverwriteMode keeps
        /// its default of ALL.
        /// </summary>
        private async void FactoryResetButtonHandler(object sender, EventArgs e)
        {
            bool isConfirm = await SelmerelNavigation.Current.CreateAlert()
                .SetMessage(AppInfo.ToNext(Localization.Current.sidebar_factory_reset_description))
                .DisplayConfirmationOkCancel();

            if (!isConfirm)
            {
                return;
            }

            SelmerelPref.ResetTodo();
            DataService.Instance.LightFilter.ResetFilter();
            DataService.Instance.TargetFilter.ResetFilter();

            var config = new BackupConfig
            {
                LoadMode = BackupMode.ALL & ~BackupMode.LIGHTS
            };
            StartSplash(config);
        }

        private void BackupAndRestoreButtonHandler(object sender, EventArgs e)
        {
            BackupUI.ShowBackupAndRestorePage();
        }

        /// <summary>
        /// Only a popup result of DONE continues. The bridge is disconnected only while online, and
        /// the container then refreshes its views.
        /// </summary>
        private async void ChangeRegionButtonHandler(object sender, EventArgs e)
        {
            var r = await RadioFreqRegionTools.ShowPopup();
            if (r != PopupResult.DONE)
            {
                return;
            }

            if (SystemInfo.Current.IsOnline)
            {
                BridgeService.Current.Disconnect();
            }
            _container.RefreshViews();
        }

        private async void IdiomButtonClickedHandler(object sender, EventArgs e)
        {
            await SelmerelNavigation.Current.CreateActionSheet()
                .SetTitle("UI")
                .AddCancel()
                .AddItem("Auto", () => SetDeviceIdiom(SelmerelDeviceIdiom.Auto))
                .AddItem("Phone", () => SetDeviceIdiom(SelmerelDeviceIdiom.Phone))
                .AddItem("Tablet", () => SetDeviceIdiom(SelmerelDeviceIdiom.Tablet))
                .Display();
        }

        /// <summary>
        /// Choosing the idiom already stored does nothing, so no restart happens. Any other choice
        /// is stored and triggers a restart.
        /// </summary>
        private void SetDeviceIdiom(SelmerelDeviceIdiom deviceIdiom)
        {
            if (deviceIdiom == SelmerelPref.device_idiom)
            {
                return;
            }

            SelmerelPref.device_idiom = deviceIdiom;
            StartSplash();
        }

        private void RefreshIdiomButton()
        {
            string phoneText = "Phone";
            string tabletText = "Tablet";
            // The default branch covers Auto and any other value, and shows the type the system
            // detects. For example, Auto on a phone gives "UI: Phone (auto)".
            switch (SelmerelPref.device_idiom)
            {
                default:
                    var deviceText = SystemInfo.Current.IsPhone ? phoneText : tabletText;
                    _idiomButton.Text = $"UI: {deviceText} (auto)";
                    break;

                case SelmerelDeviceIdiom.Phone:
                    _idiomButton.Text = $"UI: {phoneText} (manual)";
                    break;

                case SelmerelDeviceIdiom.Tablet:
                    _idiomButton.Text = $"UI: {tabletText} (manual)";
                    break;
            }
        }

        private async void LanguageButtonClickedHandler(object sender, EventArgs e)
        {
            await SelmerelNavigation.Current.CreateActionSheet()
                .SetTitle("Language")
                .AddCancel()
                .AddItem("Auto", () => SetLanguage(""))
                .AddItem("English", () => SetLanguage("en"))
                .AddItem("German", () => SetLanguage("de"))
                .AddItem("French", () => SetLanguage("fr"))
                .AddItem("Spain", () => SetLanguage("es"))
                .AddItem("Russian", () => SetLanguage("ru"))
                .AddItem("Chinese", () => SetLanguage("zh"))
                .AddItem("Japanese", () => SetLanguage("ja"))
                .Display();
        }

        /// <summary>
        /// Choosing the language already stored does nothing. Any other choice is stored and
        /// restarts the app.
        /// </summary>
        private void SetLanguage(string id)
        {
            if (SelmerelPref.last_selected_language == id)
            {
                return;
            }

            SelmerelPref.last_selected_language = id;
            StartSplash();
        }

        private void RefreshLanguageButton()
        {
            // The suffix depends on the stored selection, while the name shown comes from the
            // active Localization ID. A stored "de" gives "Language: German " with no suffix.
            string isAutomatic = string.IsNullOrEmpty(SelmerelPref.last_selected_language) ? " (auto)" : "";

            string langText = "";
            // An ID with no case here leaves the name empty.
            switch (Localization.Current.ID)
            {
                case "en":
                    langText = "English";
                    break;

                case "de":
                    langText = "German";
                    break;

                case "fr":
                    langText = "French";
                    break;

                case "es":
                    langText = "Spain";
                    break;

                case "ru":
                    langText = "Russian";
                    break;

                case "zh":
                    langText = "Chinese";
                    break;

                case "ja":
                    langText = "Japanese";
                    break;
            }
            _languageButton.Text = $"Language: {langText} {isAutomatic}";
        }

        /// <summary>
        /// Acts only on release and only when the bridge is a box. In that case it flips the switch
        /// and writes the new state to both the preference and TapSyncHelper.NoAutoBpm.
        /// </summary>
        private void NoAutoBpmSwitchTouchActionHandler(object sender, TouchActionEventArgs args)
        {
            if (args.Type != TouchActionType.Released)
            {
                return;
            }

            if (!BridgeData.Current.IsBox())
            {
                return;
            }

            _noAutoBpm.Switch.IsToggled = !_noAutoBpm.Switch.IsToggled;

            bool isOn = _noAutoBpm.Switch.IsToggled;
            SelmerelPref.no_auto_bpm = isOn;
            TapSyncHelper.NoAutoBpm = isOn;
        }

        private void SceneDeletesTargetSelectionSwitchToggledHandler(object sender, ToggledEventArgs e)
        {
            SelmerelPref.scene_deletes_target_selection = e.Value;
        }

        /// <summary>
        /// The method is async void, so the calling handler returns at once and the restart follows
        /// after a 300 ms wait. With a null config, the restart carries no backup settings.
        /// </summary>
        private async void StartSplash(BackupConfig config = null)
        {
            await Task.Delay(300);
            AppNavigation.Current.StartSplash(config);
        }

        /// <summary>
        /// Copies the stored state back into the controls: the auto-BPM switch from TapSyncHelper,
        /// and keep-alive, which is also applied to the display. It also sets the talkback switch,
        /// the region label, the update button text and the visibility of the extras buttons.
        /// </summary>
        public void Refresh()
        {
            _noAutoBpm.Switch.IsToggled = TapSyncHelper.NoAutoBpm;

            bool keepAlive = SelmerelPref.screen_keepalive;
            _keepAlive.Switch.IsToggled = keepAlive;
            DeviceDisplay.KeepScreenOn = keepAlive;

            _talkback.Switch.IsToggled = SelmerelPref.talkbackplus;

            _rfRegionButton.Text = Localization.Current.rf_region_popup_title + " (" + RadioFreqRegionTools.GetRegionName(SelmerelPref.sp_rf_region) + ")";
            // The text follows the same talkbackplus test that UpdateButtonHandler uses to choose
            // which page to open.
            _updateButton.Text = SelmerelPref.talkbackplus
                ? Localization.Current.sidebar_lights_background_update
                : Localization.Current.sidebar_update_lights;

            _extrasPlayerButton.IsVisible = SelmerelPref.extras_player;
            _extrasToolButton.IsVisible = SelmerelPref.extras_tool;
        }
    }
}
