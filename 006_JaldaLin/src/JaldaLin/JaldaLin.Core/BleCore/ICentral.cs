/*
 * Scanning side of BLE: enable or disable the adapter, scan with or without UUID filters, pair or
 * unpair devices, and create peripherals by id; discoveries arrive through PeripheralDiscovered.
 */
using System;

namespace JaldaLin.BleCore
{
	public interface ICentral
	{
		event EventHandler<AdvertiseEventArgs> PeripheralDiscovered;
		event Action StateChanged;

		void StartScan();
		void StartScan(string[] uuids);
		void StopScan();

		bool Enable();
		bool Disable();

		bool IsEnabled();

		void UnpairAll(Func<string, bool> predicate);

		bool IsPaired(string id);
		bool IsDiscovering { get; }

        IPeripheral CreatePeripheral(string id);

		void Pair(string id);
	}
}
