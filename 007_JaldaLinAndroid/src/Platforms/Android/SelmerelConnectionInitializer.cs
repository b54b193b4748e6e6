/*
 * Creates and registers the Bluetooth and Wi-Fi broadcast receivers, then adds the Android
 * connection service implementations as transient services, so each resolve gets a new instance,
 * and returns the same collection for chaining.
 */
using Microsoft.Extensions.DependencyInjection;

namespace JaldaLin;

public static class SelmerelConnectionInitializer
{
	public static IServiceCollection Init(IServiceCollection serviceCollection)
	{
		SelmerelBluetoothBroadcastReceiver.Init();
		SelmerelWifiManagerBroadcastReceiver.Init();

		return serviceCollection
			.AddTransient<IConnectionFactory, ConnectionFactory>()
			.AddTransient<ISelmerelPermissionService, PermissionService>()
			.AddTransient<IBluetoothAdmin, BluetoothAdminDroid>()
			.AddTransient<IBleServer, BleServer_android>()
			.AddTransient<IBlePeripheral, BlePeripheral_android>()
			.AddTransient<INativeService, NativeService>();
	}
}
