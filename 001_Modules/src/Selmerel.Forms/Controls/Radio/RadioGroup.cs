/*
 * Keeps the selected key for a set of radio buttons. Assigning Buttons wires each button's click
 * to ButtonClickedHandler and then refreshes the buttons. A click looks up the clicked button's
 * key and sets Value. Handlers of ValueChanging can veto the change; otherwise the buttons are
 * refreshed and ValueChanged is raised with the old and new keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    public partial class RadioGroup<TKey, TView> where TView : IRadioButton
    {
        private Dictionary<TKey, TView> _buttons;

        public Dictionary<TKey, TView> Buttons
        {
            get => _buttons;
            set
            {
                _buttons = value;
                LoadButtons();
                RefreshButtons();
            }
        }

        private TKey _value;
        public TKey Value
        {
            get => _value;
            set
            {
                // Handlers veto by setting Cancel, which leaves the value and buttons as they
                // were. The setter does not compare with the current value, so setting the same
                // key still refreshes the buttons and raises ValueChanged.
                if(ValueChanging != null)
                {
                    var arg = new ValueChangingEventArgs();
                    ValueChanging(this, arg);
                    if (arg.Cancel)
                        return;
                }

                var oldValue = _value;
                _value = value;
                RefreshButtons();
                ValueChanged?.Invoke(this, new ValueChangedEventArgsT<TKey>(oldValue, Value));
            }
        }

        public event EventHandler<ValueChangingEventArgs> ValueChanging;
        public event EventHandler<ValueChangedEventArgsT<TKey>> ValueChanged;

        private void LoadButtons()
        {
            foreach (var item in _buttons)
            {
                if (item.Value is TextRadioButton b)
                {
                    // Removing before adding keeps a TextRadioButton subscribed once when
                    // LoadButtons runs again for the same instance.
                    b.Clicked -= ButtonClickedHandler;
                    b.Clicked += ButtonClickedHandler;
                }

                if (item.Value is SelmerelImageButton c)
                    c.Clicked += () => ButtonClickedHandler(c, EventArgs.Empty);

                if (item.Value is LayerEffectRadioButton d)
                    d.Clicked += () => ButtonClickedHandler(d, EventArgs.Empty);

                if (item.Value is ColorRadioButton e)
                    e.Clicked += (s, ev) => ButtonClickedHandler(e, EventArgs.Empty);
            }
        }

        private void ButtonClickedHandler(object sender, EventArgs e)
        {
            // The key is found by comparing each button with the sender; First throws if the
            // sender is not in _buttons.
            var entry = _buttons.First(p => p.Value.Equals(sender));
            OnButtonClicked(entry.Key);
        }

        protected virtual void OnButtonClicked(TKey value)
        {
            Value = value;
        }
    }
}
