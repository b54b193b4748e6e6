/*
 * Full-size overlay that shows a hint bubble made of text, a cancel icon and an arrow. The bubble
 * appears either beside an anchor view or, with no anchor, in the screen center, stacked with
 * other anchorless hints. Show adds the overlay to the current page and returns a task. TryHide
 * completes that task with whether the touch landed on the cancel icon. The bubble starts fully
 * transparent. Positioning waits until the SizeAllocatedMixin reports a size, and then
 * UpdateHintPosition places and reveals it.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    public class HintView : Grid, ISizeAllocatedMixinClient
    {
        readonly View _anchor;
        readonly Image _arrow;
        readonly Label _textLabel;
        readonly Grid _hint;
        readonly Image _cancelImage;
        readonly double ArrowHeight;

        TaskCompletionSource<bool> _tcs;
        /// <summary>
        /// Shared by all instances. It holds the bubble grids of the anchorless hints that are
        /// currently shown, in the order Show was called, and is used to stack them vertically.
        /// </summary>
        static readonly List<View> _activeHints = new List<View>();

        public bool IsShowingHint { get; private set; }

        public string Text
        {
            get => _textLabel?.Text;
            set => _textLabel.Text = value;
        }
        
        public HintView(View anchor = null)
        {
            ArrowHeight = App.Sizes.Spacing * 2;

            _sizer = new SizeAllocatedMixin(this, 20);

            _anchor = anchor;
            VerticalOptions = LayoutOptions.Fill;
            HorizontalOptions = LayoutOptions.Fill;
            // The overlay passes touches through, but CascadeInputTransparent is false, so the
            // bubble, which is not input-transparent, still receives touches.
            InputTransparent = true;
            CascadeInputTransparent = false;

            _hint = new Grid 
            { 
                Opacity = 0, 
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                InputTransparent = false,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = App.Sizes.StandardHeight }
                }
            };

            var background = new Button
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BorderColor = Color.Silver,
                BorderWidth = 1,
                CornerRadius = 5,
                BackgroundColor = Color.White,
                InputTransparent = true
            };

            _textLabel = new SelmerelLabel
            {
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                Margin = App.Sizes.Spacing
            };

            _cancelImage = new Image
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Start,
                Source = ResourceHelper.GetImageSource("ic_action_cancel_light.png"),
                HeightRequest = App.Sizes.StandardHeight,
                WidthRequest = App.Sizes.StandardHeight
            };
            _arrow = new Image
            {
                Source = ResourceHelper.GetImageSource("arrow_up_white.png"),
                HorizontalOptions = LayoutOptions.Start,
                Aspect = Aspect.Fill,
                HeightRequest = ArrowHeight,
                WidthRequest = ArrowHeight * 1.6
            };

            _hint.Children.Add(background, 0, 0);
            _hint.Children.Add(_textLabel, 0, 0);
            _hint.Children.Add(_cancelImage, 1, 0);
            // The arrow shares cell (0,0) and spans both columns. Its actual place is set later
            // through translation.
            _hint.Children.Add(_arrow, 0, 0);

            SetColumnSpan(_arrow, 2);
            SetColumnSpan(background, 2);
            Children.Add(_hint);
        }

        /// <summary>
        /// Must follow Show, which creates _tcs. A touch on the text area does nothing and returns
        /// false. Any other touch hides the hint and completes Show with true only when the point
        /// lies inside the full bubble, that is, on the cancel column.
        /// </summary>
        public bool TryHide(Point point)
        {
            bool isOnCrossButton = false;
            if (!IsHintTouch(point, false))
            {
                Hide();

                isOnCrossButton = IsHintTouch(point, true);
                _tcs.TrySetResult(isOnCrossButton);
            }
            return isOnCrossButton;
        }

        public async Task<bool> Show()
        {
            _tcs = new TaskCompletionSource<bool>();
            IsShowingHint = true;
            IsVisible = true;
            App.CurrentPage.AddView(this);
            if (_anchor == null)
            { 
                // Only anchorless hints join the shared stack. Anchored hints are positioned on
                // their own.
                _activeHints.Add(_hint); 
            }
            return await _tcs.Task;
        }

        public async void Hide()
        {
            // The hint is hidden after a 20 ms delay. Hide is async void, so callers continue
            // straight away.
            await Task.Delay(20);
            IsVisible = false;
            IsShowingHint = false;
            if (Parent is Grid p)
            {
                p.Children.Remove(this);
            }
            _activeHints.Remove(_hint);
        }

        static void UpdateMultipleHintsPosition()
        {
            if (_activeHints.Count <= 1)
            {
                return;
            }
            // Centers the whole stack vertically. For example, hints 100 and 60 high with spacing
            // 10 on an 800-high screen give a total of 170 and a start y of 315. The second hint
            // then starts at 425. The loop is skipped when the first hint already sits at that y.
            var totalHeight = _activeHints.Sum(x => x.Height) + ((_activeHints.Count - 1) * App.Sizes.Spacing);
            double y = App.Sizes.ScreenHeight / 2.0 - totalHeight / 2.0;
            if (_activeHints[0].TranslationY == y)
            {
                return;
            }
            foreach (var v in _activeHints)
            {
                v.TranslationY = y;
                y += v.Height + App.Sizes.Spacing;
            }
        }

        /// <summary>
        /// Uses strict inequalities, so a point exactly on an edge counts as outside. With
        /// withCross false, the StandardHeight-wide cancel column at the right is left out of the
        /// hit area.
        /// </summary>
        public bool IsHintTouch(Point touchPoint, bool withCross)
        {
            var screenX = _hint.TranslationX + _hint.X;
            var screenY = _hint.TranslationY + _hint.Y;
            if (touchPoint.X > screenX)
            {
                double width = _hint.Width - (withCross ? 0 : App.Sizes.StandardHeight);
                if (touchPoint.X < screenX + width && touchPoint.Y > screenY)
                {
                    return touchPoint.Y < screenY + _hint.Height;
                }
            }
            return false;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            _sizer.OnSizeAllocated();
        }

        readonly SizeAllocatedMixin _sizer;

        async void UpdateHintPosition()
        {
            if (_anchor == null)
            {
                _hint.HorizontalOptions = LayoutOptions.Center;
                // Align the hint to the top when multiple hints are displayed
                _hint.VerticalOptions = _activeHints.Count > 1 ? LayoutOptions.Start : LayoutOptions.Center;
                _arrow.IsVisible = false;
                UpdateMultipleHintsPosition();
                _hint.Opacity = 1;
                return;
            }

            _hint.HorizontalOptions = LayoutOptions.Start;
            var anchorCoordinates = _anchor.GetScreenCoordinates();
            // The bubble goes below the anchor when the anchor's vertical center is in the upper
            // half of the screen, and above it otherwise, leaving ArrowHeight of space for the
            // arrow.
            var isUp = anchorCoordinates.Item2 + _anchor.Height / 2 < App.Sizes.ScreenHeight / 2.0;
            double x = anchorCoordinates.Item1 + (_anchor.Width - _hint.Width) / 2.0;
            double y = 0;
            if (isUp)
            {
                y = anchorCoordinates.Item2 + _anchor.Height + ArrowHeight;
            }
            else
            {
                y = anchorCoordinates.Item2 - ArrowHeight - _hint.Height;
            }

            // If centering pushes the bubble off either side, it is pinned to that edge by
            // alignment with a zero translation. For example, an anchor at x=10 that is 40 wide
            // with a 200-wide bubble gives x=-70, so the bubble is aligned Start.
            if (x + _hint.Width > Width || x < 0)
            {
                _hint.HorizontalOptions = x < 0 ? LayoutOptions.Start : LayoutOptions.End;
                x = 0;
            }

            _hint.TranslationX = x;
            _hint.TranslationY = y;

            // When pinned to the End, _hint.X is the bubble's left edge. Subtracting it keeps the
            // arrow under the anchor's center.
            double xleft = _hint.HorizontalOptions.Equals(LayoutOptions.Start) ? 0 : _hint.X;
            double xArrowPosition = anchorCoordinates.Item1 + _anchor.Width / 2 - x - xleft - _arrow.Width / 2;
            UpdateArrowPosition(isUp, xArrowPosition);
            // The bubble waits 250 ms before it fades in over 50 ms.
            await Task.Delay(250);
            await _hint.FadeTo(1, 50);
        }

        /// <summary>
        /// When the flag is true, the arrow sits at the bubble's top, pointing up and overlapping
        /// the border by 1 unit. When it is false, the arrow sits at the bottom, mirrored
        /// vertically by ScaleY -1.
        /// </summary>
        void UpdateArrowPosition(bool isDown, double x)
        {
            if (isDown)
            {
                _arrow.VerticalOptions = LayoutOptions.Start;
                _arrow.TranslationY = -ArrowHeight + 1;
                _arrow.ScaleY = 1;
            }
            else
            {
                _arrow.VerticalOptions = LayoutOptions.End;
                _arrow.TranslationY = ArrowHeight - 1;
                _arrow.ScaleY = -1;
            }
            _arrow.TranslationX = x;
        }

        void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height)
        {
            UpdateHintPosition();
        }

        double ISizeAllocatedMixinClient.Height => Height;
    }
}
