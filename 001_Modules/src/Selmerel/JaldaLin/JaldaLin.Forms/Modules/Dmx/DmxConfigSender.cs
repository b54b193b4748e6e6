/*
 * Packs a full DMX settings change into one `BoxCommand` and sends it through `CoreService`. The
 * address is always sent. Each other setting is added only when it differs from its `NoChange`
 * sentinel, or from -2 for the input select, so unchanged settings are left out of the command.
 * The fixture number and CRMX link key are converted into payloads by their helpers. Finally, a
 * target built from the silent flag and an "Accept DMX" prompt is attached, transmission is
 * stopped, and the command is sent.
 */
namespace JaldaLin
{
    public static class DmxConfigSender
    {
        public static void SendConfig(
            int address,
            DmxPixels pixels,
            DmxTable table,
            DmxStrobe strobe,
            DmxFailure failure,
            DmxAcFailure acFailure,
            int inputSelect,
            DmxDimmerCurve dimmer,
            string fixtureNumber,
            string crmxLinkKey,
            bool crmxLinkKeyMode,
            int crmxLinkKeyUniverse,
            bool silent,
            DmxFan fan)
        {
            var command = new BoxCommand();
            command.AddParam(1, address);

            if (pixels != DmxPixels.NoChange)
                command.AddParam(41, pixels switch
                {
                    DmxPixels.Undefined => (int)DmxPixels.None,
                    _ => (int)pixels
                });

            if (table != DmxTable.NoChange) command.AddParam(40, (int)table);
            if (strobe != DmxStrobe.NoChange) command.AddParam(42, (int)strobe);
            if (failure != DmxFailure.NoChange) command.AddParam(46, (int)failure);
            if (acFailure != DmxAcFailure.NoChange) command.AddParam(45, (int)acFailure);
            // -2 is the int counterpart of `NoChange` for the input select and matches the
            // sentinel used in `DmxController.UpdateDmxData`.
            if (inputSelect != -2) command.AddParam(39, inputSelect);
            if (dimmer != DmxDimmerCurve.NoChange) command.AddParam(24, (int)dimmer);
            if (fan != DmxFan.NoChange) command.AddParam(28, (int)fan);

            // A blank or whitespace-only fixture number adds no parameter.
            if (!string.IsNullOrWhiteSpace(fixtureNumber))
            {
                var lightName = LightNameHelper.GetChangeLightNamePayload(0, fixtureNumber, 0, false, false);
                command.AddParam(600, lightName);
            }

            if (!string.IsNullOrEmpty(crmxLinkKey))
            {
                var array = CrmxTools.GetLinkKey141Payload(true, crmxLinkKey, crmxLinkKeyMode, crmxLinkKeyUniverse);
                // The link-key bytes go into the command as a hex string of the full array length.
                var s = HexConvert.GetString(array, array.Length);
                command.AddParam(1510, s);
            }

            // The silent flag becomes 1 or 0 for the target factory, together with the prompt
            // text; for example, address 17 gives "Accept DMX 17?".
            var temp = silent ? 1 : 0;
            var message = $"Accept DMX {address}?";
            var target = TargetFactory.GetTarget(temp, message);

            command.AddTarget(target);

            // Transmission is stopped before the command is sent.
            CoreService.Current.StopTransmit();
            CoreService.Current.SendCommand(command);
        }
    }
}
