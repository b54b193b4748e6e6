using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>
    /// Pages, popups, alerts and action sheets, as SelmerelNavigationImplementation shows them.
    /// </summary>
    public interface ISelmerelNavigation
    {
        IEnumerable<T> Find<T>() where T : class;

        IEnumerable<T> FindTop<T>() where T : class;

        Task PushAsync(ISelmerelPage page);

        Task PopAsync();

        Task PopToRootAsync();

        Task<PopupResult> ShowPopup(IPopup popup);

        void ClosePopup(IPopup popup);

        Task DisplayAlert(string message, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0);

        Task<bool> DisplayConfirmationAlert();

        Task<bool> DisplayConfirmationAlert(string message);

        Task<bool> DisplayConfirmationAlert(string title, string message);

        Task<string> DisplayPromptAsync(string title, string message, string initValue = null);

        void DismissAlert(int result);

        SelmerelAlert CreateAlert([CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0);

        SelmerelAlert CreateActionSheet([CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0);

        void ShowHint(Hint hint, object anchor = null);

        void ShowTab(int index);
    }
}
