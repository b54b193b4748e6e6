/*
 * Holds plain settings for a picker: items, font family and size, selected index and two
 * callbacks; index and size default to -1.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace JaldaLin
{
   public class PickerView : View
   {
      public Action IndexChanged;
      public Action StopScrolling { get; set; }
      public IEnumerable ItemsSource { get; set; }
      public string FontFamily { get; set; }
         public int SelectedIndex { get; set; } = -1;
         public double FontSize { get; set; } = -1;
   }
}
