/*
 * Holds the user's sort choice and the selected type and product filters for the target list, and
 * applies them to a sequence of targets. SortAndFilterTargets filters first and then sorts. Each
 * step is wrapped, so a failure is reported to Tiamat.ShitHappens and the targets from before that
 * step are kept. CloneTo lets a caller edit a copy and write it back. SortTypes and
 * FilterTargetTypes map their constants to icon file names and throw on any other value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
	public class TargetFilter
	{
		public TargetFilter()
		{
		}

		public bool IsFiltered
		{
			get
			{
				// True when either list has an entry; the sort choice does not count.
				return Types.Any() || Products.Any();
			}
		}
		private const int DefaultSortType = SortTypes.Positions;
		public int Sort = DefaultSortType;
		public List<int> Types { get; } = new List<int>();
		public List<int> Products { get; } = new List<int>();

		public void CloneTo(TargetFilter other)
		{
			// The target is cleared first, so its lists are replaced rather than merged.
			other.ResetFilter();
			other.Sort = Sort;
			other.Types.AddRange(Types);
			other.Products.AddRange(Products);
		}

		public void ResetFilter()
		{
			Sort = DefaultSortType;
			Types.Clear();
			Products.Clear();
		}

		public class SortTypes
		{
			public const int ModelType = 1;
			public const int Alphabet = 6;
			public const int Sets = 9;
			public const int Positions = 10;

			public static string GetImageName(int value)
			{
				switch (value)
				{
					case ModelType: return "icon_sort_model.png";
					case Alphabet: return "icon_sort_alphabet.png";
					case Sets: return "icon_sort_set_type.png";
					case Positions: return "icon_sort_position.png";
					default:
						throw new Exception();
				}
			}
		}

		public class FilterTargetTypes
		{
			public const int SyncSet = 1;
			public const int FlowSet = 5;
			public const int IndividualLights = 0;

			public static string GetImageName(int value)
			{
				switch (value)
				{
					case SyncSet: return "target_set_size_1.png";
					case FlowSet: return "target_set_size_5.png";
					case IndividualLights: return "target_set_size_0.png";
					default:
						throw new Exception();
				}
			}
		}

		public static IEnumerable<ITarget> SortAndFilterTargets(TargetFilter filter, IEnumerable<ITarget> targets)
		{
			if (filter == null)
				return targets;

			try
			{
				// ToList forces the deferred Where to run inside this try, so an exception from
				// FilterTarget is caught here and not later during enumeration.
				targets = targets.Where(l => FilterTarget(filter, l)).ToList();
			}
			catch (Exception ex)
			{
				Tiamat.ShitHappens(ex, "FilterTargets2");
			}

			try
			{
				// OrderBy is deferred as well; ToList makes any sorting failure surface inside
				// this try.
				targets = SortTargets(filter, targets).ToList();
			}
			catch (Exception ex)
			{
				Tiamat.ShitHappens(ex, $"filter.Sort2={filter.Sort}");
			}

			return targets;
		}

		private static IEnumerable<ITarget> SortTargets(TargetFilter filter, IEnumerable<ITarget> targets)
		{
			switch (filter.Sort)
			{
				case SortTypes.ModelType:
					// OrderBy is stable, so targets with equal keys keep their filtered order;
					// names are compared with NaturalStringComparer2.
					targets = targets.OrderBy(t => t.Position).ThenBy(t => t.Name, new NaturalStringComparer2());
					break;

				case SortTypes.Alphabet:
					targets = targets.OrderBy(t => t.Name, new NaturalStringComparer2());
					break;

				case SortTypes.Sets:
					targets = targets.OrderBy(t => t.Type).ThenBy(t => t.Name, new NaturalStringComparer2());
					break;

				case SortTypes.Positions:
					targets = targets.OrderBy(t => t.Position);
					break;

				default:
					// An unknown sort value leaves the order unchanged.
					System.Diagnostics.Debugger.Break();
					break;
			}

			return targets;
		}

		private static bool FilterTarget(TargetFilter filter, ITarget target)
		{
			// The select-all entry always stays visible, and mood targets are hidden whenever any
			// filter is active.
			if (target.Type == TargetTypes.SelectAll)
				return true;

			if (filter.IsFiltered && target.Type == TargetTypes.Mood)
				return false;

			// With both lists empty, every remaining target is kept.
			if (!filter.Types.Any() && !filter.Products.Any())
				return true;

			var result = false;
			var isValid = false;

			foreach (var type in filter.Types)
			{
				// A target with a product id but no light uuid skips every type test, so only the
				// product list can keep it.
				if ((target.ProdId > 0) && (target.LightUuid == 0))
					break;

				switch (type)
				{
					case FilterTargetTypes.SyncSet:
						isValid = (target.Type == TargetTypes.Set && target.SetSize > 1) || (target.LightUuid != 0);
						break;

					case FilterTargetTypes.FlowSet:
						isValid = (target.Type == TargetTypes.Set && target.SetSize == 1);
						break;

					case FilterTargetTypes.IndividualLights:
						isValid = (target.Type == TargetTypes.Set && target.LightUuid == 0);
						break;

					default:
						System.Diagnostics.Debugger.Break();
						break;
				}

				// The result becomes true at the first selected type whose test is false, and the
				// loop stops there.
				if (!isValid)
				{
					result = true;
					break;
				}
			}

			// This loop can only set the result to true, so a target is kept if either loop set
			// it; a product match keeps the target whatever the type loop decided.
			foreach (var prod in filter.Products)
			{
				isValid = target.ProdId == prod;
				if (isValid)
				{
					result = true;
					break;
				}
			}

			return result;
		}
	}
}
