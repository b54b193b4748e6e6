/*
 * A characteristic whose read, write and notification calls return a BleResult status; the four
 * events carry read, written, notification-state and notification data.
 */
using System;

namespace JaldaLin.BleCore
{
    public interface ICharacteristic
    {
        byte[] Value { get; }
        string Uuid { get; }
        /// <summary>
        /// Permission and Property use separate enums, and only CharacteristicProperties is marked
        /// [Flags].
        /// </summary>
        CharacteristicPermissions Permission { get; }
        CharacteristicProperties Property { get; }
        BleResult ReadData();
        BleResult WriteData(byte[] data);
        BleResult ChangeNotification(bool enable);

        event EventHandler<DataReadEventArgs> DataRead;
        event EventHandler<DataWrittenEventArgs> DataWritten;
        event EventHandler<NotificationChangedEventArgs> NotificationChanged;
        event EventHandler<NotificationReceivedEventArgs> NotificationReceived;
    }
}
