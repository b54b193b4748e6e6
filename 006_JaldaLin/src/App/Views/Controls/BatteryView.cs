/*
 * Draws a battery icon with a colored fill bar and a percentage label, fed by Update or by the
 * bindable BatteryUpdate. Update stores the state and calls Refresh. Refresh first sets box and
 * label visibility, then picks the icon type from them, colors and sizes the bar, and starts or
 * stops a looping fill animation while charging. Levels 1–100 are shown as percentages and 255
 * means no valid reading. In nyx mode, 201 and 202 select their own icons. Bar and font sizes
 * follow the image, so OnSizeAllocated reruns Refresh once layout gives real sizes.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BatteryView : Grid
    {
        private const string AnimationKey = "charging";
        /// <summary>
        /// Icon chosen by the last Refresh; the label's vertical alignment depends on it.
        /// </summary>
        private ImageTypes _imageType;
        /// <summary>
        /// File name last sent to the image, so UpdateImage reloads the source only when the name
        /// changes.
        /// </summary>
        private string _imageName;

        private enum ImageTypes
        {
            Normal,
            AcPlugNoBattery,
            UpperAcPlug,
            AcPlug,
            NoBattery,
            NYXSkewNoBattery,
            NYXSkewBattery,
            NYXUSB,
            NYXDcIn
        }
        private readonly BoxView _box;
        private readonly Image _image;
        private readonly Label _label;
        
        private bool _isOnAc;
        private bool _isCharging;
        private bool _nyx;

        private int _level;

        /// <summary>
        /// An Invalid payload becomes level 255, which Refresh treats as having no reading; the nyx
        /// flag is false on this path.
        /// </summary>
        public static readonly BindableProperty BatteryUpdateProperty = BindableProperty.Create("BatteryUpdate", typeof(BatteryUpdateData), typeof(BatteryView), null,
            propertyChanged: (b, o, n) => { if (n is BatteryUpdateData d) ((BatteryView)b).Update(d.IsCharging, d.IsCharging, d.Invalid ? 255 : d.Level, false); });

        /// <summary>
        /// When serviceInfoAction is given, it is passed with 7 to a MultiTapGestureRecognizer
        /// attached to the whole view.
        /// </summary>
        public BatteryView(Action serviceInfoAction = null)
        {
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Center;
            IsClippedToBounds = true;

            _box = new BoxView { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.EndAndExpand };
            
            Children.Add(_box);

            _image = new Image
            {
                Aspect = Aspect.Fill,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
            };
            Children.Add(_image);

            _label = new SelmerelLabel
            {
                TextColor = Color.White,
                FontSize = 10,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0,3,0,1),
            };

            Children.Add(_label);
            
            if (serviceInfoAction != null)
            {
                var tapGestureRecognizer = new MultiTapGestureRecognizer(serviceInfoAction, 7);
                GestureRecognizers.Add(tapGestureRecognizer);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Xamarin reports -1 before layout, so only real sizes rescale; the font becomes a
            // quarter of the image height, e.g. 40 gives 10.
            if (width > -1 && height > -1)
            {
                _label.FontSize = _image.Height / 4;
                Refresh();
            }
        }

        public void Update(bool isOnAC, bool isCharging, int level, bool nyx)
        {
            // A full battery is shown as not charging, so it gets the static full bar instead of
            // the animation.
            if (level == 100 && isCharging)
            {
                isCharging = false;
            }
            _isOnAc = isOnAC;
            _isCharging = isCharging;
            _level = level;
            _nyx = nyx;
            if (_nyx)
            {
                // In nyx mode, levels 201 and 202 clear the AC and charging flags, so GetImageType
                // picks the USB or DC-in icon from the level alone.
                if (_level == 201 || _level == 202)
                {
                    _isOnAc = false;
                    _isCharging = false;
                }
            }
            Refresh();
        }

        private void Refresh()
        {
            // Only 1–100 is a displayable percentage; 0, 201, 202 and 255 hide the label.
            var enabled = _level > 0 && _level <= 100;

            // Outside nyx the bar shows for every level except 255, so level 0 still shows an
            // empty bar; in nyx mode it needs a real percentage.
            _box.IsVisible = _nyx ? enabled : _level != 255;

            _label.IsVisible = enabled;

            // Must run after the visibility lines above, because GetImageType reads both IsVisible
            // flags.
            _imageType = GetImageType();
            
            if (_box.IsVisible)
            {
                // Charging is always HighColor; otherwise 10 or less is low, 11–89 medium and 90
                // or more high, e.g. 50 gives MediumColor.
                _box.Color = _isCharging ? SelmerelColors.HighColor : _level <= 10 ? SelmerelColors.LowColor : _level < 90 ? SelmerelColors.MediumColor : SelmerelColors.HighColor;
            }
            UpdateImage();
            if (_label.IsVisible)
            {
                _label.Text = _level.ToString();
                var layoutOptions = _imageType == ImageTypes.UpperAcPlug || _imageType == ImageTypes.NYXSkewBattery ? LayoutOptions.End : LayoutOptions.Center;
                // Assigns only on a change, so repeated refreshes leave an equal option untouched.
                if (!_label.VerticalOptions.Equals(layoutOptions))
                {
                    _label.VerticalOptions = layoutOptions;
                }
            }

            var charging_level_animation = IsChargingAnimationRunning();

            // While charging, the bar is sized to full and the animation scales it; otherwise any
            // running animation is cancelled and the bar follows the level.
            if (_isCharging)
            {
                SetBoxSizeFromLevel(100);
                if (!charging_level_animation)
                    RunChargingAnimation();
            }
            else
            {
                if (charging_level_animation)
                    AbortChargingAnimation();
                SetBoxSizeFromLevel(_level);
            }
            UpdateImage();
        }

        private bool IsChargingAnimationRunning()
        {
            return this.AnimationIsRunning(AnimationKey);
        }

        private void RunChargingAnimation()
        {
            // Anchoring at the bottom makes ScaleY grow the bar upward from 0 to 1 over 4000 ms in
            // 16 ms frames, repeating while _level stays below 100.
            _box.AnchorY = 1;

            this.Animate(AnimationKey, t =>
            {
                _box.ScaleY = t;
            },
            16,
            4000,
            null,
            null,
            () => _level < 100);
        } 

        private void AbortChargingAnimation()
        {
            this.AbortAnimation(AnimationKey);
            // Restores full scale so the height set from the level shows unscaled.
            _box.ScaleY = 1;
        }

        private void SetBoxSizeFromLevel(int level)
        {
            // The bar covers fixed fractions of the icon; e.g. a 100×50 image at level 50 gives
            // height 100×0.8789×0.5 ≈ 43.9 and width 43.48, and levels above 100 are capped at
            // full height.
            var boxHeight = _image.Height * 0.8789 * Math.Min(1, level / 100.0);
            var boxWidth = _image.Width * 0.8696;

            _box.HeightRequest = boxHeight;
            _box.WidthRequest = boxWidth;
        }
        
        private ImageTypes GetImageType()
        {
            // Relies on Refresh having set visibility first: a hidden box means the level counts
            // as invalid.
            var isLevelInvalid = !_box.IsVisible;
            var labelIsShown = _label.IsVisible;
            // Charging starts as Normal. On AC, the icon is AcPlugNoBattery without a reading,
            // UpperAcPlug when the label shows, else AcPlug. Off AC, an invalid reading gives
            // NoBattery.
            var imageType = _isCharging ? ImageTypes.Normal :
                        _isOnAc ? isLevelInvalid ? ImageTypes.AcPlugNoBattery : labelIsShown ? ImageTypes.UpperAcPlug : ImageTypes.AcPlug :
                        isLevelInvalid ? ImageTypes.NoBattery : ImageTypes.Normal;
            
            if (!_nyx) return imageType;
            switch (_level)
            {
                case 201:
                    imageType = ImageTypes.NYXUSB;
                    break;
                case 202:
                    imageType = ImageTypes.NYXDcIn;
                    break;
                // In nyx mode, other levels keep the base icon unless on AC, where the skew
                // variant follows label visibility.
                default:
                    if (_isOnAc)
                        imageType = labelIsShown ? ImageTypes.NYXSkewBattery : ImageTypes.NYXSkewNoBattery;
                    break;
            }
            return imageType;
        }

        private string GetImageFromState()
        {
            switch (_imageType)
            {
                case ImageTypes.NoBattery:
                    return "icon_battery_nobattery.png";
                case ImageTypes.AcPlugNoBattery:
                    return "icon_battery_acplug_nobattery.png";
                case ImageTypes.AcPlug:
                    return "icon_battery_acplug.png";
                case ImageTypes.UpperAcPlug:
                    return "icon_battery_upperacplug.png";
                case ImageTypes.NYXUSB:
                    return "icon_battery_usb.png";
                case ImageTypes.NYXSkewBattery:
                    return "icon_battery_screwsocket.png";
                case ImageTypes.NYXSkewNoBattery:
                    return "icon_battery_screwsocket_nobattery.png";
                case ImageTypes.NYXDcIn:
                    return "icon_battery_dc_in.png";
                // Normal, and any type without its own case, uses the normal icon.
                default:
                    return "icon_battery_normal.png";
                
            }
        }
        private void UpdateImage()
        {
            var name = GetImageFromState();
            if (name.Equals(_imageName)) return;
            _imageName = name;
            _image.Source = ResourceHelper.GetImageSource(name);
        }
    }
}
