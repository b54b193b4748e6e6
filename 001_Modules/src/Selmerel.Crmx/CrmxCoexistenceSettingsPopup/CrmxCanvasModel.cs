/*
 * Holds the state behind the coexistence channel picker: 79 single-megahertz channels and a table
 * of 14 overlapping Wi-Fi bands. The canvas view reads both lists to draw them and uses the lookup
 * methods to turn a tapped frequency into a channel or band. The popup fills the flags from a
 * blacklist and reads them back. Band flags and channel flags are linked only through
 * UpdateBlockedChannels and through callers that recompute each band's flag from its channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selmerel.Core;

namespace JaldaLin
{
    public class CrmxCanvasModel
    {
        public class BlockedChannel
        {
            public bool Blocked;
            public int Number;
            public int Freq;
            /// <summary>
            /// Banned channels are skipped by UpdateBlockedChannels, so a band toggle never changes
            /// them.
            /// </summary>
            public bool Banned;
        }

        public class WifiChannel
        {
            public int Index;
            public int F0;
            public int Low;
            public int High;
            public bool Blocked;

            public WifiChannel(int index, int f0, int low, int high)
            {
                Index = index;
                F0 = f0;
                Low = low;
                High = high;
            }
        }

        public List<BlockedChannel> BlockedChannels;
        public List<WifiChannel> WifiChannels;

        public CrmxCanvasModel()
        {
            BlockedChannels = new List<BlockedChannel>();
            // Builds channels at 2402 to 2480 MHz, one per megahertz. Number runs 2 to 80 and
            // matches the blacklist bit index the popup uses.
            for (int i = 0; i <= 78; i++)
            {
                var bc = new BlockedChannel();
                bc.Number = i+2;
                bc.Freq = 2402 + i;
                BlockedChannels.Add(bc);
            }

            WifiChannels = new List<WifiChannel>
            {
                new WifiChannel(1, 2412, 2401, 2423),
                new WifiChannel(2, 2417, 2406, 2428),
                new WifiChannel(3, 2422, 2411, 2433),
                new WifiChannel(4, 2427, 2416, 2438),
                new WifiChannel(5, 2432, 2421, 2443),
                new WifiChannel(6, 2437, 2426, 2448),
                new WifiChannel(7, 2442, 2431, 2453),
                new WifiChannel(8, 2447, 2436, 2458),
                new WifiChannel(9, 2452, 2441, 2463),
                new WifiChannel(10, 2457, 2446, 2468),
                new WifiChannel(11, 2462, 2451, 2473),
                new WifiChannel(12, 2467, 2456, 2478),
                new WifiChannel(13, 2472, 2461, 2483),
                new WifiChannel(14, 2484, 2473, 2495)
            };
        }

        public BlockedChannel FindBlockedChannel(int freq)
        {
            // Returns the first channel at or above freq. For example, 2400 gives the 2402
            // channel, and 2481 gives null.
            var c = BlockedChannels.FirstOrDefault(c => c.Freq >= freq);
            return c;
        }

        public WifiChannel FindWifiChannel(int freq)
        {
            var c = WifiChannels.LastOrDefault(c => c.Low < freq);
            return c;
        }

        public WifiChannel FindWifiChannelFromF0(int f0)
        {
            // The nearest band centre wins. OrderBy is stable, so on a tie the earlier band wins:
            // 2478 is 6 from both 2472 and 2484, and band 13 is chosen over band 14.
            var c = WifiChannels.OrderBy(c => Math.Abs(c.F0 - f0)).FirstOrDefault();
            return c;
        }

        public List<BlockedChannel> FindChannelsByWifiChannel(WifiChannel wifi)
        {
            // The range is half-open, [Low, High). Band 1 (2401 to 2423) yields the 21 channels
            // from 2402 to 2422.
            var list = BlockedChannels.Where(c => c.Freq >= wifi.Low && c.Freq < wifi.High).ToList();
            return list;
        }

        public void UpdateBlockedChannels(WifiChannel wifi)
        {
            var list = FindChannelsByWifiChannel(wifi);
            foreach (var item in list.Where(ch => !ch.Banned))
            {
                item.Blocked = wifi.Blocked;
            }
        }
    }
}
