/*
 * Builds a stepper row of a minus button, a numeric text entry and a plus button, and routes all
 * three through the Value setter. The setter clamps to MinimumValue..MaximumValue and lets
 * ValueChanging subscribers cancel. It then stores the value, raises ValueChanged and rewrites the
 * entry text through the optional formatter. The buttons add or subtract Step plus
 * IncrementOffset, and the entry commits its text when focus leaves it.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class NumericEntryControl : Grid
    {
        /// <summary>
        /// Receives the current value and a flag that is true after a set and false on focus or
        /// unparsable input; a null formatter or a null result falls back to the plain number.
        /// </summary>
        private readonly Func<int, bool, string> _formatter;

        public NumericEntryControl(Func<int, bool, string> formatter = null)
        {
            MaximumValue = 100;
            _formatter = formatter;
            HeightRequest = SelmerelSizes.StandardHeight;
            ColumnSpacing = 5;
            // Five star columns weighted 1,1,2,1,1: the minus button spans the first two, the
            // entry takes the wide middle one and the plus button spans the last two.
            var colsDef = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
            ColumnDefinitions.Add(colsDef);
            ColumnDefinitions.Add(colsDef);
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            ColumnDefinitions.Add(colsDef);
            ColumnDefinitions.Add(colsDef);

            _minusButton = new TextButton();
            _minusButton.Clicked += MinusButtonClickedHandler;
            Children.Add(_minusButton);
            SetColumnSpan(_minusButton, 2);

            _entry = new SelmerelEntry { TextColor = Color.White, Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.Center, BackgroundColor = Color.Transparent, SelectAllOnFocus = true };
            _entry.Focused += EntryFocusedHandler;
            _entry.Unfocused += EntryUnfocusedHandler;
            Children.Add(_entry, 2, 0);

            _plusButton = new TextButton();
            _plusButton.Clicked += PlusButtonClickedHandler;
            Children.Add(_plusButton, 3, 0);
            SetColumnSpan(_plusButton, 2);
        }

        public event EventHandler<ValueChangingEventArgs> ValueChanging;
        public event Action<int> ValueChanged;

        public int Value
        {
            get { return _value; }
            set
            {
                var value2 = value;
                // Clamping comes first, e.g. with MinimumValue 0 and MaximumValue 100, 130 becomes
                // 100 and -4 becomes 0.
                if (value2 < MinimumValue)
                {
                    value2 = MinimumValue;
                }
                else if (value2 > MaximumValue)
                {
                    value2 = MaximumValue;
                }

                if (ValueChanging != null)
                {
                    var args = new ValueChangingEventArgs();
                    ValueChanging(this, args);
                    // On cancel _value keeps its old value and the text is redrawn from it, which
                    // discards whatever was typed.
                    if (args.Cancel)
                    {
                        FormatEntryText(true);
                        return;
                    }
                }

                _value = value2;
                ValueChanged?.Invoke(value2);
                // Runs even when the value did not change, so the entry is always reset to the
                // formatted form.
                FormatEntryText(true);
            }
        }

        public int Step
        {
            get => _step;
            set
            {
                // The stored step stays between 1 and MaximumValue, so 0 or a negative step
                // becomes 1.
                if (value > MaximumValue)
                {
                    _step = MaximumValue;
                }
                else if (value < 1)
                {
                    _step = 1;
                }
                else
                {
                    _step = value;
                }
                _minusButton.Text = $"-{value}";
                _plusButton.Text = $"+{value}";
            }
        }


        protected readonly SelmerelEntry _entry;
        private readonly TextButton _plusButton;
        private readonly TextButton _minusButton;

        void PlusButtonClickedHandler(object sender, EventArgs e)
        {
            OnIncrement(true);
        }

        protected virtual void OnIncrement(bool increment)
        {
            // e.g. Value 98, Step 5, IncrementOffset 0: plus asks for 103, which the setter clamps
            // to 100; minus from 3 asks for -2, which becomes MinimumValue.
            Value += (increment ? 1 : -1) * (Step + IncrementOffset);
        }

        void EntryFocusedHandler(object sender, FocusEventArgs e)
        {
            FormatEntryText();
        }

        void EntryUnfocusedHandler(object sender, FocusEventArgs e)
        {
            // Text that is not an integer is dropped and the current value redrawn; a valid number
            // goes through the setter and is clamped there.
            if (!Int32.TryParse((sender as Entry).Text, out int result))
            {
                FormatEntryText();
            }
            else
            {
                Value = result;
            }
        }

        void MinusButtonClickedHandler(object sender, EventArgs e)
        {
            OnIncrement(false);
        }

        private int _step;
        /// <summary>
        /// MinimumValue and IncrementOffset start at 0 and MaximumValue is set to 100 in the
        /// constructor; these are plain fields, so changing them does not re-clamp the current
        /// Value.
        /// </summary>
        public int MinimumValue;
        public int IncrementOffset;
        public int MaximumValue;

        private int _value;

        private void FormatEntryText(bool flag = false)
        {
            _entry.Text = _formatter?.Invoke(Value, flag) ?? Value.ToString();
        }
    }
}
