/*
 * Lets an automated test drive the UI. It can restart the app with chosen preferences, describe
 * the element tree, list AutomationIds, tap elements by AutomationId, scroll, go back and dismiss
 * alerts. Elements are located with UIUtils.Find under the top page, and most actions that touch
 * the UI are posted to the main thread.
 */
using Tiamat;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Linq;
using System.Collections.Generic;

namespace JaldaLin
{
    /// <summary>
    /// One node of the dumped element tree; Children stays null for elements with no logical
    /// children.
    /// </summary>
    public class TreeNode
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public List<TreeNode> Children { get; set; }
    }

    public class UserActions_Test_Implementation : IUserActions_Test, IUserActions
    {
        /// <summary>
        /// Walks logical children recursively from the first page found, recording each element's
        /// type name and AutomationId.
        /// </summary>
        public object Tree()
        {
            Page topPage = SelmerelNavigation.Current.Find<Page>().First();
            TreeNode node = new TreeNode()
            {
                Type = topPage.GetType().Name,
                Name = topPage.AutomationId 
            };
            TreeChildren(node, topPage);
            return node;
        }


        public object List()
        {
            var result = UIUtils.Find(GetTopPage() as Page, null).Select(e => e.AutomationId).ToList();
            return result;
        }

        /// <summary>
        /// Resets preferences through ResetTodo and clears both filters. It loads every backup
        /// category named in the flags and applies the language (only when given), tile size, page
        /// naming and scale preferences, then restarts through the splash screen.
        /// </summary>
        public void Start(string lang, bool smallTiles, bool namePages, float scaleFactor)
        {
            SelmerelMainThread.BeginInvokeOnMainThread(() =>
            {
                SelmerelPref.ResetTodo();
                DataService.Instance.LightFilter.ResetFilter();
                DataService.Instance.TargetFilter.ResetFilter();

                BackupConfig config = new BackupConfig();

                var doRemote = BackupMode.Range | BackupMode.BackupGroups | BackupMode.BackupPrograms | BackupMode.BackupTargets | BackupMode.BackupMaps | BackupMode.BackupSettings;
                config.LoadMode = doRemote;

                if (!string.IsNullOrEmpty(lang))
                {
                    SelmerelPref.last_selected_language = lang;
                }
                SelmerelPref.small_tiles = smallTiles;
                SelmerelPref.name_pages = namePages;
                SelmerelPref.ScaleFactor = scaleFactor;

                SelmerelPref.remotecontrol_autostart = true;

                AppNavigation.Current.StartSplash(config);
            });
        }

        public object Info()
        {
            return new
            {
                topObject = AppNavigationTools.GetTopObject().GetType().Name,
                tiamat = TiamatCommon.GetInfo(),
                topPage = GetTopPage().GetType().Name,
                smallTiles = SelmerelPref.small_tiles,
                namingPages = SelmerelPref.name_pages,
                tabTargetsMode = SelmerelPref.targets_view
            };
        }

        private object GetTopPage()
        {
            return SelmerelNavigation.Current.FindTop<Page>().First();
        }

        private void TreeChildren(TreeNode node, Element element)
        {
            foreach (var child in element.LogicalChildren)
            {
                var name = child.AutomationId;
                TreeNode childNode = new TreeNode()
                {
                    Type = child.GetType().Name,
                    Name = name,
                };
                if (node.Children == null)
                {
                    node.Children = new List<TreeNode>();
                }
                node.Children.Add(childNode);
                TreeChildren(childNode, child);
            }
        }

        /// <summary>
        /// index picks among elements sharing the id; an out-of-range index yields null and nothing
        /// happens. Image buttons and buttons are clicked directly. Other views try their first tap
        /// recognizer, then a TouchEffect. A ViewCell does the same for its inner view, firing the
        /// TouchEffect of the element with that id inside the cell.
        /// </summary>
        public void Tap(string id, int index = 0)
        {
            SelmerelMainThread.BeginInvokeOnMainThread(() =>
            {
                var found = UIUtils.Find(GetTopPage() as Page, id).ToList();
                var item = found.ElementAtOrDefault(index);

                if (item is SelmerelImageButton imageButton)
                {
                    imageButton.TestClick();
                }
                else if (item is Button button)
                {
                    button.SendClicked();
                }
                else if (item is View view)
                {
                    if (GestureRecognizerClick(view))
                    {
                        return;
                    }
                    TouchEffectClick(view);
                }
                else if (item is ViewCell viewCell)
                {
                    if (GestureRecognizerClick(viewCell.View))
                    {
                        return;
                    }
                    var cellElement = UIUtils.Find(viewCell.View, id).ToList().FirstOrDefault();
                    TouchEffectClick(cellElement);
                }
            });
        }

        /// <summary>
        /// Only the first gesture recognizer is checked. If it is not a tap recognizer, the caller
        /// falls back to the touch effect.
        /// </summary>
        private static bool GestureRecognizerClick(View view)
        {
            var recognizer = view.GestureRecognizers.FirstOrDefault() as TapGestureRecognizer;
            if (recognizer == null)
            {
                return false;
            }

            recognizer.SendTapped(view);
            return true;
        }

        /// <summary>
        /// Fires the first TouchEffect attached to the element; a null element or no effect does
        /// nothing.
        /// </summary>
        static void TouchEffectClick(Element view)
        {
            if (view == null)
            {
                return;
            }

            var touchEffect = view.Effects.FirstOrDefault(effect => effect.GetType() == typeof(TouchEffect)) as TouchEffect;
            touchEffect?.InvokeClick();
        }

        /// <summary>
        /// Percentages are clamped to 0..100 and mapped onto the scrollable range. For example,
        /// content height 1000, view height 400 and percentY 50 give y = 300. The default of 100
        /// scrolls to the bottom, and an id that is not a ScrollView does nothing.
        /// </summary>
        public void ScrollToPosition(string scrollId, int percentX=0, int percentY=100)
        {
            var scroll = UIUtils.Find(GetTopPage() as Page, scrollId).ToList().FirstOrDefault() as ScrollView;
            if (scroll == null)
            {
                return;
            }
            // Bounds
            percentX = percentX < 0 ? 0 : (percentX > 100 ? 100 : percentX);
            percentY = percentY < 0 ? 0 : (percentY > 100 ? 100 : percentY);
            double y = ((scroll.ContentSize.Height - scroll.Height) * percentY) / 100.0;
            double x = ((scroll.ContentSize.Width - scroll.Width) * percentX) / 100.0;
            SelmerelMainThread.BeginInvokeOnMainThread(() =>
            {
                scroll.ScrollToAsync(x, y, true);
            });
            
        }

        public void Back()
        {
            SelmerelMainThread.BeginInvokeOnMainThread(() =>
            {
                SelmerelNavigation.Current.PopAsync();
            });
        }
        
        public void DismissAlert(int index)
        {
            SelmerelMainThread.BeginInvokeOnMainThread(() =>
            {
                SelmerelNavigation.Current.DismissAlert(index);
            });
        }

    }
}
