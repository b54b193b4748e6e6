/*
 * Sends identify commands to lights and targets, and keeps their IsIdentifyActive flags in step
 * with what was sent. Lights are addressed by UUID, use the user's identify mode, and go under key
 * 602. Targets are addressed by SetAddress, use plain on/off, and go under key 609. UpdateLights
 * keeps resending identify for every light and target still marked active.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JaldaLin
{
    public static class LightIdentifyHelper
    {
        private static IEnumerable<ILight> GetIdentifiedLights()
        {
            var lights = DataService.Instance.FindLights(x => x.IsIdentifyActive).ToList();
            return lights;
        }

        private static IEnumerable<ITarget> GetIdentifiedTargets()
        {
            var targets = DataService.Instance.FindTargets(x => x.IsIdentifyActive).ToList();
            return targets;
        }

        private  static int _updateLightsCounter = 0;

        /// <summary>
        /// The counter starts at 0, so calls 5, 10, 15 and so on resend, and every other call
        /// returns at once.
        /// </summary>
        public static void UpdateLights()
        {
            _updateLightsCounter++;
            // only every 5th call
            if (_updateLightsCounter % 5 != 0)
                return;

            SendIdentifyForLights(GetIdentifiedLights(), true);
            SendIdentifyForTargets(GetIdentifiedTargets(), true);
        }

        /// <summary>
        /// Only lights are cleared here, and targets keep their identify state.
        /// </summary>
        public static void ClearLights()
        {
            SetIdentifyForLights(GetIdentifiedLights(), false);
        }

        public static void SetIdentifyForLight(ILight light, bool enabled)
        {
            SetIdentifyForLights(new[] { light }, enabled);
        }

        /// <summary>
        /// The command is sent before the flags change. lights is enumerated twice, once to send
        /// and once to set the flags.
        /// </summary>
        public static void SetIdentifyForLights(IEnumerable<ILight> lights, bool enabled)
        {
            SendIdentifyForLights(lights, enabled);

            foreach (var light in lights)
                light.IsIdentifyActive = enabled;
        }

        /// <summary>
        /// Both lights go into a single command: the current one is switched off and the next one
        /// uses the configured identify mode.
        /// </summary>
        public static void MoveIdentify(ILight currentLight, ILight nextLight)
        {
            currentLight.IsIdentifyActive = false;
            nextLight.IsIdentifyActive = true;
            var cmd = new IdentifyCommand();
            cmd.Append(currentLight.Uuid.ToString("X8"), standalone_identify_mode_e.IDENTIFY_MODE_OFF);
            cmd.Append(nextLight.Uuid.ToString("X8"), SelmerelPref.identify_mode);
            cmd.Send(602);
        }

        private static void SendIdentifyForLights(IEnumerable<ILight> lights, bool enabled)
        {
            // An empty sequence sends nothing.
            if (!lights.Any())
                return;

            IdentifyCommand cmd = new IdentifyCommand();

            foreach (var light in lights)
            {
                var mode = enabled ? SelmerelPref.identify_mode : standalone_identify_mode_e.IDENTIFY_MODE_OFF;
                cmd.Append(light.Uuid.ToString("X8"), mode);
            }

            cmd.Send(602);
        }

        public static void SetIdentifyForTarget(ITarget target, bool enabled)
        {
            SetIdentifyForTargets(new[] { target }, enabled);
        }

        /// <summary>
        /// Unlike lights, targets are also written back through DataService after their flags
        /// change.
        /// </summary>
        public static void SetIdentifyForTargets(IEnumerable<ITarget> targets, bool enabled)
        {
            SendIdentifyForTargets(targets, enabled);
            foreach (var target in targets)
                target.IsIdentifyActive = enabled;
            DataService.Instance.UpdateTargets(targets, DataService.TargetUpdateType.Identify);
        }

        private static void SendIdentifyForTargets(IEnumerable<ITarget> targets, bool enabled)
        {
            if (!targets.Any())
                return;

            IdentifyCommand cmd = new IdentifyCommand();

            foreach (var target in targets)
            {
                cmd.Append(target.SetAddress.ToString("X2"), enabled);
            }

            cmd.Send(609);
        }

        public static void SendIdentifyForAddresses(IEnumerable<int> addresses, bool enabled)
        {
            if (!addresses.Any())
                return;

            IdentifyCommand cmd = new IdentifyCommand();

            foreach (var address in addresses)
            {
                cmd.Append(address.ToString("X2"), enabled);
            }

            cmd.Send(609);
        }

        /// <summary>
        /// Builds one parameter string: the identify color as two hex digits, then an address and a
        /// two-hex-digit mode for each entry. For example, color 3 and a light with UUID 0x1A2B
        /// give "03", then "00001A2B", then the mode byte in hex.
        /// </summary>
        private class IdentifyCommand
        {
            private readonly StringBuilder _param;

            public IdentifyCommand()
            {
                // Only the low byte of the color preference is kept, so the string always starts
                // with exactly two hex digits.
                var color = ((byte)SelmerelPref.identify_color).ToString("X2");
                _param = new StringBuilder(color);
            }

            public void Append(string address, standalone_identify_mode_e mode)
            {
                _param.Append($"{address}{(byte)mode:X2}");
            }

            public void Append(string address, bool enabled)
            {
                var mode = enabled ? standalone_identify_mode_e.IDENTIFY_MODE_ON : standalone_identify_mode_e.IDENTIFY_MODE_OFF;
                _param.Append($"{address}{(byte)mode:X2}");
            }

            /// <summary>
            /// The whole string is sent as a single parameter under key, in a no-target command.
            /// </summary>
            public void Send(int key)
            {
                var paramString = _param.ToString();

                var command = new BoxCommand
                {
                    IsNoTargetCommand = true,
                };

                command.AddParam(key, paramString);

                CoreService.Current.SendCommand(command, true, 0);
            }
        }
    }
}
