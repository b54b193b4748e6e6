/*
 * Numeric entry limited to DMX addresses 1 to 512. It exposes the base Value and Step under the
 * DmxAddress and DmxAddressStep names that IDmxAddressControl uses.
 */
namespace JaldaLin
{
    public class DmxAddressControl : NumericEntryControl, IDmxAddressControl
    {
        /// <summary>
        /// Returns the base control's inner entry field.
        /// </summary>
        public SelmerelEntry AddressEntry { get { return _entry; } }

        public DmxAddressControl() : base(null)
        {
            MinimumValue = 1;
            MaximumValue = 512;
        }

        public int DmxAddress
        {
            get
            {
                return Value;
            }
            set
            {
                Value = value;
            }
        }

        public int DmxAddressStep
        {
            get
            {
                return Step;
            }
            set
            {
                Step = value;
            }
        }
    }
}
