#define LOG_BLUETOOTH

using System;
using System.Collections.Concurrent;
using System.Linq;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.OS;
using Android.Runtime;
using Java.Lang;
using Java.Util;
using ParcelUuid = Android.OS.ParcelUuid;

namespace JaldaLin
{
	public class BridgeScannerBluetooth_android : BridgeScanner, SelmerelBluetoothBroadcastReceiver.IClient
	{
		private const string TAG = "Connection/BridgeScannerBluetooth_android";
		private BridgeScannerCallback _scanCallback;
		private ParcelUuid _serviceUuid;
		private bool _scanning;

		private BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;

		public BridgeScannerBluetooth_android(BridgeScanFlags flags) : base(flags)
		{
			Logger.Info(TAG);

			_scanCallback = new BridgeScannerCallback(this);
			_serviceUuid = ParcelUuid.FromString(BluetoothAdminContext.CreateForBridge().ServiceId);
		}

		public override bool IsAvailable()
		{
			return Adapter.IsEnabled;
		}

		private bool IsDroid11 => Build.VERSION.SdkInt >= BuildVersionCodes.R;

		private bool IsLe => IsDroid11
							 || Flags.HasFlag(BridgeScanFlags.EssentialBleAll)
							 || Flags.HasFlag(BridgeScanFlags.EssentialBleOnly);

		public override bool IsScanning() => _scanning;

		protected override void OnScanStart()
		{
			Logger.Info(TAG);

			_scanning = true;

			if (IsLe)
			{
				BluetoothAdapter.DefaultAdapter.BluetoothLeScanner.StartScan(_scanCallback);
			}
		    else
			{
				SelmerelBluetoothBroadcastReceiver.Subscribe(this);

				var success = Adapter.StartDiscovery();
				Logger.Info(TAG, $"ok:{success}");
			}
		}


		protected override void OnScanStop()
		{
			Logger.Info(TAG);

			_scanning = false;

			if (!Adapter.IsEnabled)
			{
#if DEBUG
				System.Diagnostics.Debugger.Break(); 
#endif
				return;
			}

			if (IsLe)
			{
				BluetoothAdapter.DefaultAdapter.BluetoothLeScanner.StopScan(_scanCallback);
			}
			else
			{
				SelmerelBluetoothBroadcastReceiver.Unsubscribe(this);

				if (Adapter.IsDiscovering)
				{
					Adapter.CancelDiscovery();					
				}
#if DEBUG
			    else
			    {
			        System.Diagnostics.Debugger.Break(); 
			    }
#endif
			}
		}

		private void ScanCallback_OnScanResult(ScanCallbackType callbackType, ScanResult result)
		{
			try
            {
                var device = result.Device;
                var address = device.Address;
                var advertisedName = result.ScanRecord.DeviceName;
                var deviceName = device.Name;
                var rssi = (short) result.Rssi;

#if LOG_BLUETOOTH
                if (Flags.HasFlag(BridgeScanFlags.EssentialBleOnly))
                {
                    Logger.Info(TAG, $"device:{device}, name:{advertisedName}, adr:{deviceName}, id:{address}");
                    var data = result.ScanRecord.ServiceData;
					if (data != null)
					{
						var serviceData = data.FirstOrDefault(d => d.Key.Equals(_serviceUuid));
					}

					var serviceUuids = result.ScanRecord.ServiceUuids;
					if (serviceUuids != null)
					{
						var serviceUuid = serviceUuids.FirstOrDefault(serviceId => serviceId.Equals(_serviceUuid));
					}

					if (address == null)
					{
						return;
                    }
                }
#endif
                result.ScanRecord.ServiceData.TryGetValue(_serviceUuid, out var bytes);

                OnDiscovery2(address, advertisedName, bytes, rssi);

            }
            catch (System.Exception e)
            {
                Logger.Error(TAG, e.Message);
            }
		}

		private void ScanCallback_OnScanFailed(ScanFailure errorCode)
		{
			Logger.Error(TAG, $"errorCode:{errorCode}");
		}

		#region SelmerelBluetoothBroadcastReceiver.IClient

		void SelmerelBluetoothBroadcastReceiver.IClient.HandleBroadcast(string action, int state, BluetoothDevice device,
			short rssi)
		{
			if (action == "android.bluetooth.device.action.FOUND" && device != null)
			{
				Logger.Info(TAG);

				OnDiscovery2(device.Address, device.Name, null, rssi);
			}
		}

		#endregion

		private class BridgeScannerCallback : ScanCallback
		{
			private readonly BridgeScannerBluetooth_android _scanner;

			public BridgeScannerCallback(BridgeScannerBluetooth_android scanner)
			{
				_scanner = scanner;
			}

			public override void OnScanResult([GeneratedEnum] ScanCallbackType callbackType, ScanResult result)
			{
				_scanner.ScanCallback_OnScanResult(callbackType, result);
			}

			public override void OnScanFailed([GeneratedEnum] ScanFailure errorCode)
			{
				base.OnScanFailed(errorCode);
				_scanner.ScanCallback_OnScanFailed(errorCode);
			}
		}
	}

	public class BluetoothAdminPermission : Xamarin.Essentials.Permissions.BasePlatformPermission
	{
		public override (string androidPermission, bool isRuntime)[] RequiredPermissions => GetPermissions();

		private static (string androidPermission, bool isRuntime)[] GetPermissions()
		{
			if ((int)Build.VERSION.SdkInt > 30)
			{
				return new (string androidPermission, bool isRuntime)[]
				{
					(Android.Manifest.Permission.BluetoothAdvertise, true),
				};
			}

			return new (string androidPermission, bool isRuntime)[]
			{
				(Android.Manifest.Permission.BluetoothAdmin, true),
			};
		}
	}

	public class BluetoothClientPermission : Xamarin.Essentials.Permissions.BasePlatformPermission
	{
		public override (string androidPermission, bool isRuntime)[] RequiredPermissions => GetPermissions();

		private static (string androidPermission, bool isRuntime)[] GetPermissions()
		{
			if ((int)Build.VERSION.SdkInt > 30)
			{
				return new (string androidPermission, bool isRuntime)[]
				{
					(Android.Manifest.Permission.BluetoothScan, true),
					(Android.Manifest.Permission.BluetoothConnect, true),
				};
			}

			return new (string androidPermission, bool isRuntime)[]
			{
				(Android.Manifest.Permission.Bluetooth, true),
			};
		}
	}
}
