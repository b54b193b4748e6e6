using System.Linq;

namespace JaldaLin
{
    /// <summary>
    /// A single instance, created by Init, subscribes to app-wide messages and passes each one to
    /// every element in the navigation stack that implements the matching interface. Layer, reload
    /// and editor-change messages are moved onto the main thread, while bridge and online messages
    /// assert they already arrive there. Going to the background or offline closes elements that
    /// need the foreground or a connection. A popup is cancelled or closed on its own, but any
    /// other element clears all popups and the alert and pops back to root.
    /// </summary>
    public class SelmerelNavigationMessageBroker
    {
        /// <summary>
        /// Holds the single instance that the handlers are registered on.
        /// </summary>
        static SelmerelNavigationMessageBroker _current;

        public static void Init()
        {
            _current = new SelmerelNavigationMessageBroker();
        }

        private SelmerelNavigationMessageBroker()
        {
            SelmerelMessaging.Current.Register<Messages.LayersBroadcast>(this, LayersBroadcastHandler);
            SelmerelMessaging.Current.Register<Messages.ReloadData>(this, ReloadDataHandler);
            SelmerelMessaging.Current.Register<Messages.BridgeState>(this, BridgeStateHandler);
            SelmerelMessaging.Current.Register<Messages.ForegroundState>(this, ForegroundStateHandler);
            SelmerelMessaging.Current.Register<Messages.OnlineState>(this, OnlineStateHandler);
            SelmerelMessaging.Current.Register<Messages.ProgramForEditorChanged>(this, ProgramForEditorChangedHandler);
        }

        private void ProgramForEditorChangedHandler(object arg1, Messages.ProgramForEditorChanged arg2)
        {
            SelmerelMainThread.BeginInvokeOnMainThread(() => {
                ForEachElement<INavigationEditorElement>(element =>
                {
                    element.OnProgramForEditorChanged();
                });
            });
        }

        void LayersBroadcastHandler(object recipient, Messages.LayersBroadcast message)
        {
            SelmerelMainThread.BeginInvokeOnMainThread(() => {
                ForEachElement<INavigationLayersBroadcastElement>(element =>
                {
                    element.OnMessage(message.Progress);
                });
            });
        }

        void ReloadDataHandler(object recipient, Messages.ReloadData message)
        {
            SelmerelMainThread.BeginInvokeOnMainThread(() => {
                ForEachElement<INavigationDataElement>(element =>
                {
                    element.OnMessage();
                });
            });
        }

        void BridgeStateHandler(object recipient, Messages.BridgeState message)
        {
            SelmerelMainThread.AssertInvokeOnMainThread();
            ForEachElement<INavigationBridgeElement>(element =>
            {
                element.OnMessage();
            });
        }

        void ForegroundStateHandler(object recipient, Messages.ForegroundState message)
        {
            // Only leaving the foreground does anything; coming back is ignored.
            if (message.IsForeground)
                return;

            ForEachElement<INavigationForegroundRequiredElement>(CloseElement);
        }

        void OnlineStateHandler(object recipient, Messages.OnlineState message)
        {
            SelmerelMainThread.AssertInvokeOnMainThread();
            bool online = message.IsOnline;
            ForEachElement<INavigationOnlineElement>(element =>
            {
                element.OnMessage(online);
            });
            // Online elements hear about both states; closing only happens when the connection is
            // lost.
            if (online)
                return;
            ForEachElement<INavigationOnlineRequiredElement>(CloseElement);
        }

        void ForEachElement<T>(System.Action<T> action) where T : class
        {
            // The matches are copied to a list first, because the actions may close popups or pop
            // pages and change the stack while it is being walked.
            var elements = SelmerelNavigation.Current.Find<T>().ToList();
            foreach (var element in elements)
                action(element);
        }

        /// <summary>
        /// A popup element closes just itself. Any other element, such as a page, takes down every
        /// popup and the open alert and then returns to the root page. The PopToRootAsync task is
        /// not awaited.
        /// </summary>
        void CloseElement(object element)
        {
            if (element is IPopup popup)
            {
                ClosePopup(popup);
                return;
            }

            foreach (var p in SelmerelNavigation.Current.Find<IPopup>())
                ClosePopup(p);
            SelmerelNavigation.Current.DismissAlert((int)SelmerelAlert.Result.Cancel);
            SelmerelNavigation.Current.PopToRootAsync();
        }

        void ClosePopup(IPopup popup)
        {
            // Progress popups are cancelled through their own Cancel instead of being closed
            // directly.
            if (popup is IProgressPopup progressPopup)
                progressPopup.Cancel();
            else
                SelmerelNavigation.Current.ClosePopup(popup);
        }
    }
}
