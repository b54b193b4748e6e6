/*
 * Wraps Android Wi-Fi scanning, reading of the current SSID, and connecting or disconnecting. A
 * receiver for scan-result broadcasts passes each one to subscribed clients; the tools class
 * subscribes only while a scan runs and completes its pending task with the SSIDs found. Connect
 * uses a network request and binds the process to the result on API 29 and later, and saved
 * WifiConfiguration entries on older versions. The static callback field is shared by Connect and
 * Disconnect, so only the most recent network request stays registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Java.Util;
using Xamarin.Essentials;

namespace JaldaLin;

[BroadcastReceiver(Enabled = true, Exported = false)]
class SelmerelWifiManagerBroadcastReceiver : BroadcastReceiver
{
	static SelmerelWifiManagerBroadcastReceiver _instance;
	static readonly List<IClient> _clients = new List<IClient>();

	public static void Init()
	{
		_instance = new SelmerelWifiManagerBroadcastReceiver();
		Application.Context.RegisterReceiver(_instance, new IntentFilter(WifiManager.ScanResultsAvailableAction));
	}

	public static void Subscribe(IClient client)
	{
		// Removing first keeps a client from being listed twice.
		Unsubscribe(client);
		_clients.Add(client);
	}

	public static void Unsubscribe(IClient client)
	{
		_clients.Remove(client);
	}

	public override void OnReceive(Context context, Intent intent)
	{
		// A copy is enumerated so that clients leaving the list during callbacks do not disturb
		// the loop.
		foreach (IClient client in _clients.ToList())
		{
			client.HandleBroadcast();
		}
	}

	internal interface IClient
	{
		void HandleBroadcast();
	}
}

class SelmerelWifiManagerTools : SelmerelWifiManagerBroadcastReceiver.IClient
{
	private const string TAG = "Connection/SelmerelWifiManagerTools";

	/// <summary>
	/// Set by Connect on API 29 and later; it is unregistered when replaced or when Disconnect
	/// runs.
	/// </summary>
	static WifiCallback _wifiCallback;

	private static ConnectivityManager ManagerConnectivity => (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
	private static WifiManager ManagerWifi => (WifiManager)Application.Context.GetSystemService(Context.WifiService);

	/// <summary>
	/// Non-null only while a scan is pending, so results that arrive outside a scan are dropped.
	/// </summary>
	TaskCompletionSource<List<string>> _tcs;

	public SelmerelWifiManagerTools()
	{
		Logger.Info(TAG);
	}

	public async Task<IEnumerable<string>> StartScan(CancellationToken token)
	{
		Logger.Info(TAG);
		try
		{
			// Subscribing before the scan starts means a result broadcast cannot arrive unheard.
			SelmerelWifiManagerBroadcastReceiver.Subscribe(this);
			_tcs = new TaskCompletionSource<List<string>>();
			// On cancellation the scan completes with null instead of faulting the task.
			token.RegisterForCancellation(() => _tcs?.TrySetResult(null));

			// Location permission is only checked here and never requested, while network-state
			// permission is requested next.
			if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
			{
				return null;
			}

			if (await Permissions.RequestAsync<Permissions.NetworkState>() != PermissionStatus.Granted)
			{
				return null;
			}

			if (!ManagerWifi.StartScan())
			{
				return null;
			}

			// Waits until a scan-result broadcast or cancellation completes the source.
			return await _tcs.Task;
		}
		catch (Exception ex)
		{
			Logger.Error(TAG, ex);
		}
		finally
		{
			// Runs on every exit path, including the early null returns, so no scan stays
			// subscribed.
			_tcs = null;
			SelmerelWifiManagerBroadcastReceiver.Unsubscribe(this);
		}

		return null;
	}

	void SelmerelWifiManagerBroadcastReceiver.IClient.HandleBroadcast()
	{
		// Each scan result contributes its SSID; TrySetResult ignores any broadcast after the
		// first.
		_tcs?.TrySetResult(ManagerWifi.ScanResults.Select(scan => scan.Ssid).ToList());
	}

	public static Task<string> GetCurrentNetwork()
	{
		Logger.Info(TAG);

		// From API 31 on, an SSID is returned only when the active network uses Wi-Fi; otherwise
		// the result is null.
		if ((int)Build.VERSION.SdkInt >= 31)
		{
			var cm = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
			var network = cm?.ActiveNetwork;
			if (network != null)
			{
				var networkCapabilities = cm.GetNetworkCapabilities(network);
				if (networkCapabilities != null && networkCapabilities.HasTransport(TransportType.Wifi))
				{
					return Task.FromResult(GetSSIDFromWifiService());
				}
			}
		}
		else
		{
			return Task.FromResult(GetSSIDFromWifiService());
		}
		return Task.FromResult<string>(null);
	}

	private static string GetSSIDFromWifiService()
	{
		var wifiManager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
		return wifiManager?.ConnectionInfo?.SSID;
	}

	public static async Task<bool> Connect(string ssid, string password, CancellationToken token)
	{
		Logger.Info(TAG);
		var tcs = new TaskCompletionSource<bool>();
		// Cancellation makes Connect return false.
		token.RegisterForCancellation(() => tcs.TrySetResult(false));

		var android_api_29 = ((int)Build.VERSION.SdkInt) >= 29;
		Logger.Info(TAG, $"android_api_29:{android_api_29}");

		if (android_api_29)
		{
			var wifiNetworkSpecifier = new WifiNetworkSpecifier.Builder()
				.SetSsid(ssid)
				.SetWpa2Passphrase(password)
				.Build();

			// Removing the internet capability lets a network without internet access satisfy the
			// request.
			var networkRequest = new NetworkRequest.Builder()
				.AddTransportType(TransportType.Wifi)
				.RemoveCapability(NetCapability.Internet)
				.SetNetworkSpecifier(wifiNetworkSpecifier)
				.Build();

			if (_wifiCallback != null)
			{
				// The earlier request is released before a new callback replaces it.
				ManagerConnectivity.UnregisterNetworkCallback(_wifiCallback);
			}
			_wifiCallback = new WifiCallback();
			_wifiCallback.OnAvailableEvent += (object sender, Network network) =>
			{
				// Connect's result becomes whether the process could be bound to the network that
				// became available.
				tcs.TrySetResult(ManagerConnectivity.BindProcessToNetwork(network));
			};
			ManagerConnectivity.RequestNetwork(networkRequest, _wifiCallback);
		}
		else
		{
			// The current SSID is compared in quoted form, so only a different network triggers a
			// disconnect.
			if (ManagerWifi.ConnectionInfo?.SSID != $@"""{ssid}""")
			{
				if (!ManagerWifi.Disconnect())
				{
					System.Diagnostics.Debugger.Break();
					Logger.Info(TAG, $"Cannot disconnect from current network");
					// The first TrySetResult fixes the result; the method still runs the later
					// steps, and later TrySetResult calls have no effect.
					tcs.TrySetResult(false);
				}
			}
			var storedNetworks = ManagerWifi.ConfiguredNetworks;
			var netId = -1;
			foreach (var net in storedNetworks.ToArray())
			{
				var netSsid = net.Ssid;
				// Every saved network whose SSID contains this text is removed before the new one
				// is added.
				if (netSsid.Contains("SelmerelBox"))
				{
					var removeState = ManagerWifi.RemoveNetwork(net.NetworkId);
					Logger.Info(TAG, $"remove state: {removeState} for ssid: {netSsid}");
				}
			}

			var config = new WifiConfiguration();
			// The SSID and key are wrapped in double quotes, the same quoted form used in the SSID
			// comparisons.
			config.Ssid = @"""" + ssid + @"""";
			config.PreSharedKey = @"""" + password + @"""";
			config.AllowedKeyManagement = new BitSet(1);
			netId = ManagerWifi.AddNetwork(config);
			if (netId < 0)
			{
				Logger.Info(TAG, $"Cannot add new network id:{netId} ssid:{ssid}");
				tcs.TrySetResult(false);
			}

			var enabled = ManagerWifi.EnableNetwork(netId, true);
			if (!enabled)
			{
				Logger.Info(TAG, $"Cannot enable new network id:{netId} ssid:{ssid}");
				tcs.TrySetResult(false);
			}

			var reconnected = ManagerWifi.Reconnect();
			if (!reconnected)
			{
				Logger.Info(TAG, $"Cannot reconnect to id:{netId} ssid:{ssid}");
				tcs.TrySetResult(false);
			}

			//operaion succeeded, but wifi API need some time to update to new state
			await Task.Delay(3000, token);

			// For example, a ssid of Box1 succeeds only when the reported SSID is "Box1" with the
			// quotes.
			var success = ManagerWifi.ConnectionInfo?.SSID == $@"""{ssid}""";
			if (!success)
			{
				Logger.Info(TAG, $"Connection to {ssid} failed");
				tcs.TrySetResult(false);
			}

			var saved = ManagerWifi.SaveConfiguration();
			if (!saved)
			{
				Logger.Info(TAG, $"Cannot save config id:{netId} ssid:{ssid}");
				tcs.TrySetResult(false);
			}

			// Gives true only if no earlier step has already set false.
			tcs.TrySetResult(true);
		}
		return await tcs.Task;
	}

	public static async Task<bool> Disconnect(CancellationToken token)
	{
		Logger.Info(TAG);
		var disconnected = false;
		var tcs = new TaskCompletionSource<bool>();
		token.RegisterForCancellation(() => tcs.TrySetResult(false));

		var android_api_29 = (int)Build.VERSION.SdkInt >= 29;
		Logger.Info(TAG, $"android_api_29:{android_api_29}");
		if (android_api_29)
		{
			// Unbinding the process from any network gives the API 29 result, and the request
			// callback is released.
			disconnected = ManagerConnectivity.BindProcessToNetwork(null);
			if (_wifiCallback != null)
			{
				ManagerConnectivity.UnregisterNetworkCallback(_wifiCallback);
				_wifiCallback = null;
			}
		}
		else
		{
			disconnected = ManagerWifi.Disconnect();
			//operaion succeeded, but wifi API need some time to update to new state
			await Task.Delay(2000, token);
		}

		tcs.TrySetResult(disconnected);
		return await tcs.Task;
	}

	/// <summary>
	/// Relays the system OnAvailable callback as a .NET event that Connect subscribes to.
	/// </summary>
	class WifiCallback : ConnectivityManager.NetworkCallback
	{
		public event EventHandler<Network> OnAvailableEvent;

		public override void OnAvailable(Network network)
		{
			base.OnAvailable(network);
			OnAvailableEvent?.Invoke(this, network);
		}
	}
}
