/*
 * Asks the connected device for the lights on one discovery page. RequestLightsForPosition
 * registers this object with AckReceiver and then sends two commands through
 * App.Current.Service.SendCommand: key 10005 carrying the page position, followed by key 10006
 * with no value. The IAckReceiverListener methods, OnACK016 among them with its page counts and
 * uuid list, are the interface methods AckReceiver can call on this object.
 */
namespace JaldaLin
{
    public class FlowSetLightsDiscoveringHelper : IAckReceiverListener
    {
        public event System.Action<ACK_BROADCAST_INFO_016>? FlowSetLightsDiscovered;
        public event System.Action? FlowSetLightsDiscovering;

        /// <summary>
        /// The order is fixed: the listener is added before either command goes out, and the page
        /// position is sent before the request for the lights on that page.
        /// </summary>
        public void RequestLightsForPosition(int position)
        {
            AckReceiver.AddListener(this);
            SetCurrentLightsPage(position);
            RequestDiscoveredLights();
        }

        private static void SetCurrentLightsPage(int position)
        {
            var command = new BoxCommand();
            command.AddParam(10005, position);
            App.Current.Service.SendCommand(command, true);
        }

        private static void RequestDiscoveredLights()
        {
            var command = new BoxCommand();
            command.AddParam(10006, null);
            App.Current.Service.SendCommand(command, true);
        }

        public void OnACK200(long uuid, bool isSpecial, int command, int result1, int result2, int result3, int result4)
        {

        }

        public void OnACK001(long uuid, bool isSpecial, ILight l)
        {

        }

        public void OnACK015(long uuid, bool isSpecial, int token)
        {

        }

        public void OnACK002(long uuid, bool isSpecial, string name, bool isLocked)
        {

        }

        public void OnTimeout(long uuid, bool isSpecial)
        {

        }

        public void OnAckReceived(long uuid, bool isSpecial, int ackType)
        {

        }

        public void OnACK016(int totalPages, int currentPage, int lightsCount, System.Collections.Generic.IEnumerable<long> uuids)
        {
          
        }
    }
}
