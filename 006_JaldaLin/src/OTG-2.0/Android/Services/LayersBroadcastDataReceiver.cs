/*
 * Static helpers that read broadcast status reply strings: the broadcast id, idle and phase
 * markers, the sending percent and a CRC value.
 */
using System;
using System.Linq;

namespace JaldaLin
{
    public static class LayersBroadcastDataReceiver
    {
        public static uint GetBroadcastIdFromStatusReply(string value)
        {
            uint result = 0;

            try
            {
                // Reads eight hex digits starting at index 3, so 0000001A gives 26. A reply that
                // is too short or not hex yields 0.
                result = Convert.ToUInt32(value.Substring(3, 8), 16);
            }
            catch
            {
                return result;
            }

            return result;
        }

        public static bool IsIdleStatusReply(string value)
        {
            return value.Equals("IDLE");
        }

        public static bool IsPostDeliveryStatusReply(string value)
        {
            return value.Contains(" POST DELIVERY ");
        }

        public static bool IsSendingStatusReply(string value)
        {
            return value.Contains(" SENDING ");
        }

        public static int GetSendingPercentFromStatusReply(string value)
        {
            int result = -1;

            // The text after the first 20 characters must split on " OF " into exactly two parts,
            // or the result is -1.
            var words = value.Substring(20).Split(new string[] { " OF " }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length != 2)
            {
                return result;
            }

            try
            {
                // For 5 OF 10: round(50) = 50, times 0.8 is 40, plus 10 is 50. A total of 0 gives
                // 0, and a parse error leaves -1.
                float current = int.Parse(words[0]);
                float total = int.Parse(words[1]);
                if (total == 0)
                {
                    result = 0;
                }
                else
                {
                    //10..90
                    result = (int)(Math.Round(current / total * 100) * 0.8) + 10;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return result;
        }

        public static int ParseCrc(string value)
        {
            int result = -1;

            try
            {
                // Non-numeric text returns -1.
                result = int.Parse(value);
            }
            catch
            {
                return result;
            }

            return result;
        }
    }
}
