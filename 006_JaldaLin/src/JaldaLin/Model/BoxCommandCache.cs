/*
 * Tracks the last known parameter state as a program, so that commands can be cut down to the
 * parameters that change. Add(BoxCommand) merges valid parameters into that program, creating a
 * default one on first use; Add(IProgram) replaces it with a clone, and Clear drops it. Filter
 * compares a command with the program and keeps what differs, while the static
 * BuildFilteredCommand does the same against another BoxCommand. In both, the color keys travel in
 * groups of three (12–14, 15–17, 18–20, 21–23): if any member survives, the whole group is sent.
 */
using JaldaLin.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    public class BoxCommandCache
    {
        /// <summary>
        /// Null until the first Add or after Clear. While null, Filter passes every parameter and
        /// GetCache returns a default program.
        /// </summary>
        private IProgram _program;

        public void Add(BoxCommand command)
        {
            foreach (var entry in command.Params) Add(entry);
        }

        private void Add(KeyValuePair<int, string> e)
        {
            if(_program == null)
            {
                _program = ProgramFactory.CreateProgram();
                _program.SetDefaultValues();
            }

            // Keys that ProgramParam.IsValid rejects are not stored, so they never compare as
            // equal and always pass Filter.
            if (ProgramParam.IsValid(e.Key)) _program.SetParam(e);
        }

        public void Add(IProgram program)
        {
            _program = ProgramFactory.CreateClonedProgram(program, false);
        }

        public IProgram GetCache()
        {
            // Returns a clone, so changes to the result never touch the cache.
            if (_program != null) return ProgramFactory.CreateClonedProgram(_program, false);
            var p = ProgramFactory.CreateProgram();
            p.SetDefaultValues();
            return p;
        }

        private bool IsEqual(KeyValuePair<int, string> e)
        {
            if (_program == null) return false;
            if (!ProgramParam.IsValid(e.Key)) return false;
            if (!_program.ContainsParam(e.Key)) return false;
            return _program.GetParamStr(e.Key).Equals(e.Value);
        }

        private static bool IsParamCached(BoxCommand cache, KeyValuePair<int, string> e)
        {
            if (!ProgramParam.IsValid(e.Key)) return false;
            if (!cache.Params.ContainsKey(e.Key)) return false;
            if (!cache.Params.TryGetValue(e.Key, out string value)) return false;
            return value.Equals(e.Value);
        }

        /// <summary>
        /// Takes the command's value; if the command lacks the key, the indexer throws, the
        /// exception is caught and the cached program's value is used instead. If neither has a
        /// value, the key is left out.
        /// </summary>
        private void AddParam(BoxCommand result, int key, BoxCommand command)
        {
            string val = null;
            try { val = command.Params[key]; }
            catch { }
            if (val == null && _program != null) val = _program.GetParamStr(key);
            if (val != null) result.AddParam(key, val);
        }

        /// <summary>
        /// Reads the key without any check, so the command must hold all three keys of any color
        /// group that survives filtering.
        /// </summary>
        private static void AddParam2(BoxCommand result, int key, BoxCommand command)
        {
            var val = command.Params[key];
            result.AddParam(key, val);
        }

        /// <summary>
        /// Keeps each parameter of command whose key is not a valid program param or whose value
        /// differs from, or is missing in, cache. It then completes the color groups and copies the
        /// targets. cache is only read.
        /// </summary>
        public static BoxCommand BuildFilteredCommand(BoxCommand cache, BoxCommand command)
        {
            var result = new BoxCommand();
            foreach (var e in command.Params.Where(entry => !IsParamCached(cache, entry))) result.AddParam(e.Key, e.Value);
            if (result.Params.ContainsKey(12) || result.Params.ContainsKey(13) || result.Params.ContainsKey(14))
            {
                AddParam2(result, 12, command);
                AddParam2(result, 13, command);
                AddParam2(result, 14, command);
            }
            if (result.Params.ContainsKey(15) || result.Params.ContainsKey(16) || result.Params.ContainsKey(17))
            {
                AddParam2(result, 15, command);
                AddParam2(result, 16, command);
                AddParam2(result, 17, command);
            }
            if (result.Params.ContainsKey(18) || result.Params.ContainsKey(19) || result.Params.ContainsKey(20))
            {
                AddParam2(result, 18, command);
                AddParam2(result, 19, command);
                AddParam2(result, 20, command);
            }
            if (result.Params.ContainsKey(21) || result.Params.ContainsKey(22) || result.Params.ContainsKey(23))
            {
                AddParam2(result, 21, command);
                AddParam2(result, 22, command);
                AddParam2(result, 23, command);
            }
            if(command.TargetList != null) foreach (var target in command.TargetList) result.AddTarget(target);
            return result;
        }

        public BoxCommand Filter(BoxCommand command)
        {
            var result = new BoxCommand();

            // Example, with these keys valid: a cache holding 12="255", 13="0", 14="0" and a
            // command with 12="255", 13="128", 14="0" keep only 13 here, and the group step below
            // adds 12 and 14 back.
            foreach (var e in command.Params.Where(entry => !IsEqual(entry))) result.AddParam(e.Key, e.Value);
            if (result.Params.ContainsKey(12) || result.Params.ContainsKey(13) || result.Params.ContainsKey(14))
            {
                AddParam(result, 12, command);
                AddParam(result, 13, command);
                AddParam(result, 14, command);
            }
            if (result.Params.ContainsKey(15) || result.Params.ContainsKey(16) || result.Params.ContainsKey(17))
            {
                AddParam(result, 15, command);
                AddParam(result, 16, command);
                AddParam(result, 17, command);
            }
            if (result.Params.ContainsKey(18) || result.Params.ContainsKey(19) || result.Params.ContainsKey(20))
            {
                AddParam(result, 18, command);
                AddParam(result, 19, command);
                AddParam(result, 20, command);
            }
            if (result.Params.ContainsKey(21) || result.Params.ContainsKey(22) || result.Params.ContainsKey(23))
            {
                AddParam(result, 21, command);
                AddParam(result, 22, command);
                AddParam(result, 23, command);
            }
            // Targets are not copied, and the cache itself is not updated; only Add and Clear
            // change it.
            return result;
        }

        public void Clear()
        {
            _program = null;
        }
    }
}
