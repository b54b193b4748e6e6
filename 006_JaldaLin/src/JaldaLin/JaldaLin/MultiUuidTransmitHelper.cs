using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

// ReSharper disable ExplicitCallerInfoArgument

namespace JaldaLin
{
    public class MultiUuidTransmitHelper : Helper
    {
        private const int TRANSMIT_AT_A_TIME = 10;

        private readonly SelmerelTimer _transmitTimer = null;

        private readonly SelmerelTimer _timeoutTimer = null;

        private class QueueItem
        {
            public BoxCommand Command;
            public int Timestamp;
            public long Uuid;
            public int AckType;
        }

        public bool IsBusy
        {
            get { return _listener != null; }
        }
        private readonly List<QueueItem> _queue = new List<QueueItem>();
        private readonly List<QueueItem> _transmitting = new List<QueueItem>();

        private int _failed = 0;
        private int _completed = 0;
        private int _total = 0;

        private readonly List<long> _failedUuids = new List<long>();

        private readonly MultiUuidTransmitHelperAckReceiverListener _ackReceiverListener;
        private MultiUuidProgressListener _listener = null;

        private List<BoxCommand> clHolder4Retry = new List<BoxCommand>();

        public MultiUuidTransmitHelper()
        {
            _ackReceiverListener = new MultiUuidTransmitHelperAckReceiverListener(this);

            _transmitTimer = new SelmerelTimer(TransmitTimerHandler);
            _timeoutTimer = new SelmerelTimer(TimeoutTimerHandler);
        }

        public void QueueCommands(IEnumerable<BoxCommand> commands, MultiUuidProgressListener listener, bool withStop = true)
        {
            if (withStop)
            {
                _total = _failed = 0;
                Stop();
            }

            _queue.Clear();

            foreach (var c in commands)
            {
                try
                {
                    if (c.TargetList == null)
                    {
                        Debugger.Break();
                        continue;
                    }
                    if (c.TargetCount != 1)
                    {
                        continue;
                    }
                    var target = c.TargetList[0];

                    if (target.Type != TargetTypes.TargetSpecial)
                    {
                        continue;
                    }

                    target.IsSpecialUuid = true;

                    var ackType = int.Parse(c.Params[603], NumberStyles.HexNumber);
                    var item = new QueueItem
                    {
                        Uuid = target.LightUuid,
                        AckType = ackType,
                        Command = c
                    };
                    _queue.Add(item);
                }
                catch (Exception)
                {
                }
            }

            _total = _queue.Count;
            _completed = 0;
            _failed = 0;

            _failedUuids.Clear();

            _listener = listener;
            _listener.Transmitter = this;

            clHolder4Retry = new List<BoxCommand>(commands);

            _transmitTimer.Change(Timings.MultiUuidTransmitHelper.QueueCommandsFillInTransmitTimer);
            _listener?.OnProgress(_completed, _failed, _total, false, _failedUuids);

        }

        public async void Stop()
        {
            AckReceiver.RemoveListener(_ackReceiverListener);

            try
            {
                _transmitTimer.Stop();
                _timeoutTimer.Stop();
            }
            catch
            {
            }

            _queue.Clear();
            _transmitting.Clear();

            var finished = _completed + _failed >= _total;
            if (_listener != null)
            {
                if (finished && _failed == 0)
                {
                    _listener.OnFinished();
                }
                else
                {
                    var failedUuidsNoDuplicates = new List<long>(new HashSet<long>(_failedUuids));
                    var retry = await _listener.OnRetry(_completed, _failed, _total, failedUuidsNoDuplicates);
                    if (retry)
                    {
                        _total = 0;
                        var listOfCommands = new List<BoxCommand>();

                        foreach (var comands in clHolder4Retry)
                        {
                            foreach (var failedUuid in failedUuidsNoDuplicates)
                            {
                                if (failedUuid == comands.TargetList[0].LightUuid)
                                {
                                    listOfCommands.Add(comands);
                                }
                            }
                        }

                        QueueCommands(listOfCommands, _listener, withStop: false);
                        return;
                    }
                    else
                    {
                        _listener.OnFailed(_completed, _failed, _total, failedUuidsNoDuplicates);
                    }
                }
            }
            _failed = 0;
            _completed = 0;
            _total = 0;

            if (_listener != null)
                _listener.Transmitter = null;

            _listener = null;
        }

