/*
 * Row view for one keypad target, bound to a KeypadTargetItemViewModel, with an icon, a label and
 * an identify button on a background. A tap on the row, a tap on identify and a long press on
 * identify each report through their own callback field, which the owning page assigns. Selection,
 * label text and identify state follow bindings, while the icon's shape is set once per binding
 * context.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class KeypadTargetItemView : Grid
    {
        /// <summary>
        /// The callbacks are invoked with null-conditional calls, so a gesture whose callback is
        /// unassigned does nothing.
        /// </summary>
        public Action<KeypadTargetItemViewModel> OnClicked;
        public Action<KeypadTargetItemViewModel> OnIdentifyClicked;
        public Action OnIdentifyAllClicked;

        private readonly SkiaTargetIcon _targetIcon;

        public KeypadTargetItemView()
        {
            RowSpacing = 0;
            ColumnSpacing = 5;
            var border = 0;
            var iconSize = 54;

            // Three rows of 5, 54 and 5 units frame the icon. Seven columns run border, icon, text
            // (star), an auto column, two icon-sized columns and border, and the identify button
            // sits in the last icon-sized column.
            RowDefinitions.Add(new RowDefinition {Height = new GridLength(5)});
            RowDefinitions.Add(new RowDefinition {Height = new GridLength(iconSize)});
            RowDefinitions.Add(new RowDefinition {Height = new GridLength(5)});
            
            ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(border)});
            ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(iconSize)});
            ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});
            ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});
            ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(iconSize)});
            ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(iconSize)});
            ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(border)});
            
            var background = new BoxView{BackgroundColor = SelmerelColors.DefaultBackgroundColor};
            this.Children_Add(background, 0, 0);
            Grid.SetColumnSpan(background, 7);
            Grid.SetRowSpan(background, 3);
            
            // The transparent click area covers columns 1 to 5 of the middle row and takes row
            // taps. The icon and label are input-transparent so taps reach it, and the identify
            // button is added later and so drawn above it, which keeps its own taps.
            var clickArea = new BoxView {BackgroundColor = Colors.Transparent};
            var tap = new TapGestureRecognizer();
            tap.Tapped += TargetOnClickedHandler;
            clickArea.GestureRecognizers.Add(tap);
            this.Children_Add(clickArea, 1, 1);
            Grid.SetColumnSpan(clickArea, 5);

            _targetIcon = new SkiaTargetIcon {InputTransparent = true, IsFillFrame = true, WithTitle = false,
                    IsSelected = false, BorderSize = SelmerelSizes.EffectRendererBorder, IsIconStretched = true};
            this.Children_Add(_targetIcon, 1, 1);
            
            var text = new DoubleLabel { InputTransparent = true };
            this.Children_Add(text, 2, 1);
            var identify = new SelmerelImageButton("icon_identify.png", true) { BackgroundColor = Colors.Transparent };
            this.Children_Add(identify, 5, 1);
            identify.Clicked += IdentifyButtonClickedHandler;
            identify.LongPress += IdentifyButtonLongPressHandler;
            
            _targetIcon.SetBinding(SkiaIconBase.IsSelectedProperty, nameof(KeypadTargetItemViewModel.IsSelected));
            text.SetBinding(Label.TextProperty, nameof(KeypadTargetItemViewModel.Text));
            identify.SetBinding(SelmerelImageButton.IsSelectedProperty, nameof(KeypadTargetItemViewModel.IsIdentifyActive));
        }

        private void TargetOnClickedHandler(object sender, EventArgs e)
        {
            OnClicked?.Invoke(BindingContext as KeypadTargetItemViewModel);
        }

        private void IdentifyButtonClickedHandler()
        {
            OnIdentifyClicked?.Invoke(BindingContext as KeypadTargetItemViewModel);
        }
        
        private void IdentifyButtonLongPressHandler()
        {
            OnIdentifyAllClicked?.Invoke();
        }
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Type, SetSize and ProdId are fixed on the view model, so the icon is set here rather
            // than bound. A context of another type leaves the icon as it was.
            if (!(BindingContext is KeypadTargetItemViewModel target)) return;
            
            _targetIcon.SetTarget(target.Type, target.SetSize, target.ProdId);
        }
    }
}
