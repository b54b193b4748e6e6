/*
 * Builds the periodic info command, sends it and hands the reply fields to CoreService, and
 * unpacks a packed numeric status word. CreateInfoCommand varies its params with firmware version,
 * power prefs, bridge type and the poll counter.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
	public static class CoreServiceInformerHelper
	{
		private const string TAG = "CoreService/CoreServiceInformerHelper";

		public static void OnStart()
		{
			Logger.Info("CoreService/CoreServiceInformerHelper", "", "OnStart", 17);
			RadioPinHelper.OnStart();
		}

		public static BoxCommand CreateInfoCommand(int runCounter)
		{
			bool flag = BridgeData.Current.IsBox();
			bool num = BridgeData.Current.CheckFirmwareVersion(5, 7, 0);
			bool flag2 = BridgeData.Current.CheckFirmwareVersion_5_12_0();
			bool flag3 = BridgeData.Current.CheckFirmwareVersion_5_15_42();
			bool flag4 = SelmerelPref.talkbackplus || !LegacyUpdater.Current.IsWorking;
			bool flag5 = BridgeData.Current.CurrentBridge.CanWifi();
			Logger.Info("CoreService/CoreServiceInformerHelper", $"box:{flag}, fw570:{num}, crmxSupported:{flag2}, nodeSupported:{flag3}, canWifi:{flag5}", "CreateInfoCommand", 30);
			BoxCommand boxCommand = new BoxCommand
			{
				IsNoTargetCommand = true
			};
			// Firmware 5.7.0 or later is queried with param 127 alone, while older firmware gets
			// 1004, 1000 and 7004.
			if (num)
			{
				boxCommand.AddParam(127);
			}
			else
			{
				boxCommand.AddParam(1004);
				boxCommand.AddParam(1000);
				boxCommand.AddParam(7004);
			}
			if (!PowerSchemePref.StandbyOffValid)
			{
				boxCommand.AddParam(5011, 2);
			}
			if (!PowerSchemePref.StandbyOnValid)
			{
				boxCommand.AddParam(5011, 1);
			}
			// Time is sent on polls 0, 256, 512 and so on, and on polls 6 to 9, as UTC Unix
			// seconds in 16 hex digits; 255 s gives "00000000000000FF".
			if (runCounter % 256 == 0 || (runCounter > 5 && runCounter < 10))
			{
				long value = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
				boxCommand.AddParam(2037, $"{value:X16}");
			}
			if (flag && flag2 && flag4)
			{
				boxCommand.AddParam(1511);
				if (CoreService.Current.Status.Crmx.DmxPresent)
				{
					boxCommand.AddParam(1512);
				}
			}
			// Wi-Fi status is requested every third poll: 2909, plus 2922 on firmware 5.15.42.
			if (flag5 && runCounter % 3 == 0)
			{
				boxCommand.AddParam(2909);
				if (flag3)
				{
					boxCommand.AddParam(2922);
				}
			}
			return boxCommand;
		}

		public static void ProcessInfoResponse(string value)
		{
			if (!uint.TryParse(value, out var result))
			{
				Debugger.Break();
				return;
			}
			// The bits are 0–6 battery level, 7 charging, 8–9 RF link, 10 acks (logged only), 11
			// CRMX changed, 12 radio pin and 16–31 interval. Example: 656517 (0xA0485) gives level
			// 5, charging, link 0, acks set and interval 10. A non-numeric value only breaks into
			// the debugger.
			int val = (int)(result & 0x7F);
			bool isCharging = (result & 0x80) != 0;
			int val2 = (int)((result & 0x300) >> 8);
			bool acksAvailable = (result & 0x400) != 0;
			int val3 = (int)(result >> 16);
			bool flag = ((result >> 11) & 1) == 1;
			bool flag2 = ((result >> 12) & 1) == 1;
			Logger.Info("CoreService/CoreServiceInformerHelper", $">>>>>>>>>>>>>>>>> acksAvailable:{acksAvailable}, crmxChanged:{flag}", "ProcessInfoResponse", 108);
			CrmxTools.OnInfoResponse_127(flag);
			CoreService.Current.OnBridgeBatteryInfoReceived(val, isCharging);
			CoreServiceRfLink rfLink = CoreServiceRfLinkFactory.FromInt32(val2);
			CoreService.Current.Status_OnRfLinkReceived(rfLink);
			TapSyncHelper.SetBridgeDetectedInterval(val3);
			RadioPinHelper.OnInfo(flag2);
		}

		/// <summary>
		/// A null token source is replaced so the send can still run. The nine reply params, each
		/// null when absent, are forwarded only if the service is still Online. Cancellation is
		/// ignored and other errors are logged as warnings.
		/// </summary>
		public static async Task SendInfoAsync(BoxCommand command, CancellationTokenSource cts)
		{
			try
			{
				Logger.Info("CoreService/CoreServiceInformerHelper", "", "SendInfoAsync", 125);
				if (cts == null)
				{
					cts = new CancellationTokenSource();
				}
				CoreServiceResponse coreServiceResponse = await CoreService.Current.Async_SendCommand(127, command, cts, 1500);
				string text = coreServiceResponse.Get(127);
				string value = coreServiceResponse.Get(1004);
				string value2 = coreServiceResponse.Get(1000);
				string value3 = coreServiceResponse.Get(7004);
				string value4 = coreServiceResponse.Get(5011);
				string value5 = coreServiceResponse.Get(1511);
				string value6 = coreServiceResponse.Get(1512);
				string value7 = coreServiceResponse.Get(2909);
				string value8 = coreServiceResponse.Get(2922);
				bool flag = CoreService.Current.State == CoreServiceState.Online;
				Logger.Info("CoreService/CoreServiceInformerHelper", $"online:{flag}", "SendInfoAsync", 146);
				if (flag)
				{
					CoreService.Current.Info2_OnResponse(text, value, value2, value3, value4, value5, value6, value7, value8);
				}
			}
			catch (TaskCanceledException)
			{
			}
			catch (Exception e)
			{
				Logger.Warn("CoreService/CoreServiceInformerHelper", e, "", "SendInfoAsync", 170);
			}
		}
	}
}
