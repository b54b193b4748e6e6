/*
 * Keeps an in-memory flag per hint recording whether that hint is already used, which HintsMixin
 * checks before showing it. Reset must run before the other methods, because the dictionary is
 * null until then.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace JaldaLin {

	public static class HintsTracking {

        private static readonly Hint[] All = new[] {
            Hint.HINT_PROGRAMS,
            Hint.HINT_EDITOR,
            Hint.HINT_CLOSE_COLORPICKER,
            Hint.HINT_TAPSYNC,
            Hint.HINT_BACKUP,
            Hint.HINT_USE_EDITOR,
            Hint.HINT_TARGETS,
            Hint.HINT_CONNECT_BTB,
            Hint.HINT_CONNECT_OPEN_LAUNCHER,
            Hint.HINT_MULTY_TARGET,
            Hint.HINT_DOUBLETAP_SLIDER,
            Hint.HINT_LAYERS_DATA_INVALID,
            Hint.HINT_LAYERS_ONLY_TALKBACK,
            Hint.HINT_LAYERS_DISALLOW_MIXED_3_1020_3_1040,
            Hint.HINT_ADD_BTBRIDGE
        };

		private static Dictionary<Hint,bool> _usedHints;

		/// <summary>
		/// Passing true marks every hint unused so all can show; passing false marks every hint
		/// used, which suppresses them all.
		/// </summary>
		public static void Reset(bool active) {
			_usedHints = new Dictionary<Hint,bool>();
			foreach (var hint in All) {
				_usedHints.Add(hint,!active);
			}
		}

		/// <summary>
		/// A hint missing from the dictionary reads as unused.
		/// </summary>
		public static bool IsHintUsed(Hint hint) {
			_usedHints.TryGetValue(hint, out var used);
			return used;
		}

		/// <summary>
		/// An unknown hint breaks into an attached debugger but is still stored as used.
		/// </summary>
		public static void SetHintUsed(Hint hint) {
			if(!_usedHints.ContainsKey(hint)) {
				Debugger.Break();
			}
			_usedHints[hint] = true;
		}
	}
}
