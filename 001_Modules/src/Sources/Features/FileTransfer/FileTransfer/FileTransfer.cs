/*
 * Downloads a file from one light over a two-command exchange and returns its bytes, while a
 * progress popup shows the status. The public Start shows the popup and forwards progress messages
 * to it. It closes the popup whether the transfer succeeds or fails, and logs and rethrows any
 * error. The private Start opens a transfer with Send613Ex to get a transfer id, then polls chunk
 * 0 with Send614Ex until the light answers with data. It then requests chunks by increasing index
 * and appends their payloads to a buffer until the reported file size is reached. If anything
 * throws after a transfer id was obtained, a stop request is sent before the exception propagates.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace JaldaLin
{
    public class FileTransferProgressArgs
    {
        public int Progress;
        public string Message;

        public FileTransferProgressArgs(int progress, string message)
        {
            Progress = progress;
            Message = message;
        }
    }

    public static class FileTransfer
    {
        private const string TAG = "FileTransfer/FileTransfer";

        public static async Task<byte[]> Start(long uuid)
        {
            Logger.Info(TAG, $"uuid:{uuid}");
            var progress = new Progress<FileTransferProgressArgs>();
            var cts = new CancellationTokenSource();
            var progressPopup = new FileTransferProgressPopup(cts);
            progress.ProgressChanged += (s, args) =>
                                        {
                                            // A negative Progress shows only the message; every
                                            // report in this code uses -1, so only the message
                                            // form appears here.
                                            progressPopup.Message = args.Progress >= 0
                                                                        ? $"{args.Progress} %\n{args.Message}"
                                                                        : args.Message;
                                        };
            // The popup is shown without awaiting it, so the transfer runs while it is open; the
            // popup receives cts, the same source passed to every adapter call.
            SelmerelNavigation.Current.ShowPopup(progressPopup);
            try
            {
                var result = await Start(uuid, progress, cts);
                SelmerelNavigation.Current.ClosePopup(progressPopup);
                return result;
            }
            catch (Exception e)
            {
                Logger.Warn(TAG, e);
                throw;
            }
            finally
            {
                SelmerelNavigation.Current.ClosePopup(progressPopup);
            }
        }

        private static async Task<byte[]> Start(long uuid, IProgress<FileTransferProgressArgs> progressTracker, CancellationTokenSource cts)
        {
            // Declared outside the try so the catch block can tell whether a transfer was opened
            // and must be stopped.
            ushort transfer_id = 0;

            try
            {
                var send613 = true;
                int fileSize = 0;
                int chunkCount = 0;
                // Counts consecutive one-second waits on a socket_not_initialized reply since the
                // last start request.
                int second_counter = 0;

                FileTransferChunk chunk = null;
                for (; ; )
                {
                    Logger.Info(TAG, $"while... send613:{send613}, transfer_id:{transfer_id}, fileSize:{fileSize}, chunkCount:{chunkCount}, second_counter:{second_counter}");
                    if (send613)
                    {
                        second_counter = 0;
                        send613 = false;
                        progressTracker.Report(new FileTransferProgressArgs(-1, "Starting transfer..."));
                        try
                        {
                            // Cancellation propagates unchanged, while any other failure of the
                            // start request is replaced with a fixed message.
                            transfer_id = await FileTransferAdapter2.Send613Ex(uuid, true, cts);
                        }
                        catch (TaskCanceledException)
                        {
                            throw;
                        }
                        catch (Exception)
                        {
                            throw new Exception("Failed to start transfer (s613).");
                        }
                        Logger.Info(TAG, $"transfer_id:{transfer_id}");
                        // A transfer id of 0 ends the handshake; chunk is still null then, and the
                        // failure is reported below as "Failed to get transfer_id."
                        if (transfer_id == 0)
                            break;

                        // With uuid 0 the user is prompted to tap the light while chunk 0 is
                        // polled.
                        if (uuid == 0)
                        {
                            progressTracker.Report(new FileTransferProgressArgs(-1, "Please tap the Light!"));
                        }

                        second_counter = 0;
                    }

                    // Chunk 0 is requested first; its reply confirms the transfer has started and
                    // carries the file size and the first payload.
                    chunk = await FileTransferAdapter2.Send614Ex(transfer_id, 0, cts);
                    if (chunk == null)
                        break;
                    Logger.Info(TAG, $"chunk:{chunk}");

                    var socket_not_initialized = chunk.chunk_num_or_error_num == 0xFFF1;
                    Logger.Info(TAG, $"socket_not_initialized:{socket_not_initialized}");
                    if (socket_not_initialized)
                    {
                        await Task.Delay(1000);
                        // After more than 10 consecutive waits, that is on the 11th, the start
                        // request is sent again and the counter resets.
                        if (++second_counter > 10)
                        {
                            send613 = true;
                        }
                        continue;
                    }

                    var chunk_not_available = chunk.chunk_num_or_error_num == 0xFFF4;
                    Logger.Info(TAG, $"chunk_not_available:{chunk_not_available}");
                    // This wait has no retry limit; only a different reply or an exception from
                    // the adapter ends it.
                    if (chunk_not_available)
                    {
                        await Task.Delay(1000);
                        continue;
                    }

                    break;
                }

                // Any other reply ends the loop. It counts as started only if it is non-null with
                // reply_type set; otherwise the error message depends on which step failed.
                var started = chunk != null && chunk.reply_type;
                Logger.Info(TAG, $"started:{started}");
                if (!started)
                {
                    string errorMessage = null;
                    if (transfer_id == 0)
                    {
                        errorMessage = "Failed to get transfer_id.";
                    }
                    else if (chunk == null)
                    {
                        errorMessage = "Communication error.";
                    }
                    else
                    {
                        errorMessage = chunk.GetErrorString();
                    }
                    Logger.Info(TAG, "errorMessage:" + errorMessage);
                    throw new Exception(errorMessage);
                }

                var file_size = chunk.file_size;
                const uint max_payload = 110;
                // The buffer gets 14 spare bytes per possible chunk of 110 bytes: a file_size of
                // 1000 gives 1000 / 110 = 9, plus 1 makes 10, so the buffer is 1140 bytes, trimmed
                // back to 1000 at the end.
                var overdrawned_chunk_count = (file_size / max_payload) + 1;
                var buffer_size = file_size + (overdrawned_chunk_count * 14);
                var buffer = new byte[buffer_size];
                Logger.Info(TAG, $"file_size:{file_size}, max_payload:{max_payload}, overdrawned_chunk_count:{overdrawned_chunk_count}, buffer_size:{buffer_size}");

                if (chunk.bytes == null)
                {
                    Debugger.Break();
                }

                // index is the chunk number to request next, offset the bytes stored so far, and
                // counter the number of consecutive failed requests, shown in developer mode.
                ushort index = 0;
                uint offset = 0;
                var counter = 0;
                for (; ; )
                {
                    var send614 = false;
                    var smsgString = $"Received {offset} of {file_size} bytes";
                    if (SystemInfo.Current.DeveloperMode && counter != 0)
                    {
                        smsgString += $"\ntry counter:{counter}";
                    }
                    progressTracker.Report(new FileTransferProgressArgs(-1, smsgString));
                    // A null chunk here comes from a failed request below; it raises counter and
                    // leads to a delayed retry of the same index.
                    if (chunk == null)
                    {
                        counter++;
                    }
                    else
                    {
                        counter = 0;
                        if (chunk.reply_type && chunk.bytes != null)
                        {
                            int chunkLength = chunk.bytes.Length;
                            // Payloads that would run past the buffer end the transfer with an
                            // error before any bytes are copied.
                            if (offset > buffer.Length || chunkLength > buffer.Length - offset)
                            {
                                throw new Exception("Communication error.");
                            }
                            Array.Copy(chunk.bytes, 0, buffer, offset, chunkLength);
                            offset += (uint)chunkLength;
                            // Completion is judged by bytes received against file_size, not by
                            // chunk count.
                            if (offset >= file_size)
                            {
                                break;
                            }
                            index++;
                            // A stored chunk moves on to the next index with no delay; a reply
                            // without data repeats the same index after one second.
                            send614 = true;
                        }
                    }
                    if (!send614)
                    {
                        await Task.Delay(1000);
                    }
                    chunk = await FileTransferAdapter2.Send614Ex(transfer_id, index, cts);
                    if (chunk == null)
                    {
                        // A failed request adds a cancellable one-second wait before the loop
                        // retries.
                        await Task.Delay(1000, cts.Token);
                        continue;
                    }
                    Logger.Info(TAG, $"chunk:{chunk}");
                }

                // The buffer is cut to file_size, dropping the spare room and any received bytes
                // past the file size.
                Array.Resize(ref buffer, (int)file_size);
                return buffer;
            }
            catch
            {
                // For an opened transfer, a stop request (Send613Ex with false) is sent before the
                // exception is rethrown.
                if (transfer_id != 0)
                {
                    progressTracker.Report(new FileTransferProgressArgs(-1, "Stopping transfer..."));
                    await FileTransferAdapter2.Send613Ex(uuid, false, cts);
                }
                throw;
            }
        }
    }
}
