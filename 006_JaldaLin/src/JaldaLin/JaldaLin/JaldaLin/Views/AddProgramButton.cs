/*
 * Builds a tile button for one program: a grid with a black backdrop and an effect icon showing
 * the program, beside a panel of title and description labels. Callers fill those labels through
 * the write-only Title and Description setters. The icon's caption is the program's name or
 * function name; for Auto programs the function name is split into a title and a subtitle. The
 * grid and panel go to the base Init, the icon is redrawn from the program on every real size
 * allocation, and a click passes the program to ProgramSelected.
 */
using System;
using Xamarin.Forms;
using Sizes = JaldaLin.SelmerelSizes; using Colors = JaldaLin.SelmerelColors;

namespace JaldaLin
{
    public class AddProgramButton : GoldButton
    {
        /// <summary>
        /// The program this tile stands for; it supplies the icon caption, the icon rendering and
        /// the value handed to ProgramSelected.
        /// </summary>
        private readonly IProgram _program;
        private readonly Label _titleLabel;
        private readonly Label _descriptionLabel;
        private readonly SkiaEffectIcon _icon;

        /// <summary>
        /// A public delegate field rather than an event; while it is null a click does nothing.
        /// </summary>
        public Action<IProgram> ProgramSelected;

        public string Title
        {
            set => _titleLabel.Text = value;
        }

        public string Description
        {
            set => _descriptionLabel.Text = value;
        }

        public AddProgramButton(IProgram program)
        {
            _program = program;
            
            BackgroundColor = Colors.DefaultBackgroundColor;
            //content

            var padding = Sizes.Spacing / 2;

            var grid = new Grid
            {
                Padding = new Thickness(padding, padding, 0, padding),
                RowSpacing = Sizes.Spacing
            };

            // Row 0 takes the remaining height and row 1 is fixed at 30; the icon spans both rows
            // and the black box sits in row 0 behind it.
            grid.RowDefinitions.Add(new RowDefinition{ Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition{ Height = new GridLength(30) });
            
            var box = new BoxView
            {
                BackgroundColor = Color.Black
            };
            grid.Children.Add(box);
            
            _icon = new SkiaEffectIcon()
            {
                TitleText = _program.Name ?? _program.GetFunctionName(),
                WithTitle = true,
                BorderSize = Sizes.EffectRendererBorder
            };

            // For Auto programs the caption comes from the function name with "AUTO" removed,
            // split at Environment.NewLine: "AUTO 1" + NewLine + "FAST" gives " 1" as title and
            // "FAST" as subtitle. Reading texts[1] needs the name to contain at least one newline.
            if (_program.FunctionType == ProgramFunction.Auto)
            {
                var texts = _program.GetFunctionName().Replace("AUTO", "").Split(new []{ Environment.NewLine }, StringSplitOptions.None);
                
                _icon.TitleText = texts[0];
                _icon.SubTitleText = texts[1];
            }
            
            grid.Children.Add(_icon);
            Grid.SetRowSpan(_icon, 2);

            var panel = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center, 
                Margin = new Thickness(0, padding, padding, padding), 
                Spacing = Sizes.Spacing
            };
            
            _titleLabel = new SelmerelLabel
            {
                TextColor = Color.Silver, 
                VerticalTextAlignment = TextAlignment.End
            };
            panel.Children.Add(_titleLabel);

            _descriptionLabel = new SelmerelLabel
            {
                TextColor = Color.Silver, 
                FontSize = Sizes.Micro,  
                LineBreakMode = LineBreakMode.WordWrap, 
                VerticalTextAlignment = TextAlignment.Start
            };
            panel.Children.Add(_descriptionLabel);

            //End of content
            
            Init(grid, panel);
        }

        private void RenderTile()
        {
            _icon.RenderFromProgram(_program, true);
        }
        
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Allocations of height 1 or less are skipped, so the icon is first rendered once the
            // tile has a real size, and every later resize renders it again.
            if (height <= 1) return;
            
            RenderTile();
        }
        
        protected override void OnClicked()
        {
            // The null-conditional call ignores clicks that come before ProgramSelected is
            // assigned.
            ProgramSelected?.Invoke(_program);
        }
    }
}
