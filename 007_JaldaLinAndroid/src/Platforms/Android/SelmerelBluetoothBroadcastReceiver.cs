/*
 * Registers one app-wide receiver for Bluetooth discovery, adapter state, bond state and ACL
 * disconnect broadcasts, and passes each broadcast on to every subscribed client. Init must run
 * first to create and register the receiver; clients then join or leave a shared static list
 * through Subscribe and Unsubscribe. OnReceive pulls the action, adapter state, device and signal
 * strength out of the intent and hands the same four values to each client.
 */
using System.Collections.Generic;
using Android.App;
using Android.Bluetooth;
using Android.Content;

namespace JaldaLin;

[BroadcastReceiver(Enabled = true, Exported = false)]
class SelmerelBluetoothBroadcastReceiver : BroadcastReceiver
{
	private const string TAG = "Connection/SelmerelBluetoothBroadcastReceiver";
	static SelmerelBluetoothBroadcastReceiver _instance;
	static readonly List<IClient> _clients = new List<IClient>();

	public static void Init()
	{
		Logger.Info(TAG);
		_instance = new SelmerelBluetoothBroadcastReceiver();
		var filter = new IntentFilter();
		filter.AddAction(BluetoothDevice.ActionFound);
		filter.AddAction(BluetoothAdapter.ActionDiscoveryFinished);
		filter.AddAction(BluetoothAdapter.ActionDiscoveryStarted);
		filter.AddAction(BluetoothAdapter.ActionStateChanged);
		filter.AddAction(BluetoothDevice.ActionBondStateChanged);
		filter.AddAction(BluetoothDevice.ActionAclDisconnected);

		Application.Context.RegisterReceiver(_instance, filter);
	}

	public static void Subscribe(IClient client)
	{
		Logger.Info(TAG);
		// Removing the client first keeps it from being listed twice, so repeated Subscribe calls
		// still give one callback per broadcast.
		Unsubscribe(client);
		_clients.Add(client);
	}

	public static void Unsubscribe(IClient client)
	{
		Logger.Info(TAG);
		_clients.Remove(client);
	}

	public override void OnReceive(Context context, Intent intent)
	{
		Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
		var action = intent.Action;
		// Broadcasts without a state extra, such as a device being found, report int.MinValue
		// here.
		var state = intent.GetIntExtra(BluetoothAdapter.ExtraState, int.MinValue);
		var device = intent.GetParcelableExtra(BluetoothDevice.ExtraDevice) as BluetoothDevice;
		// Broadcasts without an RSSI extra report 0.
		var rssi = intent.GetShortExtra(BluetoothDevice.ExtraRssi, default);

		// Iterating over a copy lets a client unsubscribe from inside its own handler without
		// changing the list being enumerated.
		foreach (IClient client in _clients.ToArray())
		{
			client.HandleBroadcast(action, state, device, rssi);
		}
		Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
	}

	internal interface IClient
	{
		void HandleBroadcast(string action, int state, BluetoothDevice device, short rssi);
	}
}
