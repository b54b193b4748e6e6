/*
 * Abstract base for light detail pages; passes true to SelmerelPage.
 */
using System.Timers;
using Xamarin.Forms;

namespace JaldaLin
{
    public abstract class BaseLightsDetailsPage : SelmerelPage
    {
        protected BaseLightsDetailsPage() : base(true)
        {}
    }
}
