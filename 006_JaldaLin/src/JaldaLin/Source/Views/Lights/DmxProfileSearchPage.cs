/*
 * Lets the user pick a DMX profile from DmxProfileRepository for a DmxController, narrowed by the
 * controller's state and by typed text. The list is rebuilt each time the page appears and 500 ms
 * after typing, through Utils.Throttle. Choosing a row passes the profile's pixels, strobe and
 * table to the controller and leaves the page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xamarin.Forms;

namespace JaldaLin
{
    public class DmxProfileSearchPage : SelmerelPage
    {
        public DmxProfileSearchPage(DmxController controller) : base(false)
        {
            _controller = controller;
            _profiles = new ObservableListCollection<DmxProfileInfo>(new List<DmxProfileInfo>());
            
            Title = Localization.Current.dmx_profile_search_page_title;

            // Kept in a field and passed by ref to Utils.Throttle on each keystroke.
            _cts = new CancellationTokenSource();
            var grid = new Grid
            {
                Margin = App.Sizes.Spacing,
                RowSpacing = App.Sizes.Spacing,
                ColumnSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                }
            };

            var label = new Label
            {
                Text = "Search:",
                FontSize = App.Sizes.Small,
                TextColor = App.Colors.WhiteTextColor,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            _entry = new SelmerelEntry { TextColor = App.Colors.WhiteTextColor, FontSize = App.Sizes.Small};
            _entry.TextChanged += EntryTextChangedHandler;

            // Cells are recycled, and the list gives each DmxProfileInfoView its profile as
            // binding context.
            _list = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = Color.Black,
                RowHeight = (int) App.Sizes.StandardHeight,
                SeparatorColor = Color.Transparent,
                ItemsSource = _profiles,
                ItemTemplate = new DataTemplate(() =>
                {
                    return new ViewCell
                    {
                        View = new DmxProfileInfoView(),
                    };
                }),
            };
            
            _list.Effects.Add(new AllowsSelectionEffect());
            _list.ItemSelected += ListItemSelectedHandler;
            
            grid.Children.Add(label, 0, 0);
            grid.Children.Add(_entry, 1, 0);
            grid.Children.Add(_list, 0, 1);

            // The list spans both columns under the search row.
            Grid.SetColumnSpan(_list, 2);

            Content = grid;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ReloadData();
        }

        /// <summary>
        /// Both flags are read on each filter call, so the filter follows the controller's current
        /// state.
        /// </summary>
        private bool AX => _controller.AX;
        private bool OnePixel => _controller.PixelCountAll == 1;

        private async void ListItemSelectedHandler(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and that case is ignored.
            var info = e.SelectedItem as DmxProfileInfo;
            if (info == null)
            {
                return;
            }
            _controller.ChangeProfile(info.Pixels, info.Strobe, info.Table);
            SelmerelNavigation.PopAsync();
        }
        
        private void EntryTextChangedHandler(object sender, TextChangedEventArgs e)
        {
            Utils.Throttle(500, ref _cts, ReloadData);
        }

        private void ReloadData()
        {
            // Profiles are ordered by the integer value of their Profile field, and the collection
            // is cleared and refilled item by item.
            var list = DmxProfileRepository.ProfileInfos.Values.Where(FilterProfileInfo).OrderBy(x => (int)x.Profile);
            _profiles.Clear();
            foreach (var profileInfo in list)
            {
                _profiles.Add(profileInfo);
            }
        }

        private bool FilterProfileInfo(DmxProfileInfo info)
        {
            // Only profiles whose AX flag matches the controller's are shown.
            if (info.AX != AX)
            {
                return false;
            }

            // A model with exactly one pixel in total only gets profiles with Pixels None.
            if (OnePixel && info.Pixels != DmxPixels.None)
            {
                return false;
            }

            var text = _entry.Text;
            // A null or empty search keeps every profile that passed the checks above.
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            
            // Case-insensitive substring match using the invariant culture, e.g. "rgb" matches
            // "RGBW 4px".
            return info.Text.IndexOf(text, System.StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        private readonly DmxController _controller;
        private readonly ObservableListCollection<DmxProfileInfo> _profiles;
        private CancellationTokenSource _cts;
        private readonly SelmerelEntry _entry;
        private ListView _list;
    }
}
