/*
 * Lets the user pick one keypad target and hands it back through the TaskCompletionSource passed
 * in. Rows come from KeypadData.Targets, so that list must be filled, for example by
 * KeypadAdapter.FromApp, before the page is built. Tapping a row makes it the only selected one,
 * and the identify buttons flash a single target or all set targets. OK or navigating back
 * completes the task with the selected target or null.
 */
using JaldaLin.Keypad;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using System.Threading.Tasks;

namespace JaldaLin
{
    public class KeypadTargetSelectionPage : SelmerelPage
    {
        private readonly CollectionView _collection;
        private bool _isIdentifyActive;
        private readonly TextButton _okButton;
        /// <summary>
        /// The first TrySetResult completes the task; later ones, such as OK followed by back
        /// navigation, are ignored.
        /// </summary>
        private readonly TaskCompletionSource<KeypadTarget> _cts;

        public KeypadTargetSelectionPage(TaskCompletionSource<KeypadTarget> cts)
        {
            _cts = cts;
            Title = LocalizationTodo.TODO("Select target(s)");

            var mainGrid = new Grid
            {
                Padding = new Thickness(2, 10),
            };

            mainGrid.RowDefinitions.Add(new RowDefinition{Height = GridLength.Auto});
            mainGrid.RowDefinitions.Add(new RowDefinition{Height = GridLength.Star});
            mainGrid.RowDefinitions.Add(new RowDefinition{Height = SelmerelSizes.StandardHeight});
            
            var hint = new SelmerelLabel
            {
                Text = LocalizationTodo.TODO("Tap on the target to select or deselect it"),
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            mainGrid.Children_Add(hint, 0, 0);

            _collection = new CollectionView
            {
                    BackgroundColor = Colors.Transparent,
                    ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 2 },
                    ItemTemplate = new DataTemplate(() => new KeypadTargetItemView
                    {
                        OnClicked = OnTargetClickedHandler,
                        OnIdentifyClicked = OnIdentifyTargetClickedHandler,
                        OnIdentifyAllClicked = OnIdentifyAllClickedHandler,
                    })
            };
            mainGrid.Children_Add(_collection, 0, 1);
            
            _okButton = new TextButton { Text = Localization.Current.general_ok, IsEnabled = false };
            _okButton.Clicked += OkButtonOnClickedHandler;
            mainGrid.Children_Add(_okButton, 0, 2);
            SetContent(mainGrid);
            RefreshData();
        }

        protected override void OnNavigatingBack()
        {
            base.OnNavigatingBack();
            SetResult();
        }

        private void SetResult()
        {
            // If the items are not the expected view models the result is null; otherwise it is
            // the selected row's target, or null when no row is selected.
            if (!(_collection.ItemsSource is IEnumerable<KeypadTargetItemViewModel> items))
            {
                _cts.TrySetResult(null);
                return;
            }

            var result = items.FirstOrDefault(target => target.IsSelected)?.Target;
            _cts.TrySetResult(result);
        }

        private void OkButtonOnClickedHandler(object sender, System.EventArgs e)
        {
            OnNavigatingBack();
        }

        private void OnIdentifyTargetClickedHandler(KeypadTargetItemViewModel keypadTarget)
        {
            keypadTarget.IsIdentifyActive=!keypadTarget.IsIdentifyActive;
            LightIdentifyHelper.SendIdentifyForAddresses(new []{keypadTarget.Target.Address}, keypadTarget.IsIdentifyActive);
        }
        
        private void OnIdentifyAllClickedHandler()
        {
            // The page-wide flag toggles independently of each row: with the flag off and one row
            // already identifying, a long press turns every row on. All rows change state, but
            // only the addresses of Set-type targets are sent.
            _isIdentifyActive = !_isIdentifyActive;
            var items = _collection.ItemsSource as IEnumerable<KeypadTargetItemViewModel>;
            var spots = items.Where(vm=>vm.Type==TargetTypes.Set).Select(vm=>vm.Target.Address);
            
            foreach (var item in items)
            {
                item.IsIdentifyActive = _isIdentifyActive;
            }
            LightIdentifyHelper.SendIdentifyForAddresses(spots, _isIdentifyActive);
        }

        private void OnTargetClickedHandler(KeypadTargetItemViewModel keypadTarget)
        {
            if (!(_collection.ItemsSource is IEnumerable<KeypadTargetItemViewModel> items))
                return;
            
            // Single selection: tapping B while A is selected clears A and selects B, which
            // enables OK; tapping B again clears it and disables OK.
            foreach (var item in items.Where(t => t != keypadTarget))
            {
                item.IsSelected = false;
            }
            keypadTarget.IsSelected = !keypadTarget.IsSelected;
            _okButton.IsEnabled = keypadTarget.IsSelected;
        }

        private void RefreshData()
        {
            var viewModels = KeypadData.Targets.Select(target => new KeypadTargetItemViewModel(target));
            // The view models are built once here, and they also carry the selection and identify
            // state that SetResult and the handlers read.
            _collection.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<KeypadTargetItemViewModel>(viewModels);
        }
    }
}
