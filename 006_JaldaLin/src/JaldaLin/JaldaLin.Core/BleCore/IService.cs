/*
 * A discovered service: its UUID, its characteristics, and lookup of one characteristic by UUID.
 */
using System.Collections.Generic;

namespace JaldaLin.BleCore
{
    public interface IService
    {
        IEnumerable<ICharacteristic> Characteristics { get; }

        ICharacteristic GetCharacteristic(string uuid);

        string Uuid { get; }
    }
}
