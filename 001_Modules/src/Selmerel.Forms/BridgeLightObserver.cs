/*
 * Asks the box to process lights by sending control 1 with command 520 on a timer. The timer's
 * length depends on the mode and on the processing time the box last reported through SetDelay.
 * Worker waits on two delays: one tied to the Start token, and a second, twice as long, tied to
 * _cts2. SetDelay and SetMode cancel _cts2, which wakes the wait early; that round sends nothing
 * and the delay is recalculated. Stop cancels the loop and sends control 0. The ACK callbacks are
 * empty.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using MobileCore.Logs;

namespace JaldaLin
{
    // Новое решение алгоритма работы с Мостом 5.12.x

    public class BridgeLightObserver : ILightsObserver, IAckObserver, IAckObserver2, IBridgeLightObserver
    {
        const string TAG = "Acks/BridgeLightObserver";

        CancellationTokenSource _cts;
        CancellationTokenSource _cts2;
        /// <summary>
        /// Last processing time passed to SetDelay; it picks the delay band in GetDelay and is
        /// reset to 0 on each Start.
        /// </summary>
        int _lastProcessingTime;
        LightsObserverMode _mode;

        public BridgeLightObserver()
        {
            Logger.Info(TAG, "");
            _mode = LightsObserverMode.YesNo;
        }

        void ILightsObserver.Start()
        {
            Logger.Info(TAG, "");
            // A second Start without a Stop hits Debugger.Break and then replaces the token.
            if (_cts != null)
            {
                Debugger.Break();
            }

            _cts = new CancellationTokenSource();
            _lastProcessingTime = 0;
            Worker();
        }

        void ILightsObserver.Delay()
        {
            // Do nothing
        }

        void ILightsObserver.Stop()
        {
            Logger.Info(TAG, "");
            _cts?.Cancel();
            _cts = null;
            // Control 0 is sent even if Start was never called.
            BridgeLightObserverCommander.Control(0);
        }

        async void Worker()
        {
            // A local copy lets finally tell whether a later Start replaced _cts, so it only
            // clears fields that belong to this run.
            var cts = _cts;
            try
            {
                while (true)
                {
                    Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
                    _cts2 = new CancellationTokenSource();
                    var delay = GetDelay();
                    var task1 = Task.Delay(delay, cts.Token);
                    // The second delay is twice as long, so it can only finish first when _cts2 is
                    // cancelled; that is how SetDelay and SetMode wake the wait.
                    var task2 = Task.Delay(delay * 2, _cts2.Token);
                    try
                    {
                        await Task.WhenAny(task1, task2);
                    }
                    catch
                    {
                    }
                    // Task.WhenAny does not throw for a cancelled task, so Stop is detected by
                    // checking the token after the wait.
                    if (cts.IsCancellationRequested)
                    {
                        throw new TaskCanceledException();
                    }
                    // Sends only when the timer ran out on its own, not when it was woken by
                    // SetDelay or SetMode, and only while the preference is on.
                    if (!_cts2.IsCancellationRequested)
                    {
                        if (SelmerelPref.talkbackplus)
                        {
                            BridgeLightObserverCommander.Control(1);
                            DataService.Instance.IncreaseLightsRetries();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (_cts == cts)
                {
                    _cts = null;
                }
                if (_cts == null)
                {
                    _cts2 = null;
                }
            }
        }

        void IAckObserver.OnAckReceived(AckData ack)
        {
            // Do nothing
        }

        void IAckObserver2.OnAcksReceived(AckDataList acks)
        {
            // Do nothing
        }

        void IBridgeLightObserver.DeleteUuids()
        {
            Logger.Info(TAG, "");
            try
            {
                BridgeLightObserverCommander.DeleteUuids(_cts);
            }
            catch (Exception)
            {
                Debugger.Break();
            }
        }

        /// <summary>
        /// A time of 0 leaves both the stored time and the current wait unchanged. Any other value
        /// is stored and wakes the wait, so the new band applies from the next round.
        /// </summary>
        void IBridgeLightObserver.SetDelay(int time)
        {
            Logger.Info(TAG, $"delay:{time}");
            if (time == 0)
            {
                // Don't change
                return;
            }
            _lastProcessingTime = time;
            _cts2?.Cancel();
        }

        /// <summary>
        /// Setting the current mode again does nothing; a new mode wakes the wait so the next delay
        /// uses it.
        /// </summary>
        void ILightsObserver.SetMode(LightsObserverMode mode)
        {
            Logger.Info(TAG, $"_mode:{_mode}, mode:{mode}");
            if (_mode == mode)
            {
                return;
            }
            _mode = mode;
            _cts2?.Cancel();
        }

        /// <summary>
        /// Mode No always gives 5 s. Otherwise the bands are: up to 5000 ms of processing gives 60
        /// s, up to 15000 ms gives 45 s, and anything longer gives 30 s. With YesManyLights these
        /// are multiplied by 4, 4 and 10. For example, 8000 ms with YesManyLights gives 45000 × 4 =
        /// 180000 ms.
        /// </summary>
        int GetDelay()
        {
            int delay = 5000;

            if (_mode != LightsObserverMode.No)
            {
                var manyLights = _mode == LightsObserverMode.YesManyLights;

                if (_lastProcessingTime <= 5000)
                {
                    delay = 60000;
                    if (manyLights)
                    {
                        delay *= 4;
                    }
                }
                else if (_lastProcessingTime <= 15000)
                {
                    delay = 45000;
                    if (manyLights)
                    {
                        delay *= 4;
                    }
                }
                else
                {
                    delay = 30000;
                    if (manyLights)
                    {
                        delay *= 10;
                    }
                }
            }

            Logger.Info(TAG, $"_mode:{_mode}, _lastProcessingTime:{_lastProcessingTime}, delay:{delay}");

            return delay;
        }
    }

    public static class BridgeLightObserverCommander
    {
        /// <summary>
        /// Sends command 520 with the given value without waiting for a reply.
        /// </summary>
        public static void Control(int control)
        {
            var bridgeCommand = new BoxCommand
            {
                IsNoTargetCommand = true
            };
            bridgeCommand.AddParam(520, control);
            CoreService.Current.SendCommand(bridgeCommand);
        }

        /// <summary>
        /// Sends command 524 with "00" and waits for the reply. A null token source is replaced by
        /// a new one, a missing reply only hits Debugger.Break, and exceptions are rethrown.
        /// </summary>
        public static async Task DeleteUuids(CancellationTokenSource cts)
        {
            try
            {
                var bridgeCommand = new BoxCommand
                {
                    IsNoTargetCommand = true
                };
                bridgeCommand.AddParam(524, "00");

                if (cts == null)
                {
                    cts = new CancellationTokenSource();
                }

                var response = await CoreService.Current.Async_SendCommand(
                    -1,
                    bridgeCommand, cts, 1500);

                if (response == null)
                {
                    Debugger.Break();
                }
            }
            catch (Exception)
            {
                Debugger.Break();
                throw;
            }
        }
    }
}
