/*
 * An expander whose header shows a title, a state arrow and a full-width gray underline, and which
 * swaps the arrow and moves the nearest enclosing ScrollView whenever its expanded state changes.
 * The constructor builds the header grid once. OnPropertyChanged watches only IsExpanded and hands
 * off to UpdateExpandedState, which records the state, picks the icon and calls UpdateScroll.
 * UpdateScroll finds the ScrollView by walking up the parent chain. On collapse it jumps back to
 * the top, and on expand it scrolls this view's Y position toward the top, limited near the end of
 * the content.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace JaldaLin
{
    public class AccordionView : Expander
    {
        bool _isExpanded;
        readonly Image _arrow;
        /// <summary>
        /// The icon pair is picked once from the theme in the constructor and reused on every
        /// toggle.
        /// </summary>
        string _iconDown, _iconUp;

        public AccordionView(string title, bool darkTheme = false)
        {
            IsClippedToBounds = true;

            var header = new SelmerelLabel
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = darkTheme ? SelmerelColors.White : SelmerelColors.Black,
                Text = title
            };

            _iconDown = darkTheme ? "ic_action_collapse_down.png" : "ic_action_collapse_black_down.png";
            _iconUp = darkTheme ? "ic_action_collapse.png" : "ic_action_collapse_black.png";
            _arrow = new Image
            {
                WidthRequest = SelmerelSizes.StandardHeight,
                HorizontalOptions = LayoutOptions.End,
                Source = ResourceHelper.GetImageSource(_iconDown),
                InputTransparent = true,
                VerticalOptions = LayoutOptions.Center
            };

            var line = new BoxView { Color = SelmerelColors.GrayColor, HeightRequest = 2, VerticalOptions = LayoutOptions.End, InputTransparent = true };

            // There are two rows: a StandardHeight (44) row for the title and arrow, and a 2-unit
            // row for the underline. The columns are a star-width title column and a square
            // 44-wide arrow column.
            var header_grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = SelmerelSizes.StandardHeight,
                    },
                    new RowDefinition
                    {
                        Height = 2
                    }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    },
                    new ColumnDefinition
                    {
                        Width = SelmerelSizes.StandardHeight
                    }
                }
            };

            header_grid.Children_Add(header, 0, 0);
            header_grid.Children_Add(_arrow, 1, 0);
            header_grid.Children_Add(line, 0, 1);
            // Spanning both columns makes the underline run under the arrow as well as the title.
            Grid.SetColumnSpan(line, 2);

            Header = header_grid;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == IsExpandedProperty.PropertyName)
            {
                // The base call has already run, so IsExpanded holds the new value here.
                UpdateExpandedState(IsExpanded);
            }
        }

        void UpdateExpandedState(bool isExpanded)
        {
            _isExpanded = isExpanded;
            _arrow.Source = ResourceHelper.GetImageSource(_isExpanded ? _iconUp : _iconDown);
            UpdateScroll();
        }

        /// <summary>
        /// This is async void, so callers do not wait for it and it ends silently when no
        /// ScrollView ancestor exists.
        /// </summary>
        async void UpdateScroll()
        {
            var scroll = GetParentElement<ScrollView>(this);
            if (scroll == null)
            {
                return;
            }
            if (!_isExpanded)
            {
                // Collapsing resets the whole scroll view to the top without animation.
                await scroll.ScrollToAsync(0, 0, false);
            }
            else
            {
                // The short yield lets the expanded content lay out before Y and Content.Height
                // are read.
                await Task.Delay(10);
                var scrollTo = Y;
                if ((scrollTo + scroll.Height) > scroll.Content.Height)
                {
                    // Clamps near the bottom. For example, with Y 500, a viewport of 400 and
                    // content of 800, 900 exceeds 800, so scrollTo becomes 800 - 400 + 4 * 6 =
                    // 424.
                    scrollTo = scroll.Content.Height - scroll.Height + 4 * SelmerelSizes.Spacing;
                }

                // No scroll happens when all content already fits in the viewport.
                if (scroll.Content.Height > scroll.Height)
                {
                    await scroll.ScrollToAsync(0, scrollTo, true);
                }
            }
        }

        static TElement GetParentElement<TElement>(Element view) where TElement : Element
        {
            if (view == null)
            {
                return null;
            }

            // The check starts with the view itself, then recurses through Parent until a match is
            // found or the root's null parent ends the search.
            return view as TElement ?? GetParentElement<TElement>(view.Parent);
        }
    }
}
