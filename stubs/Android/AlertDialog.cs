// Stand-in for Android's AlertDialog: the phone's screen shows it as a dialog (Xamarin.Forms.Dialogs) with its title,
// message, items and buttons. The one chosen is clicked with its Which (positive -1, negative -2, neutral -3, an item
// its index); the back key cancels it; Dismiss takes it off the screen.
using System;
using Xamarin.Forms;

namespace Android.Content
{
    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }
}

namespace Android.App
{
    public class AlertDialog : Java.Lang.Object
    {
        private readonly DialogRequest _request = new DialogRequest();
        private EventHandler<Android.Content.DialogClickEventArgs> _positive, _negative, _neutral, _item;
        private bool _dismissed;

        public event EventHandler CancelEvent;

        public class Builder
        {
            private readonly AlertDialog _dialog = new AlertDialog();

            public Builder(Android.Content.Context context)
            {
            }

            public Builder SetTitle(string title) { _dialog._request.Title = title; return this; }

            public Builder SetMessage(string message) { _dialog._request.Message = message; return this; }

            public Builder SetItems(string[] items, EventHandler<Android.Content.DialogClickEventArgs> handler) { _dialog._request.Buttons = items; _dialog._item = handler; return this; }

            public Builder SetPositiveButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler) { _dialog._request.Accept = text; _dialog._positive = handler; return this; }

            public Builder SetNegativeButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler) { _dialog._request.Destruction = text; _dialog._negative = handler; return this; }

            public Builder SetNeutralButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler) { _dialog._request.Cancel = text; _dialog._neutral = handler; return this; }

            public AlertDialog Create() => _dialog;
        }

        public async void Show()
        {
            _request.Kind = _request.Buttons.Length > 0 || _request.Destruction != null ? DialogKind.ActionSheet : DialogKind.Alert;
            var answer = await Dialogs.Ask(_request);
            if (_dismissed)
                return;
            var item = Array.IndexOf(_request.Buttons, answer);
            if (answer != null && answer == _request.Accept)
                _positive?.Invoke(this, new Android.Content.DialogClickEventArgs(-1));
            else if (answer != null && answer == _request.Destruction)
                _negative?.Invoke(this, new Android.Content.DialogClickEventArgs(-2));
            else if (answer != null && answer == _request.Cancel)
                _neutral?.Invoke(this, new Android.Content.DialogClickEventArgs(-3));
            else if (answer != null && item >= 0)
                _item?.Invoke(this, new Android.Content.DialogClickEventArgs(item));
            else
                CancelEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Dismiss()
        {
            _dismissed = true;
            Dialogs.Close(_request);
        }
    }
}
