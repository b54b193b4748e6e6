/*
 * Offers the talkback-mode ways to make a flow set. "Positions" copies the name and chosen count
 * into the target and pushes SetEditTalkbackPage. "Lights" opens light selection instead and
 * creates the set directly from the selected lights. Both paths pass along the same target object.
 */
namespace JaldaLin
{
	using System.Linq;
	using Xamarin.Forms;

	public class FlowSetAddTalkbackPage : BaseTargetPage
	{
		private readonly SetHeaderView _header;
		private readonly PositionsOptionButton _positionsButton;
		private readonly FlowSetButton _lightsButton;

		public FlowSetAddTalkbackPage(ITarget target) : base(target)
		{
			Title = Localization.Current.targets_name_flow_set;

			var layout = new Grid
			{
				Padding = new Thickness(20, 10),
				RowSpacing = 20,
			};
			layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			_header = new SetHeaderView();

			_positionsButton = new PositionsOptionButton()
			{
				AutomationId = "flow_position_button"
			};
			_positionsButton.Clicked += PositionsButtonClickedHandler;

			_lightsButton = new FlowSetButton(true)
			{
				AutomationId = "flow_option2_button",
				Text = Localization.Current.targets_edit_flow_set_option2,
				IconSource = "icon_lights_list.png",
			};
			_lightsButton.Clicked += LightsButtonClickedHandler;

			var note = new SelmerelLabel
			{
				Text = Localization.Current.targets_edit_flow_set_note,
				VerticalTextAlignment = TextAlignment.End,
				LineBreakMode = LineBreakMode.WordWrap,
			};

			// The counter places the header, the two buttons and the note in rows 0 to 3.
			var index = 0;
			layout.Children_Add(_header, 0, index++);
			layout.Children_Add(_positionsButton, 0, index++);
			layout.Children_Add(_lightsButton, 0, index++);
			layout.Children_Add(note, 0, index++);

			SetContent(layout);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_header.Name = _target.Name;
		}

		/// <summary>
		/// The header name and the positions count are written into the target before the edit page
		/// is pushed.
		/// </summary>
		void PositionsButtonClickedHandler()
		{
			_target.Name = _header.Name;
			_target.SetSize = _positionsButton.PositionsCount;
			ShowEditPage();
		}

		private async void LightsButtonClickedHandler()
		{
			_target.Name = _header.Name;
			// SetSize is cleared while selection is open and afterwards becomes the number of
			// selected lights, e.g. three lights give 3.
			_target.SetSize = 0;
			var lightSelectionPage = new SetLightSelectionPage(_target.SetAddress);

			lightSelectionPage.Finished += async (lights) =>
			{
				_target.SetSize = lights.Count();
				// Cleaning runs before CheckLights. If the check fails, the handler returns
				// without storing the target.
				SetHelper.CleanLights(lights, _target.SetAddress);

				var check = await SetCommon.CheckLights(lights);
				if (!check)
				{
					return;
				}
				// The set is stored before the setup commands are sent and the test UI is shown;
				// then navigation returns to the root.
				DataService.Instance.AddSetTarget(_target);

				var cmds = SetHelper.CreateSetupSetsCommands(lights, _target.SetAddress, _target.SetSize);
				await MultiUuidSenderAsync.SendCommands(cmds);
				await SetCommon.TestUI(_target);

				await SelmerelNavigation.Current.PopToRootAsync();
			};
			await SelmerelNavigation.Current.PushAsync(lightSelectionPage);
		}

		async void ShowEditPage()
		{
			var page = new SetEditTalkbackPage(_target) { DeletedTarget = DeletedTarget };
			await SelmerelNavigation.Current.PushAsync(page);
		}
	}
}
