using System;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// The products with firmware (DataService.ProductsInfos): a tap offers the latest, last and custom version;
    /// the choice starts the update (ProductActions), or, for the batch queue, adds a task to the scheduler.
    /// </summary>
    public class ProductInfoListView : ListView
    {
        private const String TAG = "FirmwareUpdate/ProductInfoListView";
        private readonly bool _queue;

        public ProductInfoListView(bool queue) : base(ListViewCachingStrategy.RecycleElement)
        {
            _queue = queue;
            ItemTemplate = new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.BindingContextChanged += (s, e) =>
                {
                    if (cell.BindingContext is ProductInfo info)
                    {
                        cell.Text = ProductRepository.GetProduct(info.Key.ProdId, info.Key.HwRev)?.Name;
                        cell.Detail = $"Latest {info.Latest?.VersionStringUser}, Last {info.Last?.VersionStringUser}";
                    }
                };
                return cell;
            });
            if (queue)
                ItemsSource = DataService.Instance.ProductsInfos.Where(p => !p.IsBridge).ToList();
            else
                SetBinding(ItemsSourceProperty, new Binding(nameof(DataService.ProductsInfos), source: DataService.Instance));
            ItemTapped += ItemTappedHandler;
        }

        private async void ItemTappedHandler(object sender, ItemTappedEventArgs e)
        {
            if (!(e.Item is ProductInfo info))
            {
                return;
            }
            Logger.Info(TAG, $"key:{info.Key}, queue:{_queue}");
            var builder = SelmerelNavigation.Current.CreateActionSheet();
            builder.AddCancel();
            AddVersion(builder, info, "Latest", info.Latest, 1);
            AddVersion(builder, info, "Last", info.Last, 2);
            AddVersion(builder, info, "Custom", info.Custom, 3);
            await builder.Display();
        }

        private void AddVersion(SelmerelAlert builder, ProductInfo info, string name, FirmwareVersion version, int action)
        {
            if (version == null)
            {
                return;
            }
            builder.AddItem($"{name} {version.VersionStringUser}", () =>
            {
                if (_queue)
                {
                    FirmwareBroadcastScheduler.Current.Queue.Add(new FirmwareBroadcastTask(info.Key, version));
                }
                else
                {
                    ProductActions.DoStartAction(info, action);
                }
            });
        }
    }
}
