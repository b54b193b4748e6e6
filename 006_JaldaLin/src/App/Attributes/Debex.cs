/*
 * Debex offers a per-type WriteLine and a static DebugWriteLine that take text, a color and the
 * caller's member name and line. Both bodies are empty, so the calls do nothing.
 */
using System;
using System.Runtime.CompilerServices;

namespace JaldaLin
{
    public class Debex
    {
        public Debex(Type type)
        {
        }
        public void WriteLine(string text, DebexColor color = DebexColor.None,
            [CallerMemberName] string memberName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
        }

        //or as static method
        public static void DebugWriteLine(string text, DebexColor color = DebexColor.None,
            [CallerMemberName] string memberName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
        }


    }
}
