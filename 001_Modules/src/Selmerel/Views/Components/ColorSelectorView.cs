/*
 * Hosts a tabbed color picker: a strip of four radio buttons chooses which sheet is shown, and a
 * row of action buttons adds, edits, sorts, saves or deletes favorite colors. Every sheet change
 * goes through ShowSheet, which empties both hosts, builds the new sheet and refreshes the action
 * buttons through UpdateButtons. The color wheel sheet sits in the lower row of this grid. Other
 * sheets go into an overlay grid that is added to the editor and shifted down to line up with this
 * view. Color edits follow a two-call protocol, CanUpdateColor then UpdateColor, both of which go
 * through the shared color holder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
	public class ColorSelectorView: Grid, IColorSelector, ISizeAllocatedMixinClient
    {
        public IEditor Editor { get; }

        private readonly IReadOnlyList<IndexedColorList> _indexedColors;
        /// <summary>
        /// The holder owns the working TrueColor; SelectedTrueColor reads straight from it.
        /// </summary>
        private readonly IColorHolder _holder;

        private readonly SelmerelImageButton _deleteFavoriteButton;
        private readonly SelmerelImageButton _editFavoriteButton;
        private readonly SelmerelImageButton _sortFavoritesButton;
        private readonly SelmerelImageButton _saveFavoriteButton;
        private readonly SelmerelImageButton _addFavoriteButton;

        private readonly ContentView _colorWheelContainer;
        private readonly Grid _container;
        private readonly RadioGroup<ColorSelectorSheet, SelmerelImageButton> _sheetSelector;
        /// <summary>
        /// The sheet now shown in either host; it is null only while ShowSheet swaps sheets.
        /// </summary>
        private View _sheet;
        private readonly ColorSelectorElement _element;
        private readonly SizeAllocatedMixin _sizer;

        /// <summary>
        /// The favorite or indexed color last picked; the edit and delete buttons appear only while
        /// it is non-null.
        /// </summary>
        public IColor SelectedColor { get; set; }

        public TrueColor SelectedTrueColor => _holder.SelectedColor;

        private View CurrentSheet => _sheet;

        public ColorSelectorView(ColorSelectorElement element, IColorHolder colorHolder, IEditor editor, IReadOnlyList<IndexedColorList> indexedColors)
        {
            _sizer = new SizeAllocatedMixin(this, 20);
            _element = element;
            Editor = editor;
            _indexedColors = indexedColors;
            _holder = colorHolder;
            BackgroundColor = SelmerelColors.DarkGrayColor;
            RowSpacing = 0;
            ColumnSpacing = 0;
            Padding = new Thickness(0, 0, 0, 0);
            // Rows 0 and 2 are 5-unit black separators, row 1 holds the 40-unit button strip, and
            // row 3 takes the remaining height for the wheel.
            RowDefinitions.Add(new RowDefinition {Height = 5});
            RowDefinitions.Add(new RowDefinition {Height = 40});
            RowDefinitions.Add(new RowDefinition {Height = 5});
            RowDefinitions.Add(new RowDefinition {Height = GridLength.Star});
            
            // Seven 2-star columns plus one 1-star gap at index 4 make 15 star units, so each
            // button column gets 2/15 of the width and the gap gets 1/15.
            var defCol = new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) };
            ColumnDefinitions.Add(defCol);
            ColumnDefinitions.Add(defCol);
            ColumnDefinitions.Add(defCol);
            ColumnDefinitions.Add(defCol);
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(defCol);
            ColumnDefinitions.Add(defCol);
            ColumnDefinitions.Add(defCol);


            var colorWheelButton = new SelmerelImageButton("ic_action_colorwheel.png", false);
            var favoritesButton = new SelmerelImageButton("ic_action_favorite2.png", false);
            var indexColorsButton = new SelmerelImageButton("ic_action_indexcolors.png", false);
            var hsiButton = new SelmerelImageButton("ic_action_hsi.png", false);
            Children.Add(colorWheelButton, 0, 1);
            Children.Add(favoritesButton, 1, 1);
            Children.Add(indexColorsButton, 2, 1);
            Children.Add(hsiButton, 3, 1);
            
            // Maps each sheet kind to its button, and changes to Value are routed to ShowSheet;
            // FavoriteColorEditor has no button here.
            _sheetSelector = new RadioGroup<ColorSelectorSheet, SelmerelImageButton>
            {
                Buttons = new Dictionary<ColorSelectorSheet, SelmerelImageButton>
                {
                    {ColorSelectorSheet.ColorWheel, colorWheelButton},
                    {ColorSelectorSheet.FavoritesList, favoritesButton},
                    {ColorSelectorSheet.IndexColorsList, indexColorsButton},
                    {ColorSelectorSheet.HSIEditor, hsiButton}
                }
            };
            _sheetSelector.ValueChanged += SheetSelectorValueChangedHandler;

            _deleteFavoriteButton = new SelmerelImageButton("ic_action_discard.png", false);
            _deleteFavoriteButton.Clicked += DeleteFavoriteHandler;
            Children.Add(_deleteFavoriteButton, 5, 1);
            
            _editFavoriteButton = new SelmerelImageButton("ic_action_edit.png", false);
            _editFavoriteButton.Clicked += EditFavoriteHandler;
            Children.Add(_editFavoriteButton, 6, 1);
            
            
            // Edit and sort share column 6, and save and add share column 7; UpdateButtons decides
            // which of them are visible.
            _sortFavoritesButton = new SelmerelImageButton("ic_action_sort_by_size.png", false);
            _sortFavoritesButton.Clicked += SortFavoritesHandler;
            Children.Add(_sortFavoritesButton, 6, 1);
            
            _saveFavoriteButton = new SelmerelImageButton("ic_action_save.png", false);
            _saveFavoriteButton.Clicked += SaveFavoriteHandler;
            Children.Add(_saveFavoriteButton, 7, 1);
            
            _addFavoriteButton = new SelmerelImageButton("ic_action_favorite_add3.png", false);
            _addFavoriteButton.Clicked += AddFavoriteHandler;
            Children.Add(_addFavoriteButton, 7, 1);
            
            var blackBox1 = new BoxView { BackgroundColor = Color.Black };
            Children.Add(blackBox1, 0, 0);
            Grid.SetColumnSpan(blackBox1, 8);
            
            var blackBox2 = new BoxView { BackgroundColor = Color.Black };
            Children.Add(blackBox2, 0, 2);
            Grid.SetColumnSpan(blackBox2, 8);

            // The overlay host is added to the editor rather than to this grid and stays hidden
            // until a non-wheel sheet is shown. InputTransparent with CascadeInputTransparent
            // false lets touches pass through the empty grid while its children still receive
            // them.
            _container = new Grid
            {
                IsVisible = false,
                InputTransparent = true,
                CascadeInputTransparent = false,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition {Height = GridLength.Star}
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = GridLength.Star}
                }
            };
            Editor.AddView(_container);

            _colorWheelContainer = new ContentView();
            Children.Add(_colorWheelContainer, 0, 3);
            Grid.SetColumnSpan(_colorWheelContainer, 8);
            
            // Set last, once both hosts and all action buttons exist, because the change handler
            // leads to ShowSheet, which uses them.
            _sheetSelector.Value = ColorSelectorSheet.ColorWheel;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Width and Height are negative until the first layout pass, so that case is skipped.
            // When the view is wider than tall, the current sheet is rebuilt so the overlay is
            // placed again.
            if (propertyName == WidthProperty.PropertyName)
            {
                if (Width < 0 || Height < 0)
                {
                    return;
                }

                if (Width > Height)
                {
                    ShowSheet(_sheetSelector.Value);
                }
            }
        }

        private void SheetSelectorValueChangedHandler(object sender, ValueChangedEventArgsT<ColorSelectorSheet> e)
        {
            ShowSheet(e.NewValue);
        }

        /// <summary>
        /// Asks the shown sheet to refresh from the holder's color; a sheet without
        /// IColorSelectorSheet only triggers a debugger break.
        /// </summary>
        public void UpdateCurrentColor()
        {
            if (CurrentSheet is IColorSelectorSheet selector)
            {
                selector.UpdateCurrentColor();
                return;
            }

            Debugger.Break();
        }

        /// <summary>
        /// The editor sheet has no radio button, so it is opened directly and the group's Value is
        /// left unchanged.
        /// </summary>
        private void EditFavoriteHandler()
        {
            ShowSheet(ColorSelectorSheet.FavoriteColorEditor);
        }

        /// <summary>
        /// Because this is async void, callers do not wait for it: the sheet is replaced at once,
        /// and only its placement happens after the awaits.
        /// </summary>
        private async void ShowSheet(ColorSelectorSheet sheet)
        {
            // Placement follows the group's current Value, not the sheet argument, so a sheet
            // opened without changing the group (such as the favorite editor) takes the placement
            // of whichever button is selected.
            var wheel = _sheetSelector.Value == ColorSelectorSheet.ColorWheel;
                
            // Runs before _sheet is cleared, because EndEditing checks CurrentSheet so that an
            // open favorite editor can finish.
            EndEditing();
            _colorWheelContainer.Content = null;
            _container.Children.Clear();
            _sheet = null;
            switch (sheet)
            {
                case ColorSelectorSheet.ColorWheel:
                    _sheet = new ColorWheelSheet(this);
                    break;
                    
                case ColorSelectorSheet.FavoritesList:
                    _sheet = new ColorFavoritesSheet(this);
                    break;
                   
                case ColorSelectorSheet.IndexColorsList:
                    _sheet = new ColorIndexSheet(this, _indexedColors);
                    break;
                    
                case ColorSelectorSheet.HSIEditor:
                    _sheet = new ColorHSISheet(this);
                    break;
                    
                case ColorSelectorSheet.FavoriteColorEditor:
                    _sheet = new FavoriteColorEditSheet(this);
                    break;
            }

            // Buttons are refreshed against the new sheet right away, before the delayed placement
            // below.
            UpdateButtons();

            // Waits briefly and then lets the holder scroll this selector into view, so the page
            // positions read below are taken after the scroll.
            await Task.Delay(50);
            await _holder.ScrollToColorSelector();
            Editor.SetScrollable(wheel);
            _container.IsVisible = !wheel;
            _colorWheelContainer.IsVisible = wheel;
            if (wheel)
            {
                _colorWheelContainer.Content = _sheet;
                return;
            }

            // The overlay lives in the editor's coordinates, so its offset is this view's page Y
            // minus the editor's page Y, pushed down by the strip height and spacing. For example,
            // with this view at 300 and the editor at 100, the overlay sits 200 plus those sizes
            // below the editor's top.
            var pageLocation = UIUtils.GetLocationOnPage(this);
            var editorPageY = UIUtils.GetLocationOnPage(Editor as View).Y;

            _container.TranslationX = 0;
            _container.TranslationY = pageLocation.Y - editorPageY + SelmerelSizes.StandardHeight + SelmerelSizes.Spacing;
            _container.Children.Add(_sheet, 0, 0);
        }

        /// <summary>
        /// Recomputes the action buttons from the kind of sheet shown and whether a favorite is
        /// selected. The sort button mirrors IsSorted as its selected state.
        /// </summary>
        private void UpdateButtons()
        {
            _sortFavoritesButton.IsVisible = false;
            if (_sheet is ISortableSheet sortable)
            {
                _sortFavoritesButton.IsVisible = true;
                _sortFavoritesButton.IsSelected = sortable.IsSorted;
            }

            _editFavoriteButton.IsVisible = false;
            _deleteFavoriteButton.IsVisible = false;
            if (_sheet is ColorFavoritesSheet && SelectedColor != null)
            {
                _editFavoriteButton.IsVisible = true;
                _deleteFavoriteButton.IsVisible = true;
            }

            _addFavoriteButton.IsVisible = _sheet is IColorSelectorSheet;
            _saveFavoriteButton.IsVisible = _sheet is IColorEditorSheet;
        }

        /// <summary>
        /// After sorting, the buttons are refreshed so the sort button's selected state follows
        /// IsSorted.
        /// </summary>
        private void SortFavoritesHandler()
        {
            if (!(CurrentSheet is ISortableSheet sortable))
            {
                Debugger.Break();
                return;
            }

            sortable.Sort();
            UpdateButtons();
        }

        private void AddFavoriteHandler()
        {
            // The name comes from the index sheet's last picked entry, which is null if none was
            // picked; other sheets pass an empty string.
            var name = "";
            if (CurrentSheet is ColorIndexSheet indexSheet)
            {
                name = indexSheet.LastSelectedColor?.Name;
            }
            
            // The new favorite becomes the selection, which shows edit and delete while the
            // favorites list is up.
            SelectedColor = DataService.Instance.CreateFavoriteColor(name, SelectedTrueColor);
            UpdateButtons();

            // Sheets that can refresh in place do so; otherwise the selector switches to the
            // favorites list, which goes through ShowSheet.
            if (CurrentSheet is IEditableSheet editable)
            {
                editable.Update();
                return;
            }

            _sheetSelector.Value = ColorSelectorSheet.FavoritesList;
        }

        /// <summary>
        /// Requires a selected favorite. After deletion the selection is cleared, so UpdateButtons
        /// hides edit and delete again.
        /// </summary>
        private void DeleteFavoriteHandler()
        {
            if (SelectedColor == null)
            {
                Debugger.Break();
                return;
            }
            
            DataService.Instance.DeleteFavoriteColor(SelectedColor);
            SelectedColor = null;
            
            if (CurrentSheet is IEditableSheet editable)
            {
                editable.Update();
            }

            UpdateButtons();
        }

        /// <summary>
        /// Saves through the editor sheet if one is shown, then returns to the favorites list
        /// directly without changing the radio group's value.
        /// </summary>
        private void SaveFavoriteHandler()
        {
            if (CurrentSheet is IColorEditorSheet editor)
            {
                editor.Save();
            }
            
            ShowSheet(ColorSelectorSheet.FavoritesList);
        }

        /// <summary>
        /// True between an allowed CanUpdateColor and the matching UpdateColor; the debugger breaks
        /// mark calls made out of that order.
        /// </summary>
        private bool _updatingColor;

        /// <summary>
        /// If the holder refuses the update, the shown sheet is reset to the holder's color and
        /// false is returned without setting the flag.
        /// </summary>
        public bool CanUpdateColor()
        {
            if (_updatingColor)
            {
                Debugger.Break();
            }
            
            var allowed = _holder.CanUpdateColor();
            if (!allowed)
            {
                UpdateCurrentColor();
                return allowed;
            }

            _updatingColor = true;
            return allowed;
        }

        /// <summary>
        /// The second half of the protocol: commits through the holder and clears the flag.
        /// </summary>
        public void UpdateColor()
        {
            if (!_updatingColor)
            {
                Debugger.Break();
            }
            
            _holder.UpdateColor();
            _updatingColor = false;
        }

        /// <summary>
        /// Copies the picked color's red, green and blue components into the holder's TrueColor,
        /// then commits and refreshes the buttons so edit and delete follow the new selection.
        /// </summary>
        public void SelectColor(IColor color)
        {
            SelectedColor = color;
            SelectedTrueColor.SetRGB(new [] {color.ColorData.color_r, color.ColorData.color_g, color.ColorData.color_b}, true);
            UpdateColor();
            UpdateButtons();
        }

        /// <summary>
        /// Only the favorite editor sheet has editing to end; other sheets are ignored.
        /// </summary>
        public void EndEditing()
        {
            if (CurrentSheet is FavoriteColorEditSheet editSheet)
            {
                editSheet.EndEditing();
            }
        }

        /// <summary>
        /// The overlay belongs to the editor rather than to this grid, so it is emptied and hidden
        /// here explicitly.
        /// </summary>
        public void WillDisappear()
        {
            _container.Children.Clear();
            _container.IsVisible = false;
        }

        /// <summary>
        /// Size changes are handed to the mixin that was created with this view as its client.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            _sizer.OnSizeAllocated();
        }

        /// <summary>
        /// Skipped while the view is detached. Otherwise the element recomputes its height and the
        /// overlay is sized to this view's width and to 5 units less than its height.
        /// </summary>
        void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height)
        {
            if (Parent == null)
            {
                return;
            }
            
            _element.UpdateHeight();
            _container.WidthRequest = Width;
            _container.HeightRequest = Height - 5;
        }

        double ISizeAllocatedMixinClient.Height => Height;
    }
}
