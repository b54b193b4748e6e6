/*
 * Keeps the list of hint kinds, a static record of which have been used, and the display text for
 * each kind.
 */
using System.Collections.Generic;
using System.Diagnostics;
using JaldaLin;

namespace JaldaLin
{
    public class HintHelper
    {
        /// <summary>
        /// Null until Reset runs, and Reset replaces the whole dictionary, so a reference to an old
        /// instance no longer sees changes.
        /// </summary>
        public static Dictionary<Hints, bool> UsedHints;

        /// <summary>
        /// Only hints listed here get an entry in UsedHints after Reset.
        /// </summary>
        private static Hints[] HINTS =
        {
            Hints.HINT_LAUNCHER,
            Hints.HINT_EDITOR,
            Hints.HINT_CLOSE_COLORPICKER,
            Hints.HINT_TAPSYNC,
            Hints.HINT_BACKUP,
            Hints.HINT_USE_EDITOR,
            Hints.HINT_TARGETS,
            Hints.HINT_CONNECT_ASTERABOX,
            Hints.HINT_OPEN_LAUNCHER,
            Hints.HINT_MULTI_TARGET,
            Hints.HINT_SLIDER,
            Hints.HINT_LAYERS_REFRESH,
            Hints.HINT_LAYERS_TALKBACK,
            Hints.HINT_LAYERS_FIRMWARE,
            Hints.HINT_LAYERS_FIRMWARE_5_7_205,
        };

        /// <summary>
        /// Most texts come from Localization.Current, and the tapsync and connect texts pass
        /// through Utils.Esp32OrBox. The layer hints use fixed English strings.
        /// </summary>
        public static string HintToString(Hints hint)
        {
            switch (hint)
            {
                case Hints.HINT_LAUNCHER:
                    return Localization.Current.hint_programs;
                case Hints.HINT_EDITOR:
                    return Localization.Current.hint_editor;
                case Hints.HINT_CLOSE_COLORPICKER:
                    return Localization.Current.hint_close_colorpicker;
                case Hints.HINT_TAPSYNC:
                    return Utils.Esp32OrBox(Localization.Current.hint_tapsync);
                case Hints.HINT_BACKUP:
                    return Localization.Current.hint_backup;
                case Hints.HINT_USE_EDITOR:
                    return Localization.Current.hint_useditor;
                case Hints.HINT_TARGETS:
                    return Localization.Current.hint_targets;
                case Hints.HINT_CONNECT_ASTERABOX:
                    return Utils.Esp32OrBox(Localization.Current.hint_connect_asterabox);
                case Hints.HINT_OPEN_LAUNCHER:
                    return Localization.Current.hint_connect_open_launcher;
                case Hints.HINT_MULTI_TARGET:
                    return Localization.Current.hint_multi_target;
                case Hints.HINT_SLIDER:
                    return Localization.Current.hint_doubletap_slider;
                case Hints.HINT_LAYERS_REFRESH:
                    return "Layers data might be out of sync with lamps. Tap refresh button on toolbar to start broadcast.";
                case Hints.HINT_LAYERS_TALKBACK:
                    return "Layers function works only if talkback+ is ON";
                case Hints.HINT_LAYERS_FIRMWARE:
                    return "Layers function works only with latest lamps firmware. Some of your lamps are not updated.";
                case Hints.HINT_LAYERS_FIRMWARE_5_7_205:
                    return "Spot lights need to be updated to latest firmware version.";
                // A hint not listed here calls Debugger.Break and then returns an empty string.
                default:
                    Debugger.Break();
                    return "";
            }
        }

        /// <summary>
        /// Reset(true) marks every hint as not used (false), and Reset(false) marks them all as
        /// used.
        /// </summary>
        public static void Reset(bool active)
        {
            UsedHints = new Dictionary<Hints, bool>();
            foreach (var hint in HINTS)
            {
                UsedHints.Add(hint, !active);
            }
        }
    }
}
