/*
 * Extension and static helpers for Xamarin.Forms views and collections. They reorder observable
 * collections, search or detach a view from its ancestors, clamp floats and chunk arrays. Throttle
 * debounces a callback onto the calling synchronization context. GetScreenCoordinates adds up
 * ancestor offsets to find a view's position. Esp32OrBox rewrites display text for the current
 * bridge's product. The helpers share no state apart from the CancellationTokenSource that each
 * Throttle caller owns and passes in by reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class Utils
    {
        /// <summary>
        /// Reorders in place with Move rather than clearing, so bound views receive move
        /// notifications; OrderBy is stable, and item i is moved from wherever it now sits to index
        /// i.
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection, Func<T, object> orderBy)
        {
            var items = new List<T>(collection);
            items = items.OrderBy(orderBy).ToList();
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                var oldIndex = collection.IndexOf(item);
                var newIndex = i;
                collection.Move(oldIndex, newIndex);
            }
        }

        /// <summary>
        /// Recursively walks Parent links and returns the nearest ancestor castable to T, or
        /// default when the chain ends or reaches a non-View parent.
        /// </summary>
        public static T GetSuperParent<T>(View view) where T : class
        {
            if (view?.Parent == null)
            {
                return default(T);
            }
            else
            {
                return view.Parent as T ?? Utils.GetSuperParent<T>(view.Parent as View);
            }
        }

        /// <summary>
        /// For example, 5f.Clamp(0, 3) gives Max(5,0)=5, then Min(5,3)=3.
        /// </summary>
        public static float Clamp(this float number, float min, float max)
        {
            return Math.Min(Math.Max(number, min), max);
        }

        public static IEnumerable<IEnumerable<T>> Split<T>(this T[] array, int size)
        {
            // The float division keeps the partial last chunk: Length 10 with size 3 gives
            // 10/3≈3.33, so i runs 0 to 3 and yields chunks of 3, 3, 3 and 1.
            for (int i = 0; i < (float)array.Length / size; i++)
            {
                yield return array.Skip(i * size).Take(size);
            }
        }

        /// <summary>
        /// Does nothing unless the parent is a Layout&lt;View&gt;.
        /// </summary>
        public static void RemoveFromParent(this View view)
        {
            (((View)view).Parent as Layout<View>)?.Children.Remove(view);
        }


        /// <summary>
        /// Each call cancels the previous pending delay by swapping in a new source, so only the
        /// last call within the delay window fires. The continuation runs only if the delay
        /// finishes uncancelled, and it is posted to the caller's synchronization context, which
        /// must exist.
        /// </summary>
        public static void Throttle(double delay, ref CancellationTokenSource cts, Action callback)
        {
            Interlocked.Exchange(ref cts, new CancellationTokenSource()).Cancel();
            Task.Delay(TimeSpan.FromMilliseconds(delay), cts.Token).ContinueWith(a => callback?.Invoke(),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Example: a view at X=10 in a layout at X=20 inside a ScrollView at X=0 scrolled 5 gives
        /// 10+20+0−5=25.
        /// </summary>
        public static (double X, double Y) GetScreenCoordinates(VisualElement view)
        {
            var absoluteX = view.X;
            var absoluteY = view.Y;

            if (view.Parent is Application == false)
            {
                var parent = view.Parent;
                while (parent != null)
                {
                    if (parent is VisualElement v)
                    {
                        absoluteX += v.X;
                        absoluteY += v.Y;
                    }
                    if (parent is Page p)
                    {
                        absoluteX -= p.Padding.Left;
                        absoluteY -= p.Padding.Top;
                    }
                    if (parent is CustomListView cl)
                    {
                        absoluteY -= cl.ScrollY;
                    }
                    if (parent is ScrollView s)
                    {
                        absoluteX -= s.ScrollX;
                        absoluteY -= s.ScrollY;
                    }
                    // Stops at the top element so that the Application itself adds no offset.
                    if (parent.Parent != null && parent.Parent is Application == true)
                    {
                        parent = null;
                    }
                    else
                    {
                        parent = parent.Parent;
                    }
                }
            }
            return (absoluteX, absoluteY);
        }

        public static bool IsWiFiAvalable()
        {
            return Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi);
        }

        public static string Esp32OrBox(this string input)
        {
            var prodKey = BridgeData.Current.GetCurrentBridgeProdKey();
            var product = ProductId.IsEsp32(prodKey) ? ProductRepository.GetProducts(prodKey.ProdId).FirstOrDefault() : null;
            // Replaces the text "SelmerelBox" in any letter case with the product's name. The
            // input is returned unchanged when the bridge is not ESP32 or no product matches.
            return product == null ? input : System.Text.RegularExpressions.Regex.Replace(input, "SelmerelBox", product.Name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
    }
}
