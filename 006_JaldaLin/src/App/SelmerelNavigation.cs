/*
 * Wraps push, pop and pop-to-root on the navigation stack of the current main page, so every call
 * uses one shared animation flag.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    /**
     * default animation parameters of asterabox app
     */
    public static partial class SelmerelNavigation
    {
        /// <summary>
        /// A static bool starts as false, so these transitions run without animation unless the
        /// flag is assigned.
        /// </summary>
        private static bool _animated;

        public static Task PushAsync(Page page)
        {
            return Application.Current.MainPage.Navigation.PushAsync(page, _animated);
        }
        public static Task PopAsync()
        {
            return Application.Current.MainPage.Navigation.PopAsync(_animated);
        }

        public static Task PopToRootAsync()
        {
            return Application.Current.MainPage.Navigation.PopToRootAsync(_animated);
        }

    }
}
