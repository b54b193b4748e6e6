/*
 * Builds the hex-text payloads for box commands that drive layer broadcasting, layer effects and
 * layer edits, and sends some of them through App.Current.Service.SendCommand. Each value is
 * written as fixed-width uppercase hex with string.Format, and the fields are joined with no
 * separators, so the receiver depends on every width and on field order. The broadcast methods
 * mark their commands as no-target and add the 692 + 5 status parameter after the main one. The
 * effect, edit, copy, reset and CRC methods only return payloads or commands for callers to send.
 */
namespace JaldaLin
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Diagnostics;
    using System.Collections.Generic;

    public static class LayersCommander
    {
        /// <summary>
        /// Example: totalLength 300 and crc32 0x1A2B3C4D give "0000012C1A2B3C4D". X8 prints a
        /// negative int as its two's complement, so -1 becomes "FFFFFFFF".
        /// </summary>
        public static void SendStartBroadcastLayersWithStatus(int totalLength, uint crc32)
        {
            // prepare payload
            var payload = string.Format("{0:X8}{1:X8}", totalLength, crc32);

            // prepare command
            BoxCommand cmd = new BoxCommand();
            cmd.IsNoTargetCommand = true;
            cmd.AddParam(692 + 4, payload);
            // This second parameter carries no value and asks for status in the same command as
            // the start.
            cmd.AddParam(692 + 5, null);

            // send command
            App.Current.Service.SendCommand(cmd, true);
        }

        public static void SendStopBroadcastLayersWithStatus()
        {
            BoxCommand cmd = new BoxCommand();
            cmd.IsNoTargetCommand = true;
            cmd.AddParam(692 + 7, null); // stop

            // send command
            App.Current.Service.SendCommand(cmd, true);
        }

        public static void SendBroadcastLayersStatus()
        {
            BoxCommand cmd = new BoxCommand();
            cmd.IsNoTargetCommand = true;
            cmd.AddParam(692 + 5, null); // get status

            // send command
            App.Current.Service.SendCommand(cmd, true);
        }

        /// <summary>
        /// Example: id 1, offset 256 and size 16 give "00000001", "00000100" and "0010", followed
        /// by SelmerelUtils.bytesToHex of the first 16 buffer bytes.
        /// </summary>
        public static void SendBroadcastLayerData(uint broadcastId, DataChunk chunk)
        {
            var hexString = SelmerelUtils.bytesToHex(chunk.Buffer, chunk.Size);

            // prepare payload
            var payload = string.Format("{0:X8}{1:X8}{2:X4}{3}", broadcastId, chunk.Offset, chunk.Size, hexString);

            // prepare command
            BoxCommand cmd = new BoxCommand();
            cmd.IsNoTargetCommand = true;
            cmd.AddParam(692 + 6, payload);
            cmd.AddParam(692 + 5, null);

            // send command
            App.Current.Service.SendCommand(cmd, true);
        }

        /// <summary>
        /// Layout: the layer count in two hex digits and each layer id in four. Then come speed
        /// (4), fade, brightness, direction, strobe and aux (2 each) and crossfade time (4), so
        /// speed precedes brightness. With layers 1 and 10 the message starts "020001000A". Format
        /// widths are only minimums: a value too wide for its slot, such as 300 in an X2 field,
        /// prints "12C" and shifts every later field.
        /// </summary>
        public static string GetPayload_CallLayerEffect(LayerEffect effect)
        {
            // layers
            StringBuilder sb = new StringBuilder();
            foreach (var id in effect.Layers)
            {
                sb.Append(string.Format("{0:X4}", id));
            }

            // msg
            int count = effect.Layers.Count;
            var brightness = effect.Brightness;
            var speed = effect.Speed;
            var fade = effect.Fade;
            var direction = effect.Direction;
            var strobe = effect.Strobe;
            var aux = effect.Aux;
            var crossfadeTime = effect.CrossfadeTime;
            var msg = string.Format("{0:X2}{1}{2:X4}{3:X2}{4:X2}{5:X2}{6:X2}{7:X2}{8:X4}", count, sb.ToString(), speed, fade, brightness, direction, strobe, aux, crossfadeTime);

            return msg;
        }

        /// <summary>
        /// Unlike the broadcast commands, this one is not marked no-target, and it is returned
        /// unsent.
        /// </summary>
        public static BoxCommand BuildCallLayerEffectCommand(LayerEffect effect)
        {
            // prepare command
            var msg = GetPayload_CallLayerEffect(effect);

            BoxCommand cmd = new BoxCommand();
            cmd.AddParam(695, msg);

            return cmd;
        }

        /// <summary>
        /// Splits the packed RGB int into its three low bytes, e.g. 0x336699 becomes "336699"; bits
        /// above the low 24 are dropped.
        /// </summary>
        private static string FormatRGB2(TrueColor color)
        {
            var rgb = color.GetRGBInt();
            var r = (rgb >> 16) & 0xFF;
            var g = (rgb >> 8) & 0xFF;
            var b = (rgb >> 0) & 0xFF;
            return string.Format("{0:X2}{1:X2}{2:X2}", r, g, b);
        }

        /// <summary>
        /// One-byte settings become two hex digits, and colors become six through FormatRGB2, using
        /// the palette slot the parameter names. A parameter not listed hits Debugger.Break and
        /// returns null.
        /// </summary>
        private static string GetEditParameterValue(ILayer layer, LayerParam parameter)
        {
            string msg = "";
            switch (parameter)
            {
                case LayerParam.BRIGHTNESS:
                    msg = string.Format("{0:X2}", layer.BrightnessIO);
                    break;
                case LayerParam.FX_INDEX:
                    msg = string.Format("{0:X2}", (byte)layer.Fx);
                    break;
                case LayerParam.FX_PARAM0:
                    msg = string.Format("{0:X2}", layer.FxParam0);
                    break;
                case LayerParam.FX_PARAM1:
                    msg = string.Format("{0:X2}", layer.FxParam1);
                    break;
                case LayerParam.FX_PARAM2:
                    msg = string.Format("{0:X2}", layer.FxParam2);
                    break;
                case LayerParam.FX_PARAM3:
                    msg = string.Format("{0:X2}", layer.FxParam3);
                    break;
                case LayerParam.COLOR_COUNT:
                    msg = string.Format("{0:X2}", layer.ColorCount);
                    break;
                case LayerParam.COLOR0:
                    msg = FormatRGB2(layer.GetColor(0));
                    break;
                case LayerParam.COLOR1:
                    msg = FormatRGB2(layer.GetColor(1));
                    break;
                case LayerParam.COLOR2:
                    msg = FormatRGB2(layer.GetColor(2));
                    break;
                case LayerParam.COLOR3:
                    msg = FormatRGB2(layer.GetColor(3));
                    break;
                case LayerParam.COLOR4:
                    msg = FormatRGB2(layer.GetColor(4));
                    break;
                case LayerParam.COLOR5:
                    msg = FormatRGB2(layer.GetColor(5));
                    break;
                case LayerParam.COLOR6:
                    msg = FormatRGB2(layer.GetColor(6));
                    break;
                case LayerParam.COLOR7:
                    msg = FormatRGB2(layer.GetColor(7));
                    break;
                case LayerParam.START:
                    msg = string.Format("{0:X2}", layer.Start);
                    break;
                case LayerParam.LENGTH:
                    msg = string.Format("{0:X2}", layer.Length);
                    break;
                case LayerParam.SPEED:
                    msg = string.Format("{0:X2}", layer.Speed);
                    break;
                case LayerParam.DIRECTION:
                    msg = string.Format("{0:X2}", (byte)layer.Direction);
                    break;
                case LayerParam.LOOP:
                    msg = string.Format("{0:X2}", layer.Loop);
                    break;
                case LayerParam.REPEAT:
                    msg = string.Format("{0:X2}", layer.Repeat);
                    break;
                case LayerParam.EDGE:
                    msg = string.Format("{0:X2}", (byte)layer.Edge);
                    break;
                case LayerParam.EDGE_FADE:
                    msg = string.Format("{0:X2}", layer.EdgeFade);
                    break;
                case LayerParam.POSTDELAY:
                    msg = string.Format("{0:X2}", layer.PostDelay);
                    break;
                case LayerParam.PREDELAY:
                    msg = string.Format("{0:X2}", layer.PreDelay);
                    break;
                default:
                    Debugger.Break();
                    return null;
            }

            return msg;
        }

        /// <summary>
        /// Fields are the source layer id (4), the operation code (2) and the target id twice (4
        /// each). Copying layer 3 to layer 7 gives "0003", the COPY_LAYER code, "0007", "0007".
        /// </summary>
        public static string GetPayload_ExtraCopyLayer(int originalLayerId, int targetLayerId)
        {
            return string.Format("{0:X4}{1:X2}{2:X4}{3:X4}", originalLayerId, (byte)EditOps.COPY_LAYER, targetLayerId, targetLayerId);
        }

        /// <summary>
        /// Same layout as the copy payload, with 0 in the source field.
        /// </summary>
        public static string GetPayload_ExtraResetLayer(int layerId)
        {
            return string.Format("{0:X4}{1:X2}{2:X4}{3:X4}", 0, (byte)EditOps.RESET_LAYER, layerId, layerId);
        }

        /// <summary>
        /// Layer id in four hex digits, parameter code in two, then the value. When
        /// GetEditParameterValue returns null, string.Format prints it as empty, leaving only the
        /// id and code.
        /// </summary>
        public static string GetPayload_EditParameter(ILayer layer, LayerParam parameter)
        {
            var msg = GetEditParameterValue(layer, parameter);
            return string.Format("{0:X4}{1:X2}{2}", layer.Id, (byte)parameter, msg);
        }

        /// <summary>
        /// Returns null when there are no non-free layers, otherwise LayersSerializer's CRC-16 in
        /// four hex digits (0x0BEE gives "0BEE"). The layer sequence is enumerated twice, once by
        /// Any and once by the CRC.
        /// </summary>
        public static string GetLayersCrcPayload()
        {
            IEnumerable<ILayer> layers = DataService.Instance.GetNotFreeLayers();
            if(!layers.Any())
            {
                return null;
            }

            ushort crc16 = LayersSerializer.CalculateCrc16(layers);
            return string.Format("{0:X4}", crc16);
        }
    }
}
