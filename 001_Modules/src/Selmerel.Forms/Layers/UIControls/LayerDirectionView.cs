/*
 * A row of image buttons (optional knight rider, backward, stop, forward) that edits a direction
 * byte plus a separate stopped flag. Each click works out a new byte and goes through SetValue or
 * SetStopped. These first raise ValueChanging and abort if a handler cancels, then update state
 * and raise ValueChanged with whether the view was stopped before. Setting Value or IsStopped
 * directly only refreshes which buttons look selected and raises no events.
 */
using System;
using Selmerel.UI.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LayerDirectionView : Grid
    {
        readonly SelmerelImageButton _knightriderButton;
        readonly SelmerelImageButton _backwardButton;
        readonly SelmerelImageButton _forwardButton;
        readonly SelmerelImageButton _stopButton;

        public event EventHandler<ValueChangingEventArgs> ValueChanging;
        public event Action<bool> ValueChanged;

        byte _value;
        public byte Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                RefreshButtons();
            }
        }

        bool _isStopped;

        public bool IsStopped
        {
            get
            {
                return _isStopped;
            }
            set
            {
                _isStopped = value;
                RefreshButtons();
            }
        }

        /// <summary>
        /// Without the knight rider button, column 0 stays empty and _knightriderButton stays null,
        /// which RefreshButtons checks for.
        /// </summary>
        public LayerDirectionView(bool withKnightRider)
        {
            this.HeightRequest = SelmerelSizes.EditorButtonHeight;

            //4 columns; the left-most one holds the knight rider button if applicable.
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            //Knight rider button on the left
            if (withKnightRider)
            {
                _knightriderButton = new SelmerelImageButton("ic_action_knightrider.png");
                _knightriderButton.Clicked += KnightRiderButtonClickedHandler;
                this.Children.Add(_knightriderButton, 0, 0);
            }


            _backwardButton = new SelmerelImageButton("ic_action_play.png")
            {
                //Rotate 180 degrees
                Scale = -1
            };
            _backwardButton.Clicked += BackwardButtonClickHandler;
            this.Children.Add(_backwardButton, 1, 0);

            //Stop
            _stopButton = new SelmerelImageButton("ic_action_stop.png");
            _stopButton.Clicked += StopButtonClickedHandler;
            this.Children.Add(_stopButton, 2, 0);


            _forwardButton = new SelmerelImageButton("ic_action_play.png");
            _forwardButton.Clicked += ForwardButtonClickHandler;
            this.Children.Add(_forwardButton, 3, 0);

        }

        /// <summary>
        /// A click while already stopped is ignored, so no ValueChanging is raised.
        /// </summary>
        void StopButtonClickedHandler()
        {
            if (IsStopped)
                return;
            SetStopped();
        }

        void KnightRiderButtonClickedHandler()
        {
            // While stopped, the knight rider bit is set rather than toggled, so leaving stop this
            // way always turns it on; while running, a click toggles it.
            byte changedValue = IsStopped ? BitUtils.SetBit(Value, 2) : BitUtils.ToggleBit(Value, 2);
            SetValue(changedValue);
        }

        void BackwardButtonClickHandler()
        {
            //Bit 0 set = backwards, bit 2 = knight rider
            byte changedValue = BitUtils.SetBit(Value, 0);
            changedValue = BitUtils.ResetBit(changedValue, 2);
            SetValue(changedValue);
        }

        void ForwardButtonClickHandler()
        {
            //Bit 0 cleared = forwards, bit 2 = knight rider
            byte changedValue = BitUtils.ResetBit(Value, 0);
            changedValue = BitUtils.ResetBit(changedValue, 2);
            SetValue(changedValue);
        }

        void SetStopped()
        {
            if (OnValueChanging())
                return;

            IsStopped = true;
            OnValueChanged(false);
        }

        /// <summary>
        /// Returns early only when the byte is unchanged and the view is running, so choosing the
        /// current direction while stopped still restarts. wasStopped is read before IsStopped is
        /// cleared so listeners can tell a restart from a plain direction change.
        /// </summary>
        void SetValue(byte value)
        {
            if ((Value == value) && (!IsStopped))
                return;
            if (OnValueChanging())
                return;
            Value = value;
            bool wasStopped = IsStopped;
            IsStopped = false;
            OnValueChanged(wasStopped);
        }

        /// <summary>
        /// True means a handler cancelled, and the caller then leaves all state untouched.
        /// </summary>
        bool OnValueChanging()
        {
            var e = new ValueChangingEventArgs();
            ValueChanging?.Invoke(this, e);
            return e.Cancel;
        }

        void OnValueChanged(bool wasStopped)
        {
            ValueChanged?.Invoke(wasStopped);
        }

        /// <summary>
        /// Stop is selected when stopped. When running, knight rider is selected if bit 2 is set,
        /// forward if bits 0 and 2 are clear, and backward if bit 0 is set and bit 2 is clear; for
        /// example, 0b101 while running selects only knight rider. Without that button knightRider
        /// stays 0, so bit 2 is ignored.
        /// </summary>
        void RefreshButtons()
        {
            byte direction = BitUtils.GetBit(_value, 0);
            byte knightRider = 0;

            //Stop
            _stopButton.IsSelected = IsStopped;

            if (_knightriderButton != null)
            {
                knightRider = BitUtils.GetBit(_value, 2);
                _knightriderButton.IsSelected = !IsStopped && knightRider != 0;
            }

            //Forwards button.
            _forwardButton.IsSelected = (!IsStopped) && (direction == 0) && (knightRider == 0);

            //Backwards button.
            _backwardButton.IsSelected = (!IsStopped) && (direction != 0) && (knightRider == 0);
        }
    }
}
