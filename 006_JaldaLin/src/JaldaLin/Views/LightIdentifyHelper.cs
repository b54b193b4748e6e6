/*
 * Switches the identify state of lights and targets on and off and keeps their IsIdentifyActive
 * flags in step. Every change goes out as one IdentifyCommand. Its payload is "00" followed by one
 * entry per address: the address in uppercase hex plus "02" for on or "00" for off. Lights use key
 * 602 with eight-digit uuids, and targets use key 609 with two-digit SetAddress values.
 * UpdateLights resends the on state for every flagged light and target, but only on every fifth
 * call.
 */
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    public static class LightIdentifyHelper
    {
        /// <summary>
        /// Counts UpdateLights calls; only calls 5, 10, 15 and so on reach the send step.
        /// </summary>
        private static int _updateLightsCounter;

        /// <summary>
        /// ToList fixes the result once, so Any, the send loop and a later flag loop all see the
        /// same lights even after their flags change.
        /// </summary>
        private static IEnumerable<ILight> GetIdentifiedLights()
        {
            var r = DataService.Instance.FindLights(l => l.IsIdentifyActive);
            return r.ToList();
        }

        private static IEnumerable<ITarget> GetIdentifiedTargets()
        {
            var r = DataService.Instance.FindTargets(t => t.IsIdentifyActive);
            return r.ToList();
        }

        public static void UpdateLights()
        {
            _updateLightsCounter++;

            if (_updateLightsCounter % 5 != 0) return;

            SendIdentifyForLights(GetIdentifiedLights(), true);
            SendIdentifyForTargets(GetIdentifiedTargets(), true);
        }

        public static void ClearLights()
        {
            SetIdentifyForLights(GetIdentifiedLights(), false);
        }

        public static void SetIdentifyForLight(ILight light, bool enabled)
        {
            SetIdentifyForLights(new[] { light }, enabled);
        }

        /// <summary>
        /// The command is sent before the flags are updated. lights is enumerated for Any, again to
        /// build the command and again to set flags, so a lazy sequence is evaluated three times.
        /// An empty sequence sends nothing and changes no flag.
        /// </summary>
        public static void SetIdentifyForLights(IEnumerable<ILight> lights, bool enabled)
        {
            SendIdentifyForLights(lights, enabled);

            foreach (var light in lights)
            {
                light.IsIdentifyActive = enabled;
            }
        }

        public static bool IsIdentifyActive(ILight light)
        {
            return light.IsIdentifyActive;
        }

        /// <summary>
        /// Both changes go in one 602 command: the current light's entry with 00, then the next
        /// light's entry with 02. The local flags are set before sending.
        /// </summary>
        public static void MoveIdentify(ILight currentLight, ILight nextLight)
        {
            currentLight.IsIdentifyActive = false;
            nextLight.IsIdentifyActive = true;

            var identifyCommand = new IdentifyCommand();
            identifyCommand.Append($"{currentLight.Uuid:X8}", false);
            identifyCommand.Append($"{nextLight.Uuid:X8}", true);
            identifyCommand.Send(602);
        }

        private static void SendIdentifyForLights(IEnumerable<ILight> lights, bool enabled)
        {
            if (!lights.Any()) return;

            var identifyCommand = new IdentifyCommand();
            foreach (var light in lights)
            {
                identifyCommand.Append($"{light.Uuid:X8}", enabled);
            }

            identifyCommand.Send(602);
        }

        public static void SetIdentifyForTarget(ITarget target, bool enabled)
        {
            SetIdentifyForTargets(new[] { target }, enabled);
        }

        public static void SetIdentifyForTargets(IEnumerable<ITarget> targets, bool enabled)
        {
            SendIdentifyForTargets(targets, enabled);

            foreach (var target in targets)
            {
                target.IsIdentifyActive = enabled;
            }
        }

        private static void SendIdentifyForTargets(IEnumerable<ITarget> targets, bool enabled)
        {
            if (!targets.Any()) return;

            var identifyCommand = new IdentifyCommand();
            foreach (var target in targets)
            {
                identifyCommand.Append($"{target.SetAddress:X2}", enabled);
            }

            identifyCommand.Send(609);
        }

        /// <summary>
        ///     Helperclass to build identify commands for 602 and 609...
        /// </summary>
        private class IdentifyCommand
        {
            private readonly System.Text.StringBuilder _param;

            public IdentifyCommand()
            {
                var s = $"{0:X2}";
                _param = new System.Text.StringBuilder(s);
            }

            /// <summary>
            /// A light with uuid 0x1A2B switched on appends "00001A2B02", so a one-light payload
            /// reads "0000001A2B02".
            /// </summary>
            public void Append(string address, bool enabled)
            {
                var byteValue = enabled ? 2 : 0;
                _param.Append($"{address}{byteValue:X2}");
            }

            public void Send(int key)
            {
                var param = _param.ToString();

                // The addresses exist only in the payload. The command is marked IsNoTargetCommand
                // and sent through App.Current.Service.SendCommand.
                var command = new BoxCommand {IsNoTargetCommand = true};
                command.AddParam(key, param);
                App.Current.Service.SendCommand(command, true);
            }
        }
    }
}
