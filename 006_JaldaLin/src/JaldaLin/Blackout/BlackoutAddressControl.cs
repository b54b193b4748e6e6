/*
 * A DMX address picker made of an integer entry, built with bounds 1 and 512, and an optional
 * combo box of preset addresses. The two stay in sync: a combo pick writes the entry, and an entry
 * value that is in the preset list selects it in the combo. Each entry change raises ValueChanged
 * with the current address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
	public class BlackoutAddressControl : Grid, IDmxAddressControl
	{
		readonly SelmerelIntegerEntry _entry;
		readonly TextComboBox<int> _dmxAddressComboBox;

		public SelmerelEntry AddressEntry
		{
			get
			{
				return _entry;
			}
		}

		public event Action<int> ValueChanged;

		public int DmxAddress
		{
			get { return _entry.Value; }
			set { _entry.Value = value; }
		}

		public int DmxAddressStep { get; set; }

		public BlackoutAddressControl(IEnumerable<int> list)
		{
			_entry = new SelmerelIntegerEntry(1, 512);
			_entry.ValueChanged += EntryValueChanged;
			Children.Add(_entry, 0, 0);

			// The combo is created only for a non-empty list. The entry then starts at the first
			// listed address.
			if (list != null && list.Any())
			{
				_dmxAddressComboBox = new TextComboBox<int>();
				_dmxAddressComboBox.ValueChanged += AddressComboBoxValueChangedHandler;
				var data = list.ToDictionary(x => x, x => x.ToString());
				_dmxAddressComboBox.Data = data;
				_dmxAddressComboBox.NoSelectableValue = -1;
				_dmxAddressComboBox.Value = data.First().Key;
				_entry.Text = _dmxAddressComboBox.Value.ToString();
				Children.Add(_dmxAddressComboBox, 1, 0);
			}
		}

		void EntryValueChanged()
		{
			if (_dmxAddressComboBox != null)
			{
				// Typed values that are not in the preset list leave the combo selection
				// unchanged.
				if (_dmxAddressComboBox.Data.Keys.Contains(DmxAddress))
				{
					_dmxAddressComboBox.Value = DmxAddress;
				}
			}
			ValueChanged?.Invoke(DmxAddress);
		}

		void AddressComboBoxValueChangedHandler()
		{
			_entry.Value = _dmxAddressComboBox.Value;
		}
	}
}
