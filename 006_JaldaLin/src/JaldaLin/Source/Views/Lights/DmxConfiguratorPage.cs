/*
 * Shows a page of DMX setting controls for a chosen light model, backed by a DmxController that
 * holds the values, and lets the user send that configuration. The constructor builds the rows,
 * then wires the controller and loads saved preferences. Leaving the page stops any send and
 * writes the controller's values back to preferences. Send calls DmxConfigSender once and keeps
 * the page locked in a sending state for 30 seconds or until Done is pressed, then stops
 * transmission. Changing the address while sending ends the current send and starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class DmxConfiguratorPage : SelmerelPage
    {
        public DmxConfiguratorPage() : base(true)
        {
            Title = Localization.Current.sidebar_dmx_configurator;

            _stack = new StackLayout
            {
                Padding = 10
            };
            _elementGrid = new ElementGrid(200);

            _stack.Children.Add(_elementGrid);
            // CreateControls must run first, because InitControls hands the created controls to
            // DmxController and loads values into them.
            CreateControls();

            InitControls();
            
            Content = _stack;
        }

        private void CreateControls()
        {
            // Rows are numbered in the order they are added: model 0, pixels 1, strobe 2, address
            // 3, table 4, search 5, input 6, failure 7, dimmer curve 8, AC failure 9, send button
            // 10, send label 11, footprints 12.
            var index = 0;
            
            _modelsLabel = CreateLabel(Localization.Current.dmx_settings_pixel_type);
            _models = new DmxModelComboBox();
            _elementGrid.AddElementControls(index++, _modelsLabel, _models);

            _pixelsIndex = index++;
            _pixelsLabel = CreateLabel(Localization.Current.dmx_settings_pixels_title);
            _pixelsControl = new DmxPixelsControl();
            _elementGrid.AddElementControls(_pixelsIndex, _pixelsLabel, _pixelsControl);

            _strobeIndex = index++;
            _strobeLabel = CreateLabel(Localization.Current.dmx_settings_strobes_title);
            _strobeControl = new DmxStrobeControl();
            _elementGrid.AddElementControls(_strobeIndex, _strobeLabel, _strobeControl);

            // The address row is remembered so that the sending toast can be placed in that row's
            // second column.
            var addressIndex = index++;
            _addressLabel = CreateLabel(Localization.Current.dmx_settings_start_from_title);
            _addressControl = new DmxAddressControl();
            _elementGrid.AddElementControls(addressIndex, _addressLabel, _addressControl);

            _tableLabel = CreateLabel(Localization.Current.dmx_settings_pixel_order_title);
            _table = new DmxTableComboBox();
            _elementGrid.AddElementControls(index++, _tableLabel, _table);
            
            // The lambda reads _controller only when the button is clicked, so it works even
            // though the controller is created later in InitControls.
            _search = new DmxSearchButton(() => _controller.SearchProfile());
            // An empty label keeps the button in the control column like the other rows.
            _elementGrid.AddElementControls(index++, CreateLabel(""), _search);
            
            _inputSelectLabel = CreateLabel(Localization.Current.dmx_settings_input_source_title);
            _inputSelect = new DmxInputSelectComboBox();
            _elementGrid.AddElementControls(index++, _inputSelectLabel, _inputSelect);
            
            _failureLabel = CreateLabel(Localization.Current.dmx_settings_on_failure_title);
            _failure = new DmxFailureComboBox();
            _elementGrid.AddElementControls(index++, _failureLabel, _failure);
            
            _dimmerCurveLabel = CreateLabel(Localization.Current.dmx_channel_dimmer_curve);
            _dimmerCurve = new DmxDimmerCurveComboBox();
            _elementGrid.AddElementControls(index++, _dimmerCurveLabel, _dimmerCurve);
            
            _acFailureLabel = CreateLabel(Localization.Current.dmx_settings_ac_failure_title);
            _acFailure = new DmxAcFailureComboBox();
            _elementGrid.AddElementControls(index++, _acFailureLabel, _acFailure);

            // This placeholder text is replaced when InitControls sets IsSending to false.
            _sendButton = new TextButton
            {
                Text = "- - -",
            };
            _elementGrid.AddElementControls(index++, _sendButton);

            _sendLabel = new SelmerelLabel
            {
                TextColor = Color.White,
                HeightRequest = App.Sizes.RelativeSize * 0.18,
            };
            _elementGrid.AddElementControls(index++, _sendLabel);
            
            _footprintLabel = new SelmerelLabel
            {
                Margin = 12,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Silver,
                FontSize = Device.Idiom == TargetIdiom.Phone ? 14 : 18,
            };
            // Added directly, not through AddElementControls, so that it can span both columns and
            // size to its text. RowDefinitions[index] must already exist here.
            _elementGrid.Children.Add(_footprintLabel, 0, index);
            _elementGrid.RowDefinitions[index].Height = GridLength.Auto;
            Grid.SetColumnSpan(_footprintLabel, 2);
            
            // The toast sits in the address row, pushed down by one standard height, and is shown
            // only while sending.
            _sendingToast = new Frame
            {
                BackgroundColor = Color.FromUint(0xDDAAAAAA),
                VerticalOptions = LayoutOptions.End,
                TranslationY = App.Sizes.StandardHeight,
                Margin = new Thickness(20, 0),
                Content = new SelmerelLabel
                {
                    Text = Localization.Current.dmx_settings_send_wait_message,
                    TextColor = Color.White,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                },
            };
            _elementGrid.Children.Add(_sendingToast, 1, addressIndex);
        }

        private DoubleLabel CreateLabel(string text)
        {
            return new DoubleLabel { Text = text, TextColor = Color.White };
        }

        private void InitControls()
        {
            _models.Data = DmxModelRepository.GetModelData();
            _models.NoSelectableValue = -1;
            // Subscribed after Data is set. Load sets the model value later and calls
            // OnModelChanged itself.
            _models.ValueChanged += ModelChangedCommandHandler;
            
            _controller = new DmxController(_strobeControl, _addressControl, _table, _search, _inputSelect, _failure, _acFailure, _elementGrid,
                (_dimmerCurve, _dimmerCurveLabel), (_pixelsControl, _pixelsLabel, _pixelsIndex));
            // Starts as true. Load replaces it with the selected model's talkback flag through
            // OnModelChanged.
            _controller.AX = true;
            // Any address change during a send restarts the send, so that the new address goes
            // out.
            _controller.AddressChanged += _ => RestartSendIfNeeded();
            _controller.FootprintsChanged += ControllerFootprintsChangedHandler;

            _sendButton.Clicked += SendButtonClickedHandler;

            Load();
            // Sets the initial enabled states, the button text and description, and hides the
            // toast.
            IsSending = false;
        }

        protected override void OnDisappearing()
        {
            // Cancels a running send. The send's continuation stops transmission asynchronously,
            // and Save also stops it at once.
            StopSend();
            Save();
            
            base.OnDisappearing();
        }
        
        private void ControllerFootprintsChangedHandler(List<string> footprints)
        {
            _footprintLabel.Text = string.Join("\n\n", footprints);
        }

        private bool IsSending
        {
            get => _isSending;
            // Locks every setting while sending. The address entry is made input-transparent and
            // dimmed to 0.7 rather than disabled, and the pixels control copies that opacity. The
            // search and send buttons stay usable.
            set
            {
                _isSending = value;
                _models.IsEnabled = !_isSending;
                _inputSelect.IsEnabled = !_isSending;
                _failure.IsEnabled = !_isSending;
                _table.IsEnabled = !_isSending;
                _addressControl.AddressEntry.InputTransparent = _isSending;
                _addressControl.AddressEntry.Opacity = _isSending ? 0.7 : 1.0;
                _strobeControl.IsSending = _isSending;
                _dimmerCurve.IsEnabled = !_isSending;
                _acFailure.IsEnabled = !_isSending;
                _strobeControl.IsEnabled = !_isSending;
                _pixelsControl.IsEnabled = !_isSending;
                _pixelsControl.Opacity = _addressControl.AddressEntry.Opacity;
                _sendButton.Text = _isSending ? Localization.Current.general_done : Localization.Current.general_send;
                _sendLabel.Text = _isSending ? Localization.Current.dmx_settings_done_description : Localization.Current.dmx_settings_send_description;
                _sendingToast.IsVisible = _isSending;
            }
        }
 
        private void SendButtonClickedHandler(object sender, EventArgs e)
        {
            if (IsSending)
            {
                StopSend();
            }
            else
            {
                StartSend();
            }
        }

        /// <summary>
        /// Does nothing unless a send is running. Otherwise it flags a restart and cancels, and the
        /// send continuation sees the flag and calls StartSend again.
        /// </summary>
        private void RestartSendIfNeeded()
        {
            if (!IsSending)
            {
                return;
            }

            _sendRestarting = true;
            StopSend();
        }
        
        /// <summary>
        /// Only cancels; IsSending is cleared later by the send continuation. Nulling the field
        /// makes a second call do nothing.
        /// </summary>
        private void StopSend()
        {
            _sendTcs?.Cancel();
            _sendTcs = null;
        }

        private void StartSendConfig()
        {
            DmxConfigSender.SendConfig(_controller.Address, _controller.Pixels, _controller.Table,
                _controller.Strobe, _controller.Failure, _controller.AcFailure, _controller.InputSelect, _controller.Dimmer);
        }
        
        private void StopSendConfig()
        {
            App.Current.Service.StopTransmit(true, 0);
        }

        /// <summary>
        /// Sends the configuration once, then waits through 30 one-second delays, so the sending
        /// state lasts about 30 seconds. Cancelling makes the pending Task.Delay throw, which ends
        /// the task early.
        /// </summary>
        private void StartSend()
        {
            IsSending = true;
            _sendTcs = new CancellationTokenSource();
            Task.Run(async () =>
            {
                StartSendConfig();
                for (int i = 0; i < 30; ++i)
                {
                    await Task.Delay(1000, _sendTcs.Token);
                }
            }, _sendTcs.Token)
            .ContinueWith(_ => {
                // ContinueWith has no options, so this runs whether the task finished, was
                // cancelled or faulted, and transmission is stopped in each case.
                StopSendConfig();
                // UI changes and a restart are marshalled to the main thread. A restart clears the
                // flag first, so the next send ends normally.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (_sendRestarting)
                    {
                        _sendRestarting = false;
                        StartSend();
                    }
                    else
                    {
                        IsSending = false;
                    }
                });
            });
        }

        private void Load()
        {
            // The model is applied first, so the controller has the model's pixel counts, talkback
            // flag and input sources before the saved values are passed in.
            _models.Value = SelmerelPref.DmxLightModel;
            OnModelChanged();

            _controller.UpdateDmxData(
                SelmerelPref.DmxAddress,
                SelmerelPref.DmxPixels,
                SelmerelPref.DmxStrobe,
                SelmerelPref.DmxTable,
                SelmerelPref.DmxInputSelect,
                SelmerelPref.DmxFailure,
                SelmerelPref.DmxDimmerCurve,
                SelmerelPref.DmxAcFailure
            );
        }
      
        private void ModelChangedCommandHandler()
        {
            OnModelChanged();
            // Only user changes revalidate the current profile against the new model; Load does
            // not.
            _controller.ValidateProfile();
        }

        private void OnModelChanged()
        {
            var selectedModel = _models.Data[_models.Value];
            _controller.SetPixelsCount(selectedModel.PixelCountQuarter, selectedModel.PixelCountHalf, selectedModel.PixelCountAll);
            _controller.AX = selectedModel.HasTalkback;
            // Id 8 sets IsTitan, and every other model clears it.
            _controller.IsTitan = selectedModel.Id == 8;
            _controller.UpdateInputSource(selectedModel.HasXLR, selectedModel.HasTalkback);
        }
        
        private void Save()
        {
            App.Current.Service.StopTransmit(true, 0);

            SelmerelPref.DmxLightModel = _models.Value;
            SelmerelPref.DmxAddress = _controller.Address;
            SelmerelPref.DmxTable = _controller.Table;
            SelmerelPref.DmxInputSelect = _controller.InputSelect;
            SelmerelPref.DmxFailure = _controller.Failure;
            SelmerelPref.DmxDimmerCurve = _controller.Dimmer;
            SelmerelPref.DmxAcFailure = _controller.AcFailure;

            SelmerelPref.DmxPixels = _controller.Pixels;
            SelmerelPref.DmxStrobe = _controller.Strobe;
        }

        private readonly StackLayout _stack;
        private readonly ElementGrid _elementGrid;

        private DoubleLabel _modelsLabel;
        private DmxModelComboBox _models;
        
        private DoubleLabel _pixelsLabel;
        private DmxPixelsControl _pixelsControl;
        
        private DoubleLabel _strobeLabel;
        private DmxStrobeControl _strobeControl;
        
        private DoubleLabel _addressLabel;
        private DmxAddressControl _addressControl;
        
        private DoubleLabel _tableLabel;
        private DmxTableComboBox _table;

        private DmxSearchButton _search;
        
        private DoubleLabel _inputSelectLabel;
        private DmxInputSelectComboBox _inputSelect;
        
        private DoubleLabel _failureLabel;
        private DmxFailureComboBox _failure;

        private DoubleLabel _dimmerCurveLabel;
        private DmxDimmerCurveComboBox _dimmerCurve;
        
        private DoubleLabel _acFailureLabel;
        private DmxAcFailureComboBox _acFailure;

        private TextButton _sendButton;
        private Label _sendLabel;

        private DmxController _controller;
        
        private int _pixelsIndex;
        private int _strobeIndex;

        private Label _footprintLabel;
        private View _sendingToast;

        private bool _isSending;
        /// <summary>
        /// Token source of the running send. It is null when no send is running or after StopSend.
        /// </summary>
        private CancellationTokenSource _sendTcs;
        /// <summary>
        /// Set by RestartSendIfNeeded and consumed by the send continuation, which then starts a
        /// new send instead of leaving the sending state.
        /// </summary>
        private bool _sendRestarting;
    }
}
