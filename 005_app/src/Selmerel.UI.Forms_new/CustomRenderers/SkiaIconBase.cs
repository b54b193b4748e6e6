using System;
using System.Linq;
using System.Reflection;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Square icon drawn with Skia: the icon area (_rect, _size) centred in the frame, an optional title box at the
    /// bottom, and a border that shows the selection.
    /// </summary>
    public class SkiaIconBase : SKCanvasView
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(SkiaIconBase), false,
            propertyChanged: (bindable, oldValue, newValue) => ((SkiaIconBase)bindable).ReDraw());

        protected SKCanvas _canvas;
        protected Rect _fullRect;
        protected SKRect _rect;
        protected float _size;
        protected float _oldSize;
        protected float _paddingLeft;
        protected float _paddingTop;
        protected float _paddingRight;
        protected float _paddingBottom;

        private float _borderSize;
        private float _titleBoxSize = (float)SelmerelSizes.TitleBoxSize;
        private double _fontSize;
        private bool _isIconStretched;
        private bool _withTitle;
        private string _titleText;
        private bool _addMode;
        private Color _defaultColor = SelmerelColors.DarkGrayColor;

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public float BorderSize
        {
            get => _borderSize;
            set { _borderSize = value; ReDraw(); }
        }

        public float TitleBoxSize
        {
            get => _titleBoxSize;
            set { _titleBoxSize = value; ReDraw(); }
        }

        public double FontSize
        {
            get => _fontSize;
            set { _fontSize = value; ReDraw(); }
        }

        /// <summary>
        /// True: the icon fills the frame and the title lies over it; false: the icon sits above the title box.
        /// </summary>
        public bool IsIconStretched
        {
            get => _isIconStretched;
            set { _isIconStretched = value; ReDraw(); }
        }

        public bool WithTitle
        {
            get => _withTitle;
            set { _withTitle = value; ReDraw(); }
        }

        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; ReDraw(); }
        }

        public bool AddMode
        {
            get => _addMode;
            set { _addMode = value; ReDraw(); }
        }

        /// <summary>
        /// Colour of the border while the icon is not selected.
        /// </summary>
        public Color DefaultColor
        {
            get => _defaultColor;
            set { _defaultColor = value; ReDraw(); }
        }

        protected virtual bool RenderingEnabled => true;

        public virtual void ReDraw()
        {
            InvalidateSurface();
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            _canvas = e.Surface.Canvas;
            _canvas.Clear(BackgroundColor.IsDefault ? SKColors.Transparent : BackgroundColor.ToSKColor());
            if (!RenderingEnabled || Width <= 0 || Height <= 0)
            {
                return;
            }
            var saveCount = _canvas.Save();
            _canvas.Scale((float)(e.Info.Width / Width), (float)(e.Info.Height / Height));
            _fullRect = new Rect(0, 0, Width, Height);
            UpdatePadding();
            SetSize(Width, Height);
            _canvas.Save();
            OnPaintSurface();
            _canvas.RestoreToCount(saveCount);
            base.OnPaintSurface(e);
        }

        /// <summary>
        /// Draws the icon on _canvas; the canvas is saved before, an override may restore it.
        /// </summary>
        protected virtual void OnPaintSurface()
        {
        }

        protected void UpdatePadding()
        {
            var titleSize = WithTitle && !IsIconStretched ? TitleBoxSize : 0f;
            var width = (float)_fullRect.Width - 2 * BorderSize;
            var height = (float)_fullRect.Height - titleSize - 2 * BorderSize;
            var size = Math.Max(0f, Math.Min(width, height));
            _paddingLeft = BorderSize + (width - size) / 2f;
            _paddingRight = (float)_fullRect.Width - _paddingLeft - size;
            _paddingTop = BorderSize + (height - size) / 2f;
            _paddingBottom = (float)_fullRect.Height - _paddingTop - size;
        }

        protected virtual void SetSize(double width, double height)
        {
            _size = Math.Max(0f, Math.Min((float)width - _paddingLeft - _paddingRight, (float)height - _paddingTop - _paddingBottom));
            _rect = new SKRect(_paddingLeft, _paddingTop, _paddingLeft + _size, _paddingTop + _size);
        }

        /// <summary>
        /// Writes one line of the title box at the bottom (line 0 lowest); a strobed title leaves the right corner free.
        /// </summary>
        protected void DrawText(string text, SKPaint paint, int line, bool strobed, Color? background = null)
        {
            var box = new SKRect(BorderSize, (float)Height - TitleBoxSize, (float)Width - BorderSize, (float)Height - BorderSize);
            if (background.HasValue)
            {
                _canvas.DrawRect(box, GetPaint(background.Value));
            }
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            paint.TextSize = FontSize > 0 ? (float)FontSize : TitleBoxSize * 0.35f;
            paint.TextAlign = SKTextAlign.Left;
            var margin = paint.TextSize * 0.3f;
            var maxWidth = box.Width - 2 * margin - (strobed ? TitleBoxSize : 0f);
            if (paint.MeasureText(text) > maxWidth)
            {
                text = GetTailText(text, maxWidth, paint);
            }
            var y = box.Bottom - margin - line * paint.TextSize * 1.2f;
            _canvas.DrawText(text, box.Left + margin, y, paint);
        }

        protected void DrawBorder()
        {
            if (BorderSize <= 0)
            {
                return;
            }
            var color = IsSelected ? SelmerelColors.AccentColor : DefaultColor;
            var half = BorderSize / 2f;
            _canvas.DrawRect(new SKRect(half, half, (float)Width - half, (float)Height - half), GetPaint(color, BorderSize, SKPaintStyle.Stroke));
        }

        public static SKPaint GetPaint(Color? color = null, float strokeWidth = 0, SKPaintStyle style = SKPaintStyle.Fill)
        {
            var paint = new SKPaint { IsAntialias = true, StrokeWidth = strokeWidth, Style = style };
            if (color.HasValue)
            {
                paint.Color = color.Value.ToSKColor();
            }
            return paint;
        }

        /// <summary>
        /// Cuts the text at its tail so that it fits maxWidth, ending with "...".
        /// </summary>
        public static string GetTailText(string text, float maxWidth, SKPaint paint)
        {
            const string dots = "...";
            if (string.IsNullOrEmpty(text) || paint.MeasureText(text) <= maxWidth)
            {
                return text;
            }
            var length = text.Length;
            while (length > 0 && paint.MeasureText(text.Substring(0, length) + dots) > maxWidth)
            {
                length--;
            }
            return text.Substring(0, length) + dots;
        }

        /// <summary>
        /// The image of that name from the app's embedded resources, or null.
        /// </summary>
        public static SKBitmap GetBitmap(string image)
        {
            if (string.IsNullOrEmpty(image))
            {
                return null;
            }
            var assembly = typeof(SkiaIconBase).GetTypeInfo().Assembly;
            var resource = assembly.GetManifestResourceNames().FirstOrDefault(name => name.EndsWith("." + image, StringComparison.InvariantCulture));
            if (resource == null)
            {
                return null;
            }
            using (var stream = assembly.GetManifestResourceStream(resource))
            {
                return SKBitmap.Decode(stream);
            }
        }
    }
}
