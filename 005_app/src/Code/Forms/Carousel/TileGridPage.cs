/*
 * Lays out a fixed number of tile views in square cells centred between two padding columns, with
 * an optional header row across the top. InitLayout must run first: it builds the row and column
 * definitions and creates one TView per cell, in cell order. RenderData then binds items to tiles
 * by PagePosition. OnSizeAllocated forwards to the SizeAllocatedMixin, and the
 * ISizeAllocatedMixinClient callback recomputes TileSize and PaddingColumnWidth and calls
 * UpdateGridLayout. The hit-test and position helpers rely on those same two values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin {
  public class TileGridPage<TItem, TView> : BaseCarouselPage<IEnumerable<TItem>>, ISizeAllocatedMixinClient
    where TItem : ITileItem
    where TView : TileView, new() {
    private readonly SizeAllocatedMixin _sizer;

    protected GridConfiguration _gridConfiguration;
    protected View _headerView;

    public virtual bool HasHeader { get; protected set; }

    public List<TView> TileViews { get; set; }

    public double TileSize { get; private set; }

    public double PaddingColumnWidth { get; private set; }

    protected bool IsLandscape => Width > Height;

    /// <summary>
    /// Zero when there is no header view, so the tile maths then uses the full height.
    /// </summary>
    protected double HeaderHeight => _headerView?.Height ?? 0;

    public TileGridPage() {
      _sizer = new SizeAllocatedMixin(this, 20);
      TileViews = new List<TView>();
      RowSpacing = 0;
      ColumnSpacing = 0;
    }

    /// <summary>
    /// Builds two padding columns plus max(Rows, Columns) more, and one Auto header row plus the
    /// same number of rows. For 3 rows and 4 columns that gives 6 columns and 5 rows.
    /// UpdateGridLayout later gives the sizes and zeroes the columns that are not used.
    /// </summary>
    public void InitLayout(GridConfiguration gridConfiguration) {
      _gridConfiguration = gridConfiguration;
      var layoutItemsAmount = Math.Max(_gridConfiguration.Rows, _gridConfiguration.Columns);
      ColumnDefinitions = new ColumnDefinitionCollection {
        new ColumnDefinition(),
        new ColumnDefinition()
      };

      RowDefinitions = new RowDefinitionCollection {
        new RowDefinition {
          Height = GridLength.Auto
        }
      };

      for (var i = 0; i < layoutItemsAmount; i++) {
        ColumnDefinitions.Add(new ColumnDefinition());
        RowDefinitions.Add(new RowDefinition());
      }

      // Tiles are added with no row or column set, and UpdateGridLayout places them. Because of
      // this, the index in TileViews equals the page position.
      for (var i = 0; i < _gridConfiguration.CellsCount; i++) {
        var tileView = new TView();
        TileViews.Add(tileView);
        Children.Add(tileView);
      }

      // HasHeader must be set before this call, and a subclass that sets it must override
      // GetHeaderView, because the base version throws.
      if (HasHeader) {
        _headerView = GetHeaderView();
        this.Children_Add(_headerView, 0, 0);
        Grid.SetColumnSpan(_headerView, ColumnDefinitions.Count);
      }
    }

    protected virtual View GetHeaderView() {
      throw new NotImplementedException("GetHeaderView method is not implemented.");
    }

    /// <summary>
    /// For each cell i, the item whose PagePosition is i goes to TileViews[i]. Because the method
    /// is async void, the caller gets control back at the first delay, before later tiles are
    /// updated.
    /// </summary>
    public override async void RenderData(IEnumerable<TItem> data, int index, bool isArrange = false) {
      for (var i = 0; i < _gridConfiguration.CellsCount; i++) {
        var item = data.FirstOrDefault(x => x.PagePosition == i);
        // An empty cell gets a null item, which resets the tile, and it stays visible only in
        // AddMode.
        if (item == null) {
          TileViews[i].IsVisible = TileViews[i].AddMode;
          TileViews[i].TileItem = null;
          continue;
        }

        // The same instance is already bound, so the tile is not re-rendered.
        if (ReferenceEquals(TileViews[i].TileItem, item))
          continue;

        TileViews[i].TileItem = item;

        // While arranging, each tile that becomes visible waits 20 ms first, so hidden tiles
        // appear one after another.
        if (isArrange && !TileViews[i].IsVisible) {
          await Task.Delay(20);
        }

        TileViews[i].IsVisible = true;
      }
    }

    /// <summary>
    /// Uses strict bounds, so a point exactly on a tile edge matches no tile, and the method
    /// returns null.
    /// </summary>
    public TView GetTileByLocation(Point point) {
      return (from t in TileViews
              where t.X < point.X && t.X + t.Width > point.X && t.Y < point.Y && t.Y + t.Height > point.Y
              select t).FirstOrDefault();
    }

    /// <summary>
    /// With Columns 4, position 6 gives row 1 and column 2. Then x = PaddingColumnWidth +
    /// 2*TileSize + spacing, and y = TileSize + spacing + HeaderHeight. The spacing matches the
    /// tile Margin.
    /// </summary>
    public Point GetTileLocation(int position) {
      var row = position / _gridConfiguration.Columns;
      var column = position - row * _gridConfiguration.Columns;

      var x = PaddingColumnWidth + (column * TileSize) + SelmerelSizes.TileGridSpacing;
      var y = (row * TileSize) + SelmerelSizes.TileGridSpacing + HeaderHeight;

      return new Point(x, y);
    }

    public TView GetTileByPagePosition(int pagePosition) {
      return TileViews.ElementAt(pagePosition);
    }

    /// <summary>
    /// Turns a touch point into a page position after removing the left padding.
    /// </summary>
    public int GetArrangePosition(Point point, bool end) {
      point.X = point.X - PaddingColumnWidth;
      // For a drop, Y is clamped between the middle of the first row and the middle of the last
      // row. With TileSize 100 and 3 rows, Y = 400 becomes 250, which is row 2.
      if (end) {
        point.Y = Math.Max(point.Y, TileSize * .5);
        point.Y = Math.Min(point.Y, TileSize * (.5 + _gridConfiguration.Rows - 1));
      }

      var c = (int)(point.X / TileSize);

      return (int)(point.Y / TileSize) * _gridConfiguration.Columns + c;
    }

    /// <summary>
    /// Tiles without an item are skipped by the pattern match. Each selected item is cleared and
    /// redrawn.
    /// </summary>
    public void DeselectAllTiles() {
      var ts = TileViews.Where(x => x.TileItem is { IsSelected: true });

      foreach (var t in ts) {
        t.TileItem.IsSelected = false;
        t.RenderItem();
      }
    }

    protected override void OnSizeAllocated(double width, double height) {
      base.OnSizeAllocated(width, height);

      _sizer.OnSizeAllocated();
    }

    /// <summary>
    /// A page sitting off screen to the left or right is moved to a full Width away, so that after
    /// a resize it stays exactly one page aside.
    /// </summary>
    private void UpdateGridLayout() {
      if (TranslationX < 0)
        TranslationX = -Width;

      if (TranslationX > 0)
        TranslationX = Width;

      var layoutItemAmount = Math.Max(_gridConfiguration.Columns, _gridConfiguration.Rows) + 3; // + 1 for padding lines, + 2 to avoid last row's painting bug

      for (var i = 0; i < layoutItemAmount; i++) {
        var rowDefinition = RowDefinitions.ElementAtOrDefault(i + 1);
        var columnDefinition = ColumnDefinitions.ElementAtOrDefault(i);

        // Columns 1..Columns get TileSize and the other defined columns get 0. Column 0 and the
        // last column are set to the padding width after the loop.
        if (i > 0 && i < _gridConfiguration.Columns + 1)
          ColumnDefinitions[i].Width = TileSize;
        else if (columnDefinition != null)
          columnDefinition.Width = 0;

        // Row 0 is the Auto header row and keeps its height.
        if (i == 0)
          continue;

        if (i < _gridConfiguration.Rows + 1)
          RowDefinitions[i].Height = TileSize;
        else if (rowDefinition != null)
          rowDefinition.Height = 0;
      }

      ColumnDefinitions[0].Width = PaddingColumnWidth;
      ColumnDefinitions[ColumnDefinitions.Count - 1].Width = PaddingColumnWidth;

      // Tile i goes to row i/Columns+1 and column i%Columns+1, which skips the header row and the
      // left padding column. With Columns 4, tile 5 lands at row 2, column 2.
      for (var i = 0; i < _gridConfiguration.CellsCount; i++) {
        var view = TileViews[i];

        var c = (i % _gridConfiguration.Columns) + 1;
        var r = (i / _gridConfiguration.Columns) + 1;

        Grid.SetRow(view, r);
        Grid.SetColumn(view, c);
      }
    }

    public TView GetTileView(TItem item) {
      if (item == null)
        return null;

      return TileViews.FirstOrDefault(x => ReferenceEquals(x.TileItem, item));
    }

    /// <summary>
    /// The tile size is the smaller of the width share and the height share (minus vertical padding
    /// and header), so the square tiles fit both ways. At 1000x600 with a 4x3 grid: min(250, 200) =
    /// 200, and the padding is (1000 - 800)/2 = 100 on each side.
    /// </summary>
    void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height) {
      _gridConfiguration.Landscape = IsLandscape;
      var tileWidth = Width / _gridConfiguration.Columns;
      var tileHeight = (Height - Padding.Top - Padding.Bottom - HeaderHeight) / _gridConfiguration.Rows;
      var tileSize = tileWidth < tileHeight ? tileWidth : tileHeight;

      // The layout is rebuilt only for a positive size whose tile size changed. A negative result
      // is clamped to 0.
      if (width > 0 && height > 0 && TileSize != tileSize) {
        TileSize = tileSize < 0 ? 0 : tileSize;
        PaddingColumnWidth = (Width - _gridConfiguration.Columns * TileSize) / 2;
        UpdateGridLayout();
      }
    }

    double ISizeAllocatedMixinClient.Height => Height;
  }
}
