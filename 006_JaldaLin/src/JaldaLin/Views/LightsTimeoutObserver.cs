/*
 * Polls on a timer for lights whose info, name or sets have not been received, or that have
 * UpdateNow == 1, and sends one key-606 command asking for the missing pieces. Each Refresh pass
 * walks part of that list and records every request in _waitingForAcks. A pass stops once more
 * than 15 requests are pending and remembers the next light in _lastUuid. OnAckReceived removes
 * matching entries; when none remain and a resume point exists, it schedules the next pass after
 * 10 or 100 ms. Otherwise the timer repeats every 5 s, or every 15 s in SlowMode. Retry counts are
 * written back to DataService, and lights over their retry limit are deleted.
 */
using Cranium;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace JaldaLin
{
    public class LightsTimeoutObserver : Observer
    {
        /// <summary>
        /// One outstanding request: the light's uuid and the request code whose reply is expected
        /// (1 info, 2 name, 13 sets, 14 update).
        /// </summary>
        private class LightsAck
        {
            public long Uuid { get; }
            public int AckType { get; }

            public LightsAck(long uuid, int ackType)
            {
                Uuid = uuid;
                AckType = ackType;
            }
        }

        private readonly object _locker = new object();
        private readonly List<LightsAck> _waitingForAcks = new List<LightsAck>();
        private readonly SelmerelTimer _timer;
        /// <summary>
        /// Uuid of the light where the next pass starts, or -1 to start from the first unready
        /// light. It is not -1 only after a pass has stopped early with lights left.
        /// </summary>
        private long _lastUuid = -1;

        /// <summary>
        /// Set by a delayed public StartObserve call. While it is set, a non-blocking reschedule is
        /// skipped; StopObserve clears it.
        /// </summary>
        private bool _blocked;
        public bool SlowMode;

        public LightsTimeoutObserver()
        {
            // The timer callback runs a pass at once: StartObserve(0) stops the timer, refreshes
            // and then re-arms the timer.
            _timer = new SelmerelTimer(delegate
            {
                StartObserve(0);
            });
        }

        public void StartObserve(int delay)
        {
            StartObserve(delay, true);
        }

        /// <summary>
        /// A delay above 0 only arms the timer once for that many milliseconds and records whether
        /// the call blocks. A delay of 0 runs Refresh on the caller's thread and then re-arms for
        /// 5000 ms (15000 in SlowMode) without blocking. StopObserve clears _blocked just before
        /// that re-arm, so the re-arm after a pass is not skipped.
        /// </summary>
        void StartObserve(int delay, bool block)
        {
            if (!block && _blocked)
            {
                return;
            }

            if (delay > 0)
            {
                _blocked = block;
                _timer.Change(delay, Timeout.Infinite);
                return;
            }

            StopObserve();
            Refresh();

            delay = SlowMode ? 15000 : 5000;

            StartObserve(delay, false);
        }

        public void StopObserve()
        {
            _blocked = false;
            _timer.Stop();
        }

        private void Refresh()
        {
            var nc = new Nix();

            try
            {
                nc.X(null, 75);
                var o = App.Current;

                nc.X(null, 79);
                var s = o.Service;

                nc.X(null, 81);
                if (s == null) return;

                nc.X(null, 88);
                if (s.HighPriority)
                {
                    nc.X(null, 91);
                    return;
                }

                nc.X(null, 97);
                lock (_locker)
                {
                    _waitingForAcks.Clear();
                }

                nc.X(null, 104);
                // A light counts as unready if SetsReceived, InfoReceived or NameReceived is
                // false, or if UpdateNow is exactly 1. The array fixes the order used when
                // resuming.
                var unreadyLights = DataService.Instance.FindLights(l => !l.SetsReceived || !l.InfoReceived || !l.NameReceived || l.UpdateNow == 1).ToArray();

                nc.X(null, 110);
                var lightIndex = 0;

                var indexFromLast = "";

                // Resumes at the light recorded by the previous pass. If that light is no longer
                // in the array, the walk restarts at index 0.
                if (_lastUuid != -1)
                {
                    nc.X(null, 118);

                    // Find startIndex for lastUuid
                    var found = false;

                    for (lightIndex = 0; lightIndex < unreadyLights.Length; lightIndex++)
                    {
                        if (unreadyLights[lightIndex].Uuid == _lastUuid)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        // Ups, no success, we start at 0
                        lightIndex = 0;
                    }
                }

                var retryCounts = new Dictionary<long, int>();
                var rebootList = new List<long>();

                while (lightIndex < unreadyLights.Length)
                {
                    nc.X($"lightIndex:{unreadyLights}", 140);

                    var light = unreadyLights[lightIndex];
                    var uuid = light.Uuid;
                    var info = light.InfoReceived;
                    var name = light.NameReceived;
                    var sets = light.SetsReceived;
                    var retries = light.Retries;
                    var updateNow = light.UpdateNow;

                    nc.X(null, 153);

                    var infoCmd = -1;
                    var nameCmd = -1;
                    var setsCmd = -1;
                    var updateNowCmd = -1;

                    // Info is requested on every pass while it is missing or while UpdateNow > 0.
                    // Name, sets and the update request (14) are requested only while the stored
                    // Retries is still 0, which means on the first attempt only.
                    if (!info || updateNow > 0)
                    {
                        infoCmd = 1;
                    }

                    if (!name && retries == 0)
                    {
                        nameCmd = 2;
                    }

                    if (!sets && retries == 0)
                    {
                        setsCmd = 13;
                    }

                    if (updateNow > 0 && retries == 0)
                    {
                        updateNowCmd = 14;
                    }

                    var unReady = (infoCmd != -1 || nameCmd != -1 || setsCmd != -1 || updateNowCmd != -1);
                    nc.X(null, 182);

                    // A light whose RebootedAt lies within the last 120 s is left alone this pass:
                    // it gets no request and no retry increment.
                    if (unReady)
                    {
                        unReady = !IsJustRebooted(light);
                    }

                    nc.X($"process:{unReady}", 189);
                    if (unReady)
                    {
                        retries++;

                        // A light with its name gets up to 1800 passes; one without gets 16. A
                        // nameless light reaching 17 retries goes to rebootList and is deleted
                        // after the loop. Requests are sent only while retries <= 18. So a named
                        // light still missing info gets requests on passes 1 to 18, is only
                        // counted from 19 to 1800, and is deleted on pass 1801.
                        var maxWaitTries = name ? 1800 : 16;

                        if (retries > maxWaitTries)
                        {
                            nc.X(null, 206);
                            rebootList.Add(uuid);
                        }
                        else
                        {
                            nc.X(null, 211);
                            if (retryCounts.ContainsKey(light.Uuid))
                            {
                                retryCounts[light.Uuid] = retries;
                            }
                            else
                            {
                                retryCounts.Add(light.Uuid, retries);
                            }

                            if (retries <= 18)
                            {
                                if (infoCmd != -1)
                                {
                                    // Each request adds the uuid as 8 uppercase hex digits and the
                                    // code as 2, so uuid 0x1A2B missing info gives "00001A2B01".
                                    indexFromLast += $"{uuid:X8}{infoCmd:X2}";
                                    AddAck(new LightsAck(uuid, infoCmd));
                                }

                                if (nameCmd != -1)
                                {
                                    indexFromLast += $"{uuid:X8}{nameCmd:X2}";
                                    AddAck(new LightsAck(uuid, nameCmd));
                                }

                                if (setsCmd != -1)
                                {
                                    indexFromLast += $"{uuid:X8}{setsCmd:X2}";
                                    AddAck(new LightsAck(uuid, setsCmd));
                                }

                                if (updateNowCmd != -1)
                                {
                                    indexFromLast += $"{uuid:X8}{updateNowCmd:X2}";
                                    AddAck(new LightsAck(uuid, updateNowCmd));
                                }
                            }
                        }
                    }

                    // _lastUuid is left pointing at the next light only if the loop breaks below.
                    // After a normal step it is reset to -1, so a completed walk leaves it at -1.
                    _lastUuid = -1;

                    // Set lastUuid to next light
                    nc.X(null, 252);

                    lightIndex++;

                    if (lightIndex < unreadyLights.Length)
                    {
                        _lastUuid = unreadyLights[lightIndex].Uuid;
                    }

                    // Sixteen or more pending requests end this pass. The rest of the list waits
                    // for the acks or the next timer tick.
                    if (_waitingForAcks.Count > 15)
                    {
                        break;
                    }
                    _lastUuid = -1;
                }

                nc.X(null, 265);

                if (retryCounts.Any())
                {
                    nc.X(null, 268);

                    DataService.Instance.SetLightsRetries(retryCounts);
                }

                if (rebootList.Any())
                {
                    nc.X(null, 274);

                    DataService.Instance.DeleteLights(rebootList);
                }

                nc.X(null, 278);

                if (indexFromLast.Length > 0)
                {
                    var command = new BoxCommand
                    {
                        IsLightsObserverCommand = true,
                        IsNoTargetCommand = true
                    };

                    command.AddParam(606, indexFromLast);

                    nc.X(null, 287);
                    // The request is sent only while AppControllerService.IsConnected; the pending
                    // acks are recorded either way.
                    if (AppControllerService.IsConnected)
                    {
                        App.Current.Service.SendCommand(command, true, 0, false);
                    }
                }

                nc.X(null, 294);

                // Only a pass that walked to the end of the list calls SetLightsUpdateNowForOne.
                if (_lastUuid == -1)
                {
                    DataService.Instance.SetLightsUpdateNowForOne();
                }

                nc.X(null, 301);
            }
            catch (Exception e)
            {
                // An exception ends the pass and is passed to Tiamat.ShitHappens together with nc.
                // StartObserve still re-arms the timer afterwards, because the exception is caught
                // here.
                Tiamat.ShitHappens(e, nc);
            }
        }

        private bool IsJustRebooted(ILight light)
        {
            var value = light.RebootedAt;
            // True while no more than 120000 ms of Environment.TickCount have passed since
            // RebootedAt.
            return Environment.TickCount - value <= 120 * 1000;
        }

        private void AddAck(LightsAck ack)
        {
            lock (_locker)
            {
                _waitingForAcks.Add(ack);
            }
        }

        public void OnAckReceived(long uuid, bool isSpecial, int ackType)
        {
            lock (_locker)
            {
                // Removes every pending entry with this uuid and ack type, plus any null entries;
                // isSpecial is not used.
                _waitingForAcks.RemoveAll(a => a == null || (a.Uuid.Equals(uuid) && a.AckType.Equals(ackType)));
            }

            // um letzte Request Reihenfolgen beizubehalten!!
            if (_waitingForAcks.Count == 0 && _lastUuid != -1)
            {
                // The delay goes through the timer, so the next pass runs from the timer callback
                // rather than nested inside this ack handler.
                var delay = SlowMode ? 100 : 10; // nicht 0 ... Stack overflow
                StartObserve(delay);
            }
        }
    }
}
