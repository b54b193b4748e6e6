using System;
using System.Threading.Tasks;
using Selmerel;
using Xamarin.Essentials;
using Xamarin.Forms;
using ScanView = Selmerel.ScanTool.ScanView;

namespace JaldaLin.Pages
{
    public class OnBoardLightsPage : SelmerelPage
    {
        readonly Grid _grid;

        readonly MasterPinEntry _oldMasterPin;
        readonly MasterPinEntry _newMasterPin;
        readonly MasterPinEntry _newMasterPinConfirm;
        readonly SelmerelLabel _nameLabel;
        readonly LightNameEntry _name;
        readonly SwitchButton _scanBarcode;
        readonly SwitchButton _scanPrefix;
        readonly TextButton _sendButton;
        readonly SelmerelLabel _info;

        ScanView? _scan;
        bool _isSending;

        readonly SendThrottler _throttler;
        int _elementIndex;

        public OnBoardLightsPage() {
            Title = Localization.Current.todo_onboard_lights;

            _grid = new Grid();
            _grid.RowSpacing = 10;
            _grid.Margin = new Thickness(10, 5);

            
            for (int i = 0; i < 14; i++)
                _grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            

            int? typeIndex = null;

            AddElement(Localization.Current.todo_old_masterpin);
            _oldMasterPin = new MasterPinEntry(typeIndex);
            _oldMasterPin.TextChanged += PinTextChangedHandler;
            _oldMasterPin.Unfocused += PinUnfocusedHandler;
            AddElement(_oldMasterPin);

            AddElement(Localization.Current.todo_new_masterpin);
            _newMasterPin = new MasterPinEntry(typeIndex);
            _newMasterPin.TextChanged += PinTextChangedHandler;
            _newMasterPin.Unfocused += PinUnfocusedHandler;
            AddElement(_newMasterPin);

            AddElement(Localization.Current.todo_confirm_new_masterpin);
            _newMasterPinConfirm = new MasterPinEntry(typeIndex);
            _newMasterPinConfirm.TextChanged += PinTextChangedHandler;
            _newMasterPinConfirm.Unfocused += PinUnfocusedHandler;
            AddElement(_newMasterPinConfirm);

            _nameLabel = AddElement("- - -");
            _name = new LightNameEntry();
            _name.TextChanged += NameTextChangedHandler;
            AddElement(_name);

            AddElement(Localization.Current.todo_scan_barcode);
            _scanBarcode = new SwitchButton();
            _scanBarcode.Toggled += ScanBarcodeToggledHandler;
            AddElement(_scanBarcode);

            AddElement(Localization.Current.todo_barcode);
            _scanPrefix = new SwitchButton(Localization.Current.todo_prefix, Localization.Current.todo_suffix);
            _scanPrefix.Toggled += ScanPrefixToggledHandler;
            AddElement(_scanPrefix);
            
            
            _sendButton = new TextButton();
            _sendButton.Clicked += SendButtonClickedHandler;
            AddElement(_sendButton);
            
            _info = new SelmerelLabel();
            AddElement(_info);

            SetScrollContent(_grid);

            _throttler = new SendThrottler(this);
        }


        protected override void OnAppearing() {
            base.OnAppearing();
            
            UpdateView();
            Resend();
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            
            StopScan();

            if (_isSending) Stop();
        }
        
        
        SelmerelLabel AddElement(string text) {
            var label = new SelmerelLabel {
                Text = text,
                Margin = new Thickness(0, 10, 0, 0)
            };
            AddElement(label);
            return label;
        }

        void AddElement(View view) {
            _grid.Children.Add(view, 0, _elementIndex++);
        }


        void PinTextChangedHandler(object? sender, TextChangedEventArgs e) {
            UpdateView();
        }

        void PinUnfocusedHandler(object? sender, FocusEventArgs e) {
            UpdateView();
        }


        bool IsScanning => _isSending && _scanBarcode.IsToggled;

        void ScanBarcodeToggledHandler(object? sender, EventArgs e) {
            UpdateView();
        }

        void ScanPrefixToggledHandler(object? sender, EventArgs e) {
            UpdateView();

            if (IsScanning && !string.IsNullOrEmpty(_lastBarcode)) {
                SetBarcode(_lastBarcode!);
            }
            
            Resend();
        }

