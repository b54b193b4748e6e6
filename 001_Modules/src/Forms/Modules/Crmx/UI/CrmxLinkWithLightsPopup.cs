/*
 * Shows an instruction image with a link button and a cancel button. Pressing link opens a
 * progress popup that fills over twelve seconds. When it finishes, this popup closes itself with
 * an accepted result so the caller can start linking. Cancel closes it with a cancelled result
 * instead.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class CrmxLinkWithLightsPopup : CrmxEntryPopup
    {
        public CrmxLinkWithLightsPopup()
        {
            Title = Localization.Current.todo_crmx_link_with_lights;
            StackLayout mainLayout = new StackLayout 
            {
                Orientation = StackOrientation.Vertical
            };

            Image image = new Image
            {
                Source = ResourceHelper.GetImageSource("crmx_link_with_lights_info.png"),
                InputTransparent = true,
                HeightRequest = SelmerelSizes.ScreenHeight / 2
            };

            mainLayout.Children.Add(image);

            Children.Add(new SeparatorLine(true));

            CrmxLinkButton linkButton = new CrmxLinkButton();
            linkButton.Clicked += LinkButtonClickedHandler;
            Children.Add(linkButton);

            Children.Add(new SeparatorLine(true));

            Button cancelButton = CreateButton(Localization.Current.general_cancel, CancelHandler);
            Children.Add(cancelButton);

            Content = mainLayout;
        }

        private const string ProgressAnimationKey = "CrmxLinkWithLightsPopupAnimation";

        private void LinkButtonClickedHandler()
        {
            var progress = new SelmerelProgressPopup { Message = Localization.Current.todo_crmx_link_with_lights };
            SelmerelNavigation.Current.ShowPopup(progress);

            // Animate calls the callback every 16 ms with t rising from 0 to 1 over 12000 ms, so
            // the progress bar tracks elapsed time. The finished callback sets PopupResult before
            // closing both popups, because the caller that awaits ShowPopup reads that result
            // after Close.
            this.Animate(ProgressAnimationKey,
                t =>
                {
                    progress.Progress = t;
                },
                16, 12000,
                null,
                (arg1, arg2) =>
                {
                    PopupResult = PopupResult.Accepted;
                    progress.Close();
                    Close();
                });
        }


        private void CancelHandler(object sender, System.EventArgs e)
        {
            PopupResult = PopupResult.Cancelled;
            Close();
        }
    }

    
}
