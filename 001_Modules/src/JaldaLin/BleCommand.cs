/*
 * Turns a set of numbered parameters into a newline-terminated text command and back, and encodes
 * it as ASCII bytes, whole or cut into chunks, for sending over Bluetooth LE. Parameters live in
 * one dictionary keyed by BleCommandParam. Byte values are stored as Base64 text, so every stored
 * value is a string. Parsing goes from bytes to text to key/value pairs and back through AddParam,
 * and any failure yields null instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace JaldaLin {
    public class BleCommand {
        const string TAG = "BleCommand";

        /// <summary>
        /// Holds each parameter's text value; a byte value is held in its Base64 form.
        /// </summary>
        readonly Dictionary<BleCommandParam, string> _parameters;

        /// <summary>
        /// Put before each numeric key in the raw text, giving keys like "s3".
        /// </summary>
        const string PREFIX = "s";

        public BleCommand () {
            _parameters = new Dictionary<BleCommandParam, string> ();
        }

        public void AddParam (BleCommandParam param, string value)
        {
            // Dictionary.Add throws on a duplicate key, so each parameter can be added only once
            // per command.
            _parameters.Add (param, value);
        }

        public void AddParam (BleCommandParam param, byte[] value)
        {
            var value64 = Convert.ToBase64String (value);
            _parameters.Add (param, value64);
        }

        public byte[] GetParamBytes (BleCommandParam param)
        {
            // Throws if the parameter is absent or its value is not valid Base64.
            return Convert.FromBase64String (_parameters[param]);
        }

        public override string ToString ()
        {
            return ToRawString ();
        }

        /// <summary>
        /// Builds "s&lt;key&gt;=&lt;value&gt;" pairs joined by '&amp;' and ending in '\n'; a null
        /// or empty value writes only "s&lt;key&gt;". Example: {1:"ab", 2:""} gives
        /// "s1=ab&amp;s2\n".
        /// </summary>
        public string ToRawString ()
        {
            var parts = _parameters.Select (x => {
                if (string.IsNullOrEmpty (x.Value))
                    return string.Format ("{0}{1}", PREFIX, (int) x.Key);
                else
                    return string.Format ("{0}{1}={2}", PREFIX, (int) x.Key, x.Value);
            });

            var cmd = string.Join ("&", parts) + "\n";
            return cmd;
        }

        public static BleCommand FromRawString (string raw)
        {
            try {
                // The trailing newline is the end-of-command marker that ToRawString writes, so
                // text without it is rejected.
                if (!raw.EndsWith ("\n"))
                    throw new Exception ("command string must end in '\\n'");

                var parts = raw.Substring (0, raw.Length - 1).Split ('&').Select (x => {
                    return x.Split ('=');
                });

                // A part without '=' gets a null value; a repeated key makes ToDictionary throw,
                // which ends in a null result.
                var dict = parts.ToDictionary (x => x.First (), x => x.ElementAtOrDefault (1));

                var cmd = new BleCommand ();

                foreach (var pair in dict) {
                    // Strips the prefix and casts the number back to the enum, so "s3" becomes
                    // (BleCommandParam)3.
                    var key = (BleCommandParam) int.Parse (pair.Key.Replace (PREFIX, string.Empty));
                    cmd.AddParam (key, pair.Value);
                }
                return cmd;
            } catch (Exception e) {
                // Only pauses when a debugger is attached; the error is then logged and null is
                // returned.
                Debugger.Break ();
                Logger.Error (TAG, e);
            }
            return null;
        }

        public byte[] ToBytes ()
        {
            var raw = ToRawString ();
            return Encoding.ASCII.GetBytes (raw);
        }

        public static BleCommand FromBytes (byte[] bytes)
        {
            try {
                var raw = Encoding.ASCII.GetString (bytes);
                return FromRawString (raw);
            } catch (Exception e) {
                Debugger.Break ();
                Logger.Error (e.Message);
                return null;
            }
        }

        public IEnumerable<byte[]> ToByteChunks ()
        {
            var bytes = ToBytes ();
            // Cuts the ASCII bytes with Split(20) and copies each piece into its own array for
            // separate writes.
            return bytes.Split (20).Select (chunk => chunk.ToArray ());
        }
    }
}
