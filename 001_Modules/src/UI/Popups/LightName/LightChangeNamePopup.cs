using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
	/// <summary>
	/// Modal popup that edits a light's fixture number and name, and can lock the name with a
	/// master pin. While it is shown and the light has a temporary name, Ack17Helper polls once a
	/// second until MainNameReceived is set, then refreshes the view.
	/// </summary>
	public class LightChangeNamePopup : SelmerelPopup
	{
		private const string TAG = "LightChangeName/LightChangeNamePopup";

		private readonly ILight _light;
		private readonly bool _fixtureNumberSupported;

		private readonly NameLabel _fixtureNumberLabel;
		private readonly LightNameEntry _fixtureNumberEntry;
		private string _fixtureNumberOriginal;
		private readonly SelmerelImageButton _deleteFixtureNumberButton;
		private readonly Row _fixtureNumberRow;
		
		private readonly NameLabel _labelForMainName;
		private readonly NameLabel _mainNameLabel;
		private readonly SelmerelImageButton _unlockButton;
		private readonly Row _mainNameRow;
		private readonly ActivityIndicator _mainNameActivity;

		private readonly NameLabel _labelForName;
		private readonly LightNameEntry _nameEntry;
		private string _nameOriginal;
		private readonly SelmerelImageButton _lockButton;
		private readonly Row _nameRow;

		private readonly NameLabel _masterPinLabel;
		private readonly SelmerelLongEntry _masterPin;

		private readonly Ack17Helper _ack17;

		//-------------------------------------------------------------
		public LightChangeNamePopup(ILight light)
		{
			IsModal = true;
			_light = light;

			// set main nam to null
			_light.MainName = null;
			// Clearing both makes the popup wait for a freshly received main name instead of
			// showing an old one. While IsTemporaryName is true, Refresh shows the activity
			// indicator until MainNameReceived turns true again.
			_light.MainNameReceived = false;

			// is fixture number supported?
			_fixtureNumberSupported = LightChangeNameItem.FixtureNumberSupported(_light);
			Logger.Info(TAG, $"_fixtureNumberSupported:{_fixtureNumberSupported}");

			Title = Localization.Current.lights_change_name_header;
			SelmerelLabel label = new NameLabel { Text = Localization.Current.lights_change_name_text, HorizontalTextAlignment = TextAlignment.Center };

			// create fixture number label
			_fixtureNumberLabel = new NameLabel { Text = Localization.Current.todo_fixture_number };

			// create fixture number entry
			_fixtureNumberEntry = new LightNameEntry();
			_fixtureNumberEntry.Focused += FocusedHandler;
			_fixtureNumberEntry.Unfocused += UnfocusedHandler;

			// create delete fixture number button
			_deleteFixtureNumberButton = new SelmerelImageButton("ic_action_discard.png", false);
			_deleteFixtureNumberButton.Clicked += DeleteFixtureNumberButtonClickedHandler;

			// fixture number row
			_fixtureNumberRow = new Row(_fixtureNumberEntry, _deleteFixtureNumberButton);

			// create label for main name
			_labelForMainName = new NameLabel { Text = Localization.Current.todo_locked_name };

			// create for main name label
			_mainNameLabel = new NameLabel();

			// create unlock button
			_unlockButton = new SelmerelImageButton("ic_action_secure.png", false);
			// Drawn selected only to mark the name as locked; the popup reads selection state from
			// _lockButton alone.
			_unlockButton.IsSelected = true;
			_unlockButton.Clicked += UnlockButtonClickedHandler;

			// main name row
			_mainNameRow = new Row(_mainNameLabel, _unlockButton);

			// main name activity
			_mainNameActivity = new ActivityIndicator { Color = Colors.Silver, IsRunning = true };

			// create name label
			_labelForName = new NameLabel { Text = Localization.Current.todo_name };

			// create entry
			_nameEntry = new LightNameEntry();
			_nameEntry.Focused += FocusedHandler;
			_nameEntry.Unfocused += UnfocusedHandler;

			// create lock button
			_lockButton = new SelmerelImageButton("ic_action_secure.png", false);
			_lockButton.Clicked += LockButtonClickedHandler;

			// name row
			_nameRow = new Row(_nameEntry, _lockButton);

			// create master pin label
			_masterPinLabel = new NameLabel { Text = Localization.Current.lights_current_master_pin + ":" };

			// create master pin entry
			_masterPin = new SelmerelLongEntry(0, long.MaxValue, 0, null);

			Content = new StackLayout
			{
				Children =
				{
					label,
					
					_fixtureNumberLabel,
					_fixtureNumberRow,
					
					_labelForMainName,
					_mainNameActivity,
					_mainNameRow,

					_labelForName,
					_nameRow,

					_masterPinLabel,
					_masterPin,
				},
			};

			AddButton(Localization.Current.general_cancel, CancelHandler);
			AddButton(Localization.Current.general_ok, OkHandler);

			_ack17 = new Ack17Helper(this);

			// Both entry texts and their originals are still null here, so the equality checks in
			// Refresh hold and seed them from the light.
			Refresh();
		}

		private void UnfocusedHandler(object sender, FocusEventArgs e)
		{
			OnKeyboardHide();
		}

		private void FocusedHandler(object sender, FocusEventArgs e)
		{
			OnKeyboardShow();
		}

		//-------------------------------------------------------------
		public override void OnAppearing()
		{
			base.OnAppearing();

			// Polling runs only while the popup is shown. StartAck17 returns at once unless the
			// light currently has a temporary name.
			StartAck17();
		}
		public override void OnDisappearing()
		{
			base.OnDisappearing();

			StopAck17();
		}
		/// <summary>
		/// Raised from the timer thread. Refresh touches views, so it is marshalled to the main
		/// thread.
		/// </summary>
		private void OnAck17()
		{
			// keep going...
			Device.BeginInvokeOnMainThread(Refresh);
		}

		//-------------------------------------------------------------
		private void Refresh()
		{
			// The light's NameIsLocked decides which name row is shown. _lockButton only decides
			// whether the master pin is asked for, and it is forced off when the name is already
			// locked.
			bool nameIsLockedMemory = _light.NameIsLocked;
			if (nameIsLockedMemory)
			{
				// cancel out a potentially selected lock button
				_lockButton.IsSelected = false;
			}

			bool nameIsLocked = _lockButton.IsSelected;
			bool mainNameReceived = _light.MainNameReceived;
			bool isFixtureNumber = _light.IsTemporaryName;
			// A temporary name without fixture number support is handled as a normal name.
			if (isFixtureNumber && !_fixtureNumberSupported)
			{
				System.Diagnostics.Debugger.Break();
				isFixtureNumber = false;
			}

			// fixture number
			_fixtureNumberLabel.IsVisible = _fixtureNumberRow.IsVisible = _fixtureNumberSupported;
			_deleteFixtureNumberButton.IsVisible = isFixtureNumber;

			// when fixture number is supported and is actually set, we require main name from radio
			bool mainNameAvailable;
			if (isFixtureNumber)
			{
				mainNameAvailable = mainNameReceived;
			}
			else
			{
				// short (normal) names are always available
				mainNameAvailable = true;
			}

			// wait for main name?
			_mainNameActivity.IsVisible = !mainNameAvailable;
			_labelForMainName.IsVisible = _mainNameRow.IsVisible = mainNameAvailable & nameIsLockedMemory;

			// The editable name row needs an available name and an unlocked light. The locked row
			// above is shown instead when the light is locked.
			_labelForName.IsVisible = _nameRow.IsVisible = mainNameAvailable && !nameIsLockedMemory;
			_masterPinLabel.IsVisible = _masterPin.IsVisible = nameIsLocked;

			string fixtureNameText = "";
			string nameText = "";
			if (isFixtureNumber)
			{
				// this is a fixture number, short name should already be set into Name property, locked name is in reception buffer
				fixtureNameText = _light.Name ?? "";
				nameText = mainNameReceived ? _light.MainName : "";// we know by now that _light.MainName != null - tho this check box does not operate just with boolean but with strings, if something fails, user still can see fixture number, and can reload main name
			}
			else // use original name
			{
				nameText = _light.Name ?? "";
			}

			// An entry is overwritten only while it still holds the last value written into it, so
			// user edits survive poll refreshes. Example: original "A", user typed "B"; a refresh
			// that reads "C" leaves "B".
			if (_fixtureNumberEntry.Text == _fixtureNumberOriginal)
				_fixtureNumberOriginal = _fixtureNumberEntry.Text = fixtureNameText;

			// When locked, the name goes only to the label and _nameOriginal is left alone.
			// OkHandler then ignores the name entry through its NameIsLocked check.
			if (nameIsLockedMemory)
			{
				_mainNameLabel.Text = nameText; // locked
			}
			else if (_nameEntry.Text == _nameOriginal)
			{
				_nameOriginal = _nameEntry.Text = nameText; // short
			}
		}

		//-------------------------------------------------------------
		private void LockButtonClickedHandler()
		{
			// switch lock button
			_lockButton.IsSelected = !_lockButton.IsSelected;

			Refresh();
		}
		/// <summary>
		/// Asks for the master pin and resends the current name with locked=false. On success
		/// SendCommand closes the popup; otherwise the view is refreshed.
		/// </summary>
		private async void UnlockButtonClickedHandler()
		{
			LongValueEntryPopup popup = new LongValueEntryPopup(null, 0, long.MaxValue) { Title = Localization.Current.todo_unlock_locked_name, Message = Localization.Current.todo_enter_masterpin_unlock_name };
			var result = await SelmerelNavigation.Current.ShowPopup(popup);
			if (result != PopupResult.Ok)
				return;

			// A temporary-name light keeps the fixture number in Name, so without a received
			// MainName there is no name to resend.
			if (!_light.MainNameReceived && _light.IsTemporaryName)
			{
				// should not happen
				// - disable ok button
				// - reload main name
				System.Diagnostics.Debugger.Break();
				return;
			}

			long masterPin = popup.Result;
			string name = _light.MainNameReceived && _light.IsTemporaryName ? _light.MainName : _light.Name;
			if (name == null)
			{
				await SelmerelNavigation.Current.DisplayAlert(Localization.Current.general_failed);
				return;
			}
			var changeItem = new LightChangeNameItem(_light, name, false, false, masterPin);
			await SendCommand(new [] { changeItem });
			Refresh();
		}

		//-------------------------------------------------------------
		private async void DeleteFixtureNumberButtonClickedHandler()
		{
			// Unfocus first so UnfocusedHandler hides the keyboard. A fixture number item with an
			// empty name counts as done once IsTemporaryName is false.
			_fixtureNumberEntry.Unfocus();

			// delete fixture number
			var changeItem = new LightChangeNameItem(_light, "", true, false, 0);
			await SendCommand(new [] { changeItem });
			Refresh();
		}

		//-------------------------------------------------------------
		private void CancelHandler(object sender, EventArgs e)
		{
			PopupResult = PopupResult.Cancel;
			Close();
		}
		private void OkHandler(object sender, EventArgs e)
		{
			bool nameIsLocked = _lockButton.IsSelected;
			// Only unlocked→locked counts here. Unlocking goes through UnlockButtonClickedHandler.
			bool nameLocking = !_light.NameIsLocked && nameIsLocked; // we count with locking/unlocking by old staff: UnlockButtonClickedHandler(..)
			bool fixtureNumberChanged = !_fixtureNumberEntry.Text.Equals(_fixtureNumberOriginal);
			// While the light's name is locked, the name entry is never treated as changed.
			bool nameChanged = !_light.NameIsLocked && !_nameEntry.Text.Equals(_nameOriginal);
			// With nothing to send, the popup closes as Cancel.
			if (!(nameLocking || fixtureNumberChanged || nameChanged))
			{
				PopupResult = PopupResult.Cancel;
				Close();
				return;
			}

			// build list
			List<LightChangeNameItem> items = new List<LightChangeNameItem>();

			if (fixtureNumberChanged)
			{
				var fxText = ClearName(_fixtureNumberEntry.Text);
				var fixtureNumberChangeItem = new LightChangeNameItem(_light, fxText, true, true, 0);
				items.Add(fixtureNumberChangeItem);
			}

			if (nameLocking || nameChanged)
			{
				var nText = ClearName(_nameEntry.Text);
				long masterPin = _masterPin.Value;
				if (!nameIsLocked && masterPin != 0)
				{
					// should not happen, logic need to be adjusted to match the expected result
					// user has entered masterpin but not wants to lock (the input in masterpin is disabled visually)
					System.Diagnostics.Debugger.Break();
					masterPin = 0;
				}

				var nameChangeItem = new LightChangeNameItem(_light, nText, false, nameIsLocked, masterPin);
				items.Add(nameChangeItem);
			}
			SendCommand(items.ToArray());
		}
		/// <summary>
		/// Only U+2013 (en dash) and U+2014 (em dash) become '-'; every other character passes
		/// through. Example: "A–1" becomes "A-1".
		/// </summary>
		private string ClearName(string name)
		{
			if (name.Contains('–') || name.Contains('—'))
			{
				// use ASCII dash
				name = name.Replace('–', '-');
				name = name.Replace('—', '-');
			}
			return name;
		}
		/// <summary>
		/// Polling is paused while the change runs and resumed only if it fails. On success the
		/// popup closes with Ok.
		/// </summary>
		private async Task SendCommand(LightChangeNameItem[] items)
		{
			StopAck17();
			if (await LightChangeNameHelper.Run(items))
			{
				PopupResult = PopupResult.Ok;
				Close();
				return;
			}
			StartAck17();
		}

		//-------------------------------------------------------------
		private void StartAck17()
		{
			if (!_light.IsTemporaryName)
				return;

			// start hi prio
			_ack17.Start();
		}

		private void StopAck17()
		{
			// stop hi prio
			_ack17.Stop();
		}

		//-------------------------------------------------------------
		private class Ack17Helper
		{
			private const string TAG = "LightChangeName/Ack17Helper";

			private readonly Timer _timer;
			private int _count;
			private readonly LightChangeNamePopup _parent;

			//-------------------------------------------------------------
			public Ack17Helper(LightChangeNamePopup parent)
			{
				_parent = parent;
				_timer = new Timer(TimerHandler);
			}

			//-------------------------------------------------------------
			public void Start()
			{
				Logger.Info(TAG);
				// start hi prio
				CoreService.Current.HighPriority = true;

				// do initial send or timer if not secured, has no radio transport for sure -> in binary LAN
				StartTimer();
			}
			public void Stop()
			{
				Logger.Info(TAG);
				// stop hi prio
				CoreService.Current.HighPriority = false;

				StopTimer();
			}

			//-------------------------------------------------------------
			private void StartTimer()
			{
				Logger.Info(TAG);
				// One-shot: fires once after 1 s. TimerHandler re-arms it only after sending, so
				// ticks never overlap.
				SystemThreadingTimerExtensions.Change(_timer, 1000, Timeout.Infinite);
			}
			private void StopTimer()
			{
				Logger.Info(TAG);
				_timer.Stop();
			}

			//-------------------------------------------------------------
			private void TimerHandler(object state)
			{
				Logger.Info(TAG, $"_count:{_count}");

				// create local instance
				var light = _parent._light;

				// inc count
				_count++;

				// In simulation the 4th tick (count > 3) finishes. A locked light gets a fake
				// MainName, e.g. "Spot" becomes "Spot_locked".
				if (BridgeData.Current.IsSimulation() && _count > 3)
				{
					// set ready state
					if (light.NameIsLocked)
					{
						// set name
						light.MainNameReceived = true;
						light.MainName = light.Name + "_locked";
					}
					OnFinished();
					return;
				}

				// do we have mainName already?
				if (light.MainNameReceived)
				{
					OnFinished();
					return;
				}

				// send again
				ITarget target = TargetFactory.Create(light.Uuid);
				BoxCommand cmd = new BoxCommand();
				cmd.AddTarget(target);
				cmd.AddParam(603, $"{17:X2}");
				CoreService.Current.SendCommand(cmd, true);

				// repeat
				StartTimer();
			}

			//-------------------------------------------------------------
			private void OnFinished()
			{
				Logger.Info(TAG);
				_parent.OnAck17();
			}
		}

		//-------------------------------------------------------------
		private class Row : Grid
		{
			//-------------------------------------------------------------
			public Row(View left, View right)
			{
				// The left column takes the remaining width. The right column and the single row
				// are both StandardHeight, so the button cell is square.
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = SelmerelSizes.StandardHeight },
				};

				RowDefinitions = new RowDefinitionCollection
				{
					new RowDefinition { Height = SelmerelSizes.StandardHeight }
				};
				
				this.Children_Add(left, 0, 0);
				this.Children_Add(right, 1, 0);
			}
		}
		//-------------------------------------------------------------
		private class NameLabel : SelmerelLabel
		{
			//-------------------------------------------------------------
			public NameLabel()
			{
				VerticalOptions = LayoutOptions.Center;
			}
		}
	}
}
