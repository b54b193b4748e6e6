/*
 * Hosts the transmit and receive tabs behind a two-button radio header and opens on the mode the
 * caller read from the device. Switching the radio first asks the device to change mode, then
 * shows the new tab. If that request fails or is cancelled, the selection is rolled back. While
 * the popup is visible, a timer started in OnAppearing and stopped in OnDisappearing asks the
 * current tab to refresh every five seconds.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Selmerel.Forms_Impl;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CrmxMainPopup : CrmxBasePopup
    {
        public CrmxMainPopup(bool tx)
        {
            Title = Localization.Current.todo_crmx;

            TextRadioButton txButton = new TextRadioButton { Text = Localization.Current.todo_crmx_tx_mode };
            TextRadioButton rxButton = new TextRadioButton { Text = Localization.Current.todo_crmx_rx_mode };
            
            // Radio values 0 and 1 double as tab indexes for CrmxMainTabContainer, where 0 is the
            // transmit tab and 1 the receive tab.
            _tabRadioGroup = new RadioGroup<int, IRadioButton>()
            {
                Buttons = new Dictionary<int, IRadioButton>
                {
                    {0, txButton},
                    {1, rxButton}
                }
            };

            Grid radioButtonHeader = new Grid 
            {
                ColumnSpacing = SelmerelSizes.Spacing,
                ColumnDefinitions  = new ColumnDefinitionCollection
                {
                    new ColumnDefinition{Width = GridLength.Star},
                    new ColumnDefinition{Width = GridLength.Star}
                }
            };
            radioButtonHeader.Children_Add(txButton, 0, 0);
            radioButtonHeader.Children_Add(rxButton, 1, 0);


            _tabs = new CrmxMainTabContainer(2);


            

            Grid body = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition{Height = GridLength.Auto},
                    new RowDefinition{Height = GridLength.Star}
                }
            };
            body.Children_Add(radioButtonHeader, 0, 0);
            body.Children_Add(_tabs, 0, 1);


            // The initial value is set before ValueChanged is subscribed, so opening the popup
            // shows the tab without sending a mode change to the device.
            _tabRadioGroup.Value = tx ? 0 : 1;
            _tabs.ShowTab(_tabRadioGroup.Value);

            _tabRadioGroup.ValueChanged += TabRadioGroupValueChangedHandler;

            AddButton(Localization.Current.general_done, DoneClicked);

            Content = body;
        }


        private void DoneClicked(object sender, System.EventArgs e)
        {
            PopupResult = PopupResult.Closed;
            Close();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            StartRefreshTimer();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            StopRefreshTimer();
        }



        /// <summary>
        /// Reentrancy guard: while a mode change is in flight, or while the handler restores the
        /// previous radio value, further ValueChanged events are ignored.
        /// </summary>
        private bool _tabChanging;

        private async void TabRadioGroupValueChangedHandler(object sender, ValueChangedEventArgsT<int> e)
        {
            if (_tabChanging)
            {
                //just quit
                return;
            }
            _tabChanging = true;

            int index = e.NewValue;

            bool? result = null;
            if (BridgeData.Current.IsSimulation())
            {
                result = true;
            }
            else
            {
                CancellationTokenSource cts = new CancellationTokenSource();
                SelmerelProgressPopup progress = new SelmerelProgressPopup(cts: cts);
                SelmerelNavigation.Current.ShowPopup(progress);
                string errorMessage = null;
                try
                {
                    // Index 0 requests transmit mode and any other index requests receive mode.
                    bool tx = index == 0;
                    progress.Message = "CRMX_RXTX_MODE_1503...";
                    result = await CrmxCore.RxTxMode_1503(tx, null);
                }
                catch (TaskCanceledException) { }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                }
                finally
                {
                    SelmerelNavigation.Current.ClosePopup(progress);
                }

                if (errorMessage != null)
                {
                    await SelmerelNavigation.Current.DisplayAlert(errorMessage);
                }

                // A null result means the request was cancelled or threw. Setting the radio back
                // fires ValueChanged again, and the still-set guard swallows that event.
                if (result == null)
                {
                    //restore the original value (swap)
                    _tabRadioGroup.Value = index == 0 ? 1 : 0;
                }
            }


            _tabChanging = false;
            // Any non-null result, true or false, counts as success and shows the requested tab.
            // In simulation the tab always switches.
            if (result == null)
            {
                return;
            }

            _tabs.ShowTab(index);
        }

        private void StartRefreshTimer()
        {
            // A due time of 0 fires the first refresh at once, then every 5000 ms on a thread-pool
            // thread.
            _refreshTimer = new Timer(RefreshTimerHandler, null, 0, 5000);
        }

        private void StopRefreshTimer()
        {
            _refreshTimer?.Dispose();
            _refreshTimer = null;
        }

        private Timer _refreshTimer;

        private void RefreshTimerHandler(object state)
        {
            CrmxMainTab tab = _tabs.CurrentTab as CrmxMainTab;
            // The timer runs off the UI thread, so AutoRefresh is posted to the main thread. If
            // the current tab is null or not a CrmxMainTab, the call does nothing.
            Device.BeginInvokeOnMainThread(() =>
            {
                tab?.AutoRefresh();
            });
        }





        private readonly RadioGroup<int, IRadioButton> _tabRadioGroup;
        private readonly CrmxMainTabContainer _tabs;
    }
}
