using Xamarin.Forms;

namespace JalreZo
{
    /// <summary>
    /// A round image button of the scan screens, in the given colour.
    /// </summary>
    public class ImageScanButton : ImageButton
    {
        public ImageScanButton(Color color)
        {
            BorderColor = color;
            BackgroundColor = color.MultiplyAlpha(0.5);
            HeightRequest = WidthRequest = 66.0;
            CornerRadius = 33;
            BorderWidth = 2.0;
            Margin = 22.0;
        }
    }
}
