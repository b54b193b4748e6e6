/*
 * Implements app navigation on the current main page's Xamarin.Forms navigation stack. It pushes
 * and pops pages without transitions, searches pages and their contents for elements of a given
 * type, and shows popups over the top page. Alerts are built through INativeService.
 * DisplayAlertImpl returns the alert result as an int, and the confirmation overloads turn it into
 * a bool by comparing with Accept. Actions that target the core page find it through the FindFirst
 * extension.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class SelmerelNavigationExtensions
    {
        /// <summary>
        /// Returns null when nothing in the stack matches.
        /// </summary>
        public static T FindFirst<T>(this ISelmerelNavigation navigation) where T : class
        {
            return navigation.Find<T>().FirstOrDefault();
        }
    }


    public class SelmerelNavigationImplementation : ISelmerelNavigation
    {
        /// <summary>
        /// Every push and pop passes this, so page transitions are never animated.
        /// </summary>
        const bool ANIMATED = false;

        /// <summary>
        /// Read on each access, so it follows whatever page is MainPage at that moment.
        /// </summary>
        INavigation Navigation => Xamarin.Forms.Application.Current.MainPage.Navigation;
        /// <summary>
        /// The last stack entry is the visible page; this is null on an empty stack.
        /// </summary>
        Page TopPage => Navigation.NavigationStack.LastOrDefault();

        /// <summary>
        /// Lazily walks the stack from root to top, yielding each page that is a T followed by
        /// whatever page.Find&lt;T&gt;() yields for it. Callers that change the stack while acting
        /// on the results should copy them first.
        /// </summary>
        public IEnumerable<T> Find<T>() where T : class
        {
            var pages = Navigation.NavigationStack;
            foreach (var page in pages)
            {
                if (page is T self)
                    yield return self;
                foreach (var e in page.Find<T>())
                    yield return e;
            }
        }
        /// <summary>
        /// While an alert is showing, a SelmerelAlert lookup yields only that alert. Otherwise the
        /// top page is checked first, then whatever Find yields from inside it, so matches on lower
        /// pages are excluded.
        /// </summary>
        public IEnumerable<T> FindTop<T>() where T : class
        {
            if (typeof(T) == typeof(SelmerelAlert) && SelmerelAlert.CurrentAlert != null)
                yield return SelmerelAlert.CurrentAlert as T;
            else
                foreach (var e in new[] { TopPage as T }.Where(self => self != null).Concat(TopPage.Find<T>())) // the top page itself too, as Find
                    yield return e;
        }

        public Task PushAsync(ISelmerelPage page)
        {
            return Navigation.PushAsync(page as Page, ANIMATED);
        }

        public Task PopAsync()
        {
            return Navigation.PopAsync(ANIMATED);
        }

        public Task PopToRootAsync()
        {
            return Navigation.PopToRootAsync(ANIMATED);
        }

        /// <summary>
        /// The popup is shown over the current top page; anything that is not a BasePopup yields a
        /// null task.
        /// </summary>
        public Task<PopupResult> ShowPopup(IPopup popup)
        {
            var page = TopPage as ISelmerelPage;
            return (popup as BasePopup)?.Show(page);
        }

        public void ClosePopup(IPopup popup)
        {
            (popup as BasePopup)?.Close();
        }

        public Task DisplayAlert(string message, string callerFilePath, string callerMemberName, int callerLineNumber)
        {
            // The caller's file, member and line are formatted and handed to the native alert
            // along with the message.
            var caller = Logger.FormatCaller(callerFilePath, callerMemberName, callerLineNumber);
            return DisplayAlertImpl(AppInfo.AppName, message, Localization.Current.general_ok, null, null, caller);
        }

        public Task<bool> DisplayConfirmationAlert()
        {
            return DisplayConfirmationAlert(Localization.Current.general_confirmation);
        }

        /// <summary>
        /// Only Accept gives true; Cancel, or any failure inside DisplayAlertImpl, gives false.
        /// </summary>
        public async Task<bool> DisplayConfirmationAlert(string message)
        {
            var result = await DisplayAlertImpl(AppInfo.AppName, message, Localization.Current.general_yes, null, Localization.Current.general_no, null);
            return result == (int)SelmerelAlert.Result.Accept;
        }

        public async Task<bool> DisplayConfirmationAlert(string title, string message)
        {
            var result = await DisplayAlertImpl(title, message, Localization.Current.general_yes, null, Localization.Current.general_no, null);
            return result == (int)SelmerelAlert.Result.Accept;
        }

        /// <summary>
        /// The result starts as Cancel, so an exception while building or showing the alert reports
        /// Cancel instead of propagating. Any alert still open is dismissed as Cancel first, which
        /// keeps CurrentAlert to one alert at a time.
        /// </summary>
        async Task<int> DisplayAlertImpl(string title, string message, string accept, string destructive, string cancel, string caller)
        {
            int result = (int)SelmerelAlert.Result.Cancel;
            try
            {
                if (SelmerelAlert.CurrentAlert != null)
                {
                    System.Diagnostics.Debugger.Break();
                    DismissAlert((int)SelmerelAlert.Result.Cancel);
                }

                if (title == null || message == null || accept == null)
                    System.Diagnostics.Debugger.Break();

                var alert = SelmerelContainer.Current.Resolve<INativeService>().CreateAlert(SelmerelAlertStyle.Alert, caller)
                    .SetTitle(title)
                    .SetMessage(message)
                    .AddAccept(accept);
                // The destructive and cancel buttons are optional, and passing null leaves them
                // out; DisplayAlert gets a single OK button this way.
                if (destructive != null)
                    alert.AddDestruction(destructive);
                if (cancel != null)
                    alert.AddCancel(cancel);

                result = await alert.Display();
            }
            catch (System.Exception)
            {
                System.Diagnostics.Debugger.Break();
            }
            return result;
        }

        public async Task<string> DisplayPromptAsync(string title, string message, string initValue = null)
        {
            // The button labels here are the literal "OK" and "Cancel" strings and are not taken
            // from Localization.
            return await TopPage.DisplayPromptAsync(title, message, "OK", "Cancel", keyboard: null, initialValue: initValue);
        }

        /// <summary>
        /// Does nothing when no alert is showing.
        /// </summary>
        public void DismissAlert(int result)
        {
            SelmerelAlert.CurrentAlert?.Dismiss(result);
        }

        /// <summary>
        /// Returns an alert that is configured but not shown; the caller adds buttons and displays
        /// it.
        /// </summary>
        public SelmerelAlert CreateAlert(string callerFilePath, string callerMemberName, int callerLineNumber)
        {
            var caller = Logger.FormatCaller(callerFilePath, callerMemberName, callerLineNumber);
            return SelmerelContainer.Current.Resolve<INativeService>().CreateAlert(SelmerelAlertStyle.Alert, caller);
        }

        public SelmerelAlert CreateActionSheet(string callerFilePath, string callerMemberName, int callerLineNumber)
        {
            var caller = Logger.FormatCaller(callerFilePath, callerMemberName, callerLineNumber);
            return SelmerelContainer.Current.Resolve<INativeService>().CreateAlert(SelmerelAlertStyle.ActionSheet, caller);
        }

        public void ShowHint(Hint hint, object anchor = null)
        {
            // Must run on the main thread. Unlike ShowTab, this does not check whether a core page
            // was found.
            SelmerelMainThread.AssertInvokeOnMainThread();

            var page = this.FindFirst<ISelmerelCorePage>();
            page.ShowHint(hint, anchor);
        }

        public void ShowTab(int index)
        {
            var page = this.FindFirst<ISelmerelCorePage>();
            page?.ShowTab(index);
        }
    }
}
