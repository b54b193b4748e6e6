/*
 * Asks the user to put the light into update mode while the legacy updater sends its magic packet.
 * The prompt is chosen by the product's update instruction. On appearing, the page checks that the
 * loaded update context is valid, then starts the magic packet and a two-minute animation timer.
 * If the user has not pressed Next when the timer ends, the timer moves on to
 * LegacyUpdateProgressPage by itself. Leaving the page in any way aborts the timer.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Diagnostics;

namespace JaldaLin
{
    public class LegacyUpdateMagicPage : SelmerelPage
    {
        private readonly ProductFirmware _firmware;

        private TextButton _cancelButton;
        private TextButton _nextButton;

        public LegacyUpdateMagicPage(ProductFirmware firmware)
        {
            _firmware = firmware;

            Title = Localization.Current.sidebar_update_lights;

            string magicMessage = GetMagicMessage(_firmware.Product.Instruction);

            var infoLabel = new SelmerelLabel()
            {
                Text = magicMessage,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };

            _cancelButton = new TextButton() { Text = Localization.Current.general_cancel };
            _cancelButton.Clicked += CancelButtonClickedHandler;

            _nextButton = new TextButton() { Text = Localization.Current.general_next };
            _nextButton.Clicked += NextButtonClickedHandler;

            var grid = new Grid
            {
                Padding = SelmerelSizes.EditorPadding,
                RowDefinitions =
                {
                    new RowDefinition { Height = SelmerelSizes.StandardHeight * 3 },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            grid.Children.Add(infoLabel, 0, 0);
            Grid.SetColumnSpan(infoLabel, 2);

            grid.Children.Add(_cancelButton, 0, 2);
            grid.Children.Add(_nextButton, 1, 2);

            SetScrollContent(grid);
        }

        protected override async void OnAppearing()
        {
            // With an invalid context the page alerts and pops back without starting the magic
            // packet and without calling base.OnAppearing.
            if (!LegacyUpdater.Current.ContextValid())
            {
                string message = "The firmware is corrupted.";
                await SelmerelNavigation.Current.DisplayAlert(message);
                SelmerelNavigation.Current.PopAsync();
                return;
            }
            else
            {
                LegacyUpdater.Current.StartMagicPacket();

                // The per-frame callback does nothing, so the animation serves only as a timer. A
                // 16 ms rate and a length of 120 * 1000 = 120000 ms give a two-minute wait.
                this.Animate("progress", t => { }, 16, 120 * 1000, null, (arg1, arg2) =>
                 {
                     // arg2 is the cancelled flag, so only a timer that ran its full length
                     // advances, and an aborted one does not.
                     if (arg2 == false)
                     {
                         NextButtonClickedHandler(null, null);
                     }
                 });
            }

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            this.AbortAnimation("progress");
            base.OnDisappearing();
        }

        private void NextButtonClickedHandler(object sender, EventArgs e)
        {
            // Aborting first keeps the timer from pushing a second progress page after a manual
            // Next.
            this.AbortAnimation("progress");

            var page = new LegacyUpdateProgressPage(_firmware);
            SelmerelNavigation.Current.PushAsync(page);
        }

        private void CancelButtonClickedHandler(object sender, EventArgs e)
        {
            SelmerelNavigation.Current.PopAsync();
        }

        /// <summary>
        /// Maps the four known instructions to their localized prompts. Any other value breaks into
        /// an attached debugger and leaves the label empty.
        /// </summary>
        private string GetMagicMessage(UpdateInstruction instruction)
        {
            switch (instruction)
            {
                case UpdateInstruction.ONEBUTTON:
                    return Localization.Current.lights_update_legacy_start_onebutton;
                case UpdateInstruction.ONEBUTTON_AX:
                    return Localization.Current.lights_update_legacy_start_onebutton_ax;
                case UpdateInstruction.AX:
                    return Localization.Current.lights_update_legacy_start_ax;
                case UpdateInstruction.AL6:
                    return Localization.Current.lights_update_legacy_start_al6;
            }

            Debugger.Break();
            return string.Empty;
        }   
    }
}
