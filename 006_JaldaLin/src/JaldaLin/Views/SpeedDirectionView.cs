/*
 * Four equal buttons (repeat, backward, stop, forward) choose a playback direction and pause or
 * resume a speed. Each user change raises Changed with a direction code and a speed. Stop saves
 * the current speed and sends 0, and pressing a play button restores the saved value.
 * SetSpeedDirection loads a state from outside and updates the button highlights without raising
 * Changed.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SpeedDirectionView : Grid
    {
        /// <summary>
        /// Codes below 2 mean repeat, and even codes mean forward; SetSpeedDirection relies on both
        /// rules.
        /// </summary>
        private const int DIRECTION_FORWARD_REPEAT = 0;
        private const int DIRECTION_BACKWARD_REPEAT = 1;
        private const int DIRECTION_FORWARD = 2;
        private const int DIRECTION_BACKWARD = 3;

        /// <summary>
        /// Holds whichever of backward, stop or forward is highlighted. Repeat is tracked only
        /// through its own IsSelected.
        /// </summary>
        private SelmerelImageButton _selectedButton;
        private readonly SelmerelImageButton _repeatButton;
        private readonly SelmerelImageButton _backwardButton;
        private readonly SelmerelImageButton _stopButton;
        private readonly SelmerelImageButton _forwardButton;

        /// <summary>
        /// Called with (direction, speed) after each user-driven change.
        /// </summary>
        public Action<int, int> Changed;
        private int _direction;
        private int _speed;
        private int _previousSpeed;

        public SpeedDirectionView()
        {
            HeightRequest = SelmerelSizes.EditorButtonHeight;

            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            _repeatButton = new SelmerelImageButton("ic_action_repeat.png");
            _repeatButton.Clicked += RepeatButtonClickHandler;
            Children.Add(_repeatButton, 0, 0);

            // Scale -1 mirrors the play icon so it points backward.
            _backwardButton = new SelmerelImageButton("ic_action_play.png") { Scale = -1 };
            _backwardButton.Clicked += BackwardButtonClickHandler;
            Children.Add(_backwardButton, 1, 0);

            _stopButton = new SelmerelImageButton("ic_action_stop.png");
            _stopButton.Clicked += StopButtonClickHandler;
            Children.Add(_stopButton, 2, 0);

            _forwardButton = new SelmerelImageButton("ic_action_play.png");
            _forwardButton.Clicked += ForwardButtonClickHandler;
            Children.Add(_forwardButton, 3, 0);
        }

        private void BackwardButtonClickHandler()
        {
            // Pressing the play button that is already highlighted does nothing, so Changed is not
            // raised twice.
            if (_backwardButton.IsSelected) { return; }

            UpdateSelectedButton(_backwardButton);
            _speed = _previousSpeed;
            _direction = _repeatButton.IsSelected ? DIRECTION_BACKWARD_REPEAT : DIRECTION_BACKWARD;
            Changed?.Invoke(_direction, _speed);
        }

        private void ForwardButtonClickHandler()
        {
            if (_forwardButton.IsSelected) { return; }

            UpdateSelectedButton(_forwardButton);
            _speed = _previousSpeed;
            _direction = _repeatButton.IsSelected ? DIRECTION_FORWARD_REPEAT : DIRECTION_FORWARD;
            Changed?.Invoke(_direction, _speed);
        }

        private void StopButtonClickHandler()
        {
            if (_stopButton.IsSelected) { return; }

            UpdateSelectedButton(_stopButton);
            // The speed in use is saved so that either play button can bring it back after a stop.
            // The direction is left unchanged and sent along with speed 0.
            _previousSpeed = _speed;
            _speed = 0;
            Changed?.Invoke(_direction, _speed);
        }

        private void RepeatButtonClickHandler()
        {
            // Repeat toggles independently of the other buttons. Its direction code is rebuilt
            // from the highlighted button: forward gives 0 or 2, and any other selection, stop
            // included, gives 1 or 3. The current speed, possibly 0, is sent with it.
            _repeatButton.IsSelected = !_repeatButton.IsSelected;

            if (_selectedButton == _forwardButton)
            {
                _direction = _repeatButton.IsSelected ? DIRECTION_FORWARD_REPEAT : DIRECTION_FORWARD;
            }
            else
            {
                _direction = _repeatButton.IsSelected ? DIRECTION_BACKWARD_REPEAT : DIRECTION_BACKWARD;
            }
            Changed?.Invoke(_direction, _speed);
        }

        private void UpdateSelectedButton(SelmerelImageButton button)
        {
            if (_selectedButton != null) { _selectedButton.IsSelected = false; }
            _selectedButton = button;
            _selectedButton.IsSelected = true;
        }

        public void SetSpeedDirection(int speed, int direction)
        {
            _speed = speed;
            // With a speed of 0 there is nothing to restore, so 1000 is saved instead; pressing
            // play after loading a stopped state then starts at 1000.
            _previousSpeed = speed == 0 ? 1000 : speed;
            _direction = direction;

            var selectedButton = _stopButton;
            if (_selectedButton != null) { _selectedButton.IsSelected = false; }
            // For example, speed 500 with direction 1 highlights repeat and backward, while speed
            // 0 highlights stop whatever the direction is.
            _repeatButton.IsSelected = direction < 2;
            if (speed > 0)
            {
                selectedButton = direction % 2 == 0 ? _forwardButton : _backwardButton;
            }
            _selectedButton = selectedButton;
            _selectedButton.IsSelected = true;
        }
    }
}
