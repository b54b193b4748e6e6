/*
 * Draws one program tile, with a header hint and a thin progress bar laid over it that react to
 * touch, long press and latching. Touch down cancels any fade and shows the hold-to-flash hint.
 * Touch up fades the hint out and shrinks the bar over the program's flash time. Latch pins the
 * header with the latched text until UnLatch clears it. RenderItem refreshes the titles and icon
 * from the current Program, unlatches programs that are not flash programs and sets the fade
 * length used by the next touch up.
 */
using Selmerel.UI.Forms;
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ProgramTileView : TileView
    {
        private const string FadeOutAnimationKey = "label_fade_out";
        private readonly SkiaEffectIcon _icon;
        private readonly Label _header;
        private readonly BoxView _progress;
        /// <summary>
        /// Fade duration in milliseconds, set in RenderItem from Program.Flash or to 1000.
        /// </summary>
        private uint _fadeOutAnimationLength = 1000;

        public IProgram Program => TileItem as IProgram;
        public bool IsAnimationRunning => _header.AnimationIsRunning(FadeOutAnimationKey);
        public bool IsFlash => Program?.IsFlash ?? false;

        public bool IsLatched
        {
            get => Program.IsLatched;
            set
            {
                // Writes are dropped when no program is bound.
                if (Program != null)
                {
                    Program.IsLatched = value;
                }
            }
        }

        public bool WasLatched { get; set; }

        public override bool AddMode
        {
            get => _icon.AddMode;
            set => _icon.AddMode = value;
        }

        public ProgramTileView()
        {
            _icon = new SkiaEffectIcon
            {
                InputTransparent = true,
                WithTitle = true,
                BorderSize = SelmerelSizes.EffectRendererBorder,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
            };
            Children.Add(_icon);
            // The icon gets a row span of 2. The header and the bar are added after it, so they
            // are drawn over it.
            Grid.SetRowSpan(_icon, 2);

            _header = new SelmerelLabel
            {
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.FromUint(0xD0FFFFFF),
                TextColor = Colors.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Opacity = 0,
            };
            Children.Add(_header);

            // The bar sits at the bottom with AnchorX 0, so shrinking ScaleX in OnTouchUp pulls it
            // toward the left edge.
            _progress = new BoxView
            {
                Opacity = 0,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 3,
                Color = SelmerelColors.AccentColor,
                AnchorX = 0,
            };
            Children.Add(_progress);
        }

        public void OnTouchDown()
        {
            // Stops a running fade first; otherwise its frames would keep lowering the opacity set
            // below.
            CancelFadeOutAnimation();

            _header.Text = Localization.Current.program_tile_hold_to_flash;
            _header.Opacity = 1;
        }

        public void OnTouchUp()
        {
            _header.Text = Localization.Current.program_tile_hold_to_flash;
            _progress.Opacity = 1;
            _progress.TranslationX = 0;

            // x runs from 0 to 1 in 16 ms steps over _fadeOutAnimationLength. At x = 0.5 the
            // header is half transparent and the bar is half width. The finish callback hides the
            // bar.
            new Animation(
                x =>
                {
                    _header.Opacity = 1 - x;
                    _progress.ScaleX = 1 - x;
                },
                0,
                1,
                Easing.Linear).Commit(_header, FadeOutAnimationKey, 16, _fadeOutAnimationLength, null, (a, b) =>
                {
                    _progress.Opacity = 0;
                });
        }

        public void LongPressHandler()
        {
            // Scene programs show the swipe-to-change-speed hint; all other programs show the
            // swipe-to-latch hint.
            _header.Text = Program.FunctionType == ProgramFunction.Scene
                ? Localization.Current.program_tile_swipe_to_change_speed
                : Localization.Current.program_tile_swipe_to_latch;
        }

        public void CancelFadeOutAnimation()
        {
            _header.AbortAnimation(FadeOutAnimationKey);
            _header.Opacity = 0;
            _progress.Opacity = 0;
        }

        public void Latch()
        {
            IsLatched = true;
            _header.Text = Localization.Current.program_tile_latched;
        }

        public void UnLatch()
        {
            _header.Text = string.Empty;
            _header.Opacity = 0;
            IsLatched = false;
            WasLatched = false;
        }

        public void UpdateTexts()
        {
            if (Program.FunctionType == ProgramFunction.Advanced)
            {
                // The function name holds a title and a subtitle separated by either
                // Environment.NewLine or "\n". For "Chase\nFast", the title is "Chase" and the
                // subtitle is "Fast".
                var split = Program.GetFunctionName().Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.None);
                _icon.TitleText = split[0];
                _icon.SubTitleText = split[1];
                return;
            }

            if (Program.FunctionType == ProgramFunction.Program || Program.FunctionType == ProgramFunction.Effect)
            {
                _icon.SubTitleText = string.Empty;
                // Program and Effect tiles show their localized name with no subtitle. All other
                // types fall through to the function name below.
                _icon.TitleText = Localization.Localize(Program.Name);
                return;
            }

            _icon.SubTitleText = string.Empty;
            _icon.TitleText = Program.GetFunctionName();
        }

        public override void RenderItem()
        {
            if (Program != null)
            {
                // A latched program keeps its header visible with the latched text. Otherwise the
                // header is hidden and its current text is kept.
                _header.Text = IsLatched ? Localization.Current.program_tile_latched : _header.Text;
                _header.Opacity = IsLatched ? 1 : 0;
            }

            if (Program == null)
            {
                // With no program bound, only the icon is redrawn.
                _icon.ReDraw();
                return;
            }

            UpdateTexts();
            // Only flash programs keep their latch across renders.
            if (!IsFlash)
            {
                UnLatch();
            }

            // Example: Flash 250 gives a 250 ms fade, while a Flash of 0 or below falls back to
            // 1000 ms.
            _fadeOutAnimationLength = (uint)(Program.Flash > 0 ? Program.Flash : 1000);
            _icon.RenderFromProgram(Program);
        }

        public override void Reset()
        {
            _icon.ResetProgram();
        }
    }
}
