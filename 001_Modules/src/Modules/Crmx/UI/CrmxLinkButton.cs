/*
 * Builds a tappable two-column control: an image column twice the standard height wide, next to an
 * auto-width label that wraps its prompt to link lights. TouchGrid's Init receives both views, and
 * its OnClicked override raises the parameterless Clicked event.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CrmxLinkButton : TouchGrid
    {
        public event Action Clicked;

        public CrmxLinkButton()
        {
            var size = SelmerelSizes.StandardHeight * 2;
            ColumnDefinitions.Add(new ColumnDefinition { Width = size });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var image = new Image
            {
                Source = ResourceHelper.GetImageSource("crmx_link_button.png"),
                InputTransparent = true,
                HeightRequest = size,
                Margin = 8
            };

            var text = new SelmerelLabel
            {
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Press here to link lights now"
            };

            Init(image, text);
        }

        protected override void OnClicked() =>
            Clicked?.Invoke();
    }
}
