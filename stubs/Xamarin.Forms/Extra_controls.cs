// Stand-in for Xamarin.Forms: Layout.Children read on a plain Layout (its child elements), as the app's view search does.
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
}
