/*
 * Static helpers for walking a Xamarin.Forms element tree. They search by AutomationId, by type or
 * by StyleId, find the nearest ancestor of a type, detach a view from its layout, compute an
 * element's position on the page and tint a view for debugging. The searches recurse through
 * LogicalChildren. The two Find methods are lazy iterators, so nothing is visited until the caller
 * enumerates. ViewSearchHelper uses GetLocationOnPage for its hit-testing.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class UIUtils
    {
        public static IEnumerable<Element> Find(Element element, string automationId)
        {
            // A null or empty automationId matches every element that has any AutomationId set;
            // otherwise the match is exact and case-sensitive.
            bool matches = string.IsNullOrEmpty(automationId)
                ? !string.IsNullOrEmpty(element.AutomationId)
                : automationId.Equals(element.AutomationId);

            if (matches)
            {
                // The element itself is yielded before any of its descendants.
                yield return element;
            }

            foreach (Element child in element.LogicalChildren)
            {
                IEnumerable<Element> children = Find(child, automationId);

                // For a ListView, the header, footer and templated cells are also tested with
                // plain equality, so the empty-id rule above does not apply to them. They are
                // yielded before the ListView's own recursive results, so a header with id "x"
                // comes out before a ListView with id "x".
                if (child is ListView listView)
                {
                    if (listView.Header is Element header && header.AutomationId == automationId)
                    {
                        yield return header;
                    }

                    if (listView.Footer is Element footer && footer.AutomationId == automationId)
                    {
                        yield return footer;
                    }

                    // Cells are matched only on their own AutomationId; this step does not search
                    // inside cell content.
                    IEnumerable<Cell> foundChildren = listView.TemplatedItems.Where(item => item.AutomationId == automationId);

                    foreach (Cell foundChild in foundChildren)
                    {
                        yield return foundChild;
                    }
                }

                foreach (Element ch in children)
                {
                    yield return ch;
                }
            }
        }

        /// <summary>
        /// Yields descendants only, never the element itself, with each child before its own
        /// descendants.
        /// </summary>
        public static IEnumerable<T> Find<T>(this Element element)
        {
            foreach (var child in element.LogicalChildren)
            {
                if (child is T validChild)
                {
                    yield return validChild;
                }

                var children = Find<T>(child);
                foreach (var ch in children)
                {
                    yield return ch;
                }
            }
        }

        public static void RemoveFromParent(this View view)
        {
            // A null parent returns without change, while a parent that is not a Layout makes the
            // direct cast throw InvalidCastException.
            var parent = (Layout)view.Parent;
            if (parent == null)
                return;

            // Only StackLayout, AbsoluteLayout and Grid parents are handled; any other layout
            // calls Debugger.Break and leaves the view attached.
            if (parent is StackLayout stack)
                stack.Children.Remove(view);
            else if (parent is AbsoluteLayout absolute)
                absolute.Children.Remove(view);
            else if (parent is Grid grid)
                grid.Children.Remove(view);
            else
                System.Diagnostics.Debugger.Break();
        }

        public static Point GetLocationOnPage(this Element element)
        {
            // Adds up the X and Y of each visual ancestor, then subtracts page padding and scroll
            // offsets. Example: a label at Y=20 in a ScrollView at Y=50 scrolled to ScrollY=15, on
            // a page at Y=0 with top padding 20, gives y = 20 + 50 - 15 + 0 - 20 = 35.
            double x = 0, y = 0;

            // The walk stops when the parent chain ends or reaches the Application.
            while (element != null && !(element is Application))
            {
                if (element is VisualElement visual)
                {
                    x += visual.X;
                    y += visual.Y;
                }

                if (element is Page page)
                {
                    x -= page.Padding.Left;
                    y -= page.Padding.Top;
                }

                // The ScrollView's own position is already added above; removing its scroll offset
                // gives scrolled content a smaller coordinate.
                if (element is ScrollView scroll)
                {
                    x -= scroll.ScrollX;
                    y -= scroll.ScrollY;
                }

                element = element.Parent as Element;
            }

            return new Point(x, y);
        }

        /// <summary>
        /// Pretraku parente i vrati prvog od tipa.
        /// </summary>
        public static T GetSuperParent<T>(this Element element) where T : Element
        {
            // The search starts at the parent, so the element itself never matches; default(T),
            // which is null, is returned for a null element or when no ancestor is a T.
            while (true)
            {
                if (element?.Parent == null)
                    return default(T);
                if (element.Parent is T validItem)
                    return validItem;
                element = element.Parent;
            }
        }

        /// <summary>
        /// Trazi djete s tim styleId.
        /// </summary>
        public static Element FindChild(this Element element, string styleId)
        {
            // styleId must not be null because Equals is called on it. The search checks the
            // element first, then each child subtree in order, and returns the first hit.
            if (styleId.Equals(element.StyleId))
                return element;
            foreach (var child in element.LogicalChildren)
            {
                var validChild = FindChild(child, styleId);
                if (validChild != null)
                    return validChild;
            }

            return null;
        }

        public static void DebugColor(this View view, Color color)
        {
            // The colour is kept but its alpha is scaled by 0.35, so an opaque red becomes a red
            // tint at 35% alpha and the content stays visible.
            view.BackgroundColor = color.MultiplyAlpha(0.35f);
        }
    }
}
