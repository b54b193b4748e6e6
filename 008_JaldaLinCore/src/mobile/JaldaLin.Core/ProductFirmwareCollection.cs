/*
 * Keeps the firmware entries for a product and refuses a second entry with the same version and
 * type. It answers lookups by version, by version number, by type kind and by an ordering of the
 * current-type entries. Each lookup returns the first match in insertion order, or null when
 * nothing matches.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace JaldaLin {

	public class ProductFirmwareCollection {
		private readonly List<ProductFirmware> _data;

		public ProductFirmwareCollection () {
			_data = new List<ProductFirmware> ();
		}

		public IEnumerable<ProductFirmware> Files () {
			return _data.Where (x => x.Type.IsFile ());
		}

		/// <summary>
		/// Rebuilt on every read. Each file-type entry's version maps to the first file entry that
		/// has that version.
		/// </summary>
		public Dictionary<FirmwareVersion, ProductFirmware> FileVersions {
			get {
				var files = _data.Where (x => x.Type.IsFile ());

				var versions = files.Select (x => x.Version);

				var dict = new Dictionary<FirmwareVersion, ProductFirmware> ();
				foreach (var version in versions) {
					var firmware = files.FirstOrDefault (x => x.Version.Equals (version));
					if (firmware != null) {
						dict.Add (version, firmware);
					}
				}
				return dict;
			}
		}

		public void Clear () {
			_data.Clear ();
		}

		public int Count {
			get {
				return _data.Count;
			}
		}

		/// <summary>
		/// An entry with equal version and equal type counts as a duplicate and is dropped after
		/// Debugger.Break.
		/// </summary>
		public void Add (ProductFirmware firmware) {
			var duplicate = _data.FirstOrDefault (f => f.Version.Equals (firmware.Version) && f.Type.Equals (firmware.Type));

			if (duplicate != null) {
				Debugger.Break ();
				return;
			}

			_data.Add (firmware);
		}

		public bool FirmwareExists (FirmwareSource source) {
			return _data.Any (f => f.IsDowngrade.Equals (source.IsDowngrade) && f.Type.Equals (source.Type) && f.Version.Equals (source.Version));
		}

		public ProductFirmware GetFirmware (FirmwareVersion version) {
			return _data.FirstOrDefault (f => f.Version.Equals (version));
		}

		/// <summary>
		/// Matches on VersionNumber alone, while GetFirmware uses full version equality.
		/// </summary>
		public ProductFirmware GetFirmwareByVersionNumber (FirmwareVersion version) {
			return _data.FirstOrDefault (f => f.Version.VersionNumber == version.VersionNumber);
		}

		/// <summary>
		/// Among current-type entries, those with IsDowngrade true sort first, then the highest
		/// version wins. Returns null when there is no current entry.
		/// </summary>
		public FirmwareVersion GetLatest () {
			return _data.Where (f => f.Type.IsCurrent ()).OrderByDescending (x => x.IsDowngrade).ThenByDescending (x => x.Version).FirstOrDefault ()?.Version;
		}

		public FirmwareVersion GetLast () {
			return _data.FirstOrDefault (f => f.Type.IsLast ())?.Version;
		}

		public FirmwareVersion GetCustom () {
			return _data.FirstOrDefault (f => f.Type.IsCustom ())?.Version;
		}

		public string DebugDescription () {
			var sb = new StringBuilder ();
			sb.AppendLine (string.Format ("count={0}", _data.Count));
			foreach (var x in _data) {
				sb.AppendLine ("---");
				sb.AppendLine (x.DebugDescription ());
			}
			return sb.ToString ();
		}

	}
}
