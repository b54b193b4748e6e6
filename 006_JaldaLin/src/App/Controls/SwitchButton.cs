/*
 * Two-segment on/off control in which two radio-style buttons share one click handler, and the
 * toggle state is mirrored into their selection flags. A click on the unselected half does one of
 * two things. If Toggling has a subscriber, it raises Toggling and leaves the state change to that
 * subscriber. Otherwise it applies the new state itself and raises Toggled.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
	public class SwitchButton : Grid
	{

		readonly TextRadioButton offButton;
		readonly TextRadioButton onButton;

		bool _isToggled;
		public bool IsToggled
		{
			get
			{
				return _isToggled;
			}
			set
			{
				SetIsToggled(value);
			}
		}

		/// <summary>
		/// Null clears both selections and reads back as false; setting state here raises no
		/// events.
		/// </summary>
		public void SetIsToggled(bool? isToggled)
		{
			if (isToggled.HasValue)
			{
				_isToggled = isToggled.Value;
				onButton.IsSelected = _isToggled;
				offButton.IsSelected = !_isToggled;
			}
			else
			{
				_isToggled = false;
				onButton.IsSelected = false;
				offButton.IsSelected = false;
			}
		}

		public event EventHandler Toggling;
		public event EventHandler Toggled;

		public SwitchButton() : this(Localization.Current.general_off, Localization.Current.general_on)
		{

		}

		public SwitchButton(string offText, string onText)
		{
			ColumnSpacing = 0;
			ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
			ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });

			offButton = new TextRadioButton
			{
				Text = offText
			};
			offButton.Clicked += ButtonClickedHandler;
			onButton = new TextRadioButton
			{
				Text = onText
			};

			onButton.Clicked += ButtonClickedHandler;

			Children.Add(offButton);
			Children.Add(onButton, 1, 0);

			IsToggled = false;
		}



		protected void ButtonClickedHandler(object sender, EventArgs e)
		{
			var source = (TextRadioButton)sender;

			// A click on the half that is already selected is ignored, so no events fire.
			if (source.IsSelected)
			{
				return;
			}

			var isToggled = source == onButton;

			// With a Toggling subscriber attached, the state stays unchanged until that subscriber
			// sets IsToggled.
			var toggling = Toggling;
			if (toggling != null)
			{
				toggling?.Invoke(this, EventArgs.Empty);
			}
			else
			{
				IsToggled = isToggled;
				Toggled?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
