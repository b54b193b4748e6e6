using System.IO;
using System.Text.RegularExpressions;

namespace JaldaLin
{
    /// <summary>
    /// Reads and writes firmware file names: PREFIX_V1.V2.V3.T[_MORE].FR2, e.g.
    /// AX3_LPC4330_5.9.0.U_SELMEREL_2019-10-25_15-13.FR2 (index.txt entries, folder files, resource names).
    /// </summary>
    public static class FirmwareSourceFactory
    {
        private static readonly Regex _name = new Regex(
            @"(?:^|[./\\])(?<prefix>[A-Za-z][A-Za-z0-9_]*?_)(?<version>\d+\.\d+\.\d+(?:\.[A-Za-z]+)?)(?<rest>(?:_[^/\\]*)?)$");

        public static FirmwareSource Parse(FirmwareType type, string fileName)
        {
            var name = fileName.Trim();
            var match = _name.Match(name.EndsWith(".FR2") ? name.Substring(0, name.Length - 4) : name);
            var rest = match.Groups["rest"].Value.ToUpperInvariant();
            return new FirmwareSource()
            {
                Type = type,
                Value = name,
                Prefix = match.Success ? match.Groups["prefix"].Value : null,
                Version = new FirmwareVersion(match.Success ? match.Groups["version"].Value : null),
                IsBeta = rest.Contains("BETA"),
                IsDowngrade = rest.Contains("DOWNGRADE")
            };
        }

        public static string Generate(FirmwareSource source)
        {
            var prefix = source.Prefix.Trim('(', ')').Split('|')[0];
            return $"{prefix}{source.Version}_SELMEREL{(source.IsDowngrade ? "_DOWNGRADE" : "")}.FR2";
        }

        public static string GetDownloadedFileName(FirmwareSource source)
        {
            return Path.GetFileName(source.Value);
        }
    }
}
