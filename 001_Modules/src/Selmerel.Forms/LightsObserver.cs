/*
 * Runs its own loop that collects lights still missing data, sends one 606 request listing uuid
 * and ack-type pairs, and then waits for _tcs or a timeout. The pairs sent are recorded in Queue.
 * ACK callbacks from AckReceiver mark matching pairs as Success and go through AckThrottler to
 * OnAckReceivedResult, which can complete _tcs; Delay() can also complete it. When more than 15
 * pairs are pending, the round stops at that light, and LightsObserverSource.LastUuid makes the
 * next round resume after it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MobileCore.Logs;

namespace JaldaLin
{
    // Класс оповещается о каждом полученном АСК,
    // а также сам по своей инициативе проверяет состояние светильников

    public class LightsObserver : ILightsObserver, IAckObserver, IAckObserver2
    {
        const string TAG = "Acks/LightsObserver";

        readonly LightsObserverSource _source; // класс получения дополнительной информации
                                               // (текущее состояние, данные из контроллера) - в этом классе
        readonly Queue _queue; // позволяет отмечать, что для данного светильника получен данный ACK
        CancellationTokenSource _cts;
        /// <summary>
        /// Replaced each round just before the request is sent; Delay() does nothing while it is
        /// null.
        /// </summary>
        TaskCompletionSource<bool> _tcs;
        readonly AckThrottler _throttler;

        LightsObserverMode _mode;

        public LightsObserver()
        {
            Logger.Info(TAG, "");
            _source = new LightsObserverSource();
            _queue = new Queue();
            // The throttler routes ACK notifications through GenericThrottler's QueueSend, and its
            // OnSend calls back to OnAckReceivedResult.
            _throttler = new AckThrottler(this);
            _mode = LightsObserverMode.YesNo;
        }

        /// <summary>
        /// The mode only changes the round's wait timeout: 15 s for YesManyLights and 5 s
        /// otherwise.
        /// </summary>
        void ILightsObserver.SetMode(LightsObserverMode mode)
        {
            Logger.Info(TAG, $"mode:{mode}");
            _mode = mode;
        }

        public void Start()
        {
            Logger.Info(TAG, "!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            // A second Start while a run is active hits Debugger.Break and then replaces the
            // token.
            if ((_cts != null) || (_tcs != null))
            {
                Debugger.Break();
            }
            _cts = new CancellationTokenSource();
            // Worker is async void and catches its own exceptions; Start returns at Worker's first
            // await.
            Worker();
        }

        public void Delay()
        {
            _tcs?.TrySetResult(true);
        }

        /// <summary>
        /// Only cancels the token; Worker's finally clears both fields.
        /// </summary>
        public void Stop()
        {
            Logger.Info(TAG, "!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            _cts?.Cancel();
        }

        async void Worker()
        {
            try
            {
                while (true)
                {
                    Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>");

                    DataService.Instance.LightObserver_ProcessLights();

                    // While a high-priority exchange is active or the preference is off, the loop
                    // sends nothing and checks again every 5 s.
                    if (CoreService.Current.HighPriority || !SelmerelPref.talkbackplus)
                    {
                        await Task.Delay(5000, _cts.Token);
                        continue;
                    }

                    // Drops pairs already acknowledged and pending pairs older than 5000 ms; newer
                    // pending pairs stay and count toward IsFull.
                    _queue.Clear();

                    // FindItems resumes after the LastUuid left by the previous round. The value
                    // is then reset, and it is set again from where this round stops.
                    var allItems = _source.FindItems().ToArray();

                    _source.LastUuid = 0;

                    string ackRequest = "";
                    long lastConsideredUuid = 0;

                    foreach (var item in allItems)
                    {
                        var uuid = item.Uuid;

                        // Named lights may be updated for up to 1800 retries and unnamed lights
                        // for up to 16, but ACKs are only requested up to 18 retries. For example,
                        // a named light at Retries 100 has its retries raised but no ACKs
                        // requested; an unnamed light at 17 gets neither.
                        int trialLimit = item.NameReceived ? 1800 : 16;

                        if (item.Retries <= trialLimit)
                        {
                            // Marks the item so ProcessUpdates2 raises its retry count.
                            item.ToUpdate = true;

                            if (item.Retries <= 18)
                            {
                                if (item.Ack1)
                                {
                                    ackRequest += AddAck(uuid, 1);
                                }
                                if (item.Ack2)
                                {
                                    ackRequest += AddAck(uuid, 2);
                                }
                                if (item.Ack13)
                                {
                                    ackRequest += AddAck(uuid, 13);
                                }
                                if (item.Ack14)
                                {
                                    ackRequest += AddAck(uuid, 14);
                                }
                            }
                        }

                        // Checked after every item. Once 16 pairs are pending, the round stops at
                        // this uuid; with 20 lights needing one ACK each, the next round starts at
                        // the 17th.
                        if (_queue.IsFull)
                        {
                            lastConsideredUuid = uuid;
                            break;
                        }
                    }

                    _source.LastUuid = lastConsideredUuid;

                    LightsObserverSource.ProcessUpdates2(allItems);

                    // Sometimes Retries are same - force update

                    if (lastConsideredUuid == 0)
                    {
                        DataService.Instance.SetLightsUpdateNowForOne();
                    }

                    // Created before the request is sent, so an ACK that arrives right after the
                    // send finds a source to complete.
                    _tcs = new TaskCompletionSource<bool>();

                    // With nothing to request, no command is sent, but the loop still waits for
                    // the timeout or Delay().
                    if (ackRequest.Length > 0)
                    {
                        Logger.Info(TAG, "SEND ACK:" + ackRequest);
                        var command = new BoxCommand
                        {
                            IsLightsObserverCommand = true,
                            IsNoTargetCommand = true
                        };
                        command.AddParam(606, ackRequest);
                        CoreService.Current.SendCommand(command);
                    }

                    var ms = _mode == LightsObserverMode.YesManyLights ? 15000 : 5000;
                    bool more = await SelmerelThreadingExtensions.WaitForTaskWithTimeout2(_tcs.Task, ms, _cts.Token, "lo");

                    // Sleep 4000 before final processing to let the lights to send us all data

                    if (more)
                    {
                        await Task.Delay(4000, _cts.Token);
                    }
                }
            }
            catch (TaskCanceledException ex)
            {
                Logger.Warn(TAG, ex);
            }
            catch (OperationCanceledException ex)
            {
                Logger.Warn(TAG, ex);
            }
            catch (Exception ex)
            {
                Logger.Error(TAG, ex);
            }
            finally
            {
                _cts = null;
                _tcs = null;

                Logger.Info(TAG, "----------- FINALLY ------------");
            }
        }

        /// <summary>
        /// Records the pair in the queue and returns it as 8 hex digits of uuid plus 2 of ack type.
        /// For example, uuid 0x1A2B with ack 13 gives "00001A2B0D", and the pairs are joined
        /// without separators.
        /// </summary>
        string AddAck(long uuid, int ack)
        {
            _queue.Add(uuid, ack);
            return $"{uuid:X8}{ack:X2}";
        }

        void IAckObserver.OnAckReceived(AckData ack)
        {
            // ACKs with rssi 127 are ignored on this single-ACK path; the batch path below does
            // not filter them.
            if (ack.rssi == 127)
            {
                return;
            }
            // Only ACKs that match a queued pair start the throttled check.
            if (!_queue.OnAckReceived(ack))
            {
                return;
            }
            _throttler.OnAckReceivedResult();
        }

        void IAckObserver2.OnAcksReceived(AckDataList acks)
        {
            if (!_queue.OnAcksReceived(acks))
            {
                return;
            }
            _throttler.OnAckReceivedResult();
        }

        void OnAckReceivedResult()
        {
            // Completes the round's wait with false when the queue list is empty and a resume
            // point is set.
            if (_queue.IsEmpty && _source.LastUuid > 0)
            {
                _tcs?.SetResult(false);
            }
        }

        class AckThrottler : GenericThrottler
        {
            readonly LightsObserver _parent;

            public AckThrottler(LightsObserver parent) : base(1000)
            {
                this._parent = parent;
            }

            public void OnAckReceivedResult()
            {
                QueueSend();
            }

            protected override void OnSend()
            {
                _parent.OnAckReceivedResult();
            }
        }

        class Queue
        {
            readonly object _locker;
            readonly List<Item> _items;

            public Queue()
            {
                _locker = new object();
                _items = new List<Item>();
            }

            public bool IsFull
            {
                get
                {
                    int count = _items.Count(i => (i.State == States.New));
                    // Full means more than 15 pending pairs, so 16 pending pairs stop a round.
                    bool isFull = count > 15;
                    return isFull;
                }
            }

            public bool IsEmpty
            {
                get
                {
                    return _items.Count == 0;
                }
            }

            void Dump()
            {
                Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
                foreach (var item in _items)
                {
                    Logger.Info(TAG, $"item:{item}");
                }
                Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
            }

            public void Clear()
            {
                lock (_locker)
                {
                    Logger.Info(TAG, "");
                    Dump();

                    var ticks = Environment.TickCount;
                    // Age is measured in Environment.TickCount milliseconds from the moment the
                    // pair was first queued.
                    _items.RemoveAll(i => i.State == States.Success || ((i.State == States.New) && (ticks - i.Timestamp > 5000)));

                    Dump();
                }
            }

            public void Add(long uuid, int ackType)
            {
                lock (_locker)
                {
                    // An item already queued for the same uuid and ack type keeps its original
                    // timestamp and state.
                    var item = FindItem(uuid, ackType);
                    if (item == null)
                    {
                        item = new Item
                        {
                            Timestamp = Environment.TickCount,
                            Uuid = uuid,
                            AckType = ackType,
                            State = States.New
                        };
                    }
                    _items.Add(item);
                }
            }

            /// <summary>
            /// Marks the first item matching this uuid and ack type; it returns false when no
            /// queued item matches.
            /// </summary>
            public bool OnAckReceived(AckData ack)
            {
                lock (_locker)
                {
                    var item = FindItem(ack.uuid, ack.ackType);
                    if (item == null)
                    {
                        return false;
                    }
                    item.State = States.Success;
                    return true;
                }
            }

            /// <summary>
            /// Returns true if at least one ACK in the batch matched a queued item.
            /// </summary>
            public bool OnAcksReceived(AckDataList acks)
            {
                lock (_locker)
                {
                    bool success = false;
                    foreach (var ack in acks)
                    {
                        var item = FindItem(ack.uuid, ack.ackType);
                        if (item != null)
                        {
                            item.State = States.Success;
                            success = true;
                        }
                    }

                    return success;
                }
            }

            Item FindItem(long uuid, int ackType)
            {
                return _items.FirstOrDefault(i => i.Uuid.Equals(uuid) && i.AckType.Equals(ackType));
            }

            class Item
            {
                public int Timestamp;
                public long Uuid;
                public int AckType;
                public States State;

                public override string ToString()
                {
                    return $"UUid:{Uuid}, AckType:{AckType}, State:{State}, Age:{Environment.TickCount - Timestamp}";
                }
            }

            enum States
            {
                New,
                Success
            }
        }
    }
}
