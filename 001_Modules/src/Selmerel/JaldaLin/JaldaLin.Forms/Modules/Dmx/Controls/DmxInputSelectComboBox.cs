/*
 * Adapts the generic combo box to `IDmxInputSelectComboBox` so that `DmxController` can drive
 * either the text or the image variant. `UpdateItems` replaces the whole item set. The interface
 * members forward through explicit implementations to the base class's `AlwaysSelectableValue` and
 * `ValueChanged`. The text variant shows each item's string with two leading spaces. The image
 * variant treats the string as an image resource name, which matches the file names that
 * `DmxController.UpdateInputSourceIcons` passes in.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public abstract class DmxInputSelectComboBoxBase<TView> : ComboBox<int, string, TView>, IDmxInputSelectComboBox where TView: View
    {
        /// <summary>
        /// Replaces the whole item set rather than merging, so a key that is left out disappears
        /// from the list.
        /// </summary>
        public void UpdateItems(Dictionary<int, string> values)
        {
            Data = values;
        }

        int IDmxInputSelectComboBox.AlwaysSelectableValue
        {
            get => AlwaysSelectableValue;
            set => AlwaysSelectableValue = value;
        }

        event Action IDmxInputSelectComboBox.ValueChanged
        {
            add => ValueChanged += value;
            remove => ValueChanged -= value;
        }
    }

    public class DmxInputSelectComboBox : DmxInputSelectComboBoxBase<Label>
    {
        public DmxInputSelectComboBox()
        {
            AutomationId = "dmx_input_select";
        }

        protected override Label GetView()
        {
            return new TextComboBoxLabel{BackgroundColor = Color};
        }

        protected override void UpdateView(Label view, string viewModel)
        {
            view.Text = $"  {viewModel}";
        }
    }

    public class DmxInputSelectImageComboBox : DmxInputSelectComboBoxBase<Image>
    {
        public DmxInputSelectImageComboBox()
        {
            // Makes `Automatic` the value that the base combo box always treats as selectable in
            // the icon variant.
            AlwaysSelectableValue = (int) DmxInputSource.Automatic;
            AutomationId = "dmx_input_select_image";
        }

        protected override Image GetView() => new Image {BackgroundColor = Color};

        protected override void UpdateView(Image view, string viewModel)
        {
            // Here the item string is an image resource name, for example "icon_input_auto.png",
            // which `ResourceHelper` resolves to an image source.
            view.Source = ResourceHelper.GetImageSource(viewModel);
        }
    }
}
