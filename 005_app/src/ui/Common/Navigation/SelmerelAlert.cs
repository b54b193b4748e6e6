using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>
    /// An alert or action sheet, built with Set/Add calls and shown by the platform (INativeService.CreateAlert).
    /// Display returns the Result of the chosen button (an item: Result.Item + its index) and runs its action.
    /// </summary>
    public abstract class SelmerelAlert
    {
        private const String TAG = "SelmerelAlert";

        public enum Result
        {
            Cancel = -3,
            Destruction = -2,
            Accept = -1,
            Item = 0
        }

        protected class AlertButton
        {
            public String Text;
            public Action Action;
        }

        public static SelmerelAlert CurrentAlert { get; private set; }

        protected readonly SelmerelAlertStyle Style;
        protected readonly String Caller;
        protected String Title;
        protected String Message;
        protected AlertButton Accept;
        protected AlertButton Cancel;
        protected AlertButton Destruction;
        protected readonly List<AlertButton> Items = new List<AlertButton>();

        private TaskCompletionSource<int> _dismissed;

        protected SelmerelAlert(SelmerelAlertStyle style, String caller)
        {
            Style = style;
            Caller = caller;
        }

        public SelmerelAlert SetTitle(String title)
        {
            Title = title;
            return this;
        }

        public SelmerelAlert SetMessage(String message)
        {
            Message = message;
            return this;
        }

        public SelmerelAlert AddAccept(String text = null, Action action = null)
        {
            Accept = new AlertButton { Text = text ?? Localization.Current.general_ok, Action = action };
            return this;
        }

        public SelmerelAlert AddCancel(String text = null, Action action = null)
        {
            Cancel = new AlertButton { Text = text ?? Localization.Current.general_cancel, Action = action };
            return this;
        }

        public SelmerelAlert AddDestruction(String text, Action action = null)
        {
            Destruction = new AlertButton { Text = text, Action = action };
            return this;
        }

        public SelmerelAlert AddItem(String text, Action action)
        {
            Items.Add(new AlertButton { Text = text, Action = action });
            return this;
        }

        /// <summary>The platform shows the alert and returns the chosen Result.</summary>
        protected abstract Task<int> Show();

        public async Task<int> Display()
        {
            Logger.Info(TAG, $"{Style} '{Title}' '{Message}' from {Caller}");
            CurrentAlert = this;
            _dismissed = new TaskCompletionSource<int>();
            int result;
            try
            {
                var shown = Show();
                result = await await Task.WhenAny(shown, _dismissed.Task);
            }
            finally
            {
                if (CurrentAlert == this)
                    CurrentAlert = null;
            }
            AlertButton button = result == (int)Result.Accept ? Accept
                : result == (int)Result.Destruction ? Destruction
                : result >= (int)Result.Item && result - (int)Result.Item < Items.Count ? Items[result - (int)Result.Item]
                : Cancel;
            button?.Action?.Invoke();
            return result;
        }

        public async Task<bool> DisplayConfirmation()
        {
            return await Display() == (int)Result.Accept;
        }

        public Task<bool> DisplayConfirmationOkCancel()
        {
            if (Accept == null)
                AddAccept();
            if (Cancel == null)
                AddCancel();
            return DisplayConfirmation();
        }

        public void Dismiss(int result)
        {
            _dismissed?.TrySetResult(result);
            Close();
        }

        /// <summary>The platform closes the alert it shows.</summary>
        protected abstract void Close();
    }
}
