/*
 * Orders strings without regard to case, comparing runs of digits by their numeric value, so "a2"
 * sorts before "a10"; null sorts before any string.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace JaldaLin
{
    public class NaturalStringComparer2 : IComparer<string>
    {
        /// <summary>
        /// Splits at each boundary between a digit and a non-digit without removing characters, so
        /// "item10b" gives "item", "10" and "b".
        /// </summary>
        static readonly Regex _re = new Regex(@"(?<=\D)(?=\d)|(?<=\d)(?=\D)", RegexOptions.Compiled);
        public int Compare(string x, string y)
        {

            try
            {
                if (x == null && y == null)
                {
                    return 0;
                }

                if (x == null)
                {
                    return -1;
                }

                if (y == null)
                {
                    return 1;
                }

                x = x.ToLower();
                y = y.ToLower();

                // When one string is a prefix of the other under the culture-sensitive comparison,
                // the shorter one sorts first without any splitting, so "abc" comes before "abcd".
                int shortest = Math.Min(x.Length, y.Length);
                //Length                ~ 0(1)
                //string.Compare        ~ o(n)

                if (string.Compare(x, 0, y, 0, shortest) == 0)
                {
                    if (x.Length == y.Length)
                    {
                        return 0;
                    }

                    return x.Length < y.Length ? -1 : 1;
                }

                // Parts are compared in pairs: for "a2" and "a10" the "a" parts match and 2 < 10
                // gives -1. If all shared parts tie, ordinal order of the whole lowercased strings
                // decides.
                var xx = _re.Split(x);
                var yy = _re.Split(y);

                shortest = Math.Min(xx.Length, yy.Length);
                for (int i = 0; i < shortest; i++)
                {
                    int result = PartCompare(xx[i], yy[i]);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                return string.Compare(x, y, StringComparison.Ordinal);
            }
            catch (Exception e)
            {
                // Any exception is reported, and the result falls back to ordinal order.
                Tiamat.ShitHappens(e, "NaturalComparer2 x:[[" + x + "]]; y:[[" + y + "]]");
                return string.Compare(x, y, StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Parts are compared as numbers only when both parse as int, so a digit run too large for
        /// int is compared as ordinal text.
        /// </summary>
        private static int PartCompare(string x, string y)
        {
            if (int.TryParse(x, out var xVal) &&
                int.TryParse(y, out var yVal))
            {
                return xVal.CompareTo(yVal);
            }
            return string.Compare(x, y, StringComparison.Ordinal);
        }
    }
}
