/*
 * Polls the box for ACK records in one loop and hands each non-empty batch to DataService and then
 * to every registered observer. Worker sets up the shared state (token source, observer set, and a
 * lights observer chosen by CreateLightsObserver), then reads repeatedly. It uses the compressed
 * 525 path while the lights observer is a bridge observer and that path has not failed, and the
 * paged 501 path otherwise. Each read finishes before the next delay is chosen. Stop cancels the
 * token, and Worker's finally clears the observers and stops the lights observer, so AddObserver
 * only takes observers while Worker is running.
 */
using System.Diagnostics;
using System.Threading;
using MobileCore.Logs;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;



namespace JaldaLin
{
    // Класс вынычитывает из Box все его ACK-и, вне зависимости ни от кого,
    // и сообщает об этом всем подписантам (observers)

    public class AckReceiver : IAckReceiver
    {
        // Ключевые моменты работы класса:

        // - общается как с обычным бриджем, так и с бриджем 5.12.x
        // - алгоритм ждёт завершения каждой итерации - не делает новые запросы к боксу до того,
        //    как получит ответы на предыдущие
        //    Это позволяет оценивать, сколько времени обрабатывается запрос бриджем,
        //    и корректно выбирать задержку перед следующим запросом

        const string TAG = "Acks/AckReceiver";

        /// <summary>
        /// Created lazily on the first read of Current and reused afterwards; the private
        /// constructor leaves Current as the only way to get an instance.
        /// </summary>
        static IAckReceiver _current;
        public static IAckReceiver Current
        {
            get { return _current ?? (_current = new AckReceiver()); }
        }

        CancellationTokenSource _cts;
        HashSet<IAckObserver> _observers;

        /// <summary>
        /// FastMode sets this to 10, and each successful read lowers it by one while it is
        /// positive. While it is above zero, a non-empty batch is followed by 200 ms instead of
        /// 1200 ms. After FastMode, reads 1 to 9 leave 9 down to 1, giving short delays, and read
        /// 10 leaves 0, giving 1200 ms again.
        /// </summary>
        int _fastQueryCounter; // simply a counter, relative to zero
        /// <summary>
        /// Set when GetAcksCompressed fails for a reason other than TaskCanceledException. From
        /// then on, both Worker and JustReadAcks use the 501 path until Worker runs again and
        /// resets it.
        /// </summary>
        bool _compressedFailed;

        ILightsObserver _lightsObserver;

        AckReceiver()
        {
            Logger.Info(TAG, "");
            // No code here intended!
        }

        /// <summary>
        /// Returns quietly for a null observer or one already in the set. When Worker is not
        /// running the set is null, so the call hits Debugger.Break and the observer is not kept.
        /// </summary>
        public void AddObserver(IAckObserver observer)
        {
            Logger.Info(TAG, "");
            if (_observers == null)
            {
                Debugger.Break();
                return;
            }

            if (observer == null)
            {
                return;
            }
            if (_observers.Contains(observer))
            {
                return;
            }
            _observers.Add(observer);
        }

        void IAckReceiver.RemoveObserver(IAckObserver observer)
        {
            Logger.Info(TAG, "");
            // Does nothing while Worker is not running, because the set is null then.
            _observers?.Remove(observer);
        }

        void IAckReceiver.Start()
        {
            Logger.Info(TAG, "");
            // Worker is not awaited, so Start returns at Worker's first await (the one-second
            // delay) while the loop keeps running.
            Worker();
        }

        void IAckReceiver.Stop()
        {
            Logger.Info(TAG, "");
            _cts?.Cancel();
            _cts = null; // as the worker's finally did at once on Mono; .NET posts it, and JustReadAcks would spin on the cancelled token
        }

        void IAckReceiver.FastMode()
        {
            Logger.Info(TAG, "");
            _fastQueryCounter = 10;
        }

