/*
 * Edits one bridge's user settings: its label and whether to store a radio PIN. The page also
 * shows the name and image read-only and, in developer mode, diagnostic rows and a reboot button.
 * OnAppearing fills the widgets from the bridge, and edits stay on the page until OnDisappearing
 * writes them back, bumps the runtime change stamp and saves through BridgeService. The radio PIN
 * is held in a pending field, which turning the switch on refreshes from the global preference.
 */
using Selmerel.Base;
using Selmerel.Core;
using Selmerel.UI.Forms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
	public class ManageBridgePage : SelmerelPage
	{
		private class MyLabel : SelmerelLabel
		{
			public MyLabel(string text)
			{
				base.Text = text;
				base.VerticalOptions = LayoutOptions.Center;
				base.LineBreakMode = LineBreakMode.CharacterWrap;
				base.VerticalTextAlignment = TextAlignment.Start;
			}
		}

		private const string TAG = "Connection/ManageBridgePage";

		private readonly Bridge _bridge;

		/// <summary>
		/// The pending PIN starts as the bridge's stored value and is written back only if the
		/// switch is on when the page closes.
		/// </summary>
		private int _bridgeSavedRadioPin;

		private readonly SelmerelEntry _bridgeName;

		private readonly ElementGridRow _bridgeRadioPinRow;

		private readonly SelmerelLabel _bridgeRadioPin;

		private readonly SelmerelEntry _bridgeLabel;

		private readonly SwitchButton _saveRadioPin;

		public ManageBridgePage(Bridge bridge)
		{
			Logger.Info("Connection/ManageBridgePage", $"bridge:{bridge}", ".ctor");
			_bridge = bridge;
			_bridgeSavedRadioPin = _bridge.SavedRadioPin;
			base.Title = Localization.Current.sidebar_manage_btb;
			ElementGrid elementGrid = new ElementGrid(40, 2, 5)
			{
				Padding = new Thickness(20.0, 10.0)
			};
			int row = 0;
			// Each AddElementControls call uses the current row and then advances it, so rows
			// stack in call order.
			elementGrid.AddElementControls(row++, 0.0, new ProductImageView(useEventBus: true)
			{
				HeightRequest = 100.0,
				ProdKey = _bridge.Runtime.ProdKey,
				CanBluetooth = _bridge.CanBluetooth(),
				CanWifi = _bridge.CanWifi(),
				ConnectionMethod = _bridge.Runtime.ConnectionMethod,
				IsConnected = bridge.Runtime.State.HasFlag(BridgeState.CONNECTED)
			});
			elementGrid.AddElementControls(row++, new MyLabel(Localization.Current.general_name), new SelmerelLabel
			{
				Text = _bridge.Name
			});
			// The label entry takes at most 20 characters.
			elementGrid.AddElementControls(row++, new MyLabel(Localization.Current.todo_label), _bridgeLabel = new SelmerelEntry
			{
				MaxLength = 20
			});
			_bridgeRadioPin = new SelmerelLabel();
			// The row handle is kept so UpdateView can hide the PIN row while saving is off.
			_bridgeRadioPinRow = elementGrid.AddElementControls(row++, new MyLabel(Localization.Current.sidebar_radio_pin), _bridgeRadioPin);
			_saveRadioPin = new SwitchButton();
			_saveRadioPin.Toggled += SaveRadioPinToggledHandler;
			elementGrid.AddElementControls(row++, new MyLabel(Localization.Current.todo_save_radiopin), _saveRadioPin);
			if (SystemInfo.Current.DeveloperMode)
			{
				elementGrid.AddElementControls(row++, new SeparatorView("DEVELOPMENT"));
				foreach (KeyValuePair<string, object> item in BridgeContextPopupTools.GetDevInfo(_bridge))
				{
					elementGrid.AddElementControls(row++, new MyLabel(item.Key), new SelmerelLabel
					{
						Text = $"{item.Value}"
					});
				}
				TextButton rebootButton = new TextButton
				{
					Text = "REBOOT"
				};
				// The 500 ms wait puts a gap between sending the raw command and showing the
				// alert, and the disconnect that follows.
				rebootButton.Clicked += async (object sender, EventArgs e) =>
				{
					CoreService.Current.SendRawString("s1100=REBOOT");
					SelmerelNavigation.Current.DisplayAlert("Done");
					await Task.Delay(500);
					BridgeService.Current.Disconnect(true, "ui.manage.reboot");
				};
				elementGrid.AddElementControls(row++, new MyLabel(""), rebootButton);
			}
			SetScrollContent(elementGrid);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (_bridgeName != null)
			{
				_bridgeName.Text = _bridge.Name;
			}
			_bridgeLabel.Text = _bridge.Label;
			_saveRadioPin.IsToggled = _bridge.SaveRadioPin;
			UpdateView();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			if (!_bridge.CanBluetooth() && _bridgeName != null)
			{
				_bridge.Name = _bridgeName.Text;
			}
			_bridge.Label = _bridgeLabel.Text;
			_bridge.SaveRadioPin = _saveRadioPin.IsToggled;
			// With the switch off the bridge stores 0 whatever the pending value is; with it on,
			// the pending PIN is stored.
			_bridge.SavedRadioPin = ((!_bridge.SaveRadioPin) ? 0 : _bridgeSavedRadioPin);
			// Bumps the runtime's change stamp before saving.
			_bridge.Runtime.UpdateChangedAt();
			BridgeService.Current.Save();
		}

		private void SaveRadioPinToggledHandler(object sender, EventArgs e)
		{
			if (_saveRadioPin.IsToggled)
			{
				// Turning the switch on copies the current global PIN preference. Turning it off
				// keeps the pending value, which OnDisappearing then discards.
				_bridgeSavedRadioPin = SelmerelPref.sp_radiopin;
			}
			UpdateView();
		}

		private void UpdateView()
		{
			_bridgeRadioPinRow.IsVisible = _saveRadioPin.IsToggled;
			// Zero-padded to four digits, so 7 shows as "0007".
			_bridgeRadioPin.Text = $"{_bridgeSavedRadioPin:0000}";
		}
	}
}
