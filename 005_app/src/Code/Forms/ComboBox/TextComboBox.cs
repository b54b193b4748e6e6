/*
 * Text-only combo box: the selection and each option are bold white labels, start-aligned and
 * vertically centred, over the box's Color. Their text is the string model prefixed with two
 * spaces.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin {
  public class TextComboBox<TValue> : ComboBox<TValue, string, Label> where TValue : IComparable {
    protected override Label GetView() {
      return new TextComboBoxLabel {
        BackgroundColor = Color
      };
    }

    protected override void UpdateView(Label view, string viewModel) {
      view.Text = ("  " + viewModel);
    }
  }

  public class TextComboBoxLabel : SelmerelLabel {
    public TextComboBoxLabel() {
      TextColor = SelmerelColors.White;
      FontAttributes = FontAttributes.Bold;
      HorizontalTextAlignment = TextAlignment.Start;
      VerticalTextAlignment = TextAlignment.Center;
    }
  }
}
