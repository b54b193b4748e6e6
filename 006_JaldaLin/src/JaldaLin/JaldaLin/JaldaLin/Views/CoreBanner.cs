/*
 * Shows a one-row banner with a cancel button, a two-part text and a right button, whose contents
 * depend on a States value set through UpdateWithState. Each state picks its message, alignment,
 * button visibility and right-button caption. The button commands then read State to decide which
 * core page or Blackout action to call. The banner starts hidden, and UpdateWithState never
 * changes IsVisible, so the code that owns the banner must show it. The protected Text, Detail and
 * TextAlignment setters write to the label only when the value differs.
 */
using Xamarin.Forms;
using static JaldaLin.App;

namespace JaldaLin
{
    public class CoreBanner : Grid
    {
        private readonly DoubleLabel _text;
        private readonly TextButton _cancelButton;
        private readonly TextButton _rightButton;

		/// <summary>
		/// None is the initial state and has no case in either switch, so it keeps the labels and
		/// buttons as last set and makes the right button do nothing.
		/// </summary>
		public enum States { None, SceneEdit, ProgramPositionSelection, TargetPositionSelection, Blackout }
        public States State { get; private set; }
		
		protected string Text
        {
            set
            {
                if (_text.Text == value) return;
                _text.Text = value;   
            }
        }

        protected string Detail
        {
            set
            {
                if (_text.Detail == value) return;
                _text.Detail = value;   
            }
        }

        protected TextAlignment TextAlignment
        {
            set
            {
                if (_text.HorizontalTextAlignment == value) return;
                _text.HorizontalTextAlignment = value;   
            }
        }

        public CoreBanner()
        {
            BackgroundColor = Colors.GrayColor;
            ColumnSpacing = 0;
            VerticalOptions = LayoutOptions.Start;
            HeightRequest = Sizes.StandardHeight;
            IsVisible = false;

            // The cancel and right buttons size to their content in the outer columns, and the
            // text takes all the width between them.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            };

            _cancelButton = new TextButton
            {
                Text = Localization.Current.general_cancel,
                Margin = new Thickness(Sizes.Spacing, 0),
                Command = new Command(CancelButtonHandler)
            };

            _rightButton = new TextButton
            {
                Text = Localization.Current.general_ok,
                Margin = new Thickness(Sizes.Spacing, 0),
                Command = new Command(RightButtonHandler)
            };

            _text = new DoubleLabel
            {
                Margin = new Thickness(Sizes.Spacing, 0),
                TextColor = Color.White,
                FontSize = Sizes.Micro,
                GroupFontSizeEnabled = false,
                FitFontSize = false,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Fill
            };
            
            //Children
            Children.Add(_cancelButton, 0, 0);
            Children.Add(_text, 1, 0);
            Children.Add(_rightButton, 2, 0);
			
            // Records the None state; since no case matches, the cancel and ok captions set above
            // stay in place.
            UpdateWithState(States.None);
        }
		
        public void UpdateWithState(States state)
        {
            // State is stored before the switch, so both button handlers act on the latest state,
            // even for None.
            State = state;

			switch (state)
            {
                case States.SceneEdit:
                    
                    // Reads EditedScene.Name, so a scene must be under edit before SceneEdit is
                    // entered.
                    Text = Localization.Current.scenes_edit_scene + " " + DataService.Instance.EditedScene.Name;
                    Detail = string.Empty;
                    TextAlignment = TextAlignment.Center;
                    
                    _cancelButton.IsVisible = true;
                    _rightButton.Text = Localization.Current.general_ok;
                    _rightButton.IsVisible = true;
                    
                    break;
				
				case States.ProgramPositionSelection:
                    
                    Text = Localization.Current.programs_select_position_desc;
                    Detail = string.Empty;
                    TextAlignment = TextAlignment.Center;
                    
                    _cancelButton.IsVisible = true;
                    _rightButton.Text = Localization.Current.grid_position_auto_place;
                    _rightButton.IsVisible = true;
                    
                    break;
				
				case States.TargetPositionSelection:
                    
                    Text = Localization.Current.targets_select_position_desc;
                    Detail = string.Empty;
                    TextAlignment = TextAlignment.Center;
                    
                    // While a target position is being picked, cancel is hidden, so only
                    // auto-place is offered.
                    _cancelButton.IsVisible = false;
                    _rightButton.Text = Localization.Current.grid_position_auto_place;
                    _rightButton.IsVisible = true;

                    break;
				
				case States.Blackout:
                    // If Configurations is null, the lifted comparison is false, the same as for
                    // an empty collection. With 3 configurations, the text asks for 3 lights and
                    // the detail line offers configuring each lamp.
                    var lightsSelected = Blackout.Configurations?.Count > 0;
                    Text = lightsSelected
                        ? $"Please, select {Blackout.Configurations.Count} lights to configure bunch"
                        : "Please, select light to configure";
                    
                    Detail = lightsSelected ? "Or configure each lamp separately" : string.Empty;
                    
                    // Start alignment, unlike the centered text of the other states.
                    TextAlignment = TextAlignment.Start;
                    
                    _cancelButton.IsVisible = false;
                    _rightButton.Text = "Configure";
                    // The right button's visibility takes Blackout.IsConfigureVisible as read at
                    // this call; it is not refreshed until UpdateWithState runs again.
                    _rightButton.IsVisible = Blackout.IsConfigureVisible;
                    
                    break;
            }
        }

        private void CancelButtonHandler()
        {
            // Every state other than SceneEdit, including those whose cancel button is hidden,
            // resets the new program instead.
            if (State == States.SceneEdit)
            {
                App.Current.CorePage.CancelSceneEditing();
            }
            else
            {
                App.Current.CorePage.ResetNewProgram();
            }
        }

        private void RightButtonHandler()
        {
            // Dispatches on the current State; None matches no case and does nothing.
            switch (State)
            {
                case States.SceneEdit:
					
                    // Opens the scene page for the scene currently under edit.
                    SelmerelNavigation.PushAsync(new ScenePage(DataService.Instance.EditedScene));
                    break;
				
				case States.ProgramPositionSelection:
					
                    App.Current.CorePage.SetAutoPositionForNewProgram();
                    break;
				
				case States.TargetPositionSelection:
					
                    App.Current.CorePage.SetAutoPositionForNewTarget();
                    break;
				
				case States.Blackout:
                    Blackout.ConfigureSelectedLights();
                    break;
            }
        }
    }
}
