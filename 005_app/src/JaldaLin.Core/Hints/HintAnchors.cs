using System;

namespace JaldaLin
{
    /// <summary>
    /// StyleIds of the views a hint points at.
    /// </summary>
    public static class HintAnchors
    {
        public const String Hamburger = "hint_anchor_hamburger";
        public const String EditorButton = "hint_anchor_editor_button";
    }
}
