/*
 * Text entry for a DMX address that shows "---" when the address is -1 or the control is inactive.
 * On losing focus the text is parsed, clamped to 1..512 and redrawn. ValueChanged fires only when
 * the text parsed as an integer. On gaining focus the entry is emptied if the address is -1, so
 * typing starts blank.
 */
using System;

namespace JaldaLin
{
    public class DmxAddressCustomEntry : SelmerelEntry, IDmxAddressControl
    {
        private bool _active = true;
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                // This only toggles IsEnabled and does not redraw. The "---" placeholder appears
                // on the next UpdateText.
                AddressEntry.IsEnabled = value;
            }
        }

        /// <summary>
        /// Starts as an empty handler, so Invoke never meets a null delegate.
        /// </summary>
        public event Action<int> ValueChanged = (a) => { };

        public SelmerelEntry AddressEntry { get { return this; } }

        private int _dmxAddress;

        public DmxAddressCustomEntry()
        {
            Focused += (a, b) =>
            {
                if (_dmxAddress == -1)
                {
                    Text = "";
                }
            };

            Unfocused += (a, b) =>
            {
                bool success = ParseText();
                // Redraws even after a failed parse, which replaces the typed text with the last
                // valid address or "---".
                UpdateText();
                if (success)
                {
                    ValueChanged.Invoke(DmxAddress);
                }
            };
        }

        public int DmxAddress
        {
            get
            {
                return _dmxAddress;
            }
            set
            {
                // Setting the same value returns early, so Text is not rewritten.
                if(_dmxAddress == value)
                {
                    return;
                }

                _dmxAddress = value;
                UpdateText();
            }
        }

        public int DmxAddressStep { get; set; }

        private void UpdateText()
        {
            if (_dmxAddress == -1 || !Active)
            {
                Text = "---";
                return;
            }

            Text = _dmxAddress.ToString();
        }

        private bool ParseText()
        {
            int value;
            var success = int.TryParse(Text, out value);
            if (success)
            {
                // Clamping example: 600 becomes 512, and 0 or -5 becomes 1.
                if (value > 512)
                {
                    value = 512;
                }

                if (value < 1)
                {
                    value = 1;
                }

                DmxAddress = value;
            }

            return success;
        }
    }
}
