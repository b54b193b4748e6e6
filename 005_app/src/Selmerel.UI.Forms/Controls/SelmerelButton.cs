using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelButton : Button
    {
        public SelmerelButton()
        {
            TextColor = SelmerelColors.WhiteTextColor;
            BackgroundColor = SelmerelColors.DarkGrayColor;
            FontSize = SelmerelSizes.Small;
        }

        public SelmerelButton SetRow(int row)
        {
            Grid.SetRow(this, row);
            return this;
        }

        public SelmerelButton SetColumn(int column)
        {
            Grid.SetColumn(this, column);
            return this;
        }
    }
}
