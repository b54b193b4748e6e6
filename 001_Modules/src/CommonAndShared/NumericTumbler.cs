/*
 * Provides two DMX address inputs behind the shared IDmxAddressControl interface: a plain integer
 * entry limited to 1..max, and a numeric entry with step buttons limited to 1..512. Both forward
 * their value changes through the interface as (old, new) pairs.
 */
using System;
using Xamarin.Forms;
using JaldaLin.Resources;
using Selmerel.Components;

namespace JaldaLin
{
    #region SelmerelIntegerEntry
    /// <summary>
    /// DmxAddressEntry
    /// </summary>
    public class DmxAddressEntry : SelmerelIntegerEntry, IDmxAddressControl
    {
        public SelmerelEntry AddressEntry => this;

        public int Step { get; set; }

        /// <summary>
        /// The range runs from 1 to max, which is 512 when no argument is given.
        /// </summary>
        public DmxAddressEntry(int max = 512) : base(1, max)
        {
            Placeholder = "--";
            ReplaceEmptyValue = true;
        }

        event Action<int?, int?> IDmxAddressControl.ValueChanged
        {
            add => base.ValueChanged += value;
            remove => base.ValueChanged -= value;
        }

        int? IDmxAddressControl.Value { get => Value; set => Value = value; }
    }
    #endregion

    public class DmxAddressNumericEntryControl : NumericEntryControl, IDmxAddressControl
    {
        public SelmerelEntry AddressEntry => _entry;

        private int? _lastValue;

        public new event Action<int?, int?> ValueChanged;

        /// <summary>
        /// Assigning null stores MinimumValue instead, so setting null through the interface yields
        /// 1.
        /// </summary>
        public new int? Value { get => base.Value; set => base.Value = value ?? MinimumValue; }

        public DmxAddressNumericEntryControl() : base()
        {
            MinimumValue = 1;
            MaximumValue = 512;
            // Caches the previous value so that subscribers get (old, new); the first change
            // reports old as null because _lastValue starts unset.
            base.ValueChanged += v => { var old = _lastValue; _lastValue = v; ValueChanged?.Invoke(old, v); };
        }

        /// <summary>
        /// Raises Incrementing before the base step and Incremented after it, so listeners can act
        /// on either side of the change.
        /// </summary>
        protected override void OnIncrement(bool increment)
        {
            Incrementing?.Invoke(increment);

            base.OnIncrement(increment);

            Incremented?.Invoke(increment);
        }

        public event Action<bool> Incrementing;

        public event Action<bool> Incremented;

        event Action<int?, int?> IDmxAddressControl.ValueChanged
        {
            add => ValueChanged += value;
            remove => ValueChanged -= value;
        }

        int? IDmxAddressControl.Value { get => Value; set => Value = value; }

        /// <summary>
        /// Binds to the Step inherited from NumericEntryControl.
        /// </summary>
        int IDmxAddressControl.Step { get => Step; set => Step = value; }
    }
}
