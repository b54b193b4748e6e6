using System;
using System.Net;
using System.Text;

namespace JaldaLin
{
    /// <summary>
    /// The base of the preprocessed Razor template of the remote control's targets page: the writing calls the
    /// generated code makes, and the Html helper it reads.
    /// </summary>
    public abstract class TargetsBase
    {
        private readonly StringBuilder _output = new StringBuilder();

        public RemoteControlHtml Html { get; set; }

        public abstract void Execute();

        public String GenerateString()
        {
            _output.Clear();
            Execute();
            return _output.ToString();
        }

        protected void WriteLiteral(String text)
        {
            _output.Append(text);
        }

        protected void Write(object value)
        {
            _output.Append(WebUtility.HtmlEncode(Convert.ToString(value)));
        }

        protected void WriteAttribute(String name, String prefix, String suffix, params Tuple<String, object, bool>[] values)
        {
            _output.Append(prefix);
            foreach (var value in values)
            {
                _output.Append(value.Item1);
                _output.Append(value.Item3 ? Convert.ToString(value.Item2) : WebUtility.HtmlEncode(Convert.ToString(value.Item2)));
            }
            _output.Append(suffix);
        }
    }
}
