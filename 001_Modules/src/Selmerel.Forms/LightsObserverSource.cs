/*
 * Selects lights from DataService that still lack sets, info or name, or whose UpdateNow is 1,
 * leaving out rebooting lights. Each is wrapped in an Item that decides which ACK types to ask
 * for, and the list resumes after LastUuid. Items that need no ACK are skipped. ProcessUpdates2
 * then passes the current retry counts of items marked ToUpdate to DataService to raise them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MobileCore.Logs;

namespace JaldaLin
{
    // The class provides info about all lights being actual for the given moment.
    // Only lights that really need more information are returned.

    public class LightsObserverSource
    {
        const string TAG = "Acks/LightsObserverSource";

        /// <summary>
        /// Written by LightsObserver; FindItems starts after the light with this uuid.
        /// </summary>
        public long LastUuid;

        public IEnumerable<Item> FindItems()
        {
            List<Item> result = new List<Item>();

            List<ILight> lights = DataService.Instance.FindLights(l => (l.SetsReceived == false ||
                l.InfoReceived == false || l.NameReceived == false ||
                (l.UpdateNow == 1)) && (l.Rebooting == false)).ToList();

            Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
            Logger.Info(TAG, $"lights.count:{lights.Count}");
            foreach (var light in lights)
            {
                Logger.Info(TAG, $"LIGHT: uuid:{light.Uuid}, name:{light.Name}, retries:{light.Retries}, update_now:{light.UpdateNow}");
            }
            Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");

            // FindIndex returns -1 when LastUuid is 0 or no longer among the selected lights, so
            // the scan starts at 0. For example, with lights [A, B, C] and LastUuid B, only C is
            // considered.
            for (int index = lights.FindIndex(l => l.Uuid.Equals(LastUuid)) + 1; index < lights.Count; index++)
            {
                Item item = new Item(lights[index]);
                if (!item.Process)
                {
                    continue;
                }
                result.Add(item);
            }

            return result;
        }

        public static void ProcessUpdates2(IEnumerable<Item> items)
        {
            if (items.Any(i => i.TolDelete))
            {
                Debugger.Break();
            }

            // Maps each uuid marked ToUpdate to the retry count it had when the item was built.
            var toUpdate = items.Where(i => i.ToUpdate).
                ToDictionary(item => item.Uuid, item => item.Retries);

            if (!toUpdate.Any())
            {
                return;
            }

            DataService.Instance.IncreaseLightsRetries(toUpdate);
        }

        // ==========================================================================

        public class Item
        {
            public readonly long Uuid;
            public readonly int Retries;
            public readonly bool NameReceived;

            public readonly bool Ack1, Ack2, Ack13, Ack14;

            public bool ToUpdate; // set outside before ProcessUpdates2()
            public bool TolDelete; // set outside before ProcessUpdates2()

            public bool Process
            {
                get
                {
                    return Ack1 || Ack2 || Ack13 || Ack14;
                }
            }

            public Item(ILight light)
            {
                Uuid = light.Uuid;
                Retries = light.Retries;

                bool infoReceived = light.InfoReceived;
                NameReceived = light.NameReceived;
                bool setsReceived = light.SetsReceived;
                int updateNow = light.UpdateNow;

                // Info is requested on every round while it is missing or an update is pending.
                // Name, sets and update are requested only at Retries 0. For example, a light
                // missing only its name gets Ack2 at Retries 0, but at Retries 3 it gets nothing,
                // so Process is false and FindItems skips it.
                Ack1 = !infoReceived || updateNow > 0;
                Ack2 = !NameReceived && Retries == 0;
                Ack13 = !setsReceived && Retries == 0;
                Ack14 = updateNow > 0 && Retries == 0;
            }
        }
    }
}
