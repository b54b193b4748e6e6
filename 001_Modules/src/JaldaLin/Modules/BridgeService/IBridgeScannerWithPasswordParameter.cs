namespace JaldaLin
{
    /// <summary>A scanner that needs the SelmerelBox pairing code (and, for developers, a serial number) to find it.</summary>
    public interface IBridgeScannerWithPasswordParameter
    {
        void SetDebugSerial(string serial);

        void SetPassword(string password);
    }
}
