/*
 * Serializes device sends: requests are queued from any thread, and one long-running background
 * loop sends one at a time. Each sent request stays in flight until a reply or expiry frees it.
 * All queue and in-flight state is guarded by _locker, and an AutoResetEvent wakes the loop when a
 * request is pushed or a reply arrives. A request stays in the list after it is sent and is
 * removed only once it is marked for deletion or has expired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace JaldaLin
{
    public class CoreServiceQueue
    {
        private const string TAG = "CoreServiceQueue/CoreServiceQueue";

        private readonly CoreService _service;
        private readonly CoreServiceProcessor _processor;
        private readonly List<CoreServiceRequest> _queue;
        /// <summary>
        /// The request last sent and awaiting a reply; while it is set, no other request is sent.
        /// </summary>
        private CoreServiceRequest _currentRequest;
        private readonly AutoResetEvent _autoResetEvent;
        private readonly object _locker = new object();

        public CoreServiceQueue(CoreService service)
        {
            Logger.Info(TAG);

            _service = service;
            _processor = new CoreServiceProcessor(_service);
            _queue = new List<CoreServiceRequest>();
            _autoResetEvent = new AutoResetEvent(initialState: false);

            // The loop starts as soon as the queue is constructed and never exits.
            Task.Factory.StartNew(ProcessingThread, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Drops every pending request and forgets the in-flight one, so OnProcessResponse ignores
        /// a late reply to it.
        /// </summary>
        public void Reset()
        {
            Logger.Info(TAG);

            lock (_locker)
            {
                Logger.Info(TAG, "clearing...");
                _queue.Clear();
                _currentRequest = null;
            }
        }

        public int Count()
        {
            return _queue.Count;
        }

        public void PushRequest(CoreServiceRequest request, bool sendToFront = false)
        {
            Logger.Info(TAG, $"request:{request}");

            // On a virtual device (emulator or simulator, per Xamarin.Essentials), requests are
            // discarded before queueing.
            if (DeviceInfo.DeviceType == DeviceType.Virtual)
            {
                return;
            }

            lock (_locker)
            {
                // Front insertion makes the request next in line but does not interrupt one
                // already in flight.
                if (sendToFront)
                {
                    _queue.Insert(0, request);
                }
                else
                {
                    _queue.Add(request);
                }
            }

            // Signalled after the lock is released, so the loop can take the lock right away.
            _autoResetEvent.Set();
        }

        private void ProcessingThread()
        {
            for (; ; )
            {
                lock (_locker)
                {
                    try
                    {
                        // Exceptions from building or sending are caught here so the loop keeps
                        // running; a request already taken stays in flight until it expires.
                        Process();
                    }
                    catch (Exception)
                    {
                        System.Diagnostics.Debugger.Break();
                    }
                }

                int waitTimeout = -1;

                CoreServiceRequest current = _currentRequest;

                // While a request is in flight, the loop sleeps until a push or a reply signals
                // the event or the request's remaining lifetime runs out. A lifetime already past
                // is clamped to 0, so the next pass prunes it at once.
                if (current != null)
                {
                    waitTimeout = current.LifeTime;

                    if (waitTimeout < 0)
                    {
                        waitTimeout = 0;
                    }

                    _autoResetEvent.WaitOne(waitTimeout);
                }
            }
        }

        /// <summary>
        /// Marks and removes every expired or faulted request, including the in-flight one, which
        /// frees the slot for the next send.
        /// </summary>
        private void RemoveFaultedRequests()
        {
            foreach (CoreServiceRequest item in _queue)
            {
                bool faulted = item.IsFaultedOrTimeout;
                if (faulted == true)
                {
                    Logger.Info(TAG, $"toDelete:{faulted}, request:{item}");
                    item.ToDelete = true;
                }
            }

            _queue.RemoveAll(r => r.ToDelete);

            if (_currentRequest != null && _currentRequest.ToDelete)
            {
                _currentRequest = null;
            }
        }

        /// <summary>
        /// Pruning runs first, so an expired in-flight request does not block the queue; sending
        /// then needs a connected controller and a writable service. The head request is read
        /// without removal and stays in the list until it is marked ToDelete.
        /// </summary>
        private void Process()
        {
            RemoveFaultedRequests();

            if (_currentRequest != null)
            {
                return;
            }

            if (AppControllerService.IsConnected == false)
            {
                return;
            }

            if (_service.CanWrite() == false)
            {
                return;
            }

            // здесь вибираем из очереди задачу на обработку
            _currentRequest = _queue.FirstOrDefault();

            if (_currentRequest == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(_currentRequest.RawString))
            {
                // Built only once; retransmissions resend the stored string.
                _processor.BuildRequestRawString(_currentRequest);
            }

            // Counted before sending; after the eleventh transmission the request counts as
            // expired and is pruned.
            _currentRequest.TransmitCount++;
            string rawString = _currentRequest.RawString;

            Logger.Info(TAG, $"rawString:{rawString}");

            // здесь отправляем задачу на устройство
            _service.SendRawString(rawString);
        }

        /// <summary>
        /// A parsed reply marks the request for deletion, and the loop removes it on its next pass.
        /// A faulted, unparsed reply frees the slot while the request stays queued, so it is sent
        /// again unless retransmission is off or its lifetime is over. A reply that is neither
        /// parsed nor faulted changes nothing.
        /// </summary>
        public void OnProcessResponse(bool parsed, bool faulted)
        {
            lock (_locker)
            {
                if (_currentRequest == null)
                {
                    return;
                }

                if (parsed == true)
                {
                    _currentRequest.ToDelete = true;
                }
                else
                {
                    if (faulted == true)
                    {
                        _currentRequest.IsFaulted = true;
                        _currentRequest = null;
                    }
                }
            }

            _autoResetEvent.Set();
        }
    }
}
