using System;

namespace JaldaLin
{
    /// <summary>
    /// A firmware version V1.V2.V3 with its region type, as the bridge reports it ("V5.15.42.U") and as firmware
    /// file names carry it ("5.9.1.U"). VersionNumber packs V1, V2, V3 into one int, one byte each.
    /// </summary>
    public class FirmwareVersion : IComparable<FirmwareVersion>, IComparable
    {
        public int V1 { get; private set; }
        public int V2 { get; private set; }
        public int V3 { get; private set; }
        public VersionType Type { get; private set; }
        public bool Valid { get; private set; }

        public FirmwareVersion()
        {
            SetInvalid();
        }

        public FirmwareVersion(int v1, int v2, int v3) : this(v1, v2, v3, VersionType.Universal)
        {
        }

        public FirmwareVersion(int v1, int v2, int v3, VersionType type)
        {
            V1 = v1;
            V2 = v2;
            V3 = v3;
            Type = type;
            Valid = true;
        }

        public FirmwareVersion(string versionString)
        {
            SetInvalid();
            var parts = (versionString ?? "").Trim().TrimStart('V', 'v').Split('.');
            int v1, v2, v3;
            if (parts.Length < 3 || parts.Length > 4
                || !int.TryParse(parts[0], out v1) || !int.TryParse(parts[1], out v2) || !int.TryParse(parts[2], out v3)
                || v1 < 0 || v1 > 255 || v2 < 0 || v2 > 255 || v3 < 0 || v3 > 255)
            {
                return;
            }
            var type = VersionType.Universal;
            if (parts.Length == 4)
            {
                switch (parts[3].Trim().ToUpperInvariant())
                {
                    case "U": type = VersionType.Universal; break;
                    case "US": type = VersionType.US; break;
                    case "E":
                    case "EU": type = VersionType.EU; break;
                    case "R":
                    case "RU": type = VersionType.RU; break;
                    case "N": type = VersionType.None; break;
                    default: return;
                }
            }
            V1 = v1;
            V2 = v2;
            V3 = v3;
            Type = type;
            Valid = true;
        }

        public static FirmwareVersion CreateFromVersionNumber(int number)
        {
            var version = new FirmwareVersion((number >> 16) & 0xFF, (number >> 8) & 0xFF, number & 0xFF);
            version.Valid = number > 0;
            return version;
        }

        public static VersionType GetFirmwareTypeFromRegion(RadioFreqRegion region)
        {
            switch (region)
            {
                case RadioFreqRegion.US_1: return VersionType.US;
                case RadioFreqRegion.EU_0:
                case RadioFreqRegion.EU500MW_3: return VersionType.EU;
                case RadioFreqRegion.RU_13: return VersionType.RU;
                default: return VersionType.Universal;
            }
        }

        public int VersionNumber
        {
            get { return (V1 << 16) | (V2 << 8) | V3; }
        }

        public string VersionStringUser
        {
            get { return $"{V1}.{V2}.{V3}"; }
        }

        public void SetInvalid()
        {
            V1 = 0;
            V2 = 0;
            V3 = 0;
            Type = VersionType.None;
            Valid = false;
        }

        public int CompareTo(FirmwareVersion other)
        {
            return other == null ? 1 : VersionNumber.CompareTo(other.VersionNumber);
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as FirmwareVersion);
        }

        public override bool Equals(object obj)
        {
            var other = obj as FirmwareVersion;
            return other != null && VersionNumber == other.VersionNumber && Type == other.Type;
        }

        public override int GetHashCode()
        {
            return VersionNumber ^ ((int)Type << 24);
        }

        public override string ToString()
        {
            var letter = Type == VersionType.Universal ? "U" : Type.ToString();
            return $"{VersionStringUser}.{letter}";
        }
    }
}
