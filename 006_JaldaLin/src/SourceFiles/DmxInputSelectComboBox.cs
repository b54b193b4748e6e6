/*
 * Provides input source selectors that share one base, whose items are replaced as a whole through
 * UpdateItems; one variant shows each item as padded text, and the other shows it as an image
 * looked up by file name.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public abstract class DmxInputSelectComboBoxBase<TView> : ComboBox<int, string, TView>, IDmxInputSelectComboBox
        where TView : View
    {
        /// <summary>
        /// Replaces the whole item map, so any entry missing from values disappears.
        /// </summary>
        public void UpdateItems(Dictionary<int, string> values)
        {
            Data = values;
        }
    }

    public class DmxInputSelectComboBox : DmxInputSelectComboBoxBase<Label>
    {
        protected override Label GetView()
        {
            var view = new TextComboBoxLabel();
            view.BackgroundColor = Color;
            return view;
        }

        protected override void UpdateView(Label view, string viewModel)
        {
            // Two leading spaces pad the text away from the label's edge.
            view.Text = $"  {viewModel}";
        }
    }

    public class DmxInputSelectImageComboBox : DmxInputSelectComboBoxBase<Image>
    {
        public DmxInputSelectImageComboBox()
        {
            // Auto is set as the base's always-selectable value.
            AlwaysSelectableValue = (int)DmxInputSelect.Auto;
        }

        protected override Image GetView()
        {
            var view = new Image();
            view.BackgroundColor = Color;
            return view;
        }

        protected override void UpdateView(Image view, string viewModel)
        {
            view.Source = ResourceHelper.GetImageSource(viewModel);
        }
    }
}
