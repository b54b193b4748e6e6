/*
 * Shows a modal prompt offering to install a bridge firmware update now or postpone it, and leaves
 * the choice in Result for the caller to read once the popup has closed. The Install button and
 * the delay combobox both feed Finish, which stores the choice and closes the popup, so Result
 * keeps its default value until one of them fires.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class BridgeUpdateConfirmationPopup : SelmerelPopup
    {
        private readonly BridgeUpdateDelayCombobox _comboBox;
        
        public BridgeUpdateDelay Result { get; private set; }

        public BridgeUpdateConfirmationPopup()
        {
            IsModal = true;
            Title = Localization.Current.bridge_update_header;
            SelmerelLabel label = new SelmerelLabel
            {
                Text = Localization.Current.todo_bluetoothbridge_update_ready,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Content = label;
            Button button = AddButton("Install", InstallHandler);
            button.FontSize = SelmerelSizes.Micro;
            button.FontAttributes = FontAttributes.Bold;
            _comboBox = new BridgeUpdateDelayCombobox()
            {
                HorizontalOptions = LayoutOptions.Fill,
                Value = BridgeUpdateDelay.Later,
            };
            _comboBox.ValueChanged += ComboBoxValueChanged;
            AddButtonView(_comboBox);
        }

        private void ComboBoxValueChanged()
        {
            Finish(_comboBox.Value);
        }

        private void InstallHandler(object sender, System.EventArgs e)
        {
            Finish(BridgeUpdateDelay.Install);
        }
        
        /// <summary>
        /// NONE is ignored, so that value neither records a result nor closes the popup; any other
        /// value ends the dialog.
        /// </summary>
        private void Finish(BridgeUpdateDelay result)
        {
            if (result == BridgeUpdateDelay.NONE)
            {
                return;
            }
            Result = result;
            Close();
        }
    }
}
