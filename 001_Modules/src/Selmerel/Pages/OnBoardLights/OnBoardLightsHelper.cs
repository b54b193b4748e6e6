/*
 * Sends an on-board light rename command. The old pin, the new pin and the encoded name are packed
 * into one hex parameter, and the command goes to the on-board target after any current
 * transmission is stopped.
 */
using Tiamat;

namespace JaldaLin.Pages
{
    public static class OnBoardLightsHelper
    {
        /// <summary>
        /// The parameterless Send puts the current value into the name, then increments it.
        /// </summary>
        public static int _index = 1; 
        
        public static void Send()
        {
            string name = $"test{_index++}";
            Send(234567, 123456, name);
        }

        public static void Send(int oldPin, int newPin, string name)
        {
            string hexName = LightNameHelper.EncodeLightName(name);
            // Each pin becomes 8 zero-padded lowercase hex digits (255 gives 000000ff), followed
            // by the encoded name.
            string hex = $"{oldPin:x8}{newPin:x8}{hexName}";

            var command = new BoxCommand();
            command.AddParam(619, hex);
            command.AddTarget(TargetFactory.Create(TargetTypes.OnBoard, 0));
            CoreService.Current.StopTransmit(true, 1500);
            CoreService.Current.SendCommand(command, true, 1500);
        }

        public static void Stop()
        {
            CoreService.Current.StopTransmit(true, 0);
        }
    }
}