        /// <summary>
        /// Makes one read with the same path choice as the loop, but the batch is not passed to
        /// ProcessAckDataList and no bridge delay is set. When the loop is not running, _cts is
        /// null and the reader creates its own token source.
        /// </summary>
        async Task IAckReceiver.JustReadAcks()
        {
            Logger.Info(TAG, "");
            if (_lightsObserver is IBridgeLightObserver && !_compressedFailed)
            {
                DataService.Instance.LightObserver_ProcessLights();
                await GetAcksCompressed(_cts);
            }
            else
            {
                await GetAcks(_cts);
            }
        }

        async Task Worker()
        {
            Logger.Info(TAG, "");
            try
            {
                // All run state is reset here rather than in the constructor, so a restarted loop
                // gets a new token and an empty observer set, and the compressed path is tried
                // again.
                _cts = new CancellationTokenSource();
                _observers = new HashSet<IAckObserver>();
                _compressedFailed = false;
                _fastQueryCounter = 0;

                _lightsObserver = CreateLightsObserver();
                // The lights observer is registered as an ACK observer, so it receives the same
                // batches as the other observers.
                AddObserver(_lightsObserver);
                _lightsObserver.Start();

                // Waits one second before the first read; a Stop during this wait ends the loop
                // through TaskCanceledException.
                await Task.Delay(1000, _cts.Token);

                while (true)
                {
                    Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>");
                    int delay = 0;
                    // With the preference off, nothing is read and the loop only checks again
                    // every 2 seconds.
                    if (!SelmerelPref.talkbackplus)
                    {
                        delay = 2000;
                    }
                    else
                    {
                        var bridgeObserver = _lightsObserver as IBridgeLightObserver;

                        AckDataList acks = null;
                        if (bridgeObserver != null && !_compressedFailed)
                        {
                            // Инициирует ПРОЦЕСС ОБРАБОТКИ светильников,
                            // бридж в ответ получит и обработает их, а ответы можно будет прочитать только
                            // ПОСЛЕ ОКОНЧАНИЯ ОБРАБОТКИ

                            DataService.Instance.LightObserver_ProcessLights();

                            // Выполнить s525, т.е. прочитать сжатые acks

                            acks = await GetAcksCompressed(_cts);

                            if (acks != null)
                            {
                                // The processing time carried in the compressed batch sets the
                                // bridge observer's next interval; SetDelay ignores 0.
                                var lessTime = acks.GetBridgeObserverTime();
                                Logger.Info(TAG, $">>> BRIDGE OBSERVER TIME:{lessTime}");
                                bridgeObserver.SetDelay(lessTime);
                            }
                        }
                        else
                        {
                            acks = await GetAcks(_cts);
                        }
                        // Null means the read failed (no reply, an exception, or a compressed
                        // failure). The loop backs off for 5 seconds and skips the fast-mode
                        // countdown and the delay choice.
                        if (acks == null)
                        {
                            await Task.Delay(5000, _cts.Token);
                            continue;
                        }

                        if (_fastQueryCounter > 0)
                        {
                            _fastQueryCounter--;
                        }

                        // An empty batch always waits 2 seconds, even in fast mode.
                        if (!acks.Any())
                        {
                            delay = 2000;
                        }
                        else
                        {
                            ProcessAckDataList(acks);
                        }

                        if (delay == 0)
                        {
                            delay = _fastQueryCounter > 0 ? 200 : 1200;
                        }
                    }

                    Logger.Info(TAG, $"_fastQueryCounter:{_fastQueryCounter}, delay:{delay}");
                    // Every wait uses the loop's token, so a Stop during the pause ends the loop
                    // instead of waiting the delay out.
                    await Task.Delay(delay, _cts.Token);
                }
            }
            catch (TaskCanceledException ex)
            {
                // Cancellation is the normal way to stop, so it is only logged as a warning.
                Logger.Warn(TAG, ex);
            }
            catch (Exception ex)
            {
                Logger.Error(TAG, ex);
            }
            finally
            {
                // Clearing the observer set makes later AddObserver calls refuse new observers;
                // the lights observer's own loop is stopped here as well.
                _cts = null;
                _observers = null;
                _lightsObserver?.Stop();
                _lightsObserver = null;
                Logger.Info(TAG, "");
            }
        }

