/*
 * The advertising side of BLE: Init takes the characteristic, service and descriptor UUIDs,
 * incoming bytes raise DataReceived, and Notify sends data asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace JaldaLin.BleCore
{
	public interface IServer
	{
		event Action<byte[]> DataReceived;
		string Name { get; set; }

		event Action StateChanged;

		void Init(string characteristicUuid, string serviceUuid, string descriptorUuid);

		void StartAdvertising();
		void StopAdvertising();

		Task Notify(byte[] data);

		bool IsConnected();
	}
}
