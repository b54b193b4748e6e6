/*
 * Builds and orders hierarchical page names of the form "Page 1.2.3". ParseName and FormatName
 * convert between the full name and its dotted index, and the string constructor splits the index
 * into one number per level. Generate makes a name that falls between two neighbours: it pads both
 * to the same depth, compares them as numbers through GetLong, then increments or extends the
 * earlier one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace JaldaLin
{
    public class PageName
    {
        private const string PREFIX = "Page";

        public readonly List<int> Data;

        public int Exp { get { return Data.Count; } }

        public int System { get { return (int)Math.Pow(10, Exp); } }

        public PageName(PageName other, int exp)
        {
            int diff = exp - other.Exp;
            if (diff < 0) Debugger.Break();

            Data = new List<int>(other.Data);

            for (int i = 0; i < diff; i++) Data.Add(0);
        }

        public PageName(string index)
        {
            var list = index.Split('.');

            Data = list
                .Select(s => int.Parse(s))
                .ToList();
        }

        public static string FormatName(string index) { return PREFIX + " " + index; }

        public static string ParseName(string name)
        {
            string pattern = string.Format(@"^{0} (?<index>\d+(\.\d+){{0,}})$", PREFIX);
            Match match = Regex.Match(name, pattern);

            if (!match.Success) return null;

            return match.Groups["index"].Value;
        }

        public void Extend(int value) { Data.Add(value); }

        public void Compress()
        {
            int newExp = Exp;
            for (int i = Exp - 1; i >= 0; i--)
            {
                if (Data[i] != 0) break;
                newExp = i;
            }

            List<int> res = Data.GetRange(0, newExp);
            Data.Clear();
            Data.AddRange(res);
        }

        /// <summary>
        /// Raises one level and zeroes every deeper one, so incrementing 1.5 at level 0 gives 2.0.
        /// </summary>
        public void Increment(int index)
        {
            if (index >= Exp)
            {
                Debugger.Break();
                return;
            }

            Data[index] += 1;

            for (int i = index + 1; i < Exp; i++) Data[i] = 0;
        }

        /// <summary>
        /// Reads the levels as digits in base System, with the last level least significant. For
        /// 1.2, System is 100 and the result is 2 + 1 * 100 = 102.
        /// </summary>
        public long GetLong()
        {
            long sum = 0;
            long mult = 1;

            for (int i = Exp - 1; i >= 0; i--)
            {
                int val = Data[i];
                sum += val * mult;
                mult *= System;
            }

            return sum;
        }

        public string GetIndex() { return string.Join(".", Data); }

        /// <summary>
        /// With both neighbours, the two-argument overload decides, and this falls back to index +
        /// 1 when that overload returns null. With only prev, that same object is incremented at
        /// its top level and returned. With no prev, index 0 gives "1".
        /// </summary>
        public static PageName Generate(int index, PageName prev, PageName next)
        {
            PageName result = null;

            if (prev != null && next != null) 
                result = Generate(prev, next);
            else if (prev != null)
            {
                prev.Increment(0);
                result = prev;
            }

            if (result == null) result = new PageName(string.Format("{0}", index + 1));

            return result;
        }

        /// <summary>
        /// Works on padded copies, so the caller's prev and next are left unchanged. A negative gap
        /// returns null.
        /// </summary>
        public static PageName Generate(PageName prev, PageName next)
        {
            int newExp = Math.Max(prev.Exp, next.Exp);

            prev = new PageName(prev, newExp);
            next = new PageName(next, newExp);

            int system = prev.System;

            long prevLong = prev.GetLong();
            long d = next.GetLong() - prevLong;
            if (d < 0) return null;

            // Adjacent or equal names need a deeper level: 1 and 2 give 1.1, and two equal 1s give
            // 1.0.1.
            if (d <= 1)
            {
                if (d == 0)
                {
                    prev.Extend(0);
                    next.Extend(0);
                }

                prev.Extend(1);
                next.Extend(0);
            }
            else
            {
                // For a wider gap, the method walks from the deepest level up and increments the
                // first level whose step, System raised to its distance from the end, exceeds the
                // gap. For 1.5 and 3.0 the gap is 300 - 105 = 195; level 1 fails at 100 and level
                // 0 passes at 10000, giving 2.0.
                bool match = false;
                for (int i = newExp - 1; i >= 0; i--)
                {
                    var exp = newExp - i;

                    if ((int)Math.Pow(system, exp) > d)
                    {
                        prev.Increment(i);
                        match = true;
                        break;
                    }
                }

                if (!match) Debugger.Break();
            }

            return prev;
        }
    }
}
