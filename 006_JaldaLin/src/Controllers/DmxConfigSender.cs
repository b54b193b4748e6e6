/*
 * Packs the DMX device settings into one box command aimed at the default box target. It then
 * stops the current transmission and sends that command as a blocking call.
 */
namespace JaldaLin
{
    public class DmxConfigSender
    {
        public static void SendConfig(
                    int dmxAddress,
                    DmxPixels pixels,
                    DmxTable table,
                    DmxStrobe strobe,
                    DmxFailure failure,
                    DmxAcFailure acFailure,
                    int inputSelect,
                    DmxDimmerCurve dimmer
                                    )
        {
            var boxCommand = new BoxCommand();

            boxCommand.AddParam(GCH_TAG_ENUM.DMX_DEVICE_ADDRESS, dmxAddress);
            // DmxPixels.None is sent as 0. Every other pixel mode, and every other enum below,
            // goes out as its plain integer value.
            boxCommand.AddParam(GCH_TAG_ENUM.PIXELS, pixels == DmxPixels.None ? 0 : (int)pixels);
            boxCommand.AddParam(GCH_TAG_ENUM.TABLE, (int)table);
            boxCommand.AddParam(GCH_TAG_ENUM.STROBE, (int)strobe);
            boxCommand.AddParam(GCH_TAG_ENUM.DMX_FAILURE_BEHAVIOR, (int)failure);
            boxCommand.AddParam(GCH_TAG_ENUM.AC_POWER_FAILURE_BEHAVIOR, (int)acFailure);
            boxCommand.AddParam(GCH_TAG_ENUM.DMX_INPUT_SELECTED, inputSelect);
            boxCommand.AddParam(GCH_TAG_ENUM.DIMMER, (int)dimmer);

            boxCommand.AddTarget(TargetFactory.Create(TargetTypes.BOX, SelmerelTargetId.Default));

            // The transmission is stopped before the config is sent. Both calls use the same 1500
            // ms command spacing.
            App.Current.Service.StopTransmit(sendAwaitCmd: true, commandSpacingMs: 1500);

            // This is a blocking send, so SendConfig returns only when the service's blocking call
            // returns.
            App.Current.Service.SendCommand(boxCommand, isBlockingCall: true, commandSpacingMs: 1500);
        }
    }
}
