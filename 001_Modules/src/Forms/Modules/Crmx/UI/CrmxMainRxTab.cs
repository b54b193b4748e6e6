/*
 * Receive-mode tab that shows the radio state, universe colour and universe name, plus buttons to
 * link by key or to unlink. While visible it registers itself as the status listener. Device info
 * responses and the parent popup's timer both end in RefreshFromStatus. That method redraws the
 * state label from cached status, then reads the name and colour from the device.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Selmerel.Forms_Impl;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CrmxMainRxTab : CrmxMainTab, ICrmxStatusListener
    {
        private const string TAG = "Crmx/CrmxMainRxTab";

        public CrmxMainRxTab()
        {
            Logger.Info(TAG);
            ElementGrid eg = new ElementGrid(10, 4, 5)
            {
                Padding = SelmerelSizes.Spacing
            };

            int row = 0;

            eg.AddElementControls(row++, new CrmxDoubleLabel { Title = Localization.Current.todo_crmx_status }, _state = new CrmxRxStateLabel());

            eg.AddElementControls(row++, new CrmxDoubleLabel { Title = Localization.Current.todo_crmx_universe_color }, _universeColor = new Xamarin.Forms.Frame
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HasShadow = false,
                Padding = 0,
                WidthRequest = 50,
                HeightRequest = 25,
                CornerRadius = 0,
                BorderColor = Color.White,
                BackgroundColor = Color.Black
            });

            eg.AddElementControls(row++, new CrmxDoubleLabel { Title = Localization.Current.todo_crmx_universe_name }, _universeName = new CrmxValueLabel { TextColor = Color.White });

            // The lights factory returns null, so linking from this tab builds the key payload for
            // no specific lights and sends no uuid list.
            View button = CrmxNavigation.CreateButton_LinkWithKeyCommand141_1510(() => null);

            eg.AddElementControls(row++, button);


            TextButton unlinkFromTransmitter = new TextButton { Text = Localization.Current.todo_crmx_unlink_from_transmitter };
            unlinkFromTransmitter.Clicked += UnlinkFromTransmitterClickedHandler;
            eg.AddElementControls(row++, unlinkFromTransmitter);
            Content = eg;
        }

        public override async void OnAppearing()
        {
            Logger.Info(TAG);
            base.OnAppearing();

            try
            {
                // This tab receives OnInfoResponse_127 calls while it is the assigned listener;
                // OnDisappearing clears the assignment.
                CrmxTools.StatusListener = this;
            }
            catch (Exception ex)
            {
                Logger.Error(TAG, ex);
            }
            
        }

        public override void OnDisappearing()
        {
            Logger.Info(TAG);
            base.OnDisappearing();
            CrmxTools.StatusListener = null;
        }

        public override void AutoRefresh()
        {
            Logger.Info(TAG);
            RefreshFromStatus();
        }

        private async void UnlinkFromTransmitterClickedHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG);
            if (!await SelmerelNavigation.Current.DisplayConfirmationAlert())
            {
                return;
            }
            CrmxCore.Linking_1504(false);
        }

        public void OnInfoResponse_127(bool changed)
        {
            Logger.Info(TAG, $"changed:{changed}");
            // Responses that report no change skip the refresh. Changed ones are posted to the
            // main thread, where RefreshFromStatus updates the labels.
            if (!changed)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(RefreshFromStatus);
        }

        private async void RefreshFromStatus()
        {
            Logger.Info(TAG);
            try
            {
                // Cancels any earlier refresh still awaiting the device before starting this one.
                // A cancelled call ends in the TaskCanceledException handler and leaves the labels
                // untouched.
                _refreshCts?.Cancel();
                _refreshCts = new CancellationTokenSource();

                CoreCrmxStatus status = CoreService.Current.Status.Crmx;
                _state.Refresh(status);

                string name = await CrmxCore.UniverseName_1501(null, _refreshCts);
                int color = await CrmxCore.UniverseColor_1502(null, _refreshCts);
                _universeName.Text = name ?? "---";
                // The colour int is formatted as at least six uppercase hex digits: 16744448 gives
                // FF8000, and 255 gives 0000FF.
                _universeColor.BackgroundColor = Color.FromHex($"{color:X6}");
                // Clearing the source after success keeps the next refresh from cancelling a
                // source that has already finished.
                _refreshCts = null;
            }
            catch (TaskCanceledException) { }
            catch (Exception ex)
            {
                Logger.Error(TAG, ex);
            }
        }



        private readonly CrmxRxStateLabel _state;
        private readonly Frame _universeColor;
        private readonly CrmxValueLabel _universeName;

        private CancellationTokenSource _refreshCts;
    }
}
