using System;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// A label of two parts: a title line and, when set, a detail line under it.
    /// </summary>
    public class DoubleLabel : Label
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(String), typeof(DoubleLabel), null,
            propertyChanged: (b, o, n) => ((DoubleLabel)b).UpdateText());
        public static readonly BindableProperty DetailProperty = BindableProperty.Create(nameof(Detail), typeof(String), typeof(DoubleLabel), null,
            propertyChanged: (b, o, n) => ((DoubleLabel)b).UpdateText());

        public String Title
        {
            get => (String)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public String Detail
        {
            get => (String)GetValue(DetailProperty);
            set => SetValue(DetailProperty, value);
        }

        public Color DetailColor { get; set; }
        public bool FitFontSize { get; set; }
        public bool GroupFontSizeEnabled { get; set; }
        public bool InverseLabelsSize { get; set; }
        public int MaxCharacters { get; set; }

        public DoubleLabel()
        {
            TextColor = SelmerelColors.WhiteTextColor;
            FontSize = SelmerelSizes.Small;
        }

        private void UpdateText()
        {
            var title = Title ?? String.Empty;
            if (MaxCharacters > 0 && title.Length > MaxCharacters)
                title = title.Substring(0, MaxCharacters);
            Text = String.IsNullOrEmpty(Detail) ? title : title + Environment.NewLine + Detail;
        }
    }
}
