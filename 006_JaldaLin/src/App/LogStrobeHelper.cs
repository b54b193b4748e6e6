/*
 * Maps 0–99 logarithmically onto 0–248 and back. LogToLin(9) is 124 and LogToLin(99) is 248, with
 * larger inputs capped at 248, and LinToLog(124) is 9.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LogStrobeHelper : Helper
    {


        public static int LogToLin(int log)
        {
            int lin = (int)Math.Round(Math.Log10(log + 1) * 124);
            if (lin > 248)
            {
                lin = 248;
            }
            return lin;
        }

        public static int LinToLog(int lin)
        {
            return (int)Math.Round(Math.Pow(10, 2d * lin / 248) - 1);
        }
    }
}
