/*
 * Edits the lights of an existing sync or flow set while nearby lights are prompted to join it. A
 * one-second timer reloads the light list for the current position on the main thread. Once every
 * 60 ticks it queues a tapping request and flushes all queued BoxCommands in one batch, and the
 * counter passed to Refresh sets how soon that flush comes. Position changes, light removal and
 * added positions all queue commands into the shared _commands list. Leaving the page sends a
 * tapping stop that carries the last request token.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SelmerelCore.Commands;
using SelmerelForms;
using Xamarin.Forms;

namespace JaldaLin
{
	public class SetEditTalkbackPage : BaseTargetEditPage
	{
		/// <summary>
		/// Upper bound on positions, enforced when positions are added.
		/// </summary>
		private const int MAX_SIZE = 128;
		/// <summary>
		/// Static, so tokens keep rising across every instance of this page; _tappingToken keeps
		/// the last one issued here for the stop command.
		/// </summary>
		private static int _nextTappingToken = 0;

		private int _position = 0;
		private Timer _refreshTimer;
		/// <summary>
		/// Ticks since the last Refresh; a flush happens when this value is a multiple of 60.
		/// </summary>
		private int _refreshCounter;
		private int _tappingToken = 0;

		/// <summary>
		/// Queue shared by every command builder on this page; only SendCommands and SendCommands2
		/// empty it.
		/// </summary>
		private readonly List<BoxCommand> _commands = new List<BoxCommand>();
		private readonly SelmerelImageButton _testButton;
		private readonly LightSelectionListView _lightsView;
		private readonly SetPositionView _positionView;

		public SetEditTalkbackPage(ITarget target) : base(target)
		{
			Title = !IsFlow ? Localization.Current.targets_name_sync_set : Title = Localization.Current.targets_name_flow_set;

			if (target.IsSoloSet) {
				// Limits solo set names to 44 characters.
				Header.NameMaxLength = 60 - 16;
			}

			_testButton = new ToolbarButton("toolbar_icon_test_pattern.png", false) { HorizontalOptions = LayoutOptions.End };
			_testButton.Clicked += () => { SetCommon.Test(_target); };
			AddNavigationBarItem(_testButton);

			var addButton = new AddLightsButton
			{
				AutomationId = "add_lights_button",
				BackgroundColor = SelmerelColors.DarkGrayColor,
				HeightRequest = SelmerelSizes.ListViewCellHeight
			};
			addButton.Clicked += SelectLightsForCurrentPosition;

			_lightsView = new LightSelectionListView();
			_lightsView.LightSelected += RemoveLight;
			_lightsView.Footer = addButton;
			_lightsView.SetIdentifyHandler += LightSetIdentifyHandler;

			var headerLabel = new SelmerelLabel
			{
				Text = Localization.Current.targets_edit_sync_set_headline,
				BackgroundColor = SelmerelColors.DarkGrayColor,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				HeightRequest = SelmerelSizes.StandardHeight
			};

		    _positionView = new SetPositionView();

			var grid = new Grid {RowSpacing = SelmerelSizes.Spacing, Padding = new Thickness(SelmerelSizes.Spacing)};
			grid.RowDefinitions.Add(new RowDefinition { Height = SelmerelSizes.StandardHeight });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			grid.Children.Add(Header, 0, 0);

		    // Flow sets get the position navigator in the second row; sync sets get the headline
		    // label there instead.
		    var third = IsFlow ? _positionView : (View)headerLabel;
		    grid.Children.Add(third, 0, 1);

			grid.Children.Add(_lightsView, 0, 2);

			SetContent(grid);

		    _positionView.Prev.Clicked += PreviousPositionHandler;
		    _positionView.Next.Clicked += NextPositionHandler;
		    _positionView.Add.Clicked += AddPositionHandler;

		    // Starts at the first position; if SetSize is 0, SetPosition ignores this and the
		    // navigator keeps its placeholder text.
		    SetPosition(0);
		}

		private void LightSetIdentifyHandler(LightCellViewModelBase vm) {
			// The new state is the opposite of the tapped light's, and it is applied to every
			// light in the list, not only the tapped one.
			bool active = !vm.Light.IsIdentifyActive;
			
			LightIdentifyHelper.SetIdentifyForLights(_lightsView.Source.Select(l => l.Light), active);
			foreach (var item in _lightsView.Source) {
				item.Update();
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// HighPriority stays on while the page is visible and is cleared in OnDisappearing.
			CoreService.Current.HighPriority = true;
			// A new timer is made on each appearance because OnDisappearing disposes the old one;
			// Refresh then starts it.
			_refreshTimer = new Timer(OnRefresh);
			Refresh();
		}

		protected override void OnDisappearing()
		{
			// Stops the prompt using the token of the latest tapping request, before the timer is
			// torn down.
			TappingStop();
			CoreService.Current.HighPriority = false;
			_refreshTimer?.Dispose();
			_refreshTimer = null;
			LightIdentifyHelper.ClearLights();
			base.OnDisappearing();
		}

		private void Refresh(int refreshCounter = 0)
		{
			_refreshCounter = refreshCounter;
			// A due time of 0 fires at once, then every 1000 ms; calling again restarts that
			// schedule.
			_refreshTimer.Change(0, 1000);
		}

		private void OnRefresh(object state)
		{
			// The timer callback runs off the UI thread, so list and button updates are marshalled
			// to the main thread.
			Device.BeginInvokeOnMainThread(() =>
			{
				var lights = DataService.Instance.GetLightsForTarget(_target, _position).ToList();
				_testButton.IsEnabled = DataService.Instance.AnyLightsForTarget(_target);
				_lightsView.RefreshLights(lights);
			});

			// Post-increment means the check uses the old value. After Refresh(0) the first tick
			// flushes and then every 60th does; Refresh(5) waits 55 ticks, and Refresh(55) waits
			// only 5.
			if (_refreshCounter++ % 60 == 0)
			{
				AddTappingRequestCommand();
				SendCommands();
			}
		}

		private string TappingMessage
		{
			get
			{
				var message = IsFlow ?
					$"ADD TO SET {_target.SetAddress} AT {_position + 1} of {_target.SetSize} ?" :
					$"ADD TO SET {_target.SetAddress} ?";
				// Messages are cut to 30 characters, stopping in an attached debugger first.
				if (message.Length > 30)
				{
					Debugger.Break();
					message = message.Substring(0, 30);
				}

				return message;
			}
		}

		private void AddAdjustSetCommand()
		{
			var address = _target.SetAddress;
			var size = _target.SetSize;
			// Address as two hex digits and size as four: address 5 with size 12 gives 05000C.
			var parameterValue = string.Format("{0:X2}{1:X4}", address, size);
			var command = new BoxCommand { IsNoTargetCommand = true };
			command.AddParam(605, parameterValue);
			_commands.Add(command);
		}

		private void AddTappingRequestCommand()
		{
			// Each request takes a fresh token, so the stop command can name the latest one.
			_tappingToken = _nextTappingToken++;
			var address = _target.SetAddress;
			var size = _target.SetSize;
			var position = _position + 1;
			var index = 1;
			var sign = 0;
			var message = TappingMessage;
			var target = TargetFactory.GetTarget(1, message);
			var command = new BoxCommand();
			command.AddTarget(target);
			// Two-digit address, eight-digit size and one-based position, then index 1 and sign 0.
			// Address 5, size 3 at index 0 gives 05, 00000003, 00000001, 01, 00, joined with no
			// spaces.
			var parameterValue = string.Format("{0:X2}{1:X8}{2:X8}{3:X2}{4:X2}", address, size, position, index, sign);
			command.AddParam(608, parameterValue);
			_commands.Add(command);
		}

		private void SendCommands()
		{
			// Copying and clearing first leaves the queue empty for commands added while this
			// batch is sent.
			var commands = new List<BoxCommand>(_commands);
			_commands.Clear();
			CoreService.Current.SendCommandsBatch(commands);
		}

		private async void SendCommands2()
		{
			// Same hand-off as SendCommands, but through MultiUuidSenderAsync; the await sits
			// inside this async void, so callers go on at once.
			var commands = new List<BoxCommand>(_commands);
			_commands.Clear();
			await MultiUuidSenderAsync.SendCommands(commands);
		}

		private void TappingStop()
		{
			var action = 0;
			var token = _tappingToken;
			var message = TappingMessage;
			// Action 0, the last token as eight hex digits, then 01 and the raw message text.
			var parameterValue = string.Format("{0:X2}{1:X8}{2:X2}{3}", action, token, 1, message);
			var command = new BoxCommand { IsNoTargetCommand = true };
			command.AddParam(604, parameterValue);
			// Sent at once instead of queued, since the page is leaving and no later flush would
			// carry it.
			CoreService.Current.SendCommand(command, isGeneralCommand: true);
		}

		private async void RemoveLight(LightCellViewModelBase vm)
		{
			var light = vm.Light;
			var confirmed = await SelmerelNavigation
				.Current
				.CreateAlert()
				.SetTitle(light.Name)
				.SetMessage(Localization.Current.targets_edit_option_remove_light)
				.DisplayConfirmation();

			if (!confirmed)
			{
				return;
			}

			// Counter 5 holds off the next tapping flush for 55 ticks; the removal itself is sent
			// by the overload below.
			Refresh(5);
			RemoveLight(light);
		}

		private async void RemoveLight(ILight lightToRemove, bool removePosition = false)
		{
			var newPosition = _position;
			var address = _target.SetAddress;
			var size = _target.SetSize;

			// A negative slot means the light holds no slot at this address, so nothing is queued
			// or sent.
			var slot = SetHelper.GetSlot(lightToRemove, address);
			if (slot < 0)
			{
				return;
			}

			var command = new BoxCommand();
			command = SetHelper.CreateSetupSetsCommand(lightToRemove, slot, 0, 0, -1, false);
			_commands.Add(command);

			// Position removal is considered only for sets larger than two, and only when the
			// caller asks for it.
			if (size > 2 && removePosition)
			{
				// Check if last light in position
				var lightsForPosition = DataService.Instance.GetLightsForTarget(_target, _position).Where(l => !l.Uuid.Equals(lightToRemove.Uuid)).ToList();
				removePosition = !lightsForPosition.Any();

				if (removePosition)
				{
					removePosition = await SelmerelNavigation.Current.DisplayConfirmationAlert(LocalizationTodo.target_edit_remove_flow_set_position_confirmation);
				}

				// Remove position
				if (removePosition)
				{
					// Lights in every later position are re-queued one position lower to close the
					// gap.
					for (var i = _position + 1; i < size; i++)
					{
						var lights = DataService.Instance.GetLightsForTarget(_target, i).ToList();
						foreach (var light in lights)
						{
							command = SetHelper.CreateSetupSetsCommand(light, address, size, i - 1, true);
							_commands.Add(command);
						}
					}

					// Moves back one position unless already at the first; SetSize then shrinks by
					// one and the new size is queued.
					newPosition = _position == 0 ? 0 : _position - 1;
					_target.SetSize = _target.SetSize - 1;
					AddAdjustSetCommand();
				}
			}

			// Not awaited, so ChangePosition runs while the commands are still being sent; counter
			// 55 brings the next flush 5 ticks later.
			SendCommands2();

			ChangePosition(newPosition, 55);
		}

		private async void SelectLightsForCurrentPosition()
		{
			var page = new SetLightSelectionPage(_target.SetAddress);
			page.Finished += (lights) =>
			{
				// Uses _position as it is when the picker finishes, not when the picker was
				// opened.
				SetLightsForPosition(_position, lights);
			};
			await SelmerelNavigation.Current.PushAsync(page);
		}

		private async void SetLightsForPosition(int position, IEnumerable<ILight> lights)
		{
			SetHelper.CleanLights(lights, _target.SetAddress);
			
			// If the user declines the reported problem, the selection page stays open and nothing
			// is sent.
			if (!await SetCommon.CheckLights(lights))
			{
				return;
			}

			var commandsForLights = SetHelper.CreateSetupSetsCommands(lights, _target.SetAddress, _target.SetSize, position);
			await MultiUuidSenderAsync.SendCommands(commandsForLights);
			// Pops the selection page only after the setup commands have been sent.
			await SelmerelNavigation.Current.PopAsync();
		}

		private async void AddPositionHandler()
		{
			// Caps the popup so the set cannot go past 128 positions; with SetSize 120 the user
			// may add up to 8.
			var maxValue = MAX_SIZE - _target.SetSize;
			var popup = new AddFlowSetPositionsPopup(maxValue);
			var result = await SelmerelNavigation.Current.ShowPopup(popup);
			if (result != PopupResult.LeftButton)
			{
				return;
			}

			var size = popup.Value;
			if (size <= 0)
			{
				Debugger.Break();
				return;
			}

			// Clamped again in case the popup returns more than it allows.
			if (_target.SetSize + size > MAX_SIZE)
			{
				Debugger.Break();
				_target.SetSize = MAX_SIZE;
			}
			else
			{
				_target.SetSize += size;
			}

			// Disabled at 128, so Add cannot grow the set further.
			_positionView.Add.IsEnabled = _target.SetSize < MAX_SIZE;

			AddAdjustSetCommand();
			// Jumps to the new last position with counter 0, so the queued size change is flushed
			// on the first tick.
			ChangePosition(_target.SetSize - 1);
		}

		private void PreviousPositionHandler()
		{
			ChangePosition(_position - 1);
		}

		private void NextPositionHandler()
		{
			ChangePosition(_position + 1);
		}

		private void ChangePosition(int newPosition, int counter = 0)
		{
			SetPosition(newPosition);
			Refresh(counter);
		}

		private void SetPosition(int newPosition)
		{
			// Out-of-range requests are dropped, leaving the position and the controls unchanged.
			if (newPosition < 0)
			{
				return;
			}

			if (newPosition >= _target.SetSize)
			{
				return;
			}

			_position = newPosition;
			_positionView.Text.Text = SetCommon.FormatFlowSetLightsInPositionString(_target.SetSize, _position + 1);
			_positionView.Prev.IsEnabled = _position > 0;

			// At the last position Add replaces Next in the cell that both share in
			// SetPositionView.
			var hasReachedMaxPosition = _position + 1 == _target.SetSize;
			_positionView.Add.IsVisible = hasReachedMaxPosition;
			_positionView.Next.IsVisible = !hasReachedMaxPosition;
		}

		private async Task OnClose()
		{
			// Targets with Id 0 are skipped.
			if (_target.Id == 0)
			{
				return;
			}

			var name = Header.Name;
			if (name.Equals(_target.Name))
			{
				return;
			}

			// In SOLO SET mode, lets change the name of the light
			if (!_target.IsSoloSet)
			{
				return;
			}

			var light = DataService.Instance.FindLights(l => l.Uuid.Equals(_target.LightUuid)).FirstOrDefault();
			if (light == null)
			{
				Debugger.Break();
				return;
			}

			await LightChangeNameHelper.Run(light, name);
		}

		protected override async void OnNavigatingBack()
		{
			// Awaits the rename before base navigation runs.
			await OnClose();
			base.OnNavigatingBack();
		}
	}

	public class SetLightSelectionPage : LightSelectionPage
	{
		/// <summary>
		/// The predicate is true only for lights for which GetLightSetIndex returns a negative slot
		/// at this address.
		/// </summary>
		public SetLightSelectionPage(int setAddress) : base(light =>
		{
			var slot = DataService.GetLightSetIndex(light, setAddress);
			return slot < 0;
		}, true)
		{
		}
	}

	public class SyncSetPage : BaseTargetEditPage
	{
		public SyncSetPage(ITarget target) : base(target)
		{
			// A target with Id 0 starts with the short sync set name and size 1.
			if (_target.Id == 0)
			{
				_target.Name = Localization.Current.targets_name_sync_set_short;
				_target.SetSize = 1;
			}

			Title = Localization.Current.targets_name_sync_set;

			InitControls();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Selects position 0 each time the page appears.
			CoreService.Current.SelectSetWizardTarget(_target.SetSize, _target.SetAddress, 0);
		}

		private void InitControls()
		{
			Grid grid = new Grid { RowSpacing = 8, Padding = 8 };
			grid.RowDefinitions.Add(new RowDefinition { Height = 40 });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			SelmerelLabel descriptionLabel = new SelmerelLabel
			{
				Text = Localization.Current.targets_create_sync_description,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap
			};

			grid.Children.Add(Header, 0, 0);
			grid.Children.Add(descriptionLabel, 0, 1);

			SetContent(grid);
		}
	}

    /// <summary>
    /// Three columns at 1:3:1 in one 60-unit row: previous, the position text, then Add and Next
    /// stacked in the last cell, where the owning page's SetPosition decides which one is visible.
    /// </summary>
    public class SetPositionView : Grid {
        public readonly SelmerelImageButton Prev, Next, Add;
        public readonly Label Text;

        public SetPositionView() {
            RowSpacing = 8;
            ColumnSpacing = 0;
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = 60 });
            
            Prev = new SelmerelImageButton {
                Source = ResourceHelper.GetImageSource("navigation_previous_item.png"),
				Margin = new Thickness(0, 0, SelmerelSizes.Spacing, 0)
			};

            Next = new SelmerelImageButton {
                Source = ResourceHelper.GetImageSource("navigation_next_item.png"),
				Margin = new Thickness(SelmerelSizes.Spacing, 0, 0, 0)
			};

            Add = new SelmerelImageButton {
                Source = ResourceHelper.GetImageSource("ic_action_new.png"),
                IsVisible = false,
				Margin = new Thickness(SelmerelSizes.Spacing, 0, 0, 0)
            };

            Text = new SelmerelMicroLabel {
                BackgroundColor = SelmerelColors.GrayColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };

            Children.Add(Prev, 0, 0);
            Children.Add(Text, 1, 0);
            Children.Add(Add, 2, 0);
            Children.Add(Next, 2, 0);
            // Placeholder until the owning page sets a position.
            Text.Text = "--";
        }
    }
}
