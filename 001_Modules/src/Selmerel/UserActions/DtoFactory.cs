namespace JaldaLin
{
    /// <summary>
    /// The objects the remote control's API hands out beside targets and programs.
    /// </summary>
    public static class DtoFactory
    {
        /// <summary>The app's state: online, the bridge and its firmware.</summary>
        public static object CreateStatus()
        {
            var bridge = BridgeData.Current.CurrentBridge;
            return new
            {
                online = SystemInfo.Current.IsOnline,
                bridge = bridge?.Name,
                bridgeState = bridge?.Runtime.State.ToString(),
                firmware = bridge == null ? null : BridgeData.Current.FirmwareVersion?.ToString()
            };
        }
    }
}
