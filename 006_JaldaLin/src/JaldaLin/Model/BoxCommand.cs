/*
 * Holds one command for the box as a map from numeric keys to escaped string values, together with
 * an optional target list and routing flags. AddParam escapes values through
 * BoxCommandBuffer.PrepareParamValue and discards the cached wire form. GetString rebuilds that
 * form on demand, moving certain keys to the front or back, and returns the '&'-joined text.
 * CheckForMacro collapses a complete set of effect parameters into one packed hex value under key
 * 801 or 802. GetKey supplies the wire name of a key and is shared with BoxCommandBuffer.
 */
using JaldaLin.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JaldaLin
{
    public class BoxCommand
    {
        /// <summary>
        /// Caches the built wire form. Null means Prepare must rebuild it on the next GetString.
        /// </summary>
        private BoxCommandBuffer _buffer;

        public Dictionary<int, string> Params { get; }
        /// <summary>
        /// Stays null until a target is added or a list is set; TargetCount reads TargetList.Count,
        /// so it throws while the list is null.
        /// </summary>
        public List<ITarget> TargetList { get; private set; }
        public int TargetCount { get => TargetList.Count; }
        public int Size { get => Params.Count; }
        public bool ShortTimed { get; set; }
        public bool IsSetBrightnessCommand { get; set; }
        public bool IsNoTargetCommand { get; set; }
        public bool IsHighSpeedCommand { get; set; }
        public bool IsLightsObserverCommand { get; set; }
        public bool IsBackgroundCommand { get; set; }
        public bool SendToFront { get; set; }

        /// <summary>
        /// Params is copied into a new dictionary, but TargetList ends up as the very list object
        /// of the source, so targets added through either command show up in both. ShortTimed,
        /// SendToFront and the cached buffer are not copied, so the copy builds its own string on
        /// first use.
        /// </summary>
        public BoxCommand(BoxCommand command)
        {
            Params = new Dictionary<int, string>(command.Params);
            if (command.TargetList != null)
            {
                TargetList = new List<ITarget>();
                TargetList = command.TargetList;
            }
            IsSetBrightnessCommand = command.IsSetBrightnessCommand;
            IsNoTargetCommand = command.IsNoTargetCommand;
            IsHighSpeedCommand = command.IsHighSpeedCommand;
            IsLightsObserverCommand = command.IsLightsObserverCommand;
            IsBackgroundCommand = command.IsBackgroundCommand;
        }

        public BoxCommand()
        {
            Params = new Dictionary<int, string>();
        }

        public void AddTarget(ITarget t)
        {
            if (TargetList == null) TargetList = new List<ITarget>();
            TargetList.Add(t);
        }

        /// <summary>
        /// A null sequence resets the list to null. Otherwise the targets are appended to any
        /// already present rather than replacing them.
        /// </summary>
        public void SetTargetList(IEnumerable<ITarget> targets)
        {
            if (targets == null)
            {
                TargetList = null;
                return;
            }

            if (TargetList == null)
                TargetList = new List<ITarget>();

            foreach (var target in targets)
                TargetList.Add(target);
        }

        /// <summary>
        /// Setting a key again replaces its value. Clearing _buffer makes the next GetString
        /// include the change. A null value stays null and is later written as the bare key.
        /// </summary>
        public void AddParam(int key, string value = null)
        {
            Params[key] = BoxCommandBuffer.PrepareParamValue(value);
            _buffer = null;
        }

        public void AddParam(int key, int value)
        {
            AddParam(key, value.ToString());
        }

        public void AddParam(int key, long value)
        {
            AddParam(key, value.ToString());
        }

        public string GetString()
        {
            Prepare();
            return _buffer.GetRawString();
        }

        /// <summary>
        /// Wire order: 2001, then 7006, then one entry for each '|'-separated piece of 694, then
        /// every other key in dictionary enumeration order, and 3000, 2006 and 1002 last. Key 10002
        /// is never written. For example, {5:"x", 694:"a|b", 1002:"y", 2001:"4"} becomes
        /// "s2001=4&amp;s694=a&amp;s694=b&amp;s5=x&amp;s1002=y".
        /// </summary>
        private void Prepare()
        {
            // The cached buffer is reused until AddParam clears it.
            if (_buffer != null) return;
            var buffer = new BoxCommandBuffer();
            if (Params.Count > 0)
            {
                var value = string.Empty;
                if (Params.TryGetValue(2001, out value)) { buffer.Add(2001, value); }
                if (Params.TryGetValue(7006, out value)) { buffer.Add(7006, value); }
                if (Params.TryGetValue(694, out value))
                {
                    var split = value.Split('|');
                    foreach (var item in split) buffer.Add(694, item);
                }

                foreach (var entry in Params)
                {
                    switch (entry.Key)
                    {
                        case 694: continue;
                        case 2001: continue;
                        case 7006: continue;
                        case 3000: continue;
                        case 2006: continue;
                        case 1002: continue;
                        case 10002: continue;
                        default:
                            value = Params[entry.Key];
                            buffer.Add(entry.Key, value);
                            break;
                    }
                }
                if (Params.TryGetValue(3000, out value)) { buffer.Add(3000, value); }
                if (Params.TryGetValue(2006, out value)) { buffer.Add(2006, value); }
                if (Params.TryGetValue(1002, out value)) { buffer.Add(1002, value); }
            }
            _buffer = buffer;
        }

        /// <summary>
        /// Does nothing unless all nineteen listed keys are present. Otherwise it packs upper-case
        /// hex: 805 in four digits; when time applies, 60 in four digits and 36 and 64 in two each;
        /// then 6, 8, the scaled percentage from 5, 51, 32 and 43 in two digits each; then keys 12
        /// to 23 in ascending order in two digits each; then 10002 in four digits.
        /// </summary>
        public void CheckForMacro()
        {
            if (!Params.ContainsKey(805) ||
                !Params.ContainsKey(6) ||
                !Params.ContainsKey(8) ||
                !Params.ContainsKey(5) ||
                !Params.ContainsKey(51) ||
                !Params.ContainsKey(32) ||
                !Params.ContainsKey(43) ||
                !Params.ContainsKey(12) ||
                !Params.ContainsKey(15) ||
                !Params.ContainsKey(18) ||
                !Params.ContainsKey(21) ||
                !Params.ContainsKey(13) ||
                !Params.ContainsKey(16) ||
                !Params.ContainsKey(19) ||
                !Params.ContainsKey(22) ||
                !Params.ContainsKey(14) ||
                !Params.ContainsKey(17) ||
                !Params.ContainsKey(20) ||
                !Params.ContainsKey(23)) return;
            var p = string.Empty;
            var speed = 0;
            // A value that fails to parse becomes 0 instead of aborting. In the later try blocks,
            // one failure leaves every value after it in that block at 0, while earlier values
            // keep what they parsed.
            try { speed = int.Parse(Params[805]); }
            catch (Exception) { }
            // Example: 805 = "100" gives "0064".
            p += $"{speed:X04}";
            var time = false;
            Params.TryGetValue(60, out var value);
            // The time section is written only when key 60 exists and is not "65535". The same
            // test picks the result key: 801 with time, 802 without.
            if (value != null && !value.Equals("65535")) time = true;
            if (time)
            {
                var hours = 0;
                var minutes = 0;
                var seconds = 0;
                try
                {
                    hours = int.Parse(Params[60]);
                    minutes = int.Parse(Params[36]);
                    seconds = int.Parse(Params[64]);
                }
                catch (Exception) { }
                p += $"{hours:X04}{minutes:X02}{seconds:X02}";
            }
            int speed_f = 0;
            float bpm_f = 0;
            int led_42_r = 0;
            int led_42_lr_i = 0;
            int led_42_lr_o = 0;
            int led_42_int_r = 0;
            int[] r = new int[12];
            int led_42_g_r = 0;
            try
            {
                speed_f = int.Parse(Params[8]);
                // The '%' sign is stripped first. For example, "100%" gives 100 × 2.55 = 255,
                // which is written as FF.
                bpm_f = float.Parse(Params[5].Replace("%", ""));
                led_42_r = int.Parse(Params[51]);
                led_42_lr_i = int.Parse(Params[32]);
                led_42_lr_o = int.Parse(Params[43]);
                led_42_g_r = 0;
                // 10002 is optional and defaults to 0.
                if (Params.ContainsKey(10002)) led_42_g_r = int.Parse(Params[10002]);
                led_42_int_r = int.Parse(Params[6]);
                r[0] = int.Parse(Params[12]);
                r[1] = int.Parse(Params[13]);
                r[2] = int.Parse(Params[14]);
                r[3] = int.Parse(Params[15]);
                r[4] = int.Parse(Params[16]);
                r[5] = int.Parse(Params[17]);
                r[6] = int.Parse(Params[18]);
                r[7] = int.Parse(Params[19]);
                r[8] = int.Parse(Params[20]);
                r[9] = int.Parse(Params[21]);
                r[10] = int.Parse(Params[22]);
                r[11] = int.Parse(Params[23]);
            }
            catch (Exception) { }
            p += $"{led_42_int_r:X02}{speed_f:X02}{(int)Math.Round(bpm_f * 2.55f):X02}{led_42_r:X02}{led_42_lr_i:X02}{led_42_lr_o:X02}";
            for (var i = 0; i < 12; i++) p += $"{r[i]:X02}";
            p += $"{led_42_g_r:X04}";
            var prog = time ? 801 : 802;
            // All consumed keys, including the optional 60, 36, 64 and 10002, are removed, so only
            // the packed value remains. Params is changed directly rather than through AddParam,
            // so _buffer is not cleared. The change reaches the built string only if this runs
            // before the first GetString.
            Params.Remove(805);
            Params.Remove(6);
            Params.Remove(8);
            Params.Remove(5);
            Params.Remove(51);
            Params.Remove(32);
            Params.Remove(43);
            Params.Remove(12);
            Params.Remove(15);
            Params.Remove(18);
            Params.Remove(21);
            Params.Remove(13);
            Params.Remove(16);
            Params.Remove(19);
            Params.Remove(22);
            Params.Remove(14);
            Params.Remove(17);
            Params.Remove(20);
            Params.Remove(23);
            Params.Remove(60);
            Params.Remove(36);
            Params.Remove(64);
            Params.Remove(10002);
            Params[prog] = p;
        }

        public override string ToString()
        {
            // Produces debug text such as "[s5=x&sh1000=y&]". Keys appear in dictionary order
            // without Prepare's reordering, and every pair, the last one included, ends with '&'.
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            foreach (var item in Params)
            {
                var key = GetKey(item.Key);
                sb.Append(key + "=" + item.Value + "&");
            }
            sb.Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// Keys 1000, 1004, 2037, 4005, 4007, 4009, 5011, 5012, 7004 and 7007 take the prefix "sh";
        /// all others take "s". So 1000 becomes "sh1000" and 2001 becomes "s2001".
        /// </summary>
        public static string GetKey(int key)
        {
            switch (key)
            {
                case 1000:
                case 1004:
                case 2037:
                case 4005:
                case 4007:
                case 4009:
                case 5011:
                case 5012:
                case 7004:
                case 7007:
                    return $"sh{key}";
            }
            return $"s{key}";
        }
    }
}
