/*
 * Converts UUID strings to one lowercase 128-bit form so that short and full spellings of the same
 * UUID compare equal.
 */
using System;

namespace JaldaLin
{

    public static class BleUuid
    {
        public static string GetUuid(string uuid)
        {
            // Strings longer than five characters are returned with only their case changed.
            uuid = uuid.Length > 5 ? uuid : "0000" + uuid + "-0000-1000-8000-00805f9b34fb";

            return uuid.ToLower();
        }

        public static bool Equals(string key1, string key2)
        {
            key1 = GetUuid(key1);
            key2 = GetUuid(key2);

            return key1.Equals(key2, StringComparison.InvariantCultureIgnoreCase);
        }
    }

}
