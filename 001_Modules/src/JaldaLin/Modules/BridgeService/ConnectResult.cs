namespace JaldaLin
{
    public class ConnectResult
    {
        public bool Success { get; set; }
        public uint Esp32Uuid { get; set; }
    }
}
