using System;
using System.Threading;
using Android.Net.Wifi;

namespace JaldaLin
{
	public class BridgeScannerWifiAccessPoint_android : BridgeScannerWifiAccessPoint
	{
		private const string TAG = "Connection/BridgeScannerWifiAccessPoint_android";

		private CancellationTokenSource _cts;

		public BridgeScannerWifiAccessPoint_android()
		{
			Logger.Info(TAG);
		}

		protected override async void OnScanStart()
		{
			Logger.Info(TAG);

			try
			{
				if (_cts != null)
				{
#if DEBUG
					System.Diagnostics.Debugger.Break(); 
#endif
				}

				_cts = new CancellationTokenSource();
				
				var networks = await SelmerelContainer.Current.Resolve<INativeService>().WifiScanAvailableNetworks(_cts.Token);

				if (networks == null)
				{
					Logger.Info(TAG, "Nothing found");
					return;
				}

				Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");

				foreach (var ssid in networks)
				{
					Logger.Info(TAG, $"ssid:{ssid}");
					OnNetworkFound(ssid);
				}

				Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
			}
			catch (Exception e)
			{
				Logger.Error(TAG, e);
			}
			finally
			{
				_cts = null;
			}
		}

		protected override void OnScanStop()
		{
			Logger.Info(TAG);
			_cts?.Cancel();
		}
	}
}
