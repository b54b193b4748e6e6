/*
 * A combo box whose items are rebuilt from an int-to-label dictionary, with a current Value and a
 * ValueChanged event.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace JaldaLin
{
	public interface IDmxInputSelectComboBox
	{
		int Value { get; set; }

		int AlwaysSelectableValue { get; set; }

		event Action ValueChanged;

		void UpdateItems(Dictionary<int, string> values);
	}
}
