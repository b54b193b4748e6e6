/*
 * Finds the first view of a given type whose on-page rectangle contains a point. FindViewsOfType
 * walks the element tree recursively and collects candidates in tree order. IsTouchInsideView then
 * hit-tests each one, using UIUtils.GetLocationOnPage plus the view's translation, and the first
 * hit wins. A null result means no candidate contains the point.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class ViewSearchHelper
    {
        public static TView FindViewUnderPoint<TView>(Element rootView, Point screenCoordinates) where TView : View
        {
            var views = FindViewsOfType<TView>(rootView);

            // Coordinates are truncated to whole units before testing, so for example 12.7 becomes
            // 12.
            var targetPoint = new System.Drawing.Point((int)screenCoordinates.X, (int)screenCoordinates.Y);
            foreach (var view in views)
            {
                if (IsTouchInsideView(targetPoint, view))
                    return view;
            }

            return null;
        }

        private static List<TView> FindViewsOfType<TView>(Element view) where TView : View
        {
            List<TView> views = new List<TView>();

            // A matching element is returned on its own and its descendants are not searched.
            if (view is TView typedView)
            {
                views.Add(typedView);
                return views;
            }

            // Only a Layout, or a ContentPage whose Content is a Layout, is descended into; any
            // other element has no children here.
            var layout = view as Layout ?? (view as ContentPage)?.Content as Layout;
            var children = layout?.Children ?? new List<TView>();

            foreach (var child in children)
            {
                if (child is TView childTypedView)
                    views.Add(childTypedView);

                views.AddRange(FindViewsOfType<TView>(child));
            }

            return views;
        }

        private static bool IsTouchInsideView(System.Drawing.Point screenCoordinates, View view)
        {
            Point origin = UIUtils.GetLocationOnPage(view);
            // The translation is added to the layout-based origin so a moved view is hit where it
            // is drawn; scale and rotation are not taken into account.
            double x = origin.X + view.TranslationX;
            double y = origin.Y + view.TranslationY;
            Rect rc = new Rect(x,
                               y,
                               view.Bounds.Width,
                               view.Bounds.Height);

            return rc.Contains(new Point(screenCoordinates.X, screenCoordinates.Y));
        }
    }
}
