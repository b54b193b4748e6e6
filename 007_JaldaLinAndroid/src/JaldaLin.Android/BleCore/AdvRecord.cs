/*
 * Holds one advertising-data record: a type code, typed as the AdvType enum, and a private copy of
 * its payload bytes. ToString prints the type name followed by each byte in hex.
 */
using System;

namespace JaldaLin.BleCore.Droid
{
    class AdvRecord
    {
        public enum AdvType
        {
            Flags = 0x01,
            Uuid16PartialList = 0x02,
            Uuid16CompleteList = 0x03,
            Uuid32PartialList = 0x04,
            Uuid32CompleteList = 0x05,
            Uuid128PartialList = 0x06,
            Uuid128CompleteList = 0x07,
            ShortedLocalName = 0x08,
            LongLocalName = 0x09,
            TxPowerLevel = 0x0A,
            ClassOfDevice = 0x0D,
            SimplePairingHash = 0x0E,
            SimplePairingRandomizerR192 = 0x0F,
            DeviceIdOrSecurityManagerTkValue = 0x10,
            SecurityManagerOutOfBandFlags = 0x11,
            SlaveConnectionIntervalRange = 0x12,
            ListOf16BitServiceSolicitationUuids = 0x14,
            ListOf128BitServiceSolicitationUuids = 0x15,
            ServiceData16BitUuid = 0x16,
            PublicTargetAddress = 0x17,
            RandomTargetAddress = 0x18,
            Appearance = 0x19,
            AdvertisingInterval = 0x1A,
            LeBluetoothDeviceAddress = 0x1B,
            LeRole = 0x1C,
            SimplePairingHashC256 = 0x1D,
            SimplePairingRandomizerR256 = 0x1E,
            ListOf32BitServiceSolicitationUuids = 0x1F,
            ThreedInformationData = 0x1F,
            ServiceData32BitUuid = 0x20,
            ServiceData128BitUuid = 0x21,
            ManufacturerSpecificData = 0xFF
        };

        /// <summary>
        /// Copies the payload, so later changes to the caller's array do not reach Data, and a null
        /// data throws on data.Length. Any byte is accepted as the type, so a code with no name
        /// becomes an unnamed AdvType value.
        /// </summary>
        public AdvRecord(byte type, byte[] data)
        {
            Data = new byte[data.Length];
            Array.Copy(data, Data, data.Length);
            Type = (AdvType)type;
        }
        public AdvType Type{get;private set;}
        public byte[] Data { get; private set; }
        /// <summary>
        /// For Type TxPowerLevel and Data {0x04, 0xF1}, the result is "TxPowerLevel0x04 0xF1 ":
        /// there is no separator after the name, and a trailing space follows the last byte.
        /// </summary>
        public override string ToString()
        {
            string tempString = Type.ToString();
            foreach (byte d in Data)
            {
                tempString += string.Format("0x{0:X2} ", d);
            }
            return tempString;
        }
    }
}
