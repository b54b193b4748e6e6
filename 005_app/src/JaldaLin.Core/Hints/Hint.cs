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
		Announce,
		BrightnessTab,
		ChangeTapSyncSpeed,
		ChaseModeNotSupported,
		ChaseModeSound,
		Connect,
		CustomColor,
		EditorButton,
		EffectEditor,
		InfoMessage,
		NewTarget,
		Offline
	}
}
