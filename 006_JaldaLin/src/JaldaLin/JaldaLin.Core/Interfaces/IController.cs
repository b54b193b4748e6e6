/*
 * Disposable Bluetooth controller: discovery by peripheral name, pairing, connecting and sending
 * string messages, with CanWrite reporting whether sending is possible.
 */
using System;
using System.Threading.Tasks;

namespace JaldaLin
{
	public interface IController : IDisposable
	{
		bool IsBluetoothEnabled();

		bool IsDiscovering();

		Task StartDiscovery(string peripheralNameToDiscover);

		void StopDiscovery();

		void UnpairAll();

		bool IsPaired(string id);

		void Pair(string id);

		void Connect();

		void Disconnect();

		void EnableBluetooth();

		void Send(string message);

		bool CanWrite();
	}
}
