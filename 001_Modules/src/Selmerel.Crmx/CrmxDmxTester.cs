/*
 * Builds DMX tester commands and sends them as no-target box commands. They cover channel ranges
 * set to a value, an auto pattern with speed, a heartbeat and close.
 */
using System.Collections.Generic;
using Selmerel.Core;

namespace JaldaLin
{
    public static class CrmxDmxTester
    {
        private static int CreateSetChannelPayload(int start, int end, int value)
        {
            // Packs value in bits 0 to 7, start from bit 8 and end from bit 18, with no masking.
            // For example, start 1, end 512 and value 0 give 134217984.
            var payload = (end << 18) | (start << 8) | value;
            return payload;
        }

        public static void SendSetChannel(Dictionary<int,int> data)
        {
            var list = new List<int>();

            int start = -1;
            int end = -1;
            int val = -1;
            // Consecutive entries with the same value merge into one range, in enumeration order.
            // Keys are not checked for gaps, so {1:5, 2:5, 5:5} becomes range 1 to 5, and {1:10,
            // 2:10, 3:0} becomes 1 to 2 and 3 to 3. val starts at -1, so the first entry always
            // opens a range.
            foreach (var i in data)
            {
                if (i.Value != val)
                {
                    if (start >= 0)
                    {
                        list.Add(CreateSetChannelPayload(start,end,val));
                    }
                    start = i.Key;
                    val = i.Value;
                }
                end = i.Key;
            }
            // Flushes the last open range, which the loop writes only when a new value starts.
            list.Add(CreateSetChannelPayload(start,end,val));

            var cmd = new BoxCommand {IsNoTargetCommand = true};
            foreach(var payload in list)
            {
                cmd.AddParam(1515, payload);
            }
            CoreService.Current.SendCommand(cmd, true);
        }

        public static void SendOpen()
        {
            var payload = CreateSetChannelPayload(1, 512, 0);
            var cmd = new BoxCommand {IsNoTargetCommand = true};
            cmd.AddParam(1515, payload);
            CoreService.Current.SendCommand(cmd, true);
        }

        private static int CreateAutoPayload(bool rgbChase, int speed)
        {
            // Speed goes from bit 8 and the chase flag into bit 0. For example, speed 3 with chase
            // gives 769.
            return (speed << 8) | (rgbChase?1:0);
        }

        public static void SendAuto(bool rgbChase, int speed)
        {
            var cmd = new BoxCommand {IsNoTargetCommand = true};
            var payload = CreateAutoPayload(rgbChase, speed);
            cmd.AddParam(1516, payload);
            CoreService.Current.SendCommand(cmd, true);
        }

        public static void SendHeartBeat()
        {
            var cmd = new BoxCommand {IsNoTargetCommand = true};
            cmd.AddParam(1513, (string)null);
            CoreService.Current.SendCommand(cmd, true);
        }

        public static void SendClose()
        {
            var cmd = new BoxCommand {IsNoTargetCommand = true};
            cmd.AddParam(1514, (string)null);
            CoreService.Current.SendCommand(cmd, true);
        }
    }
}
