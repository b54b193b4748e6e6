/*
 * A banner row that sits at the top of its parent and shows a prompt between a cancel button and
 * an action button. It stays hidden while its state is None. The static Update finds the first
 * banner in navigation and works out the state from app-wide conditions in a fixed priority. It
 * then applies that state through SetState, which sets the text and the buttons. The button
 * handlers act on the stored State, so a change in the underlying conditions shows only after
 * Update is called again.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class CoreBanner : Grid
    {
        public enum States
        {
            None,
            SceneEdit,
            ProgramPositionSelection,
            TargetPositionSelection,
            Blackout
        }

        private readonly Label _text;
        private readonly TextButton _cancelButton;
        private readonly TextButton _rightButton;

        /// <summary>
        /// Holds the state last applied by SetState and starts at None, the enum's default, so the
        /// first change to any other state makes the banner visible.
        /// </summary>
        private States State { get; set; }

        public CoreBanner()
        {
            IsVisible = false;
            BackgroundColor = SelmerelColors.GrayColor;
            VerticalOptions = LayoutOptions.Start;
            HeightRequest = SelmerelSizes.StandardHeight;
            ColumnSpacing = 0;

            // Three columns: an auto-sized cancel button, text filling the remaining width, and an
            // auto-sized right button.
            ColumnDefinitions = new ColumnDefinitionCollection()
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            };

            _cancelButton = new TextButton
            {
                Text = Localization.Current.general_cancel,
                Margin = new Thickness(SelmerelSizes.Spacing, 0),
                Command = new Command(CancelButtonHandler)
            };
            // The right button's text is set again in each SetState case, so the OK given here is
            // only the initial label.
            _rightButton = new TextButton
            {
                AutomationId = "auto_place_button",
                Text = Localization.Current.general_ok,
                Margin = new Thickness(SelmerelSizes.Spacing, 0),
                Command = new Command(RightButtonHandler)
            };
            _text = new SelmerelLabel
            {
                Margin = new Thickness(SelmerelSizes.Spacing, 0),
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Fill
            };

            this.Children_Add(_cancelButton, 0, 0);
            this.Children_Add(_text, 1, 0);
            this.Children_Add(_rightButton, 2, 0);

            // State is still None, so neither visibility branch runs and the switch has no None
            // case; the banner stays hidden as set above.
            SetState(States.None);
        }


        /// <summary>
        /// Uses the first banner found in navigation; when there is none, it breaks into an
        /// attached debugger and returns without changing anything.
        /// </summary>
        public static void Update()
        {
            var banner = SelmerelNavigation.Current.FindFirst<CoreBanner>();

            if (banner == null)
            {
                System.Diagnostics.Debugger.Break();
                return;
            }

            var state = GetBannerState();
            banner.SetState(state);
        }

        /// <summary>
        /// Priority order: scene editing beats everything, then blackout, then program position
        /// selection, then target position selection, otherwise None. For example, a scene being
        /// edited while the programs tab waits for a position gives SceneEdit.
        /// </summary>
        private static States GetBannerState()
        {
            if (DataService.Instance.EditedScene != null)
                return States.SceneEdit;

            // Blackout counts only while the lights tab is visible; otherwise it falls through to
            // the tab checks below instead of returning None.
            if (Blackout.IsActive)
            {
                var lightsTab = SelmerelNavigation.Current.FindFirst<LightsTab>();

                if (lightsTab != null && lightsTab.IsVisible)
                    return States.Blackout;
            }

            var programsTab = SelmerelNavigation.Current.FindFirst<ProgramsTab>();

            if (programsTab != null && programsTab.IsVisible && programsTab.WaitNewItemsPosition)
                return States.ProgramPositionSelection;

            var targetsTab = SelmerelNavigation.Current.FindFirst<TargetsTab>();

            if (targetsTab != null && targetsTab.IsVisible && targetsTab.WaitNewItemsPosition)
                return States.TargetPositionSelection;

            return States.None;
        }

        /// <summary>
        /// Visibility changes only on transitions into or out of None. SceneEdit to Blackout leaves
        /// the banner shown, and Blackout to None hides it.
        /// </summary>
        private void SetState(States state)
        {
            if (state == States.None && State != States.None)
                IsVisible = false;
            else if (state != States.None && State == States.None)
                IsVisible = true;


            State = state;

            // None has no case, so on hiding, the label and buttons keep the previous state's
            // contents until the next shown state overwrites them.
            switch (state)
            {

                case States.SceneEdit:
                    // EditedScene is non-null here when the state came from GetBannerState, which
                    // returns SceneEdit only in that case.
                    _text.Text = $"{Localization.Current.scenes_edit_scene} {DataService.Instance.EditedScene.Name}";
                    _cancelButton.IsVisible = true;
                    _rightButton.Text = Localization.Current.general_ok;
                    _rightButton.IsVisible = true;
                    break;


                case States.ProgramPositionSelection:
                    _text.Text = Localization.Current.programs_select_position_desc;
                    _cancelButton.IsVisible = true;
                    _rightButton.Text = Localization.Current.grid_position_auto_place;
                    _rightButton.IsVisible = true;
                    break;


                case States.TargetPositionSelection:
                    _text.Text = Localization.Current.targets_select_position_desc;
                    _cancelButton.IsVisible = false;
                    _rightButton.Text = Localization.Current.grid_position_auto_place;
                    _rightButton.IsVisible = true;
                    break;


                case States.Blackout:
                    // When Configurations is null, the lifted comparison `?.Count > 0` is false
                    // and the single-light prompt is used. With 3 configurations, the text asks to
                    // select 3 lights.
                    var areLightsSelected = Blackout.Configurations?.Count > 0;
                    _text.Text = areLightsSelected ? $"Please, select {Blackout.Configurations.Count} lights to configure bunch " +
                                                     $"or configure each lamp separately" : $"Please, select light to configure";
                    _cancelButton.IsVisible = false;
                    _rightButton.Text = "Configure";
                    // The Configure button appears only when Blackout reports it should, so the
                    // banner may show text alone.
                    _rightButton.IsVisible = Blackout.IsConfigureVisible;
                    break;

            }
        }

        /// <summary>
        /// Cancel is visible only in SceneEdit and ProgramPositionSelection, so the else branch
        /// serves program position selection by resetting the pending new program on the programs
        /// tab.
        /// </summary>
        private void CancelButtonHandler()
        {
            if (State == States.SceneEdit)
                SceneNavigation.CancelSceneEditing();
            else
                SelmerelNavigation.Current.FindFirst<ProgramsTab>().ResetNewProgram();
        }

        /// <summary>
        /// Dispatches on the stored State; with None, no case matches and a press does nothing.
        /// </summary>
        private void RightButtonHandler()
        {
            switch (State)
            {
                case States.SceneEdit:
                    // Confirming a scene edit opens a page for the edited scene; the push is not
                    // awaited.
                    var page = new ScenePage(DataService.Instance.EditedScene);
                    SelmerelNavigation.Current.PushAsync(page);
                    break;


                case States.TargetPositionSelection:
                    SelmerelNavigation.Current.FindFirst<TargetsTab>().SetAutoPositionForNewTarget();
                    break;


                case States.ProgramPositionSelection:
                    SelmerelNavigation.Current.FindFirst<ProgramsTab>().SetAutoPositionForNewProgram();
                    break;


                case States.Blackout:
                    Blackout.ConfigureSelectedLights();
                    break;


            }
        }
    }
}
