/*
 * A flow-set option row without an icon; its first column holds a picker of position counts from 2
 * to 128, and PositionsCount reads the chosen value.
 */
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
	public class PositionsOptionButton : FlowSetButton
	{
		private readonly PickerView _picker;

		public int PositionsCount
		{
			get
			{
				// StopScrolling, when set, runs before SelectedIndex is read.
				_picker.StopScrolling?.Invoke();
				return int.Parse(_source.ElementAt(_picker.SelectedIndex));
			}
		}

		private List<string> _source
		{
			get
			{
				// A new list is built on every access: index 0 is "2" and index 126 is "128".
				return Enumerable
					.Range(2, 127)
					.Select(i => $"{i}")
					.ToList();
			}
		}

		public PositionsOptionButton() : base(false)
		{
			Text = Localization.Current.targets_edit_flow_set_option1;
			_picker = new PickerView
			{
				ItemsSource = _source,
				SelectedIndex = 0
			};
			Children.Add(_picker, 0, 0);
		}

	}
}
