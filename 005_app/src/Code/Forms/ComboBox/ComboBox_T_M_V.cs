/*
 * Generic combo box that shows the selected entry in one view and, on tap, opens a ComboBoxOverlay
 * with a newly built view for each selectable key of Data. Data maps keys to view models, and
 * Value picks the key whose model the subclass draws through UpdateView. Picking an item runs
 * ChangeValue, which ValueChanging can cancel, sets _valueChanged and hides the overlay, and Hide
 * may then raise ValueChanged. The first key of Data becomes NoSelectableValue and is left out of
 * the list. The size-allocation callback closes an open list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace JaldaLin {
  public abstract class ComboBox<TValue, TViewModel, TView> : ComboBox, ISizeAllocatedMixinClient
    where TValue : IComparable where TView : View {
    private ComboBoxOverlay _overlay;
    private readonly SizeAllocatedMixin _sizer;
    private readonly TView _currentView;
    /// <summary>
    /// Maps each item view in the open list back to its key. It exists only while the list is shown
    /// and is null otherwise.
    /// </summary>
    private Dictionary<TView, TValue> _views;
    private TViewModel _selectedItem;
    private Dictionary<TValue, TViewModel> _data;
    /// <summary>
    /// Set when an item is picked while the list is open. It blocks outside Value sets until Hide,
    /// and Hide uses it to decide whether to raise ValueChanged.
    /// </summary>
    private bool _valueChanged;
    private TValue _value;
    
    private Color _color = SelmerelColors.Transparent;

    public event EventHandler<ValueChangingEventArgs> ValueChanging;
    public event Action ValueChanged;

    protected ComboBox() {
      _sizer = new SizeAllocatedMixin(this, 20);
      HeightRequest = SelmerelSizes.StandardHeight;

      Color = SelmerelColors.GrayColor;
      AccentColor = SelmerelColors.AccentColor;
      BackgroundColor = Color;
      IsClippedToBounds = false;

      var tapGestureRecognizer = new TapGestureRecognizer();
      GestureRecognizers.Add(tapGestureRecognizer);
      tapGestureRecognizer.Tapped += ComboBoxTappedHandler;

      _currentView = GetView();
      _currentView.InputTransparent = true;
      _currentView.BackgroundColor = Color;
      Content = _currentView;
    }

    protected abstract TView GetView();
    
    protected abstract void UpdateView(TView view, TViewModel viewModel);

    private bool Shown => _overlay != null;

    protected Color Color {
      get => _color;
      set {
        _color = value;
        if (_currentView != null)
          _currentView.BackgroundColor = value;
      }
    }

    public Color AccentColor { get; set; }

    public Dictionary<TValue, TViewModel> Data {
      get => _data;
      set {
        if (value == null) {
          System.Diagnostics.Debugger.Break();
          throw new Exception("value can not be null");
        }

        if (value.Count == 0) {
          System.Diagnostics.Debugger.Break();
          throw new Exception("value can not be empty");
        }

        var oldData = Data != null;
        object oldValue = null;
        if (oldData) {
          // Except compares key/value pairs, so a dictionary with identical contents returns
          // early, leaving Value and the view untouched.
          var noChange = !Data.Except(value).Any() && !value.Except(Data).Any();
          if (noChange)
            return;
          oldValue = Value;
        }

        _data = value;
        // Set again on every assignment, which overrides any earlier NoSelectableValue with the
        // first key enumerated.
        NoSelectableValue = _data.Keys.First();
        var hasSelected = _data.Keys.Any(IsSelectable);
        // Keeps the old value if it is still a key. Otherwise Value moves to the first selectable
        // key: for old value 3 and new keys {0,1,2}, Value becomes 1. If no key is selectable,
        // Value is left as it was.
        if (oldData && oldValue is TValue val && Data.ContainsKey(val)) {
          Value = val;
        } else if (hasSelected) {
          Value = _data.Keys.First(IsSelectable);
        }

        // Forced, so the view is redrawn even when the selected model compares equal.
        UpdateCurrentView(true);
      }
    }

    public TValue NoSelectableValue { get; set; }
    public TValue AlwaysSelectableValue { get; set; }

    public virtual TValue Value {
      get => _value;
      set {
        // While the list is open and an item has already been picked, outside sets are ignored, so
        // the pick holds until Hide.
        if (Shown && _valueChanged)
          return;
        SetValue(value);
      }
    }

    /// <summary>
    /// A key not in Data falls back to the first key, which is also NoSelectableValue.
    /// </summary>
    private void SetValue(TValue value) {
      if (Data == null) {
        System.Diagnostics.Debugger.Break();
        throw new Exception("Data can not be null");
      }

      if (Data.ContainsKey(value)) {
        _value = value;
      } else {
        _value = Data.Keys.First();
      }

      UpdateCurrentView(false);
    }

    /// <summary>
    /// A handler that sets Cancel leaves Value and _valueChanged unchanged, although
    /// ItemTappedHandler still closes the list.
    /// </summary>
    private void ChangeValue(TView view) {
      if (ValueChanging != null) {
        var args = new ValueChangingEventArgs();
        ValueChanging(this, args);
        if (args.Cancel) return;
      }
      
      var newValue = _views[view];
      SetValue(newValue);
      _valueChanged = true;
    }

    /// <summary>
    /// Redraws only when the key's model differs by Equals from the one last drawn, unless the
    /// redraw is forced.
    /// </summary>
    private void UpdateCurrentView(bool forceUpdate = false) {
      if (!Data.ContainsKey(_value))
        return;

      var newSelectedText = Data[_value];
      if (newSelectedText.Equals(_selectedItem) && !forceUpdate)
        return;

      _selectedItem = newSelectedText;
      UpdateView(_currentView, _selectedItem);
    }

    private void Show() {
      if (Data == null) {
        System.Diagnostics.Debugger.Break();
        return;
      }

      if (Shown) {
        System.Diagnostics.Debugger.Break();
        return;
      }

      _overlay = new ComboBoxOverlay(this);
      _views = new Dictionary<TView, TValue>();
      // Only selectable keys are listed. The current Value is drawn in AccentColor, and each item
      // takes the combo box's own size.
      foreach (var pair in Data.Where(p => IsSelectable(p.Key))) {
        var view = GetView();
        UpdateView(view, pair.Value);
        _views.Add(view, pair.Key);
        if (pair.Key.Equals(Value)) {
          view.BackgroundColor = AccentColor;
        }

        var gestureRecognizer = new TapGestureRecognizer();
        gestureRecognizer.Tapped += ItemTappedHandler;
        view.GestureRecognizers.Add(gestureRecognizer);
        view.AutomationId = AutomationId;
        view.WidthRequest = Width;
        view.HeightRequest = Height;
      }

      var arr = _views.Select(kvp => kvp.Key)
        .Cast<View>();
      _overlay.Show(arr);
      _valueChanged = false;
    }

    private bool IsSelectable(TValue value) {
      return value.CompareTo(NoSelectableValue) != 0;
    }

    private void Hide(bool isBackgroundTouch = false) {
      if (!Shown) return;

      if (_overlay == null) {
        System.Diagnostics.Debugger.Break();
        return;
      }

      _overlay.Hide();
      UIUtils.RemoveFromParent(_overlay);
      _overlay = null;
      _views = null;
      // A background touch never raises ValueChanged. Otherwise the event fires after a pick, or
      // whenever Value equals AlwaysSelectableValue, even if nothing was picked.
      if (!isBackgroundTouch && (_valueChanged || Value.Equals(AlwaysSelectableValue)))
        ValueChanged?.Invoke();
      _valueChanged = false;
    }

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null) {
      base.OnPropertyChanged(propertyName);

      if (propertyName == "IsEnabled") {
        // A disabled box is drawn at half opacity.
        Opacity = IsEnabled ? 1 : 0.5;
      }
    }

    private void ComboBoxTappedHandler(object sender, EventArgs e) {
      if (!IsEnabled) return;

      if (!Shown)
        Show();
      else
        Hide();
    }

    private void ItemTappedHandler(object sender, EventArgs e) {
      var view = sender as TView;
      if (view == null) {
        System.Diagnostics.Debugger.Break();
        return;
      }

      ChangeValue(view);
      // All items are reset to Color before the tapped one is highlighted.
      foreach (var v in _views.Keys) {
        v.BackgroundColor = Color;
      }

      view.BackgroundColor = AccentColor;
      Hide();
    }

    public override void BackgroundTouchHandler() {
      Hide(true);
    }

    protected override void OnSizeAllocated(double width, double height) {
      base.OnSizeAllocated(width, height);

      _sizer.OnSizeAllocated();
    }

    void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height) {
      Hide();
    }

    double ISizeAllocatedMixinClient.Height => Height;
  }
}
