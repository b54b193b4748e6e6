/*
 * Lays out the app's top bar on a grid of three rows and six columns. The logo and title sit on
 * the left, then a shared app toolbar, then five stacked tab toolbars, of which ActivateTabToolbar
 * shows one. Thin header and footer lines run across the full width. ShowAdvanced and ShowProgress
 * decide through RefreshAdvancedViews which of the header, footer and progress bar appear; the
 * footer and progress bar share a cell, and at most one of them is visible. A transparent box over
 * the left three columns turns taps into the Clicked event, and callers add image buttons to the
 * toolbars after construction.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using static JaldaLin.App;

namespace JaldaLin
{
    public class CoreNavbar : Grid
    {
        private readonly CoreLabel _header;
        private readonly CoreLabel _footer;
        private readonly ProgressBar _progressBar;
        private readonly StackLayout _appToolbar;
        /// <summary>
        /// Five toolbars, one per tab index 0 to 4; they all sit in the same cell, and only their
        /// visibility tells them apart.
        /// </summary>
        private readonly StackLayout[] _tabToolbars;

        public event Action Clicked;

        private bool _showAdvanced;

        public bool ShowAdvanced
        {
            get => _showAdvanced;
            set
            {
                _showAdvanced = value;
                RefreshAdvancedViews();
            }
        }

        private bool _showProgress;

        public bool ShowProgress
        {
            get => _showProgress;
            set
            {
                _showProgress = value;
                RefreshAdvancedViews();
            }
        }

        public string Header { get => _header.Text; set => _header.Text = value; }
        public string Footer { get => _footer.Text; set => _footer.Text = value; }

        public double Progress
        {
            get => _progressBar.Progress;
            set => _progressBar.Progress = value;
        }

        /// <summary>
        /// The header follows ShowAdvanced alone, while the footer and progress bar exclude each
        /// other. With ShowAdvanced and ShowProgress both true, the header and progress bar show
        /// and the footer is hidden; with ShowAdvanced false, all three are hidden.
        /// </summary>
        private void RefreshAdvancedViews()
        {
            _header.IsVisible = ShowAdvanced;
            _footer.IsVisible = ShowAdvanced && !ShowProgress;
            _progressBar.IsVisible = ShowAdvanced && ShowProgress;
        }

        public CoreNavbar()
        {
            BackgroundColor = Colors.DefaultBackgroundColor;
            _tabToolbars = new StackLayout[5];
                        
            //Create main components

            ColumnSpacing = 0;
            RowSpacing = 0;

            // The header and footer rows are 1.5 times the micro font size; the middle row sizes
            // to its content.
            var lineHeight = Sizes.Micro * 1.5;

            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(lineHeight) },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = new GridLength(lineHeight) }
            };

            // Columns: 0 logo, 1 title, 2 a star filler that pushes the toolbars right, 3 app
            // toolbar, 4 tab toolbars, 5 a fixed header-sized margin.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = new GridLength(Sizes.Header) },
            };
            
            //Logo, title and tabpage indicator

            var logo = new Image
            {
                Source = ResourceHelper.GetImageSource("toolbar_logo.png"),
                Aspect = Aspect.AspectFit
            };
            Children.Add(logo);
            SetRowSpan(logo, 3);

            var title = new SelmerelLabel
            {
                Text = "JaldaLin",
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.White
            };
            Children.Add(title, 1, 0);
            SetRowSpan(title, 3);
            
            //Tool bars

            _appToolbar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            Children.Add(_appToolbar, 3, 0);
            SetRowSpan(_appToolbar, 3);

            for (int i = 0; i < _tabToolbars.Length; i++)
            {
                var toolbar = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    IsVisible = false
                };
                // Every tab toolbar goes into column 4 and spans all three rows, overlapping the
                // others; each starts hidden.
                Children.Add(toolbar, 4, 0);
                SetRowSpan(toolbar, 3);
                _tabToolbars[i] = toolbar;
            }
            
            //Advanced views
            
            _header = new CoreLabel();
            // The header spans all six columns of row 0, laid over the logo and title cells, which
            // span that row too.
            Children.Add(_header, 0, 0);
            SetColumnSpan(_header, 6);

            _footer = new CoreLabel();
            Children.Add(_footer, 0, 2);
            SetColumnSpan(_footer, 6);
            
            // Shares row 2 with the footer, aligned to the bottom; progress starts full at 1.
            _progressBar = new ProgressBar{ VerticalOptions = LayoutOptions.EndAndExpand, Progress = 1 };
            Children.Add(_progressBar, 0, 2);
            SetColumnSpan(_progressBar, 6);

            // Set only after the labels and the bar exist, because each setter calls
            // RefreshAdvancedViews, which reads them.
            ShowAdvanced = true;
            ShowProgress = false;

            //Interaction

            var box = new BoxView();
            // Added last, so this box sits above the logo, title and header cells in columns 0 to
            // 2 and receives their taps.
            Children.Add(box);
            SetColumnSpan(box, 3);
            SetRowSpan(box, 3);
            
            var effect = new TouchEffect();
            box.Effects.Add(effect);
            effect.Clicked += TouchEffectClickedHandler;
        }

        private void TouchEffectClickedHandler()
        {
            Clicked?.Invoke();
        }

        public void AddAppToolbarButtons(IEnumerable<SelmerelImageButton> buttons)
        {
            foreach (var button in buttons)
            {
                _appToolbar.Children.Add(button);
            }
        }

        /// <summary>
        /// The index must be 0 to 4; any other value throws on the array access.
        /// </summary>
        public void AddTabToolbarButtons(int index, IEnumerable<SelmerelImageButton> buttons)
        {
            var toolbar = _tabToolbars[index];
            foreach (var button in buttons)
            {
                toolbar.Children.Add(button);
            }
        }

        /// <summary>
        /// Hides every visible tab toolbar and then shows the chosen one, so exactly one is visible
        /// afterwards. An out-of-range index throws only after the others are already hidden.
        /// </summary>
        public void ActivateTabToolbar(int index)
        {
            foreach (var toolbar in _tabToolbars)
            {
                if (toolbar.IsVisible)
                {
                    toolbar.IsVisible = false;
                }
            }

            _tabToolbars[index].IsVisible = true;
        }
    }
}
