using System;

namespace JaldaLin
{
    // The phone as a GATT server (pass-on control): one service with one characteristic the peer writes to.
    public interface IBleServer
    {
        event Action<bool> StateChanged;

        event Action<byte[]> DataReceived;

        void Init(string rxCharacteristicId, string serviceId, string descriptorId);

        void StartAdvertising(string name);

        void StopAdvertising();
    }
}
