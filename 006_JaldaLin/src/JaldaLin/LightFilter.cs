/*
 * Holds the light list's sort choice and three filter lists, and applies them. SortAndFilterLights
 * first drops the lights that fail FilterLight, then orders the rest by the chosen sort key, with
 * a natural name comparison as tie-breaker. The nested classes map sort and other-filter codes to
 * icon names. An empty filter list means no filtering on that dimension. CloneTo and ResetFilter
 * let an editing copy be taken and written back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin {
	public class LightFilter {
		/// <summary>
		/// Integer codes stored in Sort and in tile Values; GetImageName throws for a code it has
		/// no icon for.
		/// </summary>
		public class SortTypes {
			public const int ProductType = 1;
			public const int DBM = 2;
			public const int CRMX = 3;
			public const int DMX = 4;
			public const int Battery = 5;
			public const int Alphabet = 6;
			public const int Alarm = 7;
			public const int InputSelect = 8;
			public const int Sets = 9;
			public const int Runtime = 10;
			public const int LedTemperature = 11;
			public const int Firmware = 12;

			public static string GetImageName(int value) {
				switch (value) {
					case SortTypes.ProductType:
						return "icon_sort_model.png";
					case SortTypes.DBM:
						return "icon_sort_signal.png";
					case SortTypes.CRMX:
						return "icon_sort_signalcrmx.png";
					case SortTypes.DMX:
						return "icon_sort_dmx.png";
					case SortTypes.Battery:
						return "icon_sort_battery.png";
					case SortTypes.Alphabet:
						return "icon_sort_alphabet.png";
					case SortTypes.Alarm:
						return "icon_sort_bell.png";
					case SortTypes.InputSelect:
						return "icon_source_sort_input.png";
					case SortTypes.Sets:
						return "icon_sort_sets.png";
					case SortTypes.Runtime:
						return "icon_sort_runtime.png";
					case SortTypes.LedTemperature:
						return "icon_sort_led_temperature.png";
					case SortTypes.Firmware:
						return "icon_sort_firmware.png";
					default:
						throw new Exception($"Unknown sort type value:{value}");
				}
			}
		}

		public class OtherTypes {
			public const int InputDetecting = 1;
			public const int APPControled = 2;
			public const int CRMXControled = 3;
			public const int ActiveAlarm = 4;

			public static string GetImageName(int value) {
				switch (value) {
					case InputDetecting:
						return "icon_input_detecting.png";
					case APPControled:
						return "icon_input_app.png";
					case CRMXControled:
						return "icon_input_crmx.png";
					case ActiveAlarm:
						return "icon_alarm_active.png";
					default:
						throw new Exception($"Unknown other type value:{value}");
				}
			}
		}

		private const int DefaultSortType = SortTypes.ProductType;

		public bool IsFiltered =>
			Products.Any() || Other.Any() || Targets.Any();

		public int Sort = DefaultSortType;
		
		public List<int> Products { get; } = new List<int>();
		public List<int> Targets { get; } = new List<int>();
		public List<int> Other { get; } = new List<int>();

		/// <summary>
		/// Resets the target first, so its lists are replaced rather than appended to; the ints are
		/// copied, so later edits to either filter leave the other unchanged.
		/// </summary>
		public void CloneTo(LightFilter other) {
			other.ResetFilter();
			other.Sort = Sort;
			other.Products.AddRange(Products);
			other.Targets.AddRange(Targets);
			other.Other.AddRange(Other);
		}

		public void ResetFilter() {
			Sort = DefaultSortType;
			Products.Clear();
			Targets.Clear();
			Other.Clear();
		}

		public static IEnumerable<ILight> SortAndFilterLights(LightFilter filter, IEnumerable<ILight> lights) {
			if (filter == null) {
				return lights;
			}

			// ToList forces the Where to run inside this try, because a deferred query would throw
			// later, outside it. On failure the error is reported and lights stays unfiltered.
			try {
				lights = lights.Where(
					l => FilterLight(filter, l)
					).ToList();
			} catch (Exception e) {
				Tiamat.ShitHappens(e, "FilterLights2");
			}



			// A failed sort is reported, and the filtered list is returned in its existing order.
			try {
				lights = SortLights(filter, lights).ToList();
			} catch (Exception e) {
				Tiamat.ShitHappens(e, $"filter.Sort2={filter.Sort}");
			}
			return lights;
		}

		private static IEnumerable<ILight> SortLights(LightFilter filter, IEnumerable<ILight> lights) {
			// Each case ends with a natural comparison of names, so lights that tie on the main
			// key, e.g. equal DMX addresses, fall back to name order. A code without a case, such
			// as Firmware, leaves the order unchanged after the debugger break.
			switch (filter.Sort) {
				case SortTypes.ProductType:
					lights = lights
						.OrderBy(l => l.ProdId)
						.ThenBy(l => l.Name, new NaturalStringComparer2());
					break;
				case SortTypes.DBM:
					// Descending, so the highest Rssi comes first.
					lights = lights
						.OrderByDescending(l => l.Rssi)
						.ThenBy(l => l.Name, new NaturalStringComparer2());
					break;
				case SortTypes.CRMX:
					lights = lights
						.OrderBy(l => l.CrmxSignalLevel)
						.ThenBy(l => l.Name, new NaturalStringComparer2());
					break;
				case SortTypes.DMX:
					lights = lights
						.OrderBy(l => l.DmxAddress)
						.ThenBy(l => l.Name, new NaturalStringComparer2());
					break;
				case SortTypes.Battery:
					// OrderBy on a bool puts false before true, so lights not on AC come first,
					// with the lowest battery level first.
					lights = lights
						.OrderBy(l => l.IsOnAC)
						.ThenBy(l => l.BatteryLevel)
						.ThenBy(l => l.Name, new NaturalStringComparer2());
					break;
				case SortTypes.Alphabet:
					lights = lights.OrderBy(l => l.Name, new NaturalStringComparer2());
					break;
				case SortTypes.Alarm:
					// Negated, so lights with Alarm set sort first.
					lights = lights
						.OrderBy(l => !l.Alarm)
						.ThenBy(l => l.Name, new NaturalStringComparer2());
					break;
				case SortTypes.InputSelect:
					lights = lights
						.OrderBy(l => DmxInputSelect.FromInputSelectRaw(l.InputSelectRaw).InputSelect)
						.ThenBy(l => l.Name, new NaturalStringComparer2());
					break;
				case SortTypes.Sets:
					lights = lights
						.OrderBy(l => l, new LightSetComparer())
						.ThenBy(l => l.Name, new NaturalStringComparer2());
					break;
				case SortTypes.Runtime:
					lights = lights
						.OrderBy(l => l.Runtime)
						.ThenBy(l => l.Name, new NaturalStringComparer2());
					break;
				case SortTypes.LedTemperature:
					lights = lights
						.OrderByDescending(l => TemperatureIndicator.TemperatureOverheat(l.LedTemperature, l.ProdId))
						.ThenBy(l => l.Name, new NaturalStringComparer2());
					break;
				default:
					System.Diagnostics.Debugger.Break();
					break;
			}
			return lights;
		}

		/// <summary>
		/// Orders lights by their set-name string, with named lights before lights that have none.
		/// Equal names fall back to the sum of SetAddr, e.g. sums 3 and 5 put the first light
		/// ahead.
		/// </summary>
		private class LightSetComparer : IComparer<ILight> {
			private readonly NaturalStringComparer2 _natural;

			public LightSetComparer() {
				_natural = new NaturalStringComparer2();
			}

			public int Compare(ILight x, ILight y) {
				var n1 = DataService.Instance.GetSetNamesString(x);
				var n2 = DataService.Instance.GetSetNamesString(y);

				var empty1 = string.IsNullOrEmpty(n1);
				var empty2 = string.IsNullOrEmpty(n2);

				var r = 0;

				if (empty1 && empty2) {
					r = 0;
				} else if (empty1) {
					r = 1;
				} else if (empty2) {
					r = -1;
				} else {
					r = _natural.Compare(n1, n2);

					if (r == 0) {
						var v1 = x.SetAddr.Sum();
						var v2 = y.SetAddr.Sum();
						r = v1.CompareTo(v2);
					}
				}

				return r;
			}
		}

		/// <summary>
		/// A light passes only when every non-empty list accepts it; each list is still checked
		/// after r turns false.
		/// </summary>
		private static bool FilterLight(LightFilter filter, ILight light) {
			if (filter == null) {
				return true;
			}

			var r = true;

			if (filter.Products.Any()) {
				if (!filter.Products.Contains(light.ProdId)) {
					r = false;
				}
			}

			if (filter.Targets.Any()) {
				// Target 0 selects lights that have no nonzero set address, and when 0 is present
				// any other target values are ignored. Otherwise one shared address is enough,
				// e.g. Targets {3, 7} keeps a light with SetAddr {0, 7}.
				if (filter.Targets.Contains(0)) {
					if (light.SetAddr.Any(a => a != 0)) {
						r = false;
					}
				} else {
					var found = false;
					foreach (var t in filter.Targets) {
						if (light.SetAddr.Contains(t)) {
							found = true;
							break;
						}
					}
					if (!found) {
						r = false;
					}
				}
			}

			if (filter.Other.Any()) {

				// Each Other code names a condition that excludes the light when it holds.
				// InputDetecting excludes InputSelect values other than 255, APPControled values
				// other than 2 and 10, CRMXControled values other than 5 and 13, and ActiveAlarm
				// excludes lights that are not armed. Because one excluding code is enough, the
				// selected codes combine as AND.
				var inputSelect = DmxInputSelect.FromInputSelectRaw(light.InputSelectRaw);

				var found = false;
				foreach (var o in filter.Other) {
					switch (o) {
						case OtherTypes.InputDetecting:
							found = inputSelect.InputSelect != 255;
							break;
						case OtherTypes.APPControled:
							found = inputSelect.InputSelect != 2 && inputSelect.InputSelect != 10;
							break;
						case OtherTypes.CRMXControled:
							found = inputSelect.InputSelect != 5 && inputSelect.InputSelect != 13;
							break;
						case OtherTypes.ActiveAlarm:
							found = !light.IsArmed;
							break;
						default:
							System.Diagnostics.Debugger.Break();
							break;
					}
					if (found) {
						r = false;
					}
				}
			}
			return r;
		}



	}
}
