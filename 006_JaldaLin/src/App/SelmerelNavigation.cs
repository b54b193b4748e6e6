using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    /**
     * default animation parameters of asterabox app
     */
    public static partial class SelmerelNavigation
    {
        private static bool _animated;

        public static Task PushAsync(Page page)
        {
            return App.Current.Navigation.PushAsync(page, _animated);
        }
        public static Task PopAsync()
        {
            return App.Current.Navigation.PopAsync(_animated);
        }

        public static Task PopToRootAsync()
        {
            return App.Current.Navigation.PopToRootAsync(_animated);
        }

    }
}
