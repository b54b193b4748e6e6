// Stand-in for Xamarin.Forms: Layout.Children read on a plain Layout (its child elements), as the app's view search does,
// and the entry's text selection (CursorPosition, SelectionLength) that the app's entries set.
using System.Collections.Generic;

namespace Xamarin.Forms
{
    public static class LayoutChildrenExtension
    {
        extension(Layout layout)
        {
            public IReadOnlyList<Element> Children => layout.LogicalChildren;
        }
    }

    public static class EntrySelectionExtension
    {
        private static readonly BindableProperty CursorPositionProperty = BindableProperty.Create("CursorPosition", typeof(int), typeof(Entry), 0);
        private static readonly BindableProperty SelectionLengthProperty = BindableProperty.Create("SelectionLength", typeof(int), typeof(Entry), 0);

        extension(Entry entry)
        {
            public int CursorPosition
            {
                get => (int)entry.GetValue(CursorPositionProperty);
                set => entry.SetValue(CursorPositionProperty, value);
            }

            public int SelectionLength
            {
                get => (int)entry.GetValue(SelectionLengthProperty);
                set => entry.SetValue(SelectionLengthProperty, value);
            }
        }
    }
}
