namespace JaldaLin
{
	/// <summary>
	/// Values are implicit, running from HINT_LAUNCHER (0) to HINT_LAYERS_FIRMWARE_5_7_205 (14). A
	/// member inserted or moved anywhere but the end changes the number of every hint after it.
	/// </summary>
	public enum Hints
	{
        /// <summary>
        /// HINT_LAUNCHER
        /// </summary>
        HINT_LAUNCHER,
		/// <summary>
		/// HINT_EDITOR
		/// </summary>
		HINT_EDITOR,
		/// <summary>
		/// HINT_CLOSE_COLORPICKER
		/// </summary>
		HINT_CLOSE_COLORPICKER,
		/// <summary>
		/// HINT_TAPSYNC
		/// </summary>
		HINT_TAPSYNC,
        /// <summary>
        /// HINT_BACKUP
        /// </summary>
        HINT_BACKUP,
        /// <summary>
        /// HINT_USE_EDITOR
        /// </summary>
        HINT_USE_EDITOR, 
        /// <summary>
        /// HINT_TARGETS  
        /// </summary>
        HINT_TARGETS,  
        /// <summary>
        /// HINT_CONNECT_ASTERABOX  
        /// </summary>
        HINT_CONNECT_ASTERABOX,  
        /// <summary>
        /// HINT_OPEN_LAUNCHER  
        /// </summary>
        HINT_OPEN_LAUNCHER,
        /// <summary>
        /// HINT_MULTI_TARGET  
        /// </summary>
        HINT_MULTI_TARGET  ,
        /// <summary>
        /// HINT_SLIDER  
        /// </summary>
        HINT_SLIDER  ,
        /// <summary>
        /// HINT_LAYERS_REFRESH  
        /// </summary>
        HINT_LAYERS_REFRESH  ,
        /// <summary>
        /// HINT_LAYERS_TALKBACK  
        /// </summary>
        HINT_LAYERS_TALKBACK  ,
        /// <summary>
        /// HINT_LAYERS_FIRMWARE  
        /// </summary>
        HINT_LAYERS_FIRMWARE,
		/// <summary>
		/// HINT_LAYERS_FIRMWARE_5_7_205
		/// </summary>
		HINT_LAYERS_FIRMWARE_5_7_205
    }
}
