namespace JaldaLin
{
    // Ack types the pages wait for (the first byte of an ack record).
    public static class ACKType
    {
        // The light answers a master PIN change with a command result (ack 200).
        public const int AT_LIGHTS_UPDATE_MASTERPIN = 200;
    }
}
