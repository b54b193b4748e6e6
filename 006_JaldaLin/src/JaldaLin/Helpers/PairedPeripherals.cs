/*
 * Keeps the paired peripherals persisted as a JSON string in SelmerelPref.PairedPeripherals. The
 * constructor loads that string, or starts an empty list when the pref is null or empty, and each
 * change rewrites the whole pref. Entries are matched by Identifier only.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    public class PairedPeripherals
    {
        public List<SelmerelPeripheral> Peripherals { get; }

        public PairedPeripherals()
        {
            if (string.IsNullOrEmpty(SelmerelPref.PairedPeripherals))
            {
                Peripherals = new List<SelmerelPeripheral>();
            }
            else
            {
                Peripherals = JsonConvert.DeserializeObject<List<SelmerelPeripheral>>(SelmerelPref.PairedPeripherals);
            }
        }

        public void AddPeripheral(SelmerelPeripheral peripheral)
        {
            var hasPeripheral = Peripherals.Any(x => x.Identifier == peripheral.Identifier);
            // If the Identifier is already present, the method returns before Save, so nothing is
            // written.
            if (hasPeripheral)
            {
                return;
            }
            Peripherals.Add(peripheral);
            Save();
        }

        public void ForgetPeripheral(SelmerelPeripheral peripheral)
        {
            // Removes every entry with a matching Identifier, and saves even when nothing matched.
            Peripherals.RemoveAll(x => x.Identifier == peripheral.Identifier);
            Save();
        }

        void Save()
        {
            SelmerelPref.PairedPeripherals = JsonConvert.SerializeObject(Peripherals);
        }
    }
}
