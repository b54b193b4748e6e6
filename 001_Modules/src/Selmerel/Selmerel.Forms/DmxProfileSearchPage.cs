/*
 * A page for choosing a DMX profile for a controller. It lists the entries of
 * DmxProfileRepository.ProfileInfos that suit the controller's AX flag, fan and pixel count and
 * whose text contains the search entry, sorted by numeric profile value. The list reloads whenever
 * the page appears and, through Throttling, after typing in the entry. Choosing a row pops the
 * page and then applies that row's pixels, strobe, table and fan settings to the controller.
 * DmxSearchButton is a localized button that runs a given action.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;

using ICommand = System.Windows.Input.ICommand;
using Command = Xamarin.Forms.Command;
using CancellationTokenSource = System.Threading.CancellationTokenSource;

using System.Linq;
using System.Collections.Generic;

namespace JaldaLin
{
    public class DmxProfileSearchPage : SelmerelPage
    {
        private readonly DmxController _controller;
        private readonly ObservableListCollection<DmxProfileInfo> _profiles;

        /// <summary>
        /// Passed by reference to Throttling.Run on each keystroke, so that call can replace the
        /// source held here.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// These read the controller live on every filter call instead of caching its values.
        /// </summary>
        private bool AX => _controller.AX;
        private bool HasFan => _controller.HasFan;
        private readonly SelmerelEntry _entry;
        private bool OnePixel => _controller.PixelCountAll == 1;

        private ListView _list;

        public DmxProfileSearchPage(DmxController controller)
        {
            AutomationId = "DmxProfileSearchPage";
            _controller = controller;
            // This collection is the list's ItemsSource, so ReloadData updates the shown rows in
            // place.
            _profiles = new ObservableListCollection<DmxProfileInfo>(new List<DmxProfileInfo>());
            Title = Localization.Current.dmx_profile_search_page_title;
            _cts = new CancellationTokenSource();

            var grid = new Grid
            {
                Margin = SelmerelSizes.Spacing,
                RowSpacing = SelmerelSizes.Spacing,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(2d, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5d, GridUnitType.Star) }
                }
            };

            var textLabel = new SelmerelLabel
            {
                Text = "Search:",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            _entry = new SelmerelEntry();
            _entry.TextChanged += EntryTextChangedHandler;
            _list = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = Colors.Black,
                RowHeight = (int)SelmerelSizes.StandardHeight,
                SeparatorColor = Colors.Transparent,
                ItemsSource = _profiles,
                ItemTemplate = new DataTemplate(() => new ViewCell {View = new DmxProfileInfoView()}),
                Effects = { new AllowsSelectionEffect() }
            };
            _list.ItemSelected += ListItemSelectedHandler;

            grid.Children.Add(textLabel, 0, 0);
            grid.Children.Add(_entry, 1, 0);
            grid.Children.Add(_list, 0, 1);
            Grid.SetColumnSpan(_list, 2);

            SetContent(grid);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ReloadData();
        }

        private async void ListItemSelectedHandler(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and that case is ignored.
            var info = (DmxProfileInfo)e.SelectedItem;
            if (info == null)
            {
                return;
            }
            // The page is closed first, and only then is the profile applied to the controller.
            await SelmerelNavigation.Current.PopAsync();
            _controller.ChangeProfile(info.Pixels, info.Strobe, info.Table, info.Fan);
        }
        private void EntryTextChangedHandler(object sender, TextChangedEventArgs e)
        {
            // Typing does not reload directly: ReloadData is handed to Throttling.Run together
            // with 500 and the shared token source.
            Throttling.Run(500, ref _cts, ReloadData);
        }

        private void ReloadData()
        {
            // Profile is cast to int, so rows follow the enum's numeric values. The whole query
            // finishes before the visible list is cleared.
            var filtered = (from entry in DmxProfileRepository.ProfileInfos.Values where FilterProfileInfo(entry) orderby (int) entry.Profile select entry).ToList();
            // Clears the bound collection and refills it one item at a time.
            _profiles.Clear();
            foreach (var profileInfo in filtered)
            {
                _profiles.Add(profileInfo);
            }
        }

        private bool FilterProfileInfo(DmxProfileInfo info)
        {
            // Checks run in order. AX must match exactly; profiles that need a fan are dropped
            // when the controller has none; a controller with exactly one pixel accepts only
            // DmxPixels.One.
            if (info.AX != AX) return false;
            if (info.Fan == DmxFan.Yes && !HasFan)
            {
                return false;
            }
            if (OnePixel && info.Pixels != DmxPixels.One)
            {
                return false;
            }

            var text = _entry.Text;
            // An empty search passes every profile that survived the checks above.
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }

            // A case-insensitive substring match: the search "abc" matches the text "xABCy".
            return info.Text.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }
    }

    public class DmxSearchButton : TextButton
    {
        /// <summary>
        /// Shows localized text; tapping runs the given action through a Command.
        /// </summary>
        public DmxSearchButton(Action action)
        {
            Text = Localization.Current.dmx_search_button;
            Command = new Command(action);
        }
    }
}
