using SkiaSharp;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Icon of a target: the image of its type (all lights, set of its size, product), with title and border.
    /// </summary>
    public class SkiaTargetIcon : SkiaIconBase
    {
        protected Color _backgroundColor;

        private string _image;
        private bool _isFillFrame;

        /// <summary>
        /// True: the image fills the whole frame inside the border; false: the square icon area.
        /// </summary>
        public bool IsFillFrame
        {
            get => _isFillFrame;
            set { _isFillFrame = value; ReDraw(); }
        }

        public void SetTarget(ITarget target)
        {
            _image = target == null ? null : GetTargetImageName(target);
            ReDraw();
        }

        public void SetTarget(TargetTypes type, int setSize, int prodId)
        {
            _image = GetTargetImageName(type, setSize, prodId);
            ReDraw();
        }

        public static string GetTargetImageName(ITarget target)
        {
            return GetTargetImageName(target.Type, target.SetSize, target.ProdId);
        }

        private static string GetTargetImageName(TargetTypes type, int setSize, int prodId)
        {
            switch (type)
            {
                case TargetTypes.All:
                    return ImageNames.target_all;
                case TargetTypes.Product:
                    return ImageNames.GetProductImageName(prodId);
                case TargetTypes.__not__used__Groups:
                    return ImageNames.__not__used__target_groups;
                case TargetTypes.Tapping:
                    return ImageNames.target_tapping;
                default:
                    return $"target_set_size_{setSize}.png";
            }
        }

        protected override void OnPaintSurface()
        {
            var rect = _rect;
            if (IsFillFrame)
            {
                var titleSize = WithTitle && !IsIconStretched ? TitleBoxSize : 0f;
                rect = new SKRect(BorderSize, BorderSize, (float)Width - BorderSize, (float)Height - BorderSize - titleSize);
            }
            using (var bitmap = GetBitmap(_image))
            {
                if (bitmap != null)
                {
                    _canvas.DrawBitmap(bitmap, rect, GetPaint());
                }
            }
            if (WithTitle)
            {
                DrawText(TitleText, GetPaint(Colors.White), 0, false, Color.FromUint(3225436224));
            }
            DrawBorder();
        }
    }
}
