/*
 * Text combo box of DMX tables whose options come from DmxProfileRepository, filtered by the given
 * flags.
 */
namespace JaldaLin
{
    using System;

    public class DmxTableComboBox : TextComboBox<DmxTable>
    {
        public bool UpdateData(bool ax, DmxStrobe strobe, DmxPixels pixel)
        {
            try
            {
                var options = DmxProfileRepository.GetOptions(ax, strobe, pixel);
                // A null result or any exception leaves Data unchanged and makes the method return
                // false.
                Data = options ?? throw new Exception("data is null");
                return true;
            }
            catch
            {
            }

            return false;
        }
    }
}
