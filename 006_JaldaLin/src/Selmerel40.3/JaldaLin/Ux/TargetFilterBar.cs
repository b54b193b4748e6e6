/*
 * Fills a filter bar row with one item per active type filter and one per active product filter.
 * Each type value becomes a Set target whose SetSize is that type constant. Each product id is
 * looked up in ProductRepository and its first match is wrapped. Any exception is reported to
 * Tiamat.ShitHappens and stops further items, leaving the ones already added in place.
 */
using System;
using System.Linq;

namespace JaldaLin
{
	public class TargetFilterBar : FilterBar
	{
		public TargetFilterBar(TargetFilter filter)
		{
			try
			{
				foreach (var type in filter.Types)
				{
					var target = TargetFactory.Create();
					target.Type = TargetTypes.Set;
					target.SetSize = type;

					IFilterItem item = new FilterTargetItem(target, target.ProdId, Layout.ItemSize);
					Layout.Row.AddItem(item);
				}

				foreach (var prod in filter.Products)
				{
					var target = TargetFactory.Create(ProductRepository.GetProducts(prod).FirstOrDefault());

					IFilterItem item = new FilterTargetItem(target, target.ProdId, Layout.ItemSize, null, true);
					Layout.Row.AddItem(item);
				}
			}
			catch (Exception ex)
			{
				Tiamat.ShitHappens(ex);
			}

		}
	}
}
