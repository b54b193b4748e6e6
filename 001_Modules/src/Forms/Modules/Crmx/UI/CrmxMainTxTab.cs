/*
 * Transmit-mode tab that edits the universe name on the device and shows whether DMX input is
 * present. It also opens the link, unlink, coexistence and DMX tester flows through
 * CrmxNavigation. On appearing it waits briefly, reads the universe name and forces a DMX refresh.
 * After that, the parent popup's timer calls AutoRefresh, which redraws the label only when the
 * cached DMX flag differs from the device status.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CrmxMainTxTab : CrmxMainTab
    {
        private const string TAG = "Crmx/CrmxMainTxTab";

        /// <summary>
        /// Holds the last DmxPresent value drawn on screen. It is compared against live status so
        /// that unchanged values skip a redraw.
        /// </summary>
        private class Status
        {
            public bool DmxPresent;
        }
        public CrmxMainTxTab()
        {
            Logger.Info(TAG);
            
            _status = new Status();
            
            _elementGrid = new ElementGrid(20, 4, 5)
            {
                Padding = SelmerelSizes.Spacing
            };

            int index = 0;

            {
                _elementGrid.AddElementControls(index++, new CrmxDoubleLabel { Title = Localization.Current.todo_crmx_universe_name }, _universeNameEntry = new SelmerelEntry());
                _universeNameEntry.Unfocused += (a, b) =>
                {
                    // _universeName holds the last name confirmed by the device, so leaving the
                    // field without an edit sends nothing. The returned task is not awaited.
                    if (!string.Equals(_universeNameEntry.Text, _universeName))
                    {
                        UniverseName(_universeNameEntry.Text);
                    }
                };
            }

            {
                _elementGrid.AddElementControls(index++, new CrmxDoubleLabel { Title = Localization.Current.todo_crmx_receiving_dmx }, _receivingDmx = new CrmxValueLabel());
            }

            {
                double heightRequest = SelmerelSizes.StandardHeight * 2; //wide
                Grid button = new Grid
                {
                    BackgroundColor = SelmerelColors.GrayColor,
                    HeightRequest = heightRequest
                };

                Image image = new Image
                {
                    Source = ResourceHelper.GetImageSource("crmx_link_button.png"),
                    InputTransparent = true,
                    Margin = 8,
                    HorizontalOptions = LayoutOptions.Start
                };

                TextButton text = new TextButton { Text = Localization.Current.todo_crmx_link_with_lights };
                text.Clicked += LinkWithLightsClickedHandler;

                // Text and image share one grid cell. The image is added second so it draws on
                // top, and InputTransparent lets taps fall through to the text button.
                button.Children_Add(text, 0, 0);
                button.Children_Add(image, 0, 0);
                _elementGrid.AddElementControls(index++, button);
            }

            {
                TextButton unlinkAllLights = new TextButton { Text = Localization.Current.todo_crmx_unlink_all_lights };
                unlinkAllLights.Clicked += UnlinkAllLightsClickedHandler;
                _elementGrid.AddElementControls(index++, unlinkAllLights);

                TextButton coexistenceSettings = new TextButton { Text = Localization.Current.todo_crmx_coexistence_settings };
                coexistenceSettings.Clicked += CoexistenceSettingsClickedHandler;
                _elementGrid.AddElementControls(index++, coexistenceSettings);

                TextButton testDmx = new TextButton { Text = Localization.Current.todo_crmx_dmx_tester };
                testDmx.Clicked += DmxTesterClickedHandler;
                _elementGrid.AddElementControls(index++, testDmx);
            }


            Content = _elementGrid;
        }

        public override async void OnAppearing()
        {
            Logger.Info(TAG);
            base.OnAppearing();
            await Task.Delay(300); //wait until the transform power efficiency effects are over because transform accidentally sets the status receiving_dmx

            //name refresh
            await UniverseName(null);

            // Forced so the DMX label is drawn on first appearance, even when the cached flag,
            // false by default, already matches the status.
            RefreshEx(true);
        }

        public override void AutoRefresh()
        {
            Logger.Info(TAG);
            RefreshEx();
        }

        private void RefreshEx(bool forced = false)
        {
            Logger.Info(TAG, $"forced:{forced}");
            CoreCrmxStatus status = CoreService.Current.Status.Crmx;


            // Example: if the cache is false and the status is true, the label is redrawn and true
            // is stored. A later tick with the status still true does nothing.
            if (forced || _status.DmxPresent != status.DmxPresent)
            {
                _status.DmxPresent = status.DmxPresent;
                UpdateFromStatus_DmxPresent();
            }
        }


        private void UpdateFromStatus_DmxPresent()
        {
            Logger.Info(TAG);
            _receivingDmx.Text = _status.DmxPresent ? Localization.Current.general_yes : Localization.Current.general_no;
            _receivingDmx.TextColor = _status.DmxPresent ? Color.Chartreuse : Color.Red;
        }

        private void LinkWithLightsClickedHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG);
            CrmxNavigation.LinkWithLights();
        }

        private void UnlinkAllLightsClickedHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG);
            CrmxNavigation.UnlinkAllLights();
        }

        private void CoexistenceSettingsClickedHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG);
            CrmxNavigation.CoexistenceSettings();
        }

        private void DmxTesterClickedHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG);
            CrmxNavigation.DmxTester();
        }


        /// <summary>
        /// Sends or reads the universe name behind a cancellable progress popup. On a non-null
        /// reply it stores the name both as the confirmed name and in the entry. Cancellation or an
        /// error leaves both unchanged, after showing any error message.
        /// </summary>
        private async Task UniverseName(string name)
        {
            if (BridgeData.Current.IsSimulation())
            {
                // Simulation skips the device and pins the name to a fixed value.
                _universeNameEntry.Text = _universeName = "simulation";
                return;
            }

            CancellationTokenSource cts = new CancellationTokenSource();
            var progress = new SelmerelProgressPopup(cts: cts);
            SelmerelNavigation.Current.ShowPopup(progress);
            string result = null;
            string errorMessage = null;
            try
            {
                progress.Message = "CRMX_UNIVERSE_NAME_1501";
                result = await CrmxCore.UniverseName_1501(name, null);
            }
            catch (TaskCanceledException) { }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
            finally
            {
                // The progress popup is closed in finally, so it also goes away on cancellation or
                // error before any alert appears.
                SelmerelNavigation.Current.ClosePopup(progress);
            }

            if (errorMessage != null)
            {
                await SelmerelNavigation.Current.DisplayAlert(errorMessage);
            }

            // A null reply, whether from cancellation, an error or the device, keeps the typed
            // text. Because _universeName is not updated, the next unfocus sends the name again.
            if (result == null)
            {
                return;
            }

            _universeNameEntry.Text = _universeName = result;
        }

        private async void ResetToDefaultClickedHandler(object sender, EventArgs e)
        {
            if (!await SelmerelNavigation.Current.DisplayConfirmationAlert())
            {
                return;
            }

            CrmxCore.ResetSettings_1509();
        }


        private ElementGrid _elementGrid;
        private readonly CrmxValueLabel _receivingDmx;
        private string _universeName;
        private readonly SelmerelEntry _universeNameEntry;

        private readonly Status _status;
    }
}
