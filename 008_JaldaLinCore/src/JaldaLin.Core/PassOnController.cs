/*
 * Coordinates handing one file from a giver peer to a taker peer. Control messages travel as JSON
 * Package objects over UdpBroadcaster on port 40010, and the gzip-compressed file goes over
 * DataTransfer's TCP link. The giver's SendOffer compresses and hashes the file and sends an
 * Offer; the taker's OnOffer starts a listener and replies Accept; the giver's OnAccept then
 * pushes the file. The taker relays progress, extracts the file, checks the hash and sends
 * Finished back, and each side raises its own Finished event. Separate giver and taker state
 * fields guard each step, and Start must be called before any message arrives.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace JaldaLin
{
    public class PassOnController
    {
        private enum Actions
        {
            Offer,
            Accept,
            Progress,
            Finished
        }

        private enum GiverStates
        {
            Idle,
            Offering,
            Giving
        }

        private enum TakerStates
        {
            Idle,
            Taking
        }

        private class Package
        {
            public Actions Action { get; set; }
            public string Data { get; set; }
        }

        public class Offer
        {
            public string Name { get; set; }
            public string GiverAddress { get; set; }
            public string TakerAddress { get; set; }
            public int Size { get; set; }
            public string Hash { get; set; }
        }

        public class TransferProgress
        {
            public double Value { get; set; }
        }

        public class TransferFinished
        {
            public bool Result { get; set; }
        }

        private GiverStates _giverState;
        private TakerStates _takerState;
        
        private readonly UdpBroadcaster<Package> _udp;
        private readonly DataTransfer _transfer;

        private Offer _givingOffer;
        private Offer _takingOffer;

        private readonly string _givingPath;
        private readonly string _takingPath;

        private string GivingZip => _givingPath + ".gz";
        private string TakingZip => _takingPath + ".gz";

        public event Action<double> Progress;
        public event Action Started;
        public event Action<bool, bool> Finished;
        public event Action Accepted;

        public PassOnController(string givingPath, string takingPath)
        {
            _giverState = GiverStates.Idle;
            _takerState = TakerStates.Idle;
            
            _givingPath = givingPath;
            _takingPath = takingPath;

            _udp = new UdpBroadcaster<Package>(40010);
            _udp.Receive += UdpReceiveHandler;

            _transfer = new DataTransfer();
            _transfer.Received += TransferReceivedHandler;
            _transfer.ReceiveProgress += TransferReceiveProgressHandler;
            
            // Clears leftover compressed files and any previously received file, so the appending
            // receiver starts from nothing.
            File.Delete(GivingZip);
            File.Delete(TakingZip);
            File.Delete(_takingPath);
        }

        /// <summary>
        /// Returns whether the role is in the required state; callers return early on false instead
        /// of throwing.
        /// </summary>
        private bool AssertGiverState(GiverStates state)
        {
            var val = _giverState == state;
            if (!val)
            {
                Debugger.Break();
            }
            return val;
        }

        private bool AssertTakerState(TakerStates state)
        {
            var val = _takerState == state;
            if (!val)
            {
                Debugger.Break();
            }
            return val;
        }

        public void Start()
        {
            _udp.Start();
        }

        public void Stop()
        {
            _udp.Stop();
        }

        public void SendOffer(string giverAddress, string takerAddress, string name)
        {
            if (!AssertGiverState(GiverStates.Idle))
            {
                return;
            }
            
            _giverState = GiverStates.Offering;

            ZipHelper.CompressFile(_givingPath, GivingZip);
            
            // Size is the compressed length, which the taker uses as its expected byte count. The
            // hash is taken over the uncompressed file so that it can be checked after extraction.
            var size = File.ReadAllBytes(GivingZip).Length;
            var hash = GetFileHash(_givingPath);

            _givingOffer = new Offer
            {
                Name = name,
                GiverAddress = giverAddress,
                TakerAddress = takerAddress,
                Size = size,
                Hash = hash
            };
            var data = JsonConvert.SerializeObject(_givingOffer);
            Send(_givingOffer.TakerAddress, Actions.Offer, data);

            Started?.Invoke();
        }

        /// <summary>
        /// Sends a false Finished to the giver without receiving anything; this is allowed only
        /// while the taker is idle.
        /// </summary>
        public void SendFinish(Offer offer)
        {
            if (!AssertTakerState(TakerStates.Idle))
            {
                return;
            }
            
            var data = GetFinishedData(false);
            Send(offer.GiverAddress, Actions.Finished, data);
        }
        
        /// <summary>
        /// Starts the TCP listener without awaiting it, then waits one second before sending
        /// Accept. Accept makes the giver connect at once, so the listener has to be bound and
        /// listening by then.
        /// </summary>
        public async void SendAccept(Offer offer)
        {
            if (!AssertTakerState(TakerStates.Idle))
            {
                return;
            }
            
            _takingOffer = offer;
            _takerState = TakerStates.Taking;
            _transfer.ReceiveAsync(_takingOffer.TakerAddress, TakingZip, _takingOffer.Size);
            await Task.Delay(1000);
            Send(_takingOffer.GiverAddress, Actions.Accept);
            
            Started?.Invoke();
        }

        private void Send(string address, Actions action, string data = null)
        {
            var package = new Package
            {
                Action = action,
                Data = data
            };
            _udp.Send(address, package);
        }

        /// <summary>
        /// Dispatches each UDP package by its action. Data holds JSON for Offer, Progress and
        /// Finished, and is absent for Accept.
        /// </summary>
        private void UdpReceiveHandler(Package payload)
        {
            switch (payload.Action)
            {
                case Actions.Offer:
                    var offer = JsonConvert.DeserializeObject<Offer>(payload.Data);
                    OnOffer(offer);
                    break;
                case Actions.Accept:
                    OnAccept();
                    break;
                case Actions.Progress:
                    var progress = JsonConvert.DeserializeObject<TransferProgress>(payload.Data);
                    OnTransferProgress(progress);
                    break;
                case Actions.Finished:
                    var finished = JsonConvert.DeserializeObject<TransferFinished>(payload.Data);
                    OnFinished(finished);
                    break;
            }
        }

        /// <summary>
        /// Runs on the giver when the taker reports the outcome: raises Finished with taking false
        /// and returns the giver to Idle.
        /// </summary>
        private void OnFinished(TransferFinished finished)
        {
            OnFinished(finished.Result, false);
            FinishGiving();
        }

        /// <summary>
        /// Runs on the taker for each received chunk: relays the fraction to the giver over UDP and
        /// also raises Progress locally.
        /// </summary>
        private void TransferReceiveProgressHandler(double progress)
        {
            if (!AssertTakerState(TakerStates.Taking))
            {
                return;
            }
            
            var data = JsonConvert.SerializeObject(new TransferProgress
            {
                Value = progress
            });
            Send(_takingOffer.GiverAddress, Actions.Progress, data);
            
            OnProgressChanged(progress);
        }

        private void OnTransferProgress(TransferProgress progress)
        {
            OnProgressChanged(progress.Value);
        }

        private void OnProgressChanged(double progress)
        {
            Progress?.Invoke(progress);
        }

        /// <summary>
        /// The taker accepts every offer that arrives while it is idle; this class has no
        /// confirmation step.
        /// </summary>
        private void OnOffer(Offer offer)
        {
            if (!AssertTakerState(TakerStates.Idle))
            {
                return;
            }
            
            SendAccept(offer);
            
            Accepted?.Invoke();
        }

        /// <summary>
        /// Only an Accept received while Offering starts the TCP push of the compressed file to the
        /// taker address in the offer.
        /// </summary>
        private void OnAccept()
        {
            if (!AssertGiverState(GiverStates.Offering))
            {
                return;
            }
            
            _giverState = GiverStates.Giving;
            _transfer.Send(_givingOffer.TakerAddress, GivingZip);
        }

        /// <summary>
        /// Runs on the receive thread after the last byte arrives. It extracts the file, deletes
        /// the zip, and compares the Base64 SHA-1 of the extracted file with the offer's hash; any
        /// difference gives false.
        /// </summary>
        private void TransferReceivedHandler()
        {
            ZipHelper.ExtractFile(TakingZip, _takingPath);
            File.Delete(TakingZip);
            var result = GetFileHash(_takingPath).Equals(_takingOffer.Hash);
            
            var data = GetFinishedData(result);
            Send(_takingOffer.GiverAddress, Actions.Finished, data);
            
            OnFinished(result, true);
            FinishTaking();
        }

        private string GetFinishedData(bool result)
        {
            return JsonConvert.SerializeObject(new TransferFinished
            {
                Result = result
            });
        }

        private string GetFileHash(string path)
        {
            using (var sha = new SHA1Managed())
            {
                var bytes = File.ReadAllBytes(path);
                return Convert.ToBase64String(sha.ComputeHash(bytes));
            }
        }

        /// <summary>
        /// Closes both sockets and resets both roles to Idle, whatever their current states are.
        /// </summary>
        public void Cancel()
        {
            _transfer.ForceClose();
            FinishTaking();
            FinishGiving();
        }

        private void FinishTaking()
        {
            _takerState = TakerStates.Idle;
            _takingOffer = null;
        }
        
        private void FinishGiving()
        {
            _giverState = GiverStates.Idle;
            _givingOffer = null;
        }

        /// <summary>
        /// taking is true when the local side was the receiver and false when it was the giver.
        /// </summary>
        private void OnFinished(bool succes, bool taking)
        {
            Finished?.Invoke(succes, taking);
        }
    }
}
