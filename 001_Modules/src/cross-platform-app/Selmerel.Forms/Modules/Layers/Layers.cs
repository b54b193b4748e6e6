namespace JaldaLin
{
    /// <summary>
    /// Command parameters of the layer effects and the layer broadcast (the name ends with the parameter number).
    /// </summary>
    public static class Layers
    {
        public const int LayerEffect_0x02B7 = 0x02B7;
        public const int BroadcastCrc_0x02B8 = 0x02B8;
        public const int BroadcastStatus_0x02B9 = 0x02B9;
        public const int BroadcastData_0x02BA = 0x02BA;
        public const int BroadcastStop_0x02BB = 0x02BB;
    }
}
