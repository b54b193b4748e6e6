/*
 * Describes a remote BLE device: its name and address, the ids of its discovered services and
 * characteristics, its connection state, and GATT operations on it. Each operation returns a
 * BleResult status, while events such as Connected, DataRead, ServicesDiscovered and MtuChanged
 * carry the corresponding data. Services and characteristics are looked up by UUID string.
 */
using System;
using System.Collections.Generic;

namespace JaldaLin.BleCore
{
	public interface IPeripheral
	{
		string Name { get; set; }
		string Address { get; }
		List<string> ServiceIDs { get; set; }
		List<string> CharacteristicIDs { get; set; }

		string CustomName { get; set; }
		bool IsConnectable { get; }
		bool IsConnected { get; }

		ConnectionStates State { get; }

		event EventHandler<EventArgs> Connected;
		event EventHandler<EventArgs> Disconnected;
		event EventHandler<DataReadEventArgs> DataRead;
		event EventHandler<DataWrittenEventArgs> DataWritten;
		event EventHandler<NotificationChangedEventArgs> NotificationChanged;
		event EventHandler<NotificationReceivedEventArgs> NotificationReceived;
		event EventHandler<RssiReadEventArgs> RssiRead;
		event EventHandler<ServicesDiscoveredEventArgs> ServicesDiscovered;
		event EventHandler<MtuChangedEventArgs> MtuChanged;

		/// <summary>
		/// timeout is a ushort, so it cannot exceed 65535 in whatever unit the implementation uses.
		/// </summary>
		BleResult Connect(ushort timeout);
		BleResult Disconnect();

		BleResult ReadRssi();
		IService FindService(string uuid);
		ICharacteristic FindCharacteristic(string uuid);
		BleResult ReadData(ICharacteristic characteristic);
		BleResult WriteData(ICharacteristic characteristic, byte[] data);
		BleResult ChangeNotification(ICharacteristic characteristic, bool enable);
		/// <summary>
		/// uuids defaults to null, which leaves any filtering to the implementation.
		/// </summary>
		BleResult DiscoverServices(string[] uuids = null);
		BleResult RequestMtu(int mtu);

		bool CanWrite();
	}
}
