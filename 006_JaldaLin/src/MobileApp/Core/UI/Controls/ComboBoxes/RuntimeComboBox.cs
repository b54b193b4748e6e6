/*
 * Defines a combo box over runtime codes whose text entries come from Runtime.GetString. It lists
 * every code from Runtime plus UNDEFINED, and each entry shows as a centered label.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
	public class RuntimeComboBox : TextComboBox<int>
	{
		public RuntimeComboBox()
		{
			// The keys are the runtime codes and the values their display text. UNDEFINED is
			// included, so an unset runtime can be shown as the "--" entry. The text is fixed when
			// the control is built, so a later language change does not update it.
			Data = new Dictionary<int, string>
			{
				{ Runtime.UNDEFINED, Runtime.GetString(Runtime.UNDEFINED) },
				{ Runtime.MAX, Runtime.GetString(Runtime.MAX) },
				{ Runtime.HOUR_2, Runtime.GetString(Runtime.HOUR_2) },
				{ Runtime.HOUR_3, Runtime.GetString(Runtime.HOUR_3) },
				{ Runtime.HOUR_4, Runtime.GetString(Runtime.HOUR_4) },
				{ Runtime.HOUR_5, Runtime.GetString(Runtime.HOUR_5) },
				{ Runtime.HOUR_6, Runtime.GetString(Runtime.HOUR_6) },
				{ Runtime.HOUR_7, Runtime.GetString(Runtime.HOUR_7) },
				{ Runtime.HOUR_8, Runtime.GetString(Runtime.HOUR_8) },
				{ Runtime.HOUR_9, Runtime.GetString(Runtime.HOUR_9) },
				{ Runtime.HOUR_10, Runtime.GetString(Runtime.HOUR_10) },
				{ Runtime.HOUR_11, Runtime.GetString(Runtime.HOUR_11) },
				{ Runtime.HOUR_12, Runtime.GetString(Runtime.HOUR_12) },
				{ Runtime.HOUR_13, Runtime.GetString(Runtime.HOUR_13) },
				{ Runtime.HOUR_14, Runtime.GetString(Runtime.HOUR_14) },
				{ Runtime.HOUR_15, Runtime.GetString(Runtime.HOUR_15) },
				{ Runtime.HOUR_16, Runtime.GetString(Runtime.HOUR_16) },
				{ Runtime.HOUR_17, Runtime.GetString(Runtime.HOUR_17) },
				{ Runtime.HOUR_18, Runtime.GetString(Runtime.HOUR_18) },
				{ Runtime.HOUR_19, Runtime.GetString(Runtime.HOUR_19) },
				{ Runtime.HOUR_20, Runtime.GetString(Runtime.HOUR_20) }
			};
		}

		/// <summary>
		/// Each entry is a TextComboBoxLabel filled with the control's Color property as background
		/// and with centered text.
		/// </summary>
		protected override Label GetView()
		{
			var label =  new TextComboBoxLabel
			{
			    BackgroundColor = Color,
				HorizontalTextAlignment = TextAlignment.Center
			};

		    return label;
		}

		/// <summary>
		/// The label shows the string stored for its code, unchanged.
		/// </summary>
		protected override void UpdateView(Label view, string viewModel)
		{
			view.Text = viewModel;
		}
	}
}
