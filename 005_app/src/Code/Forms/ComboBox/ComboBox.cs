/*
 * Non-generic combo box base that lets the overlay find the hosting ContentPage and forward
 * touches to it. GetParentElement checks the view itself and then walks up Parent links
 * recursively. It returns the nearest match, or null at the root.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace JaldaLin {
  public abstract class ComboBox : ContentView {
    protected ComboBox() { }

    public ContentPage GetParentPage() {
      return GetParentElement<ContentPage>(this);
    }

    private TElement GetParentElement<TElement>(Element view) where TElement : Element {
      if (view == null) return null;
      var page = view as TElement ?? GetParentElement<TElement>(view.Parent);
      return page;
    }

    public virtual void ItemsTouchHandler(object sender, TouchActionEventArgs args) { }

    public virtual void BackgroundTouchHandler() { }
  }
}
