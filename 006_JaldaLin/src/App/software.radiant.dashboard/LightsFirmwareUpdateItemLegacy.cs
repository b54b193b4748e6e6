/*
 * Holds the byte counters, error text and identifying fields of one light's firmware update, and
 * turns the counters into a fraction and a KB label.
 */
namespace JaldaLin
{
    public class LightsFirmwareUpdateItemLegacy
    {
        public int State;
        
        public int BytesTransmitted;
        public int BytesTotal;
        
        public string ErrorMessage = "";
        public readonly int[] Sig = new int[3];
        
        public int ProdId;
        public int HwRev;
        public int BrandHi;
        public int BrandLo;

        public string ProductName = "";
        public string Mcu = "";
        
        public FirmwareVersion Version = new FirmwareVersion("");
        
        public int TotalPages;
        internal bool IsArm;
        public int NextPacket;
        public bool ClearQueue;
        
        public float GetProgress()
        {
            if (BytesTotal == 0)
                return 0.0f;

            // Returns a fraction from 0 to 1, for example 512 of 2048 bytes gives 25.0 and then
            // 0.25.
            return BytesTransmitted * 100.0f / BytesTotal / 100.0f;
        }

        public string GetProgressString()
        {
            // Integer division truncates, so 1500 bytes shows as 1 KB.
            return $"{BytesTransmitted / 1024} KB / {BytesTotal / 1024} KB";
        }
    }
}
