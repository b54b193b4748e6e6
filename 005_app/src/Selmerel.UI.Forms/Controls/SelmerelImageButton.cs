using System;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// An image button of the app: an image from the resources, a selected state shown by its colour,
    /// Clicked and, when IsLongPressable, LongPress.
    /// </summary>
    public class SelmerelImageButton : ImageButton, IRadioButton
    {
        private const String TAG = "SelmerelImageButton";

        public static class Type
        {
            public const String Share = "ic_action_share.png";
        }

        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(SelmerelImageButton), false,
            propertyChanged: (b, o, n) => ((SelmerelImageButton)b).UpdateColor());

        private readonly TouchEffect _touch = new TouchEffect();
        private String _imageName;

        public new event Action Clicked;
        public event Action LongPress;

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public bool IsLongPressable
        {
            get => _touch.IsLongPressable;
            set => _touch.IsLongPressable = value;
        }
        public Color ActiveColor { get; set; } = SelmerelColors.AccentColor;
        public Color InactiveColor { get; set; } = SelmerelColors.Transparent;
        public Color UnselectedColor { get; set; } = SelmerelColors.Transparent;

        public String ImageName
        {
            get => _imageName;
            set
            {
                _imageName = value;
                Source = String.IsNullOrEmpty(value) ? null : ResourceHelper.GetImageSource(value);
            }
        }

        public SelmerelImageButton()
        {
            BackgroundColor = SelmerelColors.Transparent;
            base.Clicked += (s, e) => Clicked?.Invoke();
            // a held press is a long press when the button takes them
            _touch.LongPress += p => LongPress?.Invoke();
            Effects.Add(_touch);
        }

        public SelmerelImageButton(String image) : this()
        {
            ImageName = image;
        }

        public SelmerelImageButton(String image, bool isLongPressable) : this(image)
        {
            IsLongPressable = isLongPressable;
        }

        // Without the event bus the touch effect is off: no LongPress, Clicked comes from the button alone.
        public SelmerelImageButton(String image, bool isLongPressable = false, bool useEventBus = true) : this(image, isLongPressable)
        {
            if (!useEventBus)
            {
                Effects.Remove(_touch);
            }
        }

        public void TestClick()
        {
            Logger.Info(TAG, "TestClick " + _imageName);
            SendClicked();
        }

        private void UpdateColor()
        {
            BackgroundColor = IsSelected ? ActiveColor : UnselectedColor;
        }
    }
}
