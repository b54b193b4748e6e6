/*
 * Base page view for BaseCarouselGrid; RenderData does nothing unless a subclass overrides it.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class BaseCarouselPage<TPageData> : Grid
    {
        public virtual void RenderData(TPageData data, int index, bool isArrange = false)
        {
        }
    }
}
