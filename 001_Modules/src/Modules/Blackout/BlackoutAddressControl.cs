/*
 * Lets the user enter a DMX address by typing it or, when a list of addresses is given, by picking
 * one from a combo box beside the entry. The two controls stay in step: typing a value that is in
 * the list selects it, picking a value writes it into the entry, and ValueChanged is raised from
 * the entry's own change event.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BlackoutAddressControl : Grid, IDmxAddressControl
    {
        public event System.Action<int?, int?> ValueChanged;

        private readonly SelmerelIntegerEntry _entry;
        private readonly TextComboBox<int> _dmxAddressComboBox;

        public SelmerelEntry AddressEntry => _entry;

        public int? Value
        {
            get => _entry.Value;
            set => _entry.Value = value;
        }

        public int Step { get; set; }

        public BlackoutAddressControl(IEnumerable<int> list)
        {
            _entry = new SelmerelIntegerEntry(1, 512, 1, null);
            _entry.ValueChanged += EntryValueChangedHandler;
            Children.Add(_entry, 0, 0);

            // Without a list, only the entry is shown. The list must hold distinct values, because
            // ToDictionary throws on a repeated key.
            if (list != null && list.Any())
            {
                _dmxAddressComboBox = new TextComboBox<int>();
                _dmxAddressComboBox.ValueChanged += AddressComboBoxValueChangedHandler;
                var data = list.ToDictionary(x => x, x => x.ToString());
                _dmxAddressComboBox.Data = data;
                _dmxAddressComboBox.NoSelectableValue = -1;
                // The first address in the list is preselected and copied into the entry.
                _dmxAddressComboBox.Value = data.First().Key;
                _entry.Text = _dmxAddressComboBox.Value.ToString();
                Children.Add(_dmxAddressComboBox, 1, 0);
            }
        }

        private void EntryValueChangedHandler(int? oldValue, int? newValue)
        {
            // A typed value that is not in the list leaves the combo box selection unchanged.
            if (_dmxAddressComboBox != null && newValue != null && _dmxAddressComboBox.Data.Keys.Contains(newValue.Value))
            {
                _dmxAddressComboBox.Value = newValue.Value;
            }
            ValueChanged?.Invoke(oldValue, newValue);
        }

        private void AddressComboBoxValueChangedHandler()
        {
            _entry.Value = _dmxAddressComboBox.Value;
        }
    }
}
