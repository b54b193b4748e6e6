/*
 * Builds a trail of call sites: each X appends the caller's line number, with the tag and a colon
 * in front when a tag is given, then a slash. A tagged call then an untagged one give something
 * like "init:30/12/".
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace JaldaLin
{
    public class Nix
    {
        private readonly StringBuilder _sb;
        public Nix()
        {
            _sb = new StringBuilder();
        }

        public void X(string tag = null, [CallerLineNumber] int callerLineNumber = 0)
        {
            _sb.Append(tag == null ? $"{callerLineNumber}/" : $"{tag}:{callerLineNumber}/");
        }

        public override string ToString()
        {
            return _sb.ToString();
        }
    }
}
