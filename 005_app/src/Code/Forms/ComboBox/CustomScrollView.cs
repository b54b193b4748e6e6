/*
 * ScrollView that can be locked. Setting Scrollable to false records the current offset and time.
 * After that, any Scrolled event that changes Y is snapped back to the stored offset. Even once it
 * is set to true again, snapping continues for one second after the last lock.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin {
  public class CustomScrollView : ScrollView {
    private bool _scrollable;
    private double _scrollX;
    private double _scrollY;
    private long _timestamp;

    public CustomScrollView() {
      Scrollable = true;
      Scrolled += OnScrolled;
    }

    private void OnScrolled(object sender, ScrolledEventArgs e) {
      // The unchecked unsigned difference gives the elapsed milliseconds correctly even when
      // TickCount wraps around.
      var delta = unchecked((uint)(Environment.TickCount - (int)_timestamp));

      if (_scrollable && delta > 1000) return;

      if (Math.Abs(e.ScrollY - _scrollY) < 0.01) return;
      ScrollToAsync(_scrollX, _scrollY, false);
    }

    public bool Scrollable {
      get => _scrollable;
      set {
        _scrollable = value;
        if (_scrollable) return;

        _scrollX = ScrollX;
        _scrollY = ScrollY;
        _timestamp = Environment.TickCount;
      }
    }
  }
}
