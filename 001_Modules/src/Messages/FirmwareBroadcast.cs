namespace JaldaLin.Messages
{
    /// <summary>
    /// Sent when a firmware broadcast starts, ends or waits for the lights to reboot.
    /// </summary>
    public class FirmwareBroadcast
    {
    }
}
