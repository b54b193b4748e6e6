using System;
using Xamarin.Forms;

namespace JaldaLin
{
	/// <summary>
	/// A page that offers one card for each way of adding a bridge. Every card's Clicked goes to
	/// Add, which may ask the user to confirm, then closes this page and hands the chosen flags to
	/// the callback given at construction.
	/// </summary>
	public class AddBridgePage : SelmerelPage
	{
		private readonly Action<BridgeScanFlags> _callback;

		public AddBridgePage(Action<BridgeScanFlags> callback)
		{
			_callback = callback;
			Title = Localization.Current.todo_add_bluetoothbridge;
			var layout = new StackLayout { Spacing = 10, Padding = new Thickness(20, 10) };
			var addBoxButton = new AddBridgeButton2(BridgeScanFlags.Box | BridgeScanFlags.Bluetooth);
			addBoxButton.Clicked += Add;
			layout.Children.Add(addBoxButton);
            // The light and LunaBox options are offered only when the device reports BLE support,
            // and manual address entry is offered only in developer mode.
            bool BLE_support = SelmerelContainer.Current.Resolve<INativeService>().IsBleSupported();
			if (BLE_support)
			{
				var addLightButton = new AddBridgeButton2(BridgeScanFlags.FirmwareUpdate | BridgeScanFlags.Bluetooth);
				addLightButton.Clicked += Add;
				layout.Children.Add(addLightButton);
			}
			var addBoxWifiButton = new AddBridgeButton2(BridgeScanFlags.Wifi);
			addBoxWifiButton.Clicked += Add;
			layout.Children.Add(addBoxWifiButton);
            if (BLE_support)
            {
                var addLunaBoxButton = new AddBridgeButton2(BridgeScanFlags.LunaBox | BridgeScanFlags.Bluetooth);
                addLunaBoxButton.Clicked += Add;
                layout.Children.Add(addLunaBoxButton);
            }
            if (SystemInfo.Current.DeveloperMode)
			{
				var addBoxManualButton = new AddBridgeButton2(BridgeScanFlags.ManualAddress);
				addBoxManualButton.Clicked += Add;
				layout.Children.Add(addBoxManualButton);
			}
			SetScrollContent(layout);
		}

		private async void Add(BridgeScanFlags flags)
		{
			string message;
			// FirmwareUpdate is checked before Box, so light flags get the connection advice.
			// LunaBox gets no message and skips the prompt, and anything else, such as Wifi or
			// ManualAddress, gets the access point prompt.
			if (flags.HasFlag(BridgeScanFlags.FirmwareUpdate))
			{
				message = Localization.Current.todo_selmerel_recommendation_connection;
			}
			else if (flags.HasFlag(BridgeScanFlags.Box))
			{
				message = Localization.Current.todo_selmerel_recommendation_box;
			}
			else if (flags.HasFlag(BridgeScanFlags.LunaBox))
            {
                message = null;
            }
			else
            {
				message = "Make sure that SelmerelBox Access Point is enabled and press OK";
            }
			if (!string.IsNullOrEmpty(message))
			{
				// Choosing Cancel returns here, so the page stays open and the callback is not
				// invoked.
				if (!await SelmerelNavigation.Current.CreateAlert().SetMessage(message).DisplayConfirmationOkCancel())
					return;
			}
			// The page is popped before the callback runs, so any follow-up navigation the
			// callback starts begins from the previous page.
			await SelmerelNavigation.Current.PopAsync();
			_callback?.Invoke(flags);
		}
	}
}
