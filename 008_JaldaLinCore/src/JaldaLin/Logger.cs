/*
 * Category-filtered logging. The static Logger turns each Info, Warn, Error or Debug call into one
 * line carrying the time, the tag, the calling member and its line, and hands that line to the
 * ILoggerOutput passed to Init. Nothing is written while ActiveCategories is empty, and Init must
 * have run before the first call that gets past that check. LoggerFileOutput queues lines and
 * appends them to a file from a background task, while LoggerStringBuilderOutput keeps them in
 * memory; both also serve GetContent and Clear.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace JaldaLin
{
    public static class LoggerExtensions
    {
        /// <summary>
        /// Gives the length, a slash and the bytes as uppercase hex with no separators; e.g. bytes
        /// 0x01, 0xAB become 2/01AB, and null becomes [NULL].
        /// </summary>
        public static string ToLoggerString(this byte[] bytes)
        {
            return bytes == null ? "[NULL]" : string.Format("{0}/{1}", bytes.Length, BitConverter.ToString(bytes).Replace("-", ""));
        }
    }

    public static class Logger
    {
        public const string SECTION_BEGIN = ">>>>>>>>>>>>>>>>>>>>>>>>>";
        public const string SECTION_END = "<<<<<<<<<<<<<<<<<<<<<<<<<";

        /// <summary>
        /// Tag prefixes let through. An empty list silences every level, and tags without a slash
        /// pass whenever the list is non-empty.
        /// </summary>
        public static List<string> ActiveCategories = new List<string>();
        private static readonly int SEPARATOR_LENGTH = SEPARATOR.Length;

        /// <summary>
        /// MinValue means no elapsed-time prefix; SetStartTime turns the prefix on and
        /// ResetStartTime turns it off again.
        /// </summary>
        private static DateTime _startTime = DateTime.MinValue;
        private static ILoggerOutput _output;

        public const string SEPARATOR = "/";

        public static void Init(ILoggerOutput output)
        {
            _output = output;
        }

        public static void SetStartTime()
        {
            _startTime = DateTime.Now;
        }

        public static void ResetStartTime()
        {
            _startTime = DateTime.MinValue;
        }

        public static void Info(string tag, string message = "",
            [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            Append(Types.Info, tag, message, callerMemberName, callerLineNumber);
        }

        public static void Warn(string tag, string message = "",
            [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            Warn(tag, null, message, callerMemberName, callerLineNumber);
        }

        public static void Warn(string tag, Exception ex, string message = "",
            [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            message = MergeExceptionAndMessage(ex, message);
            Append(Types.Warn, tag, message, callerMemberName, callerLineNumber);
        }

        public static void Error(string tag, string message = "",
            [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            Error(tag, null, message, callerMemberName, callerLineNumber);
        }

        public static void Error(string tag, Exception ex, string message = "",
            [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            message = MergeExceptionAndMessage(ex, message);
            Append(Types.Error, tag, message, callerMemberName, callerLineNumber);
        }

        /// <summary>
        /// Message x with exception text boom gives x / EXCEPTION:boom, and an empty message gives
        /// EXCEPTION:boom. With no exception, a null message becomes the empty string.
        /// </summary>
        private static string MergeExceptionAndMessage(Exception ex, string message)
        {
            if (message != "" && ex == null)
            {
                message = message ?? "";
            }
            else if (message != "" && ex != null)
            {
                message = message + " / EXCEPTION:" + ex.Message;
            }
            else if (ex != null)
            {
                message = "EXCEPTION:" + ex.Message;
            }
            return message;
        }

        public static void Debug(string tag, string message = "",
            [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            Append(Types.Debug, tag, message, callerMemberName, callerLineNumber);
        }

        private enum Types
        {
            Info,
            Warn,
            Error,
            Debug
        }

        private static void Append(Types type, string tag, string message,
            string callerMemberName = "", int callerLineNumber = 0)
        {
            if (ActiveCategories.Count == 0)
            {
                return;
            }

            // A tag such as BLE/Scanner is logged only when some active category is a prefix of
            // the whole tag, e.g. BLE; a tag with no slash skips this filter.
            if (tag.Contains(SEPARATOR) && !ActiveCategories.Any(tag.StartsWith))
            {
                return;
            }

            // remove everything before/including slash
            int i = tag.IndexOf(SEPARATOR);
            // Only the part after the first slash is printed, so BLE/Scanner shows as Scanner.
            if (i >= 0)
            {
                tag = tag.Substring(i + SEPARATOR_LENGTH);
            }

            string typeString = type == Types.Error ? "E" : type == Types.Warn ? "W" : type == Types.Info ? "I" : "D";

            // With a start time set, the elapsed Minutes and Seconds components go in front of the
            // level letter; e.g. 75 s gives [1:15] W.
            if (_startTime != DateTime.MinValue)
            {
                TimeSpan delta = DateTime.Now - _startTime;
                typeString = $"[{delta.Minutes}:{delta.Seconds}] {typeString}";
            }

            string time = "";
            DateTime now = DateTime.Now;
            // Milliseconds are padded to four digits, so 42 ms prints as 0042. The trailing space
            // plus the format below leave two spaces before the tag.
            time = $"{now.Hour:00}:{now.Minute:00}:{now.Second:00}.{now.Millisecond:0000} ";

            string output = $">>> {time} {tag}.{callerMemberName}:{callerLineNumber} ({typeString}): {message}";
            // _output is assigned only by Init.
            _output.AppendLine(output);
        }

        public static string FormatCaller(string callerFilePath, string callerMemberName, int callerLineNumber)
        {
            // A null path becomes empty, so the result starts with the dot, e.g. .Connect:57.
            return $"{Path.GetFileNameWithoutExtension(callerFilePath ?? string.Empty)}.{callerMemberName}:{callerLineNumber}";
        }

        public static string GetContent()
        {
            return _output.GetContent();
        }

        public static void Clear()
        {
            _output.Clear();
        }
    }

    public class LoggerFileOutput : ILoggerOutput
    {
        private readonly string _path;
        /// <summary>
        /// AppendLine only adds to this unbounded queue, so callers do not wait on file I/O.
        /// </summary>
        private readonly BlockingCollection<string> _queue;
        /// <summary>
        /// Serialises appends, reads and truncation of the file so they never overlap.
        /// </summary>
        private readonly object _locker = new object();

        public LoggerFileOutput(string path)
        {
            _path = path;
            _queue = new BlockingCollection<string>(new ConcurrentQueue<string>());

            // A single long-running consumer drains the queue in arrival order, so lines reach the
            // file in the order they were added. Lines still queued are not yet visible to
            // GetContent, and Clear does not remove them.
            Task.Factory.StartNew(() =>
                    {
                        foreach (var line in _queue.GetConsumingEnumerable())
                        {
                            AppendLineImpl(line);
                        }

                    }, TaskCreationOptions.LongRunning);
        }

        public string GetContent()
        {
            lock (_locker)
            {
                return File.ReadAllText(_path);
            }
        }

        public void AppendLine(string line)
        {
            _queue.Add(line);
        }

        private void AppendLineImpl(string line)
        {
            lock (_locker)
            {
                File.AppendAllText(_path, line + "\n");
            }
        }

        public void Clear()
        {
            lock (_locker)
            {
                File.WriteAllText(_path, string.Empty);
            }
        }
    }

    public class LoggerStringBuilderOutput : ILoggerOutput
    {
        private readonly System.Text.StringBuilder _builder;

        public LoggerStringBuilderOutput()
        {
            _builder = new System.Text.StringBuilder();
        }

        public string GetContent()
        {
            return _builder.ToString();
        }

        public void AppendLine(string line)
        {
            // StringBuilder.AppendLine ends each entry with Environment.NewLine, whereas the file
            // output always uses \n.
            _builder.AppendLine(line);
        }

        public void Clear()
        {
            _builder.Clear();
        }
    }
}
