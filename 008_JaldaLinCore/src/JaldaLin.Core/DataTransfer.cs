/*
 * Moves one file's bytes over a single TCP connection on port 40200. Send connects to a peer and
 * writes the whole file. ReceiveAsync runs a background listener that accepts one connection and
 * appends incoming bytes to a file until an expected byte count is reached. Each direction keeps
 * at most one socket in a field, a call made while that field is set returns at once, and
 * ForceClose tears both down. The receiver must be listening before the sender connects.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace JaldaLin
{
    public class DataTransfer
    {
        private const int PORT = 40200;

        private Socket _sender;
        private Socket _receiver;
        private Socket _receiverHandler;

        public event Action Received;
        public event Action<double> ReceiveProgress;

        public void Send(string address, string path)
        {
            if (_sender != null)
            {
                Debugger.Break();
                return;
            }

            try
            {
                var ip = IPAddress.Parse(address);
                var ep = new IPEndPoint(ip, PORT);
                using (_sender = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
                {
                    _sender.Connect(ep);
                    // The whole file is read into memory and passed to a single Send call.
                    var data = File.ReadAllBytes(path);
                    _sender.Send(data);
                    CloseSender();
                }
            }
            catch (Exception)
            {
                Debugger.Break();
                _sender = null;
                throw;
            }
        }

        public Task ReceiveAsync(string address, string path, int expectedCount)
        {
            // Runs on a thread-pool thread, so Received and ReceiveProgress are raised off the
            // caller's thread and any exception surfaces through the returned task.
            return Task.Run(() => Receive(address, path, expectedCount));
        }

        private void Receive(string address, string path, int expectedCount)
        {
            if (_receiver != null)
            {
                Debugger.Break();
                return;
            }

            var buffer = new byte[1024];
            var receivedCount = 0;

            try
            {
                var ip = IPAddress.Parse(address);
                var ep = new IPEndPoint(ip, PORT);

                _receiver = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                // Binds to the given address, so it must be an address of this machine.
                _receiver.Bind(ep);
                _receiver.Listen(10);

                _receiverHandler = _receiver.Accept();
                double progress;
                do
                {
                    var count = _receiverHandler.Receive(buffer);
                    if (count == 0)
                    {
                        throw new IOException("Connection closed before all data was received.");
                    }
                    receivedCount += count;
                    // Trims the last chunk so no bytes past expectedCount are written. With
                    // expectedCount 2500 and three full 1024-byte reads, receivedCount reaches
                    // 3072, and the third write keeps 1024 - 572 = 452 bytes.
                    if (receivedCount > expectedCount)
                    {
                        count = count - (receivedCount - expectedCount);
                    }

                    // FileMode.Append adds to whatever the file already holds, so the path should
                    // be absent or empty before a transfer starts.
                    using (var file = new FileStream(path, FileMode.Append))
                    {
                        file.Write(buffer, 0, count);
                    }

                    progress = (double)receivedCount / expectedCount;
                    progress = Math.Min(progress, 1);
                    ReceiveProgress?.Invoke(progress);
                } while (progress != 1);
                CloseReceiver();
                Received?.Invoke();
            }
            catch (Exception)
            {
                Debugger.Break();
                _receiverHandler?.Close();
                _receiver?.Close();
                _receiver = null;
                _receiverHandler = null;
                throw;
            }
        }


        public void ForceClose()
        {
            try
            {
                CloseSender();
                CloseReceiver();
            }
            catch (Exception)
            {
                Debugger.Break();
            }
        }
        
        private void CloseSender()
        {
            if (_sender == null)
            {
                return;
            }
            
            _sender?.Shutdown(SocketShutdown.Both);
            _sender?.Close();
            _sender = null;
        }
        
        private void CloseReceiver()
        {
            if (_receiver == null)
            {
                return;
            }
            
            _receiverHandler?.Shutdown(SocketShutdown.Both);
            _receiverHandler?.Close();
            _receiver?.Close();
            _receiver = null;
            _receiverHandler = null;
        }
    }
}
