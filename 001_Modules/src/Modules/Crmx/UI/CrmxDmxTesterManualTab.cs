/*
 * Drives 16 DMX channel sliders over a window of addresses chosen by a start-address entry.
 * _values holds a level for each of addresses 1..512, so levels survive when the window moves.
 * UpdateElementsImpl first stores each slider's level under its old address, then relabels the
 * sliders for the new window and loads their stored levels, and SendElements pushes every visible
 * channel. Slider drags go through the throttler, while double-tap entries and throttled callbacks
 * send a single channel. Every send reschedules the parent's heartbeat before calling
 * CrmxDmxTester.SendSetChannel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CrmxDmxTesterManualTab : SelmerelTab
    {
        private const int DMX_MAX = 512;
        private const int DEFAULT_ADDRESS = 1;
        private const int COUNT = 16;
        private const byte DEFAULT_VALUE = 0;

        private readonly CrmxDmxTesterPopup _parent;

        private readonly List<ElementGridRow> _rows;
        private readonly List<CrmxDmxTesterManualElement> _elements;

        private int _start;
        private int _end;

        private readonly CrmxDmxTesterManualThrottler _throttler;
        private bool _appeared;
        private Dictionary<int, byte> _values;

        public CrmxDmxTesterManualTab(CrmxDmxTesterPopup parent)
        {
            _parent = parent;

            // Runs before the controls are built, because the address entry takes _start as its
            // initial value.
            SetRange(DEFAULT_ADDRESS);

            var root = new ElementGrid(rowCount: COUNT + 1, columnCount: 2, rowSpacing: 5);
            root.Padding = SelmerelSizes.Spacing;

            var i = 0;

            var addressLabel = new SelmerelLabel { Text = Localization.Current.todo_crmx_address };
            // 512 - 16 + 1 = 497 is passed to the entry, the highest start whose 16-address window
            // ends at 512.
            var address = new DmxAddressEntry(DMX_MAX - COUNT + 1) { Value = _start };
            address.ValueChanged += AddressValueChangedHandler;
            root.AddElementControls(i++, addressLabel, address);

            _rows = new List<ElementGridRow>();
            _elements = new List<CrmxDmxTesterManualElement>();
            for (var n = 0; n < COUNT; n++)
            {
                var value = new CrmxDmxTesterManualElement();
                value.ValueChanged += ElementValueChangedHandler;
                value.SliderDoubleTapped += ElementSliderDoubleTappedHandler;
                var row = root.AddElementControls(i++, value);
                _rows.Add(row);
                _elements.Add(value);
            }

            var scroll = new CustomScrollView
            {
                HeightRequest = SelmerelSizes.ScreenHeight * 0.68,
                Content = root
            };
            Content = scroll;

            _throttler = new CrmxDmxTesterManualThrottler(this);
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();

            // Sends open only on the first appearance of this tab instance, not on every return to
            // it.
            if (!_appeared)
            {
                _appeared = true;
                CrmxDmxTester.SendOpen();
            }

            await Task.Delay(100);
            UpdateElements();
        }

        private void SetRange(int start)
        {
            _start = start;
            // For example, start 1 gives _end 17, but the 16 rows still cover only addresses
            // 1..16. Start 500 gives _end 512, so the rows for 513..515 are hidden.
            _end = Math.Min(_start + COUNT, DMX_MAX);
        }

        private void AddressValueChangedHandler(int? oldValue, int? newValue)
        {
            if (!newValue.HasValue)
                return;

            SetRange(newValue.Value);
            UpdateElements();
        }

        private void UpdateElements()
        {
            UpdateElementsImpl();
            SendElements();
        }

        private void UpdateElementsImpl()
        {
            // On first use, every address from 1 to 512 is filled with 0.
            if (_values == null)
            {
                _values = new Dictionary<int, byte>();
                for (var address = 1; address <= DMX_MAX; address++)
                    _values[address] = DEFAULT_VALUE;
            }

            // Saves each slider's level under the address it showed before relabelling, so
            // returning to that range restores it. Hidden sliders carry Address 0, so they write
            // into key 0, which no row reads.
            for (var index = 0; index < COUNT; index++)
            {
                var element = _elements[index];
                _values[element.Address] = element.Value;
            }

            var currentAddress = _start;

            for (var index = 0; index < COUNT; index++)
            {
                var row = _rows[index];
                var element = _elements[index];
                if (currentAddress <= _end)
                {
                    row.IsVisible = element.IsVisible = true;
                    element.Address = currentAddress;
                    // Falls back to 0 for addresses that have no stored entry.
                    element.Value = _values.ContainsKey(currentAddress) ? _values[currentAddress] : DEFAULT_VALUE;
                }
                else
                {
                    row.IsVisible = element.IsVisible = false;
                    // Address 0 marks a hidden slider, and SendElements skips it.
                    element.Address = 0;
                }

                currentAddress++;
            }
        }

        /// <summary>
        /// Slider drags pass through the throttler as one address and value pair.
        /// </summary>
        private void ElementValueChangedHandler(object sender, EventArgs e)
        {
            var element = sender as CrmxDmxTesterManualElement;
            var package = new CrmxDmxTesterManualThrottlerPackage { Address = element.Address, Value = element.Value };
            _throttler.Send(package);
        }

        /// <summary>
        /// A double-tap entry skips the throttler and sends its single channel at once.
        /// </summary>
        private async void ElementSliderDoubleTappedHandler(object sender, EventArgs e)
        {
            var element = sender as CrmxDmxTesterManualElement;
            var popup = new IntegerValueEntryPopup(element.Value, min: 0, max: 255) { Title = element.Address.ToString() };
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            if (result != PopupResult.OK)
                return;
            // The popup bounds the value to 0..255, so it fits in a byte.
            element.Value = (byte)popup.Result;

            var data = new Dictionary<int, int>
            {
                [element.Address] = element.Value
            };
            Send(data);
        }

        public void OnElementValueChangedThrottled(int address, int value)
        {
            var data = new Dictionary<int, int>
            {
                [address] = value
            };
            Send(data);
        }

        private void SendElements()
        {
            var data = new Dictionary<int, int>();
            // Only visible sliders are sent. Their addresses are consecutive, so Dictionary.Add
            // never sees a duplicate key here.
            foreach (var element in _elements)
                if (element.IsVisible)
                    data.Add(element.Address, element.Value);

            Send(data);
        }

        private void Send(Dictionary<int, int> data)
        {
            // Pushes the next heartbeat a full period away from this send.
            _parent.ScheduleHeartBeat();
            CrmxDmxTester.SendSetChannel(data);
        }
    }
}
