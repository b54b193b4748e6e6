/*
 * Hosts the color picker panel for an editor cell. A header row holds four sheet buttons and up to
 * five action buttons, and the active sheet appears either inline in this grid (the color wheel)
 * or in an overlay grid that is added to the editor and positioned over this view. A radio group
 * picks the sheet, and its change handler calls ShowSheet, which builds a new sheet object,
 * toggles editor scrolling and refreshes the action buttons. Sheets change the color through
 * CanUpdateColor followed by UpdateColor, which bracket the holder's update and share the
 * _updatingColor flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
  public class ColorSelectorView : Grid, IColorSelector, ISizeAllocatedMixinClient
  {
    readonly IReadOnlyList<IndexedColorList> _indexedColors;
    /// <summary>
    /// Supplies the TrueColor being edited, decides whether an update may proceed, and scrolls the
    /// editor to this view.
    /// </summary>
    readonly IColorHolder _holder;

    readonly SelmerelImageButton _deleteFavoriteButton;
    readonly SelmerelImageButton _editFavoriteButton;
    readonly SelmerelImageButton _sortFavoritesButton;
    readonly SelmerelImageButton _saveFavoriteButton;
    readonly SelmerelImageButton _addFavoriteButton;
    readonly ContentView _colorWheelContainer;

    /// <summary>
    /// Overlay grid added to the editor rather than to this view, so non-wheel sheets can be laid
    /// over it; its row 2 holds the sheet.
    /// </summary>
    Grid _container;
    /// <summary>
    /// When true, the next ShowSheet skips the scroll-and-show step once and then clears the flag,
    /// so later sheet changes scroll normally.
    /// </summary>
    bool _supressScrollingOnce;
    RadioGroup<ColorSelectorSheet, SelmerelImageButton> _sheetSelector;
    View _sheet;
    /// <summary>
    /// Editor's screen Y, taken once in the constructor; subtracting it turns this view's screen Y
    /// into an offset inside the editor.
    /// </summary>
    double _editorY;
    readonly ColorSelectorElement _element;
    readonly SizeAllocatedMixin _sizer;
    /// <summary>
    /// Set by a successful CanUpdateColor and cleared by UpdateColor, so each update must be a
    /// matched pair of those two calls.
    /// </summary>
    bool _updatingColor;

    public IEditor Editor { get; }

    public IColor SelectedColor { get; set; }
    public TrueColor SelectedTrueColor => _holder.SelectedColor;

    /// <summary>
    /// The sheet on screen: the overlay's first child while the overlay is visible, otherwise the
    /// inline wheel container's content.
    /// </summary>
    View CurrentSheet => _container.IsVisible
      ? _container.Children.First()
      : _colorWheelContainer.Content;

    public ColorSelectorView(ColorSelectorElement element, IColorHolder colorHolder, IEditor editor,
      IReadOnlyList<IndexedColorList> indexedColors, bool supressScrollingOnce = false)
    {
      _sizer = new SizeAllocatedMixin(this, 20);

      _element = element;
      Editor = editor;
      _supressScrollingOnce = supressScrollingOnce;


      _indexedColors = indexedColors;
      _holder = colorHolder;

      BackgroundColor = App.Colors.DarkGrayColor;
      RowSpacing = 0;
      ColumnSpacing = 0;
      Margin = new Thickness(0, 0, 0, 5);


      // Header, 5-unit separator line, then the sheet area; the header height is reset to
      // App.Sizes.Header at the end of the constructor.
      RowDefinitions.Add(new RowDefinition { Height = 40 });
      RowDefinitions.Add(new RowDefinition { Height = 5 });
      RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

      // The same 2-star definition is added seven times, plus one 1-star gap before the action
      // buttons; with 15 stars in total and no spacing, a width of 300 gives 40 per button column
      // and 20 for the gap.
      var c = new ColumnDefinition {Width = new GridLength(2, GridUnitType.Star)};
      ColumnDefinitions.Add(c);
      ColumnDefinitions.Add(c);
      ColumnDefinitions.Add(c);
      ColumnDefinitions.Add(c);
      ColumnDefinitions.Add(new ColumnDefinition{Width = GridLength.Star});
      ColumnDefinitions.Add(c);
      ColumnDefinitions.Add(c);
      ColumnDefinitions.Add(c);

      var colorWheelButton = new SelmerelImageButton("ic_action_colorwheel.png");
      var favoritesButton = new SelmerelImageButton("ic_action_favorite2.png");
      var indexColorButton = new SelmerelImageButton("ic_action_indexcolors.png");
      var hsiButton = new SelmerelImageButton("ic_action_hsi.png");
      Children.Add(colorWheelButton);
      Children.Add(favoritesButton,1,0);
      Children.Add(indexColorButton,2,0);
      Children.Add(hsiButton,3,0);

      _sheetSelector = new RadioGroup<ColorSelectorSheet, SelmerelImageButton>
      {
        Buttons = new Dictionary<ColorSelectorSheet, SelmerelImageButton>
        {
          { ColorSelectorSheet.ColorWheel, colorWheelButton },
          { ColorSelectorSheet.FavoritesList, favoritesButton },
          { ColorSelectorSheet.IndexColorsList, indexColorButton },
          { ColorSelectorSheet.HSIEditor, hsiButton },
        },
      };
      _sheetSelector.ValueChanged += SheetSelectorValueChangedHandler;

      _deleteFavoriteButton = new SelmerelImageButton("ic_action_discard.png");
      _deleteFavoriteButton.Clicked += DeleteFavoriteHandler;
      Children.Add(_deleteFavoriteButton, 5, 0);

      _editFavoriteButton = new SelmerelImageButton("ic_action_edit.png");
      _editFavoriteButton.Clicked += EditFavoriteHandler;
      Children.Add(_editFavoriteButton, 6, 0);

      _sortFavoritesButton = new SelmerelImageButton("ic_action_sort_by_size.png");
      _sortFavoritesButton.Clicked += SortFavoritesHandler;
      // Shares column 6 with the edit button, and UpdateButtons sets which of the two is visible.
      Children.Add(_sortFavoritesButton, 6, 0);

      _saveFavoriteButton = new SelmerelImageButton("ic_action_save.png");
      _saveFavoriteButton.Clicked += SaveFavoriteHandler;
      Children.Add(_saveFavoriteButton, 7, 0);

      _addFavoriteButton = new SelmerelImageButton("ic_action_favorite_add3.png");
      _addFavoriteButton.Clicked += AddFavoriteHandler;
      // Shares column 7 with the save button; which one shows depends on the sheet type, checked
      // in UpdateButtons.
      Children.Add(_addFavoriteButton, 7, 0);

      var blackLine = new BoxView {BackgroundColor = Color.Black};
      Children.Add(blackLine, 0, 1);
      Grid.SetColumnSpan(blackLine, 8);

      // The grid ignores touches itself but, because the transparency does not cascade, its child
      // sheet still receives them.
      _container = new Grid
      {
        IsVisible = false,
        InputTransparent = true,
        CascadeInputTransparent = false,
        VerticalOptions = LayoutOptions.Start,
        HorizontalOptions = LayoutOptions.Start,
        RowDefinitions = new RowDefinitionCollection
        {
          new RowDefinition {Height = App.Sizes.Header},
          new RowDefinition {Height = 5},
          new RowDefinition {Height = GridLength.Star},
        },
      };
      Editor.AddView(_container);
      

      _colorWheelContainer = new ContentView();
      Children.Add(_colorWheelContainer, 0, 2);
      Grid.SetColumnSpan(_colorWheelContainer, 8);

      // Assigning the value raises ValueChanged, so the constructor shows the wheel sheet through
      // ShowSheet.
      _sheetSelector.Value = ColorSelectorSheet.ColorWheel;

      RowDefinitions[0].Height = App.Sizes.Header;
      _editorY = ((Editor as View).GetScreenCoordinates().Item2);
    }

    private void SheetSelectorValueChangedHandler(object sender, ValueChangedEventArgsT<ColorSelectorSheet> e)
    {
      ShowSheet(e.NewValue);
    }

    public void UpdateCurrentColor()
    {
      var color = CurrentSheet as IColorSelectorSheet;
      if (color == null)
        Debugger.Break();
      color?.UpdateCurrentColor();
    }

    void EditFavoriteHandler()
    {
      ShowSheet(ColorSelectorSheet.FavoriteColorEditor);
    }

    void ShowSheet(ColorSelectorSheet sheet)
    {
      // The scroll callback reads _sheet and _sheetSelector.Value when it runs, so it shows
      // whatever sheet is current at that moment, not necessarily the one passed in.
      if (!_supressScrollingOnce)
      {
        _holder.ScrollToColorSelector(async () =>
        {
          if (_sheetSelector.Value == ColorSelectorSheet.ColorWheel)
          {
            return;
          }

          await Task.Delay(50);

          // Waits 50 ms, then converts this view's screen position into editor coordinates so the
          // overlay lines up over this panel.
          var (x, y) = this.GetScreenCoordinates();
          y -= _editorY;

          _container.TranslationX = x;
          _container.TranslationY = y;
          _container.IsVisible = true;
          _container.Children.Clear();
          _container.Children.Add(_sheet,0,2);
        });
      }
      else
        _supressScrollingOnce = false;

      // Runs before the switch so a favorite being edited in the currently shown sheet is finished
      // before a new sheet replaces it.
      EndEditing();

      switch (sheet)
      {
        // The wheel keeps editor scrolling on, while every overlay sheet turns it off.
        case ColorSelectorSheet.ColorWheel:
          Editor.ScrollEnabled = true;
          _sheet = new ColorWheelSheet(this);
          break;
        case ColorSelectorSheet.FavoritesList:
          Editor.ScrollEnabled = false;
          _sheet = new ColorFavoritesSheet(this);
          break;
        case ColorSelectorSheet.IndexColorsList:
          Editor.ScrollEnabled = false;
          _sheet = new ColorIndexSheet(this, _indexedColors);
          break;
        case ColorSelectorSheet.HSIEditor:
          Editor.ScrollEnabled = false;
          _sheet = new ColorHSISheet(this);
          break;
        case ColorSelectorSheet.FavoriteColorEditor:
          Editor.ScrollEnabled = false;
          _sheet = new FavoriteColorEditSheet(this);
          break;
      }

      // Tests the radio value rather than the sheet argument, so the favorite editor and a save
      // returning to the list use the overlay path whenever the selected button is not the wheel.
      if (_sheetSelector.Value == ColorSelectorSheet.ColorWheel)
      {
        _container.IsVisible = false;

        _colorWheelContainer.IsVisible = true;
        _colorWheelContainer.Content = _sheet;
      }
      else
      {
        _colorWheelContainer.IsVisible = false;
      }

      UpdateButtons();
    }

    void UpdateButtons()
    {
      _sortFavoritesButton.IsVisible = false;
      if (_sheet is ISortableSheet s)
      {
        _sortFavoritesButton.IsVisible = true;
        _sortFavoritesButton.IsSelected = s.IsSorted;
      }

      _editFavoriteButton.IsVisible = false;
      _deleteFavoriteButton.IsVisible = false;
      // Edit and delete act on SelectedColor, so they are shown only on the favorites list and
      // only once a favorite is selected.
      if (_sheet is ColorFavoritesSheet && SelectedColor != null)
      {
        _editFavoriteButton.IsVisible = true;
        _deleteFavoriteButton.IsVisible = true;
      }

      _addFavoriteButton.IsVisible = _sheet is IColorSelectorSheet;

      _saveFavoriteButton.IsVisible = _sheet is IColorEditorSheet;
    }

    void SortFavoritesHandler()
    {
      var s = CurrentSheet as ISortableSheet;
      if (s == null)
      {
        Debugger.Break();
        return;
      }
      s.Sort();
      UpdateButtons();
    }

    void AddFavoriteHandler()
    {
      var name = "";
      // Only the index sheet supplies a name, taken from its last picked color; other sheets pass
      // an empty name, and the index sheet passes null when nothing was picked.
      if (CurrentSheet is ColorIndexSheet indexSheet)
        name = indexSheet.LastSelectedColor?.Name;
      SelectedColor = DataService.Instance.CreateFavoriteColor(name, SelectedTrueColor);
      UpdateButtons();
      // Editable sheets refresh in place; otherwise the selector moves to the favorites list, and
      // its change handler then shows that sheet.
      if (CurrentSheet is IEditableSheet sh)
        sh.Update();
      else
        _sheetSelector.Value = ColorSelectorSheet.FavoritesList;
    }

    void DeleteFavoriteHandler()
    {
      if (SelectedColor == null)
      {
        Debugger.Break();
        return;
      }

      DataService.Instance.DeleteFavoriteColor(SelectedColor);
      // Clearing the selection hides the edit and delete buttons on the following UpdateButtons.
      SelectedColor = null;
      if (CurrentSheet is IEditableSheet sh)
        sh.Update();
      UpdateButtons();
    }

    void SaveFavoriteHandler()
    {
      var fes = CurrentSheet as IColorEditorSheet;
      fes?.Save();

      // Returns to the list by calling ShowSheet directly, so the radio value stays as it was.
      ShowSheet(ColorSelectorSheet.FavoritesList);
    }

    public bool CanUpdateColor()
    {
      if (_updatingColor)
        Debugger.Break();
      // If the holder refuses, the current sheet is reset to the holder's color and the flag is
      // left unset.
      var canUpdate = _holder.CanUpdateColor();

      if (!canUpdate)
      {
        UpdateCurrentColor();
        return canUpdate;
      }

      _updatingColor = true;
      return canUpdate;
    }

    public void UpdateColor()
    {
      if (!_updatingColor)
        Debugger.Break();
      _holder.UpdateColor();
      _updatingColor = false;
    }

    public void SelectColor(IColor color)
    {
      SelectedColor = color;
      // Copies the stored RGB channels into the holder's color, then commits it through
      // UpdateColor.
      SelectedTrueColor.SetRGB(new []{color.ColorData.color_r, color.ColorData.color_g, color.ColorData.color_b}, true);
      UpdateColor();

      UpdateButtons();
    }

    public void EndEditing()
    {
      var sh = CurrentSheet as FavoriteColorEditSheet;
      sh?.EndEditing();
    }

    public void WillDisappear()
    {
      // Removes the overlay sheet, since the overlay lives in the editor and would otherwise
      // remain visible after this view goes away.
      _container.Children.Clear();
      _container.IsVisible = false;
    }

    protected override void OnSizeAllocated(double width, double height)
    {
      base.OnSizeAllocated(width, height);
      _sizer.OnSizeAllocated();
    }

    void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height)
    {
      // Skipped while detached; otherwise the element recomputes its height and the overlay is
      // resized to this view, 5 units shorter.
      if (Parent == null)
        return;
      _element.UpdateHeight();
      _container.WidthRequest = Width;
      _container.HeightRequest = Height - 5;
    }

    double ISizeAllocatedMixinClient.Height => Height;
  }
}
