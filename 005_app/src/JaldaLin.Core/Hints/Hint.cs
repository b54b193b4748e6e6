namespace JaldaLin {

	public enum Hint {
		HINT_PROGRAMS,
		HINT_EDITOR,
		HINT_CLOSE_COLORPICKER,
		HINT_TAPSYNC,
		HINT_BACKUP,
		HINT_USE_EDITOR,
		HINT_TARGETS,
		HINT_CONNECT_BTB,
		HINT_CONNECT_OPEN_LAUNCHER,
		HINT_MULTY_TARGET,
		HINT_DOUBLETAP_SLIDER,
		HINT_LAYERS_DATA_INVALID,
		HINT_LAYERS_ONLY_TALKBACK,
		HINT_LAYERS_DISALLOW_MIXED_3_1020_3_1040,
		HINT_ADD_BTBRIDGE,
		ChaseModeNotSupported,
		ChaseModeSound,
		// the names the live callers use, for the hints that HintView has a text for
		Announce = HINT_PROGRAMS,
		BrightnessTab = HINT_DOUBLETAP_SLIDER,
		ChangeTapSyncSpeed = HINT_TAPSYNC,
		Connect = HINT_CONNECT_BTB,
		CustomColor = HINT_CLOSE_COLORPICKER,
		EditorButton = HINT_USE_EDITOR,
		EffectEditor = HINT_EDITOR,
		InfoMessage = HINT_PROGRAMS,
		NewTarget = HINT_TARGETS,
		Offline = HINT_CONNECT_BTB
	}
}
