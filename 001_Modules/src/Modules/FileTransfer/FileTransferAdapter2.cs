/*
 * Wraps the two file-transfer commands sent through CoreService. Command 613 opens or closes a
 * transfer for a device uuid and yields a 16-bit transfer id. Command 614 fetches one numbered
 * chunk of a transfer and parses it into a FileTransferChunk. Each method builds its request
 * string with FileTransferRequest, wraps it in a BoxCommand that has no target, and awaits the
 * reply, creating a CancellationTokenSource when none is passed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Selmerel.Core;

namespace JaldaLin
{
    public static class FileTransferAdapter2
    {
        private const string TAG = "FileTransfer/FileTransferAdapter2";

        public static async Task<ushort> Send613Ex(long uuid, bool start, CancellationTokenSource cts)
        {
            Logger.Info(TAG, $"uuid:{uuid}, start:{start}");

            // Start maps to control value 1 and stop to 0.
            var control = start ? 1 : 0;
            String req = FileTransferRequest.Get613(uuid, control);
            var command = new BoxCommand { IsNoTargetCommand = true };
            command.AddParam(613, req);
            Logger.Info(TAG, $"command:{command}");

            if (cts == null)
            {
                cts = new CancellationTokenSource();
            }
            var response = await CoreService.Current.Async_SendCommand(613, command, cts);
            // Only the first response value is read. Its first two decoded bytes become the id in
            // the machine's byte order.
            var bytes = HexConvert.GetBytes(response.First(), 0);
            var transfer_id = BitConverter.ToUInt16(bytes, 0);
            return transfer_id;
        }

        public static async Task<FileTransferChunk> Send614Ex(ushort transfer_id, ushort chunk_num, CancellationTokenSource cts)
        {
            var req = FileTransferRequest.Get614(transfer_id, chunk_num);
            var command = new BoxCommand {IsNoTargetCommand = true};
            command.AddParam(614, req);
            
            if (cts == null)
            {
                cts = new CancellationTokenSource();
            }
            var response = await CoreService.Current.Async_SendCommand(614, command, cts);
            // A null response or a null first value returns null instead of a chunk. ParseChunk
            // also returns null for a payload it cannot parse.
            var value = response?.First();
            if (value == null)
            {
                return null;
            }

            var chunk = FileTransferUtils.ParseChunk(value);
            return chunk;
        }
    }
}
