/*
 * Three attributes for Debex: one takes a DebexColor, and the other two mark mute and unmute. None
 * of them stores anything.
 */
using System;
using System.Runtime.CompilerServices;

namespace JaldaLin
{
    public class DebexColorAttribute : Attribute
    {
        public DebexColorAttribute(DebexColor color)
        { }
    }

    public class DebexMuteAttribute : Attribute
    {
        public DebexMuteAttribute()
        { }
    }

    public class DebexUnMuteAttribute : Attribute
    {
        public DebexUnMuteAttribute()
        { }
    }
}