        void NameTextChangedHandler(object? sender, TextChangedEventArgs e) {
            Resend();
        }

        void SendButtonClickedHandler(object? sender, EventArgs e) {
            _isSending = !_isSending;

            UpdateView();
            
            if (_isSending)
                Send();
            else
                Stop();
        }
        
        void UpdateView() {
            if (IsScanning)
                StartScan();
            else
                StopScan();

            var enabled = !string.IsNullOrEmpty(_oldMasterPin.Text) && 
                          !string.IsNullOrEmpty(_newMasterPin.Text) &&
                          !string.IsNullOrEmpty(_newMasterPinConfirm.Text);

            if (enabled) {
                enabled = _newMasterPin.Text!.Equals(_newMasterPinConfirm.Text);
            }

            _sendButton.IsEnabled = enabled;
            _newMasterPin.IsEnabled = _newMasterPinConfirm.IsEnabled = _oldMasterPin.IsEnabled = !_isSending;

            _nameLabel.Text =  _isSending ? Localization.Current.todo_name_currently_sent! : Localization.Current.todo_set_and_lock_name!;
            _sendButton.Text = _isSending ? Localization.Current.general_done! : Localization.Current.general_send!;
            _info.Text = _isSending ? $"{Localization.Current.dmx_settings_sending_2}\n{Localization.Current.dmx_settings_sending_2}" : Localization.Current.dmx_settings_send_instuction;
        }
        
        
        async void StartScan() {
            if (_scan != null) return;

            var status = await CheckAndRequestCameraPermission();
            if (status != PermissionStatus.Granted) {
                await SelmerelNavigation.Current.DisplayAlert("Camera access is not granted");
                return;
            }
           
            _scan = new ScanView();
            _scan.Scanned += ScanScannedHandler;
            _grid.Children.Add(_scan, 0, 0);
            Grid.SetRowSpan(_scan, 6);
        }

        void StopScan() {
            if (_scan == null) return;

            _grid.Children.Remove(_scan);
            _scan.Dispose();
            _scan = null;
        }
        
        async Task<PermissionStatus> CheckAndRequestCameraPermission() {
            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
            if (status == PermissionStatus.Granted)
                return status;

            if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
                return status;

            status = await Permissions.RequestAsync<Permissions.Camera>();
            return status;
        }
        
        void ScanScannedHandler(string barcode) {
            Beeper.Beep();
            
            SetBarcode(barcode);
        }

        string? _lastBarcode;
        
        void SetBarcode(string barcode) {
            try {
                barcode = System.Text.RegularExpressions.Regex.Replace(barcode, "[^\x1F-\x7F]", string.Empty);
                
                var name = _name.Text;
                if (!string.IsNullOrEmpty(_lastBarcode))
                    name = name.Replace(_lastBarcode!, "").Trim();
                name = _scanPrefix.IsToggled ? $"{name} {barcode}" : $"{barcode} {name}";
                name = name.Trim();
                
                if (name.Length > _name.MaxLength) {
                    if (_scanPrefix.IsToggled)
                        name = name.Substring(0, _name.MaxLength);
                    else
                        name = name.Substring(name.Length - _name.MaxLength, _name.MaxLength);
                }

                _name.Text = name;
                
                _lastBarcode = barcode;
                Resend();
            }
            catch (Exception) {
#if DEBUG
                System.Diagnostics.Debugger.Break();
#endif
            }
        }

        void Resend() {
            if (_isSending) Send();
        }

        void Send() {
            _throttler.Send();
        }

        void SendThrottled() {
            var masterPin = _oldMasterPin.Value;
            var newMasterPin = _newMasterPin.Value;
            var name = _name.Text ?? "";
            if (!masterPin.HasValue || !newMasterPin.HasValue) return;
            
            OnBoardLightsHelper.Send(masterPin.Value, newMasterPin.Value, name);
        }
        
        void Stop() {
            _throttler.Stop();
            
            OnBoardLightsHelper.Stop();
        }
        
        
        class SendThrottler : GenericThrottler
        {
            readonly OnBoardLightsPage _parent;

            public SendThrottler(OnBoardLightsPage parent) : base(300) {
                _parent = parent;
            }

            public void Send() {
                QueueSend();
            }
            
            protected override void OnSend() {
                _parent.SendThrottled();
            }
        }
    }
}