        public void HandleTimeout(long uuid, bool isSpecial)
        {
            if (!isSpecial)
            {
                return;
            }

            foreach (var i in Enumerable.Reverse(_transmitting))
            {
                if (i.Uuid != uuid)
                {
                    continue;
                }
                _failedUuids.Add(i.Uuid);
                _failed++;
                try
                {
                    _transmitting.Remove(i);
                }
                catch (Exception ex)
                {
                    Debex.DebugWriteLine(string.Format("{0}", ex), color: DebexColor.Red);
                }
            }

            SendUpdate();
        }

        public void HandleAckReceived(long uuid, bool isSpecial, int ackType)
        {
            if (!isSpecial)
            {
                return;
            }

            foreach (var i in Enumerable.Reverse(_transmitting))
            {
                if (i.Uuid != uuid || i.AckType != ackType)
                {
                    continue;
                }
                _completed++;
                try
                {
                    _transmitting.Remove(i);
                }
                catch (Exception ex)
                {
                    Debex.DebugWriteLine(string.Format("{0}", ex), color: DebexColor.Red);
                }
            }

            SendUpdate();
        }

        private void SendUpdate()
        {
            if (_listener == null)
            {
                return;
            }

            var finished = _completed + _failed >= _total;

            var failedUuidsNoDuplicates = new List<long>(new HashSet<long>(_failedUuids));
            _listener.OnProgress(_completed, _failed, _total, finished, failedUuidsNoDuplicates);

            if (finished)
            {
                Stop();
            }
            else if (_transmitting.Count == 0)
            {
                _transmitTimer.Change(Timings.MultiUuidTransmitHelper.SendUpdateFillInTransmitTimer);
            }
        }

        private void TransmitTimerHandler(object status)
        {
            var count = _queue.Count;
            var max = TRANSMIT_AT_A_TIME - _transmitting.Count;
            if (count > max)
            {
                count = max;
            }

            for (var i = 0; i < count; i++)
            {
                var item = _queue.FirstOrDefault();
                _queue.Remove(item);
                if (item == null)
                {
                    return;
                }

                item.Timestamp = Environment.TickCount;
                _transmitting.Add(item);
            }

            var commands = new List<BoxCommand>();
            foreach (var item in _transmitting)
            {
                commands.Add(item.Command);
            }
            App.Current.Service.SendCommandsBatch(commands);

            AckReceiver.AddListener(_ackReceiverListener);
            _timeoutTimer.Change(Timings.MultiUuidTransmitHelper.TimeoutTimer);
        }

        private void TimeoutTimerHandler(object state)
        {
            var removedItem = false;
            _transmitting.RemoveAll(queueItem =>
            {
                var age = Environment.TickCount - queueItem.Timestamp;
                if (age <= Timings.MultiUuidTransmitHelper.TimeoutRunnableMaxAge)
                {
                    return false;
                }

                _failedUuids.Add(queueItem.Uuid);

                _failed++;
                removedItem = true;
                return true;
            });
            if (removedItem)
            {
                SendUpdate();
            }

            if (_transmitting.Count > 0)
            {
                _timeoutTimer.Change(Timings.MultiUuidTransmitHelper.TimeoutRunnableRestart);
            }
        }
    }

    internal class MultiUuidTransmitHelperAckReceiverListener : IAckReceiverListener
    {
        private readonly MultiUuidTransmitHelper _helper;

        public MultiUuidTransmitHelperAckReceiverListener(MultiUuidTransmitHelper helper)
        {
            _helper = helper;
        }

        public void OnTimeout(long uuid, bool isSpecial)
        {
            _helper.HandleTimeout(uuid, isSpecial);
        }

        public void OnAckReceived(long uuid, bool isSpecial, int ackType)
        {
            _helper.HandleAckReceived(uuid, isSpecial, ackType);
        }

        public void OnACK200(long uuid, bool isSpecial, int command, int result1, int result2, int result3, int result4)
        {
        }

        public void OnACK002(long uuid, bool isSpecial, string name, bool isLocked)
        {
        }

        public void OnACK001(long uuid, bool isSpecial, ILight l)
        {
        }

        public void OnACK015(long uuid, bool isSpecial, int token)
        {
        }

        public void OnACK016(int totalPages, int currentPage, int lightsCount, IEnumerable<long> uuids)
        {
        }
    }
}