        /// <summary>
        /// Reads ACK pages over command 501 until a reply has no record with timestamp 1. Records
        /// with timestamp 0 or 1, and empty records, are dropped. For example, reply one [A, B,
        /// ts=1] keeps A and B and asks again after 100 ms; reply two [C] keeps C and ends,
        /// returning A, B, C. A null reply or any exception, cancellation included, returns null
        /// and discards the records collected so far.
        /// </summary>
        static async Task<AckDataList> GetAcks(CancellationTokenSource cts)
        {
            try
            {
                Logger.Info(TAG, "");

                var command = new BoxCommand
                {
                    IsNoTargetCommand = true
                };
                command.AddParam(501, 2);

                if (cts == null)
                {
                    cts = new CancellationTokenSource();
                }

                AckDataList acks = new AckDataList();

                while (true)
                {
                    cts.Token.ThrowIfCancellationRequested(); // a cancelled token gives null at once: no endless retry
                    var response = await CoreService.Current.Async_SendCommand(501, command, cts, 1500);
                    if (response != null)
                    {
                        var ackStrings = response.All(501).ToList();

                        // Set by a timestamp-1 record anywhere in the reply; when set, the loop
                        // requests another page.
                        bool isLast = false;

                        foreach (var ackString in ackStrings)
                        {
                            var ackData = AckData.Parse(ackString);

                            if (ackData.timestamp == 1)
                            {
                                isLast = true;
                            }

                            if (ackData.timestamp == 1 || ackData.timestamp == 0 || ackData.IsEmpty)
                            {
                                continue;
                            }
                            acks.Add(ackData);
                        }

                        if (!isLast)
                        {
                            break;
                        }

                        await Task.Delay(100, cts.Token);
                    }
                    else
                    {
                        return null;
                    }
                }

                return acks;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends command 525 repeatedly and lets DecompressAcks append each reply to one list. The
        /// loop goes on while DecompressAcks returns true and stops on false. TaskCanceledException
        /// returns the partial list. Any other failure, including a missing reply, sets
        /// _compressedFailed and returns null, which moves all later reads to the 501 path.
        /// </summary>
        async Task<AckDataList> GetAcksCompressed(CancellationTokenSource cts)
        {
            AckDataList acks = new AckDataList();

            try
            {
                while (true)
                {
                    var command = new BoxCommand()
                    {
                        IsNoTargetCommand = true
                    };

                    command.AddParam(525, 30);

                    if (cts == null)
                    {
                        cts = new CancellationTokenSource();
                    }

                    var response = await CoreService.Current.Async_SendCommand(
                        525,
                        command, cts, 5000);

                    if (response == null)
                    {
                        throw new Exception("s525 without response");
                    }

                    string hex = response.Get(525);

                    if (!DecompressAcks(acks, hex))
                    {
                        break;
                    }

                    // Pauses 100 ms between pages; cancelling during the pause returns what has
                    // been collected.
                    await Task.Delay(100, cts.Token);
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception ex)
            {
                Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
                Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
                Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
                Logger.Warn(TAG, ex);
                Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
                Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
                Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
                _compressedFailed = true;
                return null;
            }

            return acks;
        }

        /// <summary>
        /// The first byte picks how the payload is read. For 0x78, the whole byte array is
        /// decompressed into a 2000-byte buffer: byte 0 is the record count, bit 0 of byte 1 is the
        /// return value, and records of 65 bytes start at offset 2. For example, a count of 3 reads
        /// records at offsets 2, 67 and 132. A first byte of 0xFF throws. Any other first byte
        /// takes the bytes from index 1 up to the first zero, or the end, as ASCII text and throws
        /// it as the message. Every exception is rethrown to the caller.
        /// </summary>
        static bool DecompressAcks(List<AckData> result, string hex)
        {
            try
            {
                if (hex == null)
                {
                    throw new Exception("s525 without payload (hex is null)");
                }

                var data = HexConvert.GetBytes(hex);
                var type = data[0];
                if (type == 0x78)
                {
                    var output = new byte[2000];
                    var length = ZipTools.Decompress(data, output);

                    var count = output[0];
                    var isFinished = (output[1] & 1) != 0;

                    var shift = 2;
                    for (int i = 0; i < count; i++)
                    {
                        // AckData reads one record at this offset, given the result of the
                        // firmware check.
                        var ackData = new AckData(output, shift, BridgeData.Current.CheckFirmwareVersion_5_14_0());
                        result.Add(ackData);
                        shift += 65;
                    }

                    return isFinished;
                }

                if (type == 0xFF)
                {
                    throw new Exception($"unknown signature in s525 response:{type}");
                }

                // Example: data [0x01, 'E', 'r', 'r', 0x00] gives i2 = 4, then 4 - 1 = 3, so the
                // message is "Err".
                int i1 = 1;

                // indexOf «take 0x00 before...»
                int i2 = Array.IndexOf(data, (byte)0, i1);
                // if «not found index of...»
                if (i2 < 0)
                {
                    // .. then last byte index + 1
                    i2 = data.Length;
                }
                // Length without NUL
                i2 -= i1;
                throw new Exception(Encoding.ASCII.GetString(data, i1, i2));
            }
            catch (Exception)
            {
                Debugger.Break();
                throw;
            }
        }

        /// <summary>
        /// Updates DataService before any observer is called. IAckObserver2 observers get the whole
        /// list in one call; the others get one call per ACK. Exceptions are rethrown, and in
        /// Worker they reach the general catch, so a failing observer stops the whole receiver.
        /// </summary>
        void ProcessAckDataList(AckDataList acks)
        {
            try
            {
                Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
                foreach (var ack in acks)
                {
                    Logger.Info(TAG, $"ACK:{ack}");
                }
                Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");

                DataService.Instance.UpdateLightsFromAckDataList(acks);

                // Distribute ACKs

                foreach (var observer in new HashSet<IAckObserver>(_observers))
                {
                    var observer2 = observer as IAckObserver2;
                    if (observer2 != null)
                    {
                        observer2.OnAcksReceived(acks);
                    }
                    else
                    {
                        foreach (var ack in acks)
                        {
                            observer.OnAckReceived(ack);
                        }
                    }
                }
            }
            catch (Exception)
            {
                Debugger.Break();
                throw;
            }
        }

        /// <summary>
        /// Picks the bridge observer only when the firmware check passes, bin mode is enabled, and
        /// the device is not virtual; in every other case it picks LightsObserver.
        /// </summary>
        ILightsObserver CreateLightsObserver()
        {
            bool isBridge = BridgeData.Current.CheckFirmwareVersion(5, 12, 87);

            bool binModeOff = !BinModeHelper.Enabled;
            bool virtualDevice = SystemInfo.Current.VirtualDevice;

            if (binModeOff || virtualDevice)
            {
                isBridge = false;
            }

            Logger.Info(TAG, $"bridge:{isBridge}, binOff:{binModeOff}");

            if (isBridge)
            {
                return new BridgeLightObserver();
            }

            return new LightsObserver();
        }

        /// <summary>
        /// Both forwarding methods do nothing while Worker is not running, since the lights
        /// observer is null then.
        /// </summary>
        public void SetLightsObserverMode(LightsObserverMode mode)
        {
            _lightsObserver?.SetMode(mode);
        }

        public void DelayLightsObserver()
        {
            _lightsObserver?.Delay();
        }
    }
}
