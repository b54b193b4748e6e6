/*
 * Helpers for Xamarin.Forms views. ColorTo interpolates each RGBA channel linearly from fromColor
 * to toColor. ColorAnimation wraps VisualElement.Animate in a task that completes when the
 * animation ends. GetAbsoluteY adds up Y offsets along the parent chain, and AddShadow puts a
 * ShadowView behind a grid's other children.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using SkiaSharp.Views.Forms;

namespace JaldaLin
{
    public static partial class ViewExtensions
    {
        /// <summary>
        /// Color Transition for Visual element
        /// </summary>
        public static async Task ColorTo(this VisualElement self, Color fromColor, Color toColor, Action<Color> callback, uint length = 250, Easing easing = null, string animationName = nameof(ColorTo))
        {
            // Each channel moves linearly with t. For example, R going from 0 to 1 is 0.5 at t =
            // 0.5.
            await ColorAnimation(self, animationName, t =>
                  Color.FromRgba(fromColor.R + t * (toColor.R - fromColor.R),
                                  fromColor.G + t * (toColor.G - fromColor.G),
                                  fromColor.B + t * (toColor.B - fromColor.B),
                                  fromColor.A + t * (toColor.A - fromColor.A)), callback, length, easing);




        }

        static Task ColorAnimation(VisualElement element, string name, Func<double, Color> transform, Action<Color> callback, uint length, Easing easing)
        {
            easing = easing ?? Easing.Linear;
            var taskCompletionSource = new TaskCompletionSource<bool>();

            // Frames are requested every 16 ms. The finished callback's cancelled flag becomes the
            // task result, so true means the animation was cancelled.
            element.Animate(name, transform, callback, 16, length, easing, (v, c) => taskCompletionSource.SetResult(c));
            return taskCompletionSource.Task;
        }

        public static double GetAbsoluteY(this VisualElement view, double y = 0)
        {
            // Stops at the first ancestor that is not a VisualElement and returns the total
            // gathered so far.
            if (!(view.Parent is VisualElement parent)) return y;
            y += view.Y;
            // Subtracting ScrollY gives the position on screen rather than the position inside the
            // scrolled content.
            if (view is ScrollView sv) y -= sv.ScrollY;
            return parent.GetAbsoluteY(y);
        }

        public static void AddShadow(this Grid grid, double? width = null, Color? color = null)
        {
            var sv = new ShadowView();
            if (width.HasValue) sv.ShadowWidth = (float)width.Value;
            if (color.HasValue) sv.ShadowColor = color.Value.ToSKColor();
            // Inserting at index 0 places the shadow first among the children, so it is drawn
            // underneath the others.
            grid.Children.Insert(0, sv);
        }
    }
}
