/*
 * Two static helpers. LayersBroadcastStarter schedules a layers broadcast on the main thread after
 * a delay, recording when a broadcast was last started. Each new request cancels the pending one,
 * so only the latest delay fires. LayersCommander builds hex-string payloads for box commands:
 * layer-effect calls, single-parameter edits, copy and reset requests, and the CRC of the non-free
 * layers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class LayersBroadcastStarter
    {
        /// <summary>
        /// Belongs only to the pending delayed start. It is replaced on every StartAfterDelay and
        /// cancelled to drop the previous request.
        /// </summary>
        private static CancellationTokenSource _cts;
        /// <summary>
        /// Environment.TickCount in milliseconds at the last call that actually started a
        /// broadcast.
        /// </summary>
        private static int _lastStartTimeStamp;

        public static void SetWarning(bool enabled)
        {
            CoreNavbar.SetLayersBroadcastingWarning(enabled);
        }

        /// <summary>
        /// True while the broadcaster runs, or for 10 seconds after the last start. Example: a
        /// start at tick 50000 followed by a check at 57000 gives deltaTime 7000, so the result is
        /// true.
        /// </summary>
        public static bool IsStartingEx()
        {
            var deltaTime = Environment.TickCount - _lastStartTimeStamp;
            return LayersBroadcaster.Current.IsWorking || deltaTime < 10 * 1000;
        }

        public static void StartNow()
        {
            StartAfterDelay(0);
        }

        public static void StartAutomaticAfterOneMinute()
        {
            StartAfterDelay(60 * 1000);
        }

        /// <summary>
        /// Everything runs on the main thread, so the token swap happens there.
        /// FromCurrentSynchronizationContext then captures the main thread's context, which means
        /// OnStart also runs there.
        /// </summary>
        private static void StartAfterDelay(double delay)
        {
            Device.BeginInvokeOnMainThread(()=>
            {
                // Cancelling the previous token restarts the countdown. Calling
                // StartAutomaticAfterOneMinute twice, 20 s apart, fires once, 60 s after the
                // second call.
                _cts?.Cancel();
                Interlocked.Exchange(ref _cts, new CancellationTokenSource());

                // OnlyOnRanToCompletion skips OnStart when the delay was cancelled, so a
                // superseded request never starts a broadcast.
                Task.Delay(TimeSpan.FromMilliseconds(delay), _cts.Token).ContinueWith(OnStart,
                    CancellationToken.None,
                    TaskContinuationOptions.OnlyOnRanToCompletion,
                    TaskScheduler.FromCurrentSynchronizationContext());
            });
        }

        private static void OnStart(Task task)
        {
            Start();
        }

        /// <summary>
        /// Does nothing while a broadcast is running. The timestamp is set before RunBroadcast, so
        /// IsStartingEx reports true from this moment.
        /// </summary>
        private static void Start()
        {
            if (LayersBroadcaster.Current.IsWorking) return;

            _lastStartTimeStamp = Environment.TickCount;
            LayersBroadcaster.Current.RunBroadcast();
        }

        /// <summary>
        /// Cancels only a running broadcast; a pending delayed start in _cts still fires later.
        /// </summary>
        public static void Stop()
        {
            LayersBroadcaster.Current.CancelBroadcast();
        }
    }

    public static class LayersCommander
    {
        /// <summary>
        /// Layout: count (2 hex digits), each layer id (4), speed (4), fade (2), brightness (2),
        /// direction (2), strobe (2), aux (2), crossfade time (4). Two layers 1 and 2 give "02",
        /// then "00010002", then speed and the rest.
        /// </summary>
        public static string GetPayload_CallLayerEffect(LayerEffect effect)
        {
            var sb = new StringBuilder();
            foreach (var layer in effect.Layers)
            {
                sb.Append($"{layer:X4}");
            }
            var layerCount = effect.Layers.Count;
            var brightness = effect.Brightness;
            var speed = effect.Speed;
            var fade = effect.Fade;
            var direction = effect.Direction;
            var strobe = effect.Strobe;
            var aux = effect.Aux;
            var crossfadeTime = effect.CrossfadeTime;
            return $"{layerCount:X2}{sb}{speed:X4}{fade:X2}{brightness:X2}{direction:X2}{strobe:X2}{aux:X2}{crossfadeTime:X4}";
        }

        /// <summary>
        /// The whole payload goes under the single parameter Layers.LayerEffect_0x02B7.
        /// </summary>
        public static BoxCommand BuildCallLayerEffectCommand(LayerEffect effect)
        {
            var args = GetPayload_CallLayerEffect(effect);
            var command = new BoxCommand();
            command.AddParam(Layers.LayerEffect_0x02B7, args);
            return command;
        }

        /// <summary>
        /// Six hex digits, RRGGBB: 0xFF8000 becomes "FF8000".
        /// </summary>
        private static string FormatRGB2(TrueColor color)
        {
            var rgb = color.GetRGBInt();
            var r = (rgb >> 16) & 0xFF;
            var g = (rgb >> 8) & 0xFF;
            var b = rgb & 0xFF;
            return $"{r:X2}{g:X2}{b:X2}";
        }

        /// <summary>
        /// Color parameters produce six hex digits; every other handled parameter produces two. An
        /// unhandled parameter calls Debugger.Break and returns null.
        /// </summary>
        private static string GetEditParameterValue(ILayer layer, LayerParam parameter)
        {
            string value = "";
            switch (parameter)
            {
                case LayerParam.Brightness:
                    value = $"{layer.BrightnessIO:X2}";
                    break;
                case LayerParam.Fx:
                    value = $"{(int)layer.Fx:X2}";
                    break;
                case LayerParam.FxParam0:
                    value = $"{layer.FxParam0:X2}";
                    break;
                case LayerParam.FxParam1:
                    value = $"{layer.FxParam1:X2}";
                    break;
                case LayerParam.FxParam2:
                    value = $"{layer.FxParam2:X2}";
                    break;
                case LayerParam.FxParam3:
                    value = $"{layer.FxParam3:X2}";
                    break;
                case LayerParam.ColorCount:
                    value = $"{layer.ColorCount:X2}";
                    break;
                case LayerParam.Color0:
                    value = FormatRGB2(layer.GetColor(0));
                    break;
                case LayerParam.Color1:
                    value = FormatRGB2(layer.GetColor(1));
                    break;
                case LayerParam.Color2:
                    value = FormatRGB2(layer.GetColor(2));
                    break;
                case LayerParam.Color3:
                    value = FormatRGB2(layer.GetColor(3));
                    break;
                case LayerParam.Color4:
                    value = FormatRGB2(layer.GetColor(4));
                    break;
                case LayerParam.Color5:
                    value = FormatRGB2(layer.GetColor(5));
                    break;
                case LayerParam.Color6:
                    value = FormatRGB2(layer.GetColor(6));
                    break;
                case LayerParam.Color7:
                    value = FormatRGB2(layer.GetColor(7));
                    break;
                case LayerParam.Start:
                    value = $"{layer.Start:X2}";
                    break;
                case LayerParam.Length:
                    value = $"{layer.Length:X2}";
                    break;
                case LayerParam.Speed:
                    value = $"{layer.Speed:X2}";
                    break;
                case LayerParam.Direction:
                    value = $"{(int)layer.Direction:X2}";
                    break;
                case LayerParam.Loop:
                    value = $"{layer.Loop:X2}";
                    break;
                case LayerParam.Repeat:
                    value = $"{layer.Repeat:X2}";
                    break;
                case LayerParam.Edge:
                    value = $"{(int)layer.Edge:X2}";
                    break;
                case LayerParam.EdgeFade:
                    value = $"{layer.EdgeFade:X2}";
                    break;
                case LayerParam.PostDelay:
                    value = $"{layer.PostDelay:X2}";
                    break;
                case LayerParam.PreDelay:
                    value = $"{layer.PreDelay:X2}";
                    break;
                default:
                    Debugger.Break();
                    return null;
            }
            return value;
        }

        /// <summary>
        /// Source id (4 hex digits), marker FF, then the target id twice. Copying layer 3 to layer
        /// 7 gives "0003FF00070007".
        /// </summary>
        public static string GetPayload_ExtraCopyLayer(int originalLayerId, int targetLayerId)
        {
            return $"{originalLayerId:X4}{0xFF:X2}{targetLayerId:X4}{targetLayerId:X4}";
        }

        /// <summary>
        /// Zero source id, marker FE, then the layer id twice. Layer 5 gives "0000FE00050005".
        /// </summary>
        public static string GetPayload_ExtraResetLayer(int layerId)
        {
            return $"{0x0000:X4}{0xFE:X2}{layerId:X4}{layerId:X4}";
        }

        /// <summary>
        /// Layer id (4 hex digits), parameter code (2), then the value. A null value interpolates
        /// as empty, leaving only the id and the code.
        /// </summary>
        public static string GetPayload_EditParameter(ILayer layer, LayerParam parameter)
        {
            var value = GetEditParameterValue(layer, parameter);
            return $"{layer.Id:X4}{(int)parameter:X2}{value}";
        }

        /// <summary>
        /// Null when there are no non-free layers. Otherwise the CRC-16 of the fixed 41-byte
        /// records, as four hex digits.
        /// </summary>
        public static string GetLayersCrcPayload()
        {
            var layers = DataService.Instance.GetNotFreeLayers();
            if (!layers.Any()) return null;
            var crc = LayersSerializer.CalculateCrc16(layers);
            return $"{crc:X4}";
        }
    }
}
