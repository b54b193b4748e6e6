/*
 * Turns a scanned barcode of three digits, a hyphen and seven digits into a numeric id, a serial
 * and a name string. Parse checks the shape with a regex, converts both parts and asks
 * GetProductName for the name. Anything that doesn't match leaves a result with id 0, which
 * CustomerOrder.AddItem treats as a rejection.
 */
namespace JalreZo
{
    public static class Parser
    {
        /// <summary>
        /// Maps an id to a fixed name. For ids 37, 38 and 39 the serial chooses between two names
        /// at a threshold, and unknown ids give an empty string.
        /// </summary>
        private static string GetProductName(int prodId, int serial)
        {
            switch (prodId)
            {
                case 7:return "AL1";
                case 9:return "AL3";
                case 10:return "ART7 WIFI";
                case 12:return "AL6-S";
                case 13:return "AL6-M";
                case 14:return "AL6-L";
                case 15:return "AL3-M";
                case 16:return "AL7-L";
                case 17:return "AL7-XL";
                case 18:return "AL7-XXL";
                case 19:return "AC1";
                case 22:return "AC4";
                case 24:return "AX10";
                case 25:return "ART7 U";
                case 26:return "AX7";
                case 27:return "AX3";
                case 28:return "AX24";
                case 35:return "AX1";
                case 37:
                    // Example: barcode 037-0100001 parses to id 37 and serial 100001, which meets
                    // the threshold and yields AX5-BTB; serial 100000 would yield AX5.
                    if (serial >= 100001)
                    {
                        return "AX5-BTB";
                    }
                    return "AX5";
                case 38:
                    if(serial >= 202801)
                    {
                        return "FP1-BTB";
                    }
                    return "TITAN";
                case 39:
                    if(serial >= 100101)
                    {
                        return "FP2-BTB";
                    }
                    return "HELIOS";
                case 40:return "AX2-100";
                case 41:return "AX2-50";
                case 43:return "LEO FRESNEL";
                case 45:return "HYPERION";
                case 46:return "NYX";
                case 47:return "PB15";
                case 48:return "AX9";
                case 49:return "HYDRA";
                case 50:return "PLUTO FRESNEL";
                case 51:return "LUNA";
                case 52:return "IRIS";
                case 54:return "LUNA PREPCASE";
                case 55:return "HEMERA";
                case 57:return "HELENA";
                case 526:return "FP1-CHRCSE-EU";
                case 533:return "FP5-PS";
                case 541:return "FP3-DTL";
                case 546:return "PB15-CHRCSE-EU";
                case 547:return "PB15-ACCCSE";
                case 549:return "AX9-CHRPLT-8-EU";
                default:
                    return "";
            }
        }

        public static ParseResult Parse(string barcode)
        {
            var result = new ParseResult();

            try
            {
                // The anchors force the whole string to match. Leading zeros are allowed, so
                // 035-0000001 gives id 35 and serial 1.
                var patttern = "^(\\d{3})-(\\d{7})$";
                var match = System.Text.RegularExpressions.Regex.Match(barcode, patttern);

                if (match.Success)
                {
                    var sProdId = match.Groups[1].Value;
                    var sSerial = match.Groups[2].Value; 
                    result.ProdId = int.Parse(sProdId);
                    result.Serial = int.Parse(sSerial);

                    // Id 000 skips the lookup, so Name stays null.
                    if(result.ProdId != 0)
                    {
                        result.Name = GetProductName(result.ProdId, result.Serial);
                    }
                }

            }
            catch (System.Exception e)
            {
                // A null barcode makes Regex.Match throw. The exception lands here and the default
                // result, with id 0, is returned.
                System.Console.WriteLine(e.Message);
                System.Diagnostics.Debugger.Break();
            }

            return result;
        }
    }

    /// <summary>
    /// Plain result holder. All fields keep their defaults (0, 0 and null) when the barcode doesn't
    /// match.
    /// </summary>
    public class ParseResult
    {
        public int ProdId;
        public int Serial;
        public string Name;
    }
}
