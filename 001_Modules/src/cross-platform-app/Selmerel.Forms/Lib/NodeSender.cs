/*
 * Sends the node protocol and universe values as untargeted box commands. Sending is either
 * fire-and-forget or awaits the value echoed in the reply, with a 1500 ms timeout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    public static class NodeSender
    {
        private const string TAG = "Wifi/NodeSender";

        /// <summary>
        /// Fire-and-forget: the reply, if any, is not read.
        /// </summary>
        public static void SendProtocolSync(NodeProtocol protocol)
        {
            var command2 = new BoxCommand { IsNoTargetCommand = true };
            command2.AddParam(0x0B68, (int)protocol);
            CoreService.Current.SendCommand(command2, true);
        }

        /// <summary>
        /// Returns the protocol the node reports. A mismatch is only logged, and with Undefined any
        /// reply is accepted without a warning. Any exception is logged and the method returns 0.
        /// </summary>
        public static async Task<NodeProtocol> SendProtocol(NodeProtocol protocol)
        {
            Logger.Info(TAG, $"protocol:{protocol}");

            try
            {
                var command = new BoxCommand { IsNoTargetCommand = true };
                command.AddParam(0x0B68, (int)protocol);
                var cts = new CancellationTokenSource();
                var result = await CoreService.Current.Async_SendCommand(0x0B68, command, cts, 1500);
                var rItem = result.First2();
                var rProtocol = (NodeProtocol)rItem.ToInt32();
                Logger.Info(TAG, $"item:{rItem}, result:{rProtocol}");

                if (protocol != NodeProtocol.Undefined && protocol != rProtocol) Logger.Warn(TAG, "bad response");

                return rProtocol;
            }
            catch (Exception exc)
            {
                Logger.Error(TAG, exc);
            }

            return 0;
        }

        /// <summary>
        /// Unlike SendProtocol, exceptions reach the caller. The value is sent as an int and the
        /// reply is read back as a 16-bit number. The default 0xFFFF is logged as "FFFF/65535".
        /// </summary>
        public static async Task<ushort> SendUniverseNum(CancellationTokenSource cts, ushort universe = 0xFFFF)
        {
            Logger.Info(TAG, $"universe:{universe:X4}/{universe}");

            var command = new BoxCommand { IsNoTargetCommand = true };
            command.AddParam(0x0B69, (int)universe);
            var result = await CoreService.Current.Async_SendCommand(0x0B69, command, cts, 1500);
            var rItem = result.First2();
            var rUniverse = (ushort)rItem.ToUInt16();
            Logger.Info(TAG, $"item:{rItem}, result:{rUniverse}");

            return rUniverse;
        }
    }
}
