using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin {
  /// <summary>
  /// Drop-down shown on the parent page of the combo box: a page-level background that catches
  /// outside taps, and a container that clips a scrollable list. The combo box must sit inside a
  /// ContentPage, because Show uses that page without a null check.
  /// </summary>
  public class ComboBoxOverlay : Grid {
    private readonly ComboBox _comboBox;
    private StackLayout _stack;
    private CustomScrollView _stackScroll;
    private BoxView _background;
    private Grid _container;
    
    public ComboBoxOverlay(ComboBox comboBox) {
      _comboBox = comboBox;
    }

    public async Task Show(IEnumerable<View> views) {
      var page = _comboBox.GetParentPage();
      var pageHeight = page.Height;
      var locationOnPage = UIUtils.GetLocationOnPage(_comboBox);
      
      var topHeight = locationOnPage.Y;
      var bottomHeight = pageHeight - locationOnPage.Y;
      // The list opens on whichever side of the combo box has more room.
      var showOnBottom = bottomHeight > topHeight;

      _stack = new StackLayout {
        Spacing = SelmerelSizes.EffectRendererBorder,
        BackgroundColor = SelmerelColors.ComboBoxSeparatorColor,
        Orientation = StackOrientation.Vertical,
      };
      
      _container = new Grid {
        HorizontalOptions = LayoutOptions.Start,
        VerticalOptions = LayoutOptions.Start,
        IsVisible = false
      };
      
      // A dark backdrop that extends 4 units past the container on each side.
      var opaque = new BoxView {
        BackgroundColor = SelmerelColors.Black.MultiplyAlpha(0.7),
        Margin = -4
      };
      _container.Children_Add(opaque, 0, 0);

      _stackScroll = new CustomScrollView {
        AutomationId = "combobox_scroll",
        HorizontalOptions = LayoutOptions.Start,
        VerticalOptions = LayoutOptions.Start,
        VerticalScrollBarVisibility = ScrollBarVisibility.Never
      };
      
      var backgroundTapGestureRecognizer = new TapGestureRecognizer();
      backgroundTapGestureRecognizer.Tapped += (_ , _) => {
        _comboBox.BackgroundTouchHandler();
      };
      _background = new BoxView();
      _background.GestureRecognizers.Add(backgroundTapGestureRecognizer);

      //stack layout is filled with combobox item views (contains text label)
      foreach (var v in views) {
        _stack.Children.Add(v);
      }

      //and we set giant height of entire stack. Height of one such element is the height of combobox + 1 (for the item separator)
      var itemHeight = _comboBox.Height;
      // Example: 3 items of height 40 give 3 * 41 - 1 = 122, because the last item has no
      // separator below it.
      _stack.HeightRequest = ((_stack.Children.Count) * (itemHeight + 1)) - 1;

      _stackScroll.Content = _stack;
      _container.TranslationX = locationOnPage.X;

      _container.Children_Add(_stackScroll, 0, 0);

      //we start adding views to content page
      //background first
      page.AddView(_background);
      //and container with stack. Container allows to clip the stack with scroll view and control its transformations without affecting acreen background
      page.AddView(_container);
      (page.Content as Layout)?.RaiseChild(_container);

      //everything is added and prepared to show, but we also need to change position and size of the stack, to show currently selected part if it exceeds
      //one page (in which case scroll bar must appear)
      double clippedHeight;

      //we need scroll bar for objects which are too long to fit the page
      if (showOnBottom) {
        //in case we show bellow the button, we simply scroll to the top
        _stackScroll.ScrollToAsync(0, 0, false);
        // The space below the combo box, minus one extra item height. Example: page 800, Y 500,
        // item 40 gives 220.
        clippedHeight = pageHeight - locationOnPage.Y - 2 * itemHeight;
        _stackScroll.HeightRequest = Math.Min(clippedHeight, _stack.HeightRequest);
        //and we attach it bellow combobox
        _container.TranslationY = locationOnPage.Y + itemHeight;
      } else {
        //here we need to shift the stack to the top of combobox element and apply scroll to its bottom
        _stackScroll.ScrollToAsync(_stack.Children.Last(), ScrollToPosition.End, false);
        clippedHeight = locationOnPage.Y;
        _stackScroll.HeightRequest = Math.Min(clippedHeight, _stack.HeightRequest); //we cannot cover page
        // The container's bottom edge lines up with the top of the combo box.
        _container.TranslationY = locationOnPage.Y - _stackScroll.HeightRequest; //and we attach it upon combobox
      }

      // Scrolling is locked when the whole list fits in the clipped height.
      _stackScroll.Scrollable = _stack.HeightRequest > clippedHeight;
      
      
      //container is resized to fit the combobox - becuase both have same sizes, but the container is clipping the stack
      _container.WidthRequest = _comboBox.Width;
      _container.HeightRequest = _stackScroll.HeightRequest;

      //and we set the visibility of viebles
      _container.IsVisible = true;
      this.RaiseChild(_stackScroll);
      _background.BackgroundColor = Color.FromUint(0xa);
    }

    public void Hide() {
      _background.IsVisible = false;
      _container.IsVisible = false;
      UIUtils.RemoveFromParent(_background);
      UIUtils.RemoveFromParent(_container);
    }
  }
}
