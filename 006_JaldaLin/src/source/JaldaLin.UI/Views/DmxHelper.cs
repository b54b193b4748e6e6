/*
 * Sends DMX settings to one or more lights through CoreService.Current.SendCommandForLights. Each
 * setting has a single-uuid overload that wraps the uuid in an array and a collection overload
 * that builds a BoxCommand with one key: 39 input mode, 1 address, 24 dimmer curve, 40 table, 41
 * pixels, 42 strobe, 45 AC failure and 46 failure. Enum values are cast to int unchanged. Strobe
 * is the only setting also written to DataService. SendDmxProfileCommand combines pixels, strobe
 * and table into one command.
 */
namespace JaldaLin
{
    public static class DmxHelper
    {
        public static void SendDmxInputSelect(long uuid, int mode)
        {
            SendDmxInputSelect(new []{ uuid }, mode);
        }

        public static void SendDmxInputSelect(System.Collections.Generic.IEnumerable<long> uuids, int mode)
        {
            var command = new BoxCommand();
            // mode is passed as given; this code does no range check.
            command.AddParam(39, mode);
            CoreService.Current.SendCommandForLights(uuids, command);
        }

        public static void SendDmxStrobeCommand(long uuid, DmxStrobe strobe)
        {
            SendDmxStrobeCommand(new[] { uuid }, strobe);
        }

        public static void SendDmxStrobeCommand(System.Collections.Generic.IEnumerable<long> uuids, DmxStrobe strobe)
        {
            var command = new BoxCommand();
            command.AddParam(42, (int) strobe);
            CoreService.Current.SendCommandForLights(uuids, command);
            // The local strobe value is written right after the send call returns.
            DataService.Instance.UpdateLightsDmxStrobe(uuids, strobe);
        }

        public static void SendDmxTableCommand(long uuid, DmxTable tableValue)
        {
            SendDmxTableCommand(new[] { uuid }, tableValue);
        }

        public static void SendDmxTableCommand(System.Collections.Generic.IEnumerable<long> uuids, DmxTable tableValue)
        {
            var command = new BoxCommand();
            command.AddParam(40, (int) tableValue);
            CoreService.Current.SendCommandForLights(uuids, command);
        }

        public static void SendDmxFailureCommand(long uuid, DmxFailure failureValue)
        {
            SendDmxFailureCommand(new[] { uuid }, failureValue);
        }

        public static void SendDmxFailureCommand(System.Collections.Generic.IEnumerable<long> uuids, DmxFailure failureValue)
        {
            var command = new BoxCommand();
            command.AddParam(46, (int) failureValue);
            CoreService.Current.SendCommandForLights(uuids, command);
        }

        public static void SendDmxDimmerCurveCommand(long uuid, DmxDimmerCurve dimmerCurveValue)
        {
            SendDmxDimmerCurveCommand(new[] { uuid }, dimmerCurveValue);
        }

        public static void SendDmxDimmerCurveCommand(System.Collections.Generic.IEnumerable<long> uuids, DmxDimmerCurve dimmerCurveValue)
        {
            var command = new BoxCommand();
            command.AddParam(24, (int) dimmerCurveValue);
            CoreService.Current.SendCommandForLights(uuids, command);
        }

        public static void SendDmxACFailureCommand(long uuid, DmxAcFailure value)
        {
            SendDmxACFailureCommand(new[] { uuid }, value);
        }

        public static void SendDmxACFailureCommand(System.Collections.Generic.IEnumerable<long> uuids, DmxAcFailure value)
        {
            var command = new BoxCommand();
            command.AddParam(45, (int) value);
            CoreService.Current.SendCommandForLights(uuids, command);
        }

        public static void SendDmxAddressCommand(long uuid, int addressValue)
        {
            SendDmxAddressCommand(new[] { uuid }, addressValue);
        }

        public static void SendDmxAddressCommand(System.Collections.Generic.IEnumerable<long> uuids, int addressValue)
        {
            var command = new BoxCommand();
            // addressValue goes under key 1 as given, with no range check here.
            command.AddParam(1, addressValue);
            CoreService.Current.SendCommandForLights(uuids, command);
        }

        public static void SendDmxPixelsCommand(long uuid, DmxPixels pixelsValue)
        {
            SendDmxPixelsCommand(new[] { uuid }, pixelsValue);
        }

        public static void SendDmxPixelsCommand(System.Collections.Generic.IEnumerable<long> uuids, DmxPixels pixelsValue)
        {
            var command = new BoxCommand();
            command.AddParam(41, (int) pixelsValue);
            CoreService.Current.SendCommandForLights(uuids, command);
        }

        public static void SendDmxProfileCommand(long uuid, DmxPixels pixels, DmxStrobe strobe, DmxTable table)
        {
            SendDmxProfileCommand(new[] { uuid }, pixels, strobe, table);
        }

        /// <summary>
        /// Only fields that are not NotAssigned are added, so one command can set any subset; for
        /// example, only pixels assigned sends only key 41. Unlike SendDmxStrobeCommand, this
        /// method writes strobe to DataService before the command is sent.
        /// </summary>
        public static void SendDmxProfileCommand(System.Collections.Generic.IEnumerable<long> uuids, DmxPixels pixels, DmxStrobe strobe, DmxTable table)
        {
            var command = new BoxCommand();

            if (pixels != DmxPixels.NotAssigned)
            {
                command.AddParam(41, (int) pixels);
            }

            if (strobe != DmxStrobe.NotAssigned)
            {
                command.AddParam(42, (int) strobe);
                DataService.Instance.UpdateLightsDmxStrobe(uuids, strobe);
            }

            if (table != DmxTable.NotAssigned)
            {
                command.AddParam(40, (int) table);
            }

            // When all three fields are NotAssigned, the command has no parameters. Debugger.Break
            // stops an attached debugger, and the empty command is still passed to
            // SendCommandForLights.
            if (command.Params.Count == 0)
            {
                System.Diagnostics.Debugger.Break();
            }

            CoreService.Current.SendCommandForLights(uuids, command);
        }
    }
}
