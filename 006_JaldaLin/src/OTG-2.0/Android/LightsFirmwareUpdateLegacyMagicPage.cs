/*
 * Tells the user which buttons to press on the light, keeps the magic packet running and moves on
 * to the upload progress page. On appearing, it starts the updater's magic packet and a two-minute
 * animation used only as a timer. When that timer runs out or Next is tapped, it pushes the
 * progress page. The timer is aborted whenever the page disappears, so it cannot push after the
 * user has left. Cancel pops back to the previous page.
 */
using System;
using System.Diagnostics;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightsFirmwareUpdateLegacyMagicPage : SelmerelPage
    {
        private readonly ProductFirmware _firmware;
        private TextButton _cancelButton;
        private TextButton _nextButton;

        public LightsFirmwareUpdateLegacyMagicPage(ProductFirmware firmware) : base(true)
        {
            _firmware = firmware;

            Title = Localization.Current.sidebar_update_lights;
            var message = GetMagicMessage(_firmware.Product.Instruction);

            var info = new SelmerelLabel
            {
                TextColor = SelmerelColors.TextColor,
                FontSize = SelmerelSizes.Small,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = message,
            };

            _cancelButton = new TextButton
            {
                Text = Localization.Current.general_cancel,
            };
            _cancelButton.Clicked += CancelButtonClickedHandler;

            _nextButton = new TextButton
            {
                Text = Localization.Current.general_next,
            };
            _nextButton.Clicked += NextButtonClickedHandler;

            var grid = new Grid
            {
                Padding = SelmerelSizes.EditorPadding,
                RowDefinitions =
                {
                    new RowDefinition { Height = SelmerelSizes.StandardHeight * 3 },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = GridLength.Star },
                },
            };

            grid.Children.Add(info, 0, 0);
            Grid.SetColumnSpan(info, 2);

            grid.Children.Add(_cancelButton, 0, 2);
            grid.Children.Add(_nextButton, 1, 2);

            SetScrollContent(grid);
        }

        protected override void OnAppearing()
        {
            CoreService.Current.LightsUpdaterLegacy.StartMagicPacket();

            // Rate 16 ms and length 120000 ms, with an empty step, so the finished callback comes
            // after two minutes. The flag a is true for an aborted run, and only a full run
            // advances.
            this.Animate("progress", t => { }, 16, 120000, null, (v, a) =>
            {
                if (!a)
                {
                    NextButtonClickedHandler(null, null);
                }
            });

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Stops the timer whenever the page is left. The magic packet is not stopped here and
            // is left running.
            this.AbortAnimation("progress");

            base.OnDisappearing();
        }

        private void NextButtonClickedHandler(object sender, EventArgs e)
        {
            // Aborting first keeps the timer from pushing a second progress page.
            this.AbortAnimation("progress");
            SelmerelNavigation.PushAsync(new LightsFirmwareUpdateLegacyProgressPage(_firmware));
        }

        private void CancelButtonClickedHandler(object sender, EventArgs e)
        {
            SelmerelNavigation.PopAsync();
        }

        /// <summary>
        /// Picks the instruction text for the product's update instruction. Any other instruction
        /// yields empty text.
        /// </summary>
        private string GetMagicMessage(UpdateInstruction instruction)
        {
            switch (instruction)
            {
                case UpdateInstruction.OneButton:
                    return Localization.Current.lights_update_legacy_start_onebutton;
                case UpdateInstruction.OneButtonAx:
                    return Localization.Current.lights_update_legacy_start_onebutton_ax;
                case UpdateInstruction.TwoButtonsAx:
                    return Localization.Current.lights_update_legacy_start_ax;
                case UpdateInstruction.FourButtonsAl6:
                    return Localization.Current.lights_update_legacy_start_al6;
                default:
                    Debugger.Break();
                    return string.Empty;
            }
        }
    }
}
