/*
 * Base tile: a clipped grid with a star row above a fixed-height title row, inset by the grid
 * spacing. Setting TileItem draws the item through RenderItem, or calls Reset when the item is
 * null.
 */
using Xamarin.Forms;

namespace JaldaLin {
  public abstract class TileView : Grid {
    private ITileItem _tileItem;

    public abstract bool AddMode { get; set; }

    protected TileView() {
      RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
      RowDefinitions.Add(new RowDefinition { Height = SelmerelSizes.TitleBoxSize });
      InputTransparent = false;
      Margin = SelmerelSizes.TileGridSpacing;
      IsClippedToBounds = true;
    }

    public abstract void RenderItem();

    public abstract void Reset();

    public ITileItem TileItem {
      get => _tileItem;
      // The setter redraws even when the same instance is set again, so RenderData skips identical
      // references itself.
      set {
        _tileItem = value;
        if (_tileItem == null) {
          Reset();
          return;
        }

        RenderItem();
      }
    }
  }
}
