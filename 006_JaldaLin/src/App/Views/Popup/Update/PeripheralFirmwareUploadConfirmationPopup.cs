/*
 * Asks the user whether to install a peripheral firmware update now or pick a delay. The Install
 * button and the delay combobox both lead to Finish, which records the choice in Result, closes
 * the popup and detaches the combobox.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class PeripheralFirmwareUploadConfirmationPopup : SelmerelPopup
    {
        public PeripheralFirmwareUploadDelayConfirmation Result { get; private set; }

        private readonly PeripheralDelayedUploadCombobox _comboBox;

        public PeripheralFirmwareUploadConfirmationPopup()
        {
            IsModal = true;

            Title = Utils.Esp32OrBox(Localization.Current.box_update_header);

            var label = new SelmerelLabel()
            {
                Text = Utils.Esp32OrBox("SelmerelBox update is ready to install."),
                TextColor = Color.Silver,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
            };

            Content = label;

            var button_ok = AddButton("Install", InstallHandler);
            button_ok.FontSize = SelmerelSizes.Micro;
            button_ok.FontAttributes = FontAttributes.Bold;

            // The combobox starts at Later, and only a change of its value ends the popup through
            // it, so cancelling leaves Result unset.
            _comboBox = new PeripheralDelayedUploadCombobox()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Value = PeripheralFirmwareUploadDelayConfirmation.Later
            };

            _comboBox.ValueChanged += ComboBoxValueChanged;
            AddButtonView(_comboBox);
        }

        private void ComboBoxValueChanged()
        {
            Finish(_comboBox.Value);
        }

        private void InstallHandler(object sender, EventArgs e)
        {
            Finish(PeripheralFirmwareUploadDelayConfirmation.Install);
        }

        /// <summary>
        /// On cancel Finish never runs, so the combobox is detached here instead.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();

            if (PopupResult == PopupResult.Cancel)
            {
                UIUtils.RemoveFromParent(_comboBox);
            }
        }

        void Finish(PeripheralFirmwareUploadDelayConfirmation result)
        {
            // A None choice is ignored and leaves the popup open.
            if (result == PeripheralFirmwareUploadDelayConfirmation.None)
            {
                return;
            }

            Result = result;

            this.Close();

            // The combobox is detached after Close, so it is removed from this popup's button area
            // whichever way Finish was reached.
            UIUtils.RemoveFromParent(_comboBox);
        }
    }
}
