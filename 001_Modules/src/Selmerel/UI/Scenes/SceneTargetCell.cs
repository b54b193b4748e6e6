/*
 * Grid cell for one target row in the scene list, bound to a SceneTargetCellViewModel. It lays out
 * a 2-row, 3-column grid: the target icon on the left across both rows, two text labels in the
 * middle, the program icon at top right and the brightness button at bottom right. Transparent
 * BoxViews with tap recognizers form the hit areas for the target and the program. Those taps, and
 * the brightness click, forward to the view model's commands. Bindings keep selection state,
 * opacity and label text in sync. OnBindingContextChanged sets the parts that are not bound: the
 * target icon, the program rendering and the dimming of targets with no last program.
 */
using System;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SceneTargetCell : Xamarin.Forms.Grid
    {
        private SkiaTargetIcon _targetIcon;

        private SelmerelLabel _linkedProgramLabel;

        private SelmerelLabel _linkedBrightnessLabel;

        private SelmerelImageButton _brightnessButton;

        private SkiaEffectIcon _programIcon;

        /// <summary>
        /// Null when the binding context is unset or of another type, which is why every handler
        /// uses null-conditional calls.
        /// </summary>
        private SceneTargetCellViewModel ViewModel => BindingContext as SceneTargetCellViewModel;

        public SceneTargetCell()
        {
            Margin = 5;
            RowSpacing = 2;
            ColumnSpacing = 5;
            
            // Must run before the bindings below, because it creates the fields they are set on.
            BuildLayoutForScene();
            
            // target
            _targetIcon.SetBinding(SkiaIconBase.IsSelectedProperty, "IsSelected");
            
            // Selection drives the brightness button: opacity 1.0 and enabled when the target is
            // selected, 0.5 and disabled otherwise.
            _brightnessButton.SetBinding(OpacityProperty, "IsSelected", converter: new FuncConverter<bool, double>(v => v ? 1.0 : 0.5));
            _brightnessButton.SetBinding(IsEnabledProperty, "IsSelected");
            _brightnessButton.SetBinding(SelmerelImageButton.IsSelectedProperty, "IsBrightnessSelected");

            _programIcon.SetBinding(SkiaIconBase.IsSelectedProperty, "IsLastProgramSelected");
            
            // The label text comes from the converted last program, not from the view model's own
            // text.
            _linkedProgramLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "ExistingLastProgram", converter: new FuncConverter<IProgram, string>(GetLastProgramName));
            _linkedBrightnessLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "Detail", converter: new FuncConverter<string, string>(GetBrightnessText));
        }

        /// <summary>
        /// Detail begins with a space when it is set, so the text reads "Master" followed by the
        /// percentage; an empty Detail gives just "Master".
        /// </summary>
        private static string GetBrightnessText(string detail) => "Master" + detail;
        
        /// <summary>
        /// Starts from "UNKNOWN" and keeps it if Localize throws; the exception is reported
        /// together with the key and name. A tile program gets the linked suffix, any other
        /// non-null program gets the modified suffix, and a null program gets no suffix.
        /// </summary>
        private static string GetLastProgramName(IProgram program)
        {
            var name = "UNKNOWN";
            var key = "";

            try
            {
                key = program != null ? program.Name : null;
                name = Localization.Localize(key);
            }
            catch (Exception ex)
            {
                Tiamat.ShitHappens(ex, $"key:{key}, name:{name}");
            }

            if (program != null && program.IsTile)
            {
                return name + " (" + Localization.Current.scenes_program_linked + ")";
            }

            if (program !=null && !program.IsTile)
            {
                return name + " (" + Localization.Current.scenes_program_modified + ")";
            }
            
            return name;
        }

        private void BuildLayoutForScene()
        {
            // Two 40-unit rows; the columns are a fixed left column, a star middle column and a
            // 40-unit right column.
            RowDefinitions.Add(new Xamarin.Forms.RowDefinition {Height = new Xamarin.Forms.GridLength(40)});
            RowDefinitions.Add(new Xamarin.Forms.RowDefinition {Height = new Xamarin.Forms.GridLength(40)});
            // RowSpacing is already 2 from the constructor, so this column is 82 units wide.
            ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(80 + RowSpacing)});
            ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = Xamarin.Forms.GridLength.Star});
            ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(40)});

            // background
            var background = new Xamarin.Forms.BoxView { Margin = -5, BackgroundColor = SelmerelColors.DefaultBackgroundColor};
            this.Children_Add(background, 0, 0);
            Xamarin.Forms.Grid.SetColumnSpan(background, 3);
            Xamarin.Forms.Grid.SetRowSpan(background, 2);

            // target button
            var targetButton = new Xamarin.Forms.BoxView { BackgroundColor = Xamarin.Forms.Color.Transparent};
            var targetTap = new Xamarin.Forms.TapGestureRecognizer();
            targetTap.Tapped += TargetTappedHandler;
            targetButton.GestureRecognizers.Add(targetTap);
            this.Children_Add(targetButton, 0, 0);
            Xamarin.Forms.Grid.SetColumnSpan(targetButton, 2);
            Xamarin.Forms.Grid.SetRowSpan(targetButton,2);
            
            // IsSelected starts false here and is then driven by the IsSelected binding.
            _targetIcon = new SkiaTargetIcon
            {
                FontSize = 11,
                TitleBoxSize = 32,
                InputTransparent = true,
                IsFillFrame = true, 
                WithTitle = true,
                IsSelected = false,
                BorderSize = SelmerelSizes.EffectRendererBorder,
                IsIconStretched = true
            };
            this.Children_Add(_targetIcon, 0, 0);
            Xamarin.Forms.Grid.SetRowSpan(_targetIcon, 2);

            // program
            _linkedProgramLabel = new SelmerelLabel
            {
                InputTransparent = true,
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center
            };
            this.Children_Add(_linkedProgramLabel, 1, 0);
                         
            _linkedBrightnessLabel = new SelmerelLabel
            {
                InputTransparent = true,
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center
            };
            this.Children_Add(_linkedBrightnessLabel, 1, 1);
            
            // brightness
            _brightnessButton = new SelmerelImageButton("ic_action_brightness_high.png");
            _brightnessButton.Clicked += BrightnessButtonClickedHandler;
            this.Children_Add(_brightnessButton, 2, 1);
            
            // A tap area for the top-right cell; the program icon is added over it but is
            // InputTransparent, so taps reach this area.
            var programButton = new Xamarin.Forms.BoxView {BackgroundColor = Xamarin.Forms.Color.Transparent};
            var programTap = new Xamarin.Forms.TapGestureRecognizer();
            programTap.Tapped += ProgramTappedHandler;
            programButton.GestureRecognizers.Add(programTap);
            this.Children_Add(programButton, 2, 0);
            
            _programIcon = new SkiaEffectIcon { WithTitle = false, InputTransparent = true, BorderSize = SelmerelSizes.EffectRendererBorder, IsIconStretched = true};
            this.Children_Add(_programIcon, 2, 0);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (ViewModel == null) return;
            
            _targetIcon.SetTarget(ViewModel.Target);

            // LastProgram > 0 means the target has a last program. Without one, the whole cell is
            // drawn at 0.5 opacity and ignores all input, including target taps.
            var isProgram = ViewModel.Target.LastProgram > 0;
            // ExistingLastProgram may be null here; it is passed as is.
            _programIcon.RenderFromProgram(ViewModel.ExistingLastProgram);
            Opacity = isProgram ? 1 : 0.5;
            InputTransparent = !isProgram;

            _targetIcon.TitleText = ViewModel.Text;
        }

        private void TargetTappedHandler(object sender, EventArgs e)
        {
            ViewModel?.TargetTappedCommand?.Execute(null);
        }

        private void BrightnessButtonClickedHandler()
        {
            ViewModel?.BrightnessTappedCommand?.Execute(null);
        }
        
        private void ProgramTappedHandler(object sender, EventArgs e)
        {
            ViewModel?.ProgramTappedCommand?.Execute(null);
        }
    }
}
