/*
 * Offers the ways to build a flow set: by a chosen number of positions, by picking lights from a
 * list, or by auto-detection. Each path first copies the header's name into the shared target. The
 * positions and auto-detection paths set the size from the positions button and open
 * SetEditTalkbackPage, telling it which path was taken. The light-picking path does the whole job
 * here: it sizes the set from the selection, checks the lights, stores the target, sends the setup
 * commands, offers a test and then returns to the root.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using JaldaLin.CommonAbstractions.Commands;
using JaldaLin.CommonAbstractions.Programs;
using JaldaLin.CommonAbstractions;

namespace JaldaLin
{
	public class FlowSetAddTalkbackPage : BaseTargetPage
	{
		private readonly SetHeaderView _header;
		private readonly PositionsOptionButton _positionsButton;
		private readonly FlowSetButton _lightsButton;
		private readonly FlowSetButton _autoDetection;

		private readonly Label _noteLabel;

		public FlowSetAddTalkbackPage (ITarget target) : base(target, false)
		{
			Title = Localization.Current.targets_name_flow_set;

			Grid layout = new Grid { RowSpacing = App.Sizes.FlowSetAddButtonsSpacing, Padding = App.Sizes.AddFlowSetLayoutPadding };
			// Row 0 belongs to the header, so the other controls are placed starting at row 1.
			// Each Add with row++ takes the next row.
			int row = 1;
			layout.RowDefinitions.Add (new RowDefinition { Height = App.Sizes.FlowSetAddButtonsSpacing });
			layout.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });  
			layout.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });  
			layout.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });  

			_header = new SetHeaderView ();
			layout.Children.Add (_header);

			_positionsButton = new PositionsOptionButton();
			_positionsButton.Clicked += PositionsButtonClickedHandler;
			layout.Children.Add (_positionsButton, 0, row++);

			_lightsButton = new FlowSetButton (true) { Text = Localization.Current.targets_edit_flow_set_option2, IconSource = "icon_lights_list.png" };
			_lightsButton.Clicked += LightsButtonClickedHandler;
			layout.Children.Add (_lightsButton, 0, row++);

			_autoDetection = new FlowSetButton (true) { Text = "Automatically create a Flow Set out of multiple AX2 PixelBars that are physically connected to each other.", IconSource = "icon_flow_set_auto_detection.png" };
			_autoDetection.Clicked += AutoDetectionHandler;

			_noteLabel = new SelmerelLabel { Text = Localization.Current.targets_edit_flow_set_note, TextColor = Color.White, VerticalTextAlignment = TextAlignment.End, LineBreakMode = LineBreakMode.WordWrap };
			layout.Children.Add (_noteLabel, 0, row++);

			Content = layout;
		}

        void AutoDetectionHandler()
        {
            _target.Name = _header.Name;
            _target.SetSize = _positionsButton.PositionsCount;
            ShowEditPage(true);
		}

        protected override void OnAppearing()
        {
			base.OnAppearing();

			// Reloaded on every appearance, so a name changed on a later page shows here again
			// after the user navigates back.
			_header.Name = _target.Name;
		}

		void PositionsButtonClickedHandler ()
		{
			_target.Name = _header.Name;
			_target.SetSize = _positionsButton.PositionsCount;
			// false tells the edit page that the set is being built from the position count, not
			// by auto-detection.
			ShowEditPage (false);
		}

		async void LightsButtonClickedHandler ()
		{
			_target.Name = _header.Name;
			// Cleared to 0 here and set again from the chosen lights, so an earlier position count
			// does not carry over into this path.
			_target.SetSize = 0;
			var page = new LightSelectionPage(_target.SetAddress);
			page.Finished += async lights => 
			{
			    // The set's size is the number of lights the user picked.
			    _target.SetSize = lights.Count();

				SetHelper.CleanLights(lights, _target.SetAddress);

				// If the user declines the warning about the lights, nothing is saved or sent, and
				// the selection page stays open.
				if (!await SetCommon.CheckLights(lights))
					return ;
				// The target is stored before the setup commands are sent and before the test is
				// offered.
				DataService.Instance.AddSetTarget(_target);

				await MultiUuidSenderAsync.SendCommands(SetHelper.CreateSetupSetsCommands(lights, _target.SetAddress, _target.SetSize));
				await SetCommon.TestUI(_target);
				// Returns to the root once setup and the optional test are done, which closes both
				// the selection page and this one.
				await SelmerelNavigation.PopToRootAsync();
			};
			await SelmerelNavigation.PushAsync(page);
		}

		async void ShowEditPage (bool autoDetection)
		{
			await SelmerelNavigation.PushAsync (new SetEditTalkbackPage(_target, autoDetection ) { DeletedTarget = DeletedTarget });
		}
    }
}
