/*
 * Draws a hue/saturation wheel with an outer ring of sectors and a draggable pointer, and turns
 * touches into color picks for the owning ColorWheelSheet. The distance from the center selects
 * the zone: inside MainWheelRadius the angle sets hue and the distance saturation, in the ring out
 * to ExtendWheelRadius a press picks a sector color, and beyond that a lower-left press switches
 * the sheet's readout mode. Presses inside the outer ring stop editor scrolling, through the sheet
 * or, on Android, with a transparent overlay that GlobalTouchHandler relies on until the touch
 * ends. The pointer is placed from the color the sheet pushes back, and again on each resize.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ColorWheelView : Grid
    {
        private const string TAG = "Wheel/ColorWheelView";
        const int POINTER_SIZE = 45;

        readonly ColorWheelSheet _parent;
        readonly Image _pointer;
        readonly ColorWheelSectorsView _sectorsView;
        /// <summary>
        /// Set by Android presses inside the outer ring and cleared by EnableScroll; while set,
        /// HandleTouch leaves ending the touch to GlobalTouchHandler.
        /// </summary>
        BoxView _overlay;
        /// <summary>
        /// Last color pushed by the sheet, kept so the pointer can be re-placed after a resize.
        /// </summary>
        TrueColor _color;

        /// <summary>
        /// Half the smaller side; a 300 by 400 view gives 150, and MainWheelRadius, 80% of it,
        /// gives 120, where the inner disc ends and the sector ring starts.
        /// </summary>
        double ExtendWheelRadius
        {
            get
            {
                return Math.Min(Width, Height) / 2.0;
            }
        }

        double MainWheelRadius
        {
            get
            {
                return ExtendWheelRadius * 0.8;
            }
        }

        public ColorWheelView(ColorWheelSheet parent)
        {
            Logger.Info(TAG,"",".ctor");
            _parent = parent;
            IsClippedToBounds = true;

            // Both images ignore input so touches reach the TouchEffect on this grid; children are
            // added in drawing order, putting the pointer on top.
            var colorWheel = new Image { Aspect = Aspect.AspectFit, InputTransparent = true };
            _pointer = new Image
            {
                InputTransparent = true,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = POINTER_SIZE,
                HeightRequest = POINTER_SIZE,
            };
            colorWheel.Source = ResourceHelper.GetImageSource("color_wheel.png");
            _pointer.Source = ResourceHelper.GetImageSource("color_picker_pointer.png");

            _sectorsView = new ColorWheelSectorsView();

            Children.Add(colorWheel);
            Children.Add(_sectorsView);
            Children.Add(_pointer);

            var touch = new TouchEffect();
            touch.TouchAction += TouchActionHandler;
            Effects.Add(touch);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            Logger.Info(TAG, "", "OnSizeAllocated");
            base.OnSizeAllocated(width, height);
            // The radii depend on the current size, so the pointer is re-placed on every resize.
            UpdatePointerInternal();
        }

        /// <summary>
        /// Ends a press: clears the sector highlight, where -1 means none, removes any overlay and
        /// re-enables editor scrolling through the sheet.
        /// </summary>
        void EnableScroll()
        {
            Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<", "EnableScroll");
            _sectorsView.SelectedAngle = -1;
            _sectorsView.InvalidateSurface();

            if (_overlay != null)
            {
                UIUtils.RemoveFromParent(_overlay);
                _overlay = null;
            }
            _parent.SetEditorScrollEnabled(true);
        }

        void DisableScroll()
        {
            Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>", "DisableScroll");
            // The overlay goes on the enclosing SelmerelTab page, whose scrolling is stopped
            // directly here rather than through the sheet.
            _overlay = new BoxView { BackgroundColor = Colors.Transparent };

            var page = this.GetSuperParent<SelmerelTab>() as IEditor;
            page.SetScrollable(false);
            page.AddView(_overlay);
        }

        /// <summary>
        /// Page-level touch feed that acts only while the overlay exists: exit or cancel restores
        /// scrolling, and moves are shifted from page to local coordinates by subtracting this
        /// view's page location.
        /// </summary>
        public void GlobalTouchHandler(TouchActionType type, double x, double y)
        {
            Logger.Info(TAG, $"_overlay:{_overlay == null}, type:{type}, x:{x}, y:{y}", "GlobalTouchHandler");
            if (_overlay == null) return;
            if (type == TouchActionType.Exited || type == TouchActionType.Cancelled)
            {
                EnableScroll();
            }
            else if (type == TouchActionType.Moved)
            {
                var point = this.GetLocationOnPage();
                HandleTouch(TouchActionType.Moved, x - point.X, y - point.Y);
            }
        }

        void TouchActionHandler(object sender, TouchActionEventArgs args)
        {
            Logger.Info(TAG, "", "TouchActionHandler");
            var type = args.Type;
            var x = args.Location.X;
            var y = args.Location.Y;
            HandleTouch(type, x, y);
        }

        void HandleTouch(TouchActionType type, double x, double y)
        {
            Logger.Info(TAG, $"type:{type}, x:{x}, y:{y}", "HandleTouch");
            // Without an overlay the touch ends here; with one, GlobalTouchHandler ends it.
            if (type == TouchActionType.Exited || type == TouchActionType.Cancelled)
            {
                if (_overlay == null)
                {
                    EnableScroll();
                }
                return;
            }

            // Vector from the touch to the center; GetPointAngle turns it into degrees
            // counterclockwise from the top.
            var dx = Width / 2 - x;
            var dy = Height / 2 - y;
            var distance = Math.Sqrt(dx * dx + dy * dy);
            var angle = GetPointAngle(dx, dy);

            if (type == TouchActionType.Pressed)
            {
                double selectedAngle = -1;
                if (distance >= MainWheelRadius)
                {
                    // Converts to the sectors view's angle, clockwise from the right: a press to
                    // the right gives 270 - 270 = 0, one at the top gives 270, and negatives wrap,
                    // so -30 becomes 330.
                    selectedAngle = 270 - angle;
                    if (selectedAngle < 0)
                    {
                        selectedAngle = 360 + selectedAngle;
                    }
                }

                // Beyond the outer ring nothing is highlighted; a converted angle strictly between
                // 90 and 180, the lower-left quarter, switches the readout mode instead.
                if (distance >= ExtendWheelRadius)
                {
                    if (selectedAngle > 90 && selectedAngle < 180)
                    {
                        _parent.WheelPressedOutside();
                    }

                    selectedAngle = -1;
                }
                else if (!SystemInfo.Current.IsAndroid)
                {
                    _parent.SetEditorScrollEnabled(false);
                }
                else
                {
                    DisableScroll();
                }

                if (selectedAngle >= 0)
                {
                    _sectorsView.SelectedAngle = selectedAngle;
                    _sectorsView.InvalidateSurface();
                }

                // Inner-disc presses move the pointer; ring presses pick a sector color from the
                // unconverted angle.
                if (distance < MainWheelRadius)
                {
                    UpdateHolderFromMovingPointer(distance, angle);
                }
                else if (distance < ExtendWheelRadius)
                {
                    var color = ColorWheelCalc.GetColorByAngle(angle);
                    _parent.UpdateColorFromWheelSector(color);
                }
            }
            else if (type == TouchActionType.Moved)
            {
                // Drags act only inside the inner disc; a drag through the ring or beyond changes
                // nothing.
                if (distance < MainWheelRadius)
                {
                    UpdateHolderFromMovingPointer(distance, angle);
                }
            }
        }

        void UpdateHolderFromMovingPointer(double distance, double angle)
        {
            Logger.Info(TAG, "", "UpdateHolderFromMovingPointer");
            _pointer.IsVisible = true;
            // Hue runs clockwise from the top, so a touch to the right (angle 270) gives 90;
            // saturation is distance over the inner radius capped at 1, so 60 of 120 gives 0.5,
            // and value is fixed at 1.
            var h = 360f - (float)angle;
            var s = (float)(Math.Min(distance, MainWheelRadius) / MainWheelRadius);
            float[] hsv = { h, s, 1.0f };
            _parent.UpdateColorFromMovingPointer(hsv);
        }

        public void UpdatePointerFromHolder(TrueColor color)
        {
            Logger.Info(TAG, "", "UpdatePointerFromHolder");
            _color = color;
            UpdatePointerInternal();
        }

        void UpdatePointerInternal()
        {
            Logger.Info(TAG, "", "UpdatePointerInternal");
            // Nothing to place until the sheet has pushed a color.
            if (_color == null) return;

            //-wait till onSizeChanged
            if (Width < 0 || Height < 0) return;

            _pointer.IsVisible = !_color.IsBlack;

            //- size/2
            int POINTER_CENTER_OFFSET = 22;
            float[] hsv = _color.GetHSV();

            // Inverse of the touch mapping: in a 300 by 300 view (inner radius 120), hue 90 and
            // saturation 0.5 put the center at (210, 150), so the pointer's top-left corner moves
            // to (188, 128).
            var x = Width / 2 + Math.Sin(hsv[0] * Math.PI / 180) * MainWheelRadius * hsv[1];
            var y = Height / 2 - Math.Cos(hsv[0] * Math.PI / 180) * MainWheelRadius * hsv[1];

            _pointer.TranslationX = x - POINTER_CENTER_OFFSET;
            _pointer.TranslationY = y - POINTER_CENTER_OFFSET;
        }

        /// <summary>
        /// From the vector pointing at the center: a touch above gives 0, left 90, below 180, right
        /// 270, and up-left at equal offsets 90 - 45 = 45; a zero dx makes dy/dx infinite and Atan
        /// returns plus or minus 90.
        /// </summary>
        double GetPointAngle(double dx, double dy)
        {
            var angle = Math.Atan(dy / dx) * 180 / Math.PI;
            if (dx >= 0 && dy >= 0)
            {
                angle = 90 - angle;
            }
            else if (dx >= 0 && dy < 0)
            {
                angle = Math.Abs(angle) + 90;
            }
            else if (dx < 0 && dy < 0)
            {
                angle = 90 - angle + 180;
            }
            else if (dx < 0 && dy >= 0)
            {
                angle = Math.Abs(angle) + 270;
            }
            return angle;
        }
    }
}
