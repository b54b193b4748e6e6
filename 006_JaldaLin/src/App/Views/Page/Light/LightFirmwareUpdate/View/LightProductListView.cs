/*
 * Keeps the list of light products awaiting a firmware update in step with the repository. Refresh
 * builds the wanted view models, an optional peripheral product first and then the talkback-update
 * lights. It compares them with the bound collection by product id, hardware revision and
 * peripheral flag, then removes, appends or refreshes items in place. Because the bound source is
 * an ObservableCollection, each change updates single rows instead of rebinding the whole list.
 * Each view model gets this list as its parent, and OnBroadcastStopped is passed on to the owning
 * page.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightProductListView : ListView
    {
        private readonly LightsFirmwareUpdatePage _page;

        private ObservableCollection<LightProductViewModel> _source;

        /// <summary>
        /// With RecycleElement the ListView reuses LightProductView cells between items, so a cell
        /// shows whichever view model it is bound to at that moment.
        /// </summary>
        public LightProductListView(LightsFirmwareUpdatePage page) : base(ListViewCachingStrategy.RecycleElement)
        {
            _page = page;

            RowHeight = (int)SelmerelSizes.LightFirmwareCellHeight;
            BackgroundColor = Color.Black;
            SeparatorVisibility = SeparatorVisibility.None;
            SeparatorColor = Color.Transparent;
            SelectionMode = ListViewSelectionMode.None;

            Effects.Add(new TransparentBackgroundEffect());
            Effects.Add(new AllowsSelectionEffect());

            ItemTemplate = new DataTemplate(() =>
            {
                return new ViewCell() { View = new LightProductView() };
            });

            Reset();
        }

        /// <summary>
        /// Replaces the collection with an empty one and rebinds it, so the next Refresh has
        /// nothing to keep and adds every wanted item anew.
        /// </summary>
        public void Reset()
        {
            _source = new ObservableCollection<LightProductViewModel>();

            ItemsSource = _source;
        }

        public void Refresh(bool withPeripheral)
        {
            var talkbackProducts = ProductRepository.GetLightsProductsForTalkbackUpdate().ToList();

            // peripheral
            Product peripheralProduct = null;
            // The peripheral is looked up only when requested, keyed by the current bridge's
            // product key, and a null result simply leaves it out.
            if (withPeripheral)
            {
                peripheralProduct = ProductRepository.GetPeripheralProductForUpdate(BridgeData.Current.GetCurrentBridgeProdKey());
            }

            // the list "after the update". list of view models
            var vmList = new List<LightProductViewModel>();

            // add peripheral
            if (peripheralProduct != null)
            {
                var vm = new LightProductViewModel(
                    parent: this,
                    product: peripheralProduct,
                    isPeripheral: true
                );

                vmList.Add(vm);
            }

            // add talk back products
            foreach (var product in talkbackProducts)
            {
                var vm = new LightProductViewModel(
                    parent: this,
                    product: product,
                    isPeripheral: false
                );

                vmList.Add(vm);
            }

            // do changes

            var toRemove = new List<LightProductViewModel>();
            var toStay = new List<LightProductViewModel>();
            var toAdd = new List<LightProductViewModel>();

            // find what to remove
            foreach (var vm in _source)
            {
                // if "present" shows that the element "continue to situate" in the view
                // else - need to remove
                var present = vmList.Any(x =>
                {
                    if (x.ProdKey.ProdId == vm.ProdKey.ProdId)
                    {
                        if (x.ProdKey.HwRev == vm.ProdKey.HwRev)
                        {
                            return x.Peripheral == vm.Peripheral;
                        }
                    }
                    return false;
                });

                if (!present)
                {
                    toRemove.Add(vm);
                }
                else
                {
                    // A kept item stays as its old view-model instance; the freshly built match is
                    // discarded, and the old instance is refreshed at the end.
                    toStay.Add(vm);
                }
            }

            // find what to add
            foreach (var vm in vmList)
            {
                var has = _source.Any(x =>
                {
                    if (x.ProdKey.ProdId == vm.ProdKey.ProdId)
                    {
                        if (x.ProdKey.HwRev == vm.ProdKey.HwRev)
                        {
                            return x.Peripheral == vm.Peripheral;
                        }
                    }
                    return false;
                });

                if (!has)
                {
                    toAdd.Add(vm);
                }
            }

            // do remove
            foreach (var vm in toRemove)
            {
                _source.Remove(vm);
            }

            // do add
            foreach (var vm in toAdd)
            {
                // New items are appended after the kept ones, so the bound order can differ from
                // the wanted order. Wanted items with duplicate keys that are not yet bound are
                // all added.
                _source.Add(vm);
            }

            // refresh the ones that stay
            foreach (var vm in toStay)
            {
                vm.Refresh();
            }
        }

        public void OnBroadcastStopped()
        {
            _page.OnBroadcastStopped();
        }
    }
}
