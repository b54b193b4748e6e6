using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    /// <summary>
    /// The acks part of DataService: what the lights report (general info, name, sets, more info) lands in their
    /// LightEntity rows; a light heard for the first time gets a new row.
    /// </summary>
    public partial class DataService
    {
        public void UpdateLightsFromAckDataList(AckDataList acks)
        {
            var changed = new List<LightEntity>();
            foreach (var ack in acks.Where(a => a.payload != null && a.rssi != 127))
            {
                var light = ApplyAck(ack.uuid, 0, ack.rssi, ack.payload);
                if (!changed.Contains(light))
                {
                    changed.Add(light);
                }
            }
            SaveAckLights(changed);
        }

        public void UpdateLightFromAck(long uuid, double rssiRx, int rssi, AckPayload payload)
        {
            SaveAckLights(new List<LightEntity> { ApplyAck(uuid, rssiRx, rssi, payload) });
        }

        private LightEntity ApplyAck(long uuid, double rssiRx, int rssi, AckPayload payload)
        {
            LightEntity light;
            lock (_lock)
            {
                light = _lights.FirstOrDefault(l => l.Uuid == uuid) as LightEntity;
                if (light == null)
                {
                    light = new LightEntity { Uuid = uuid, Name = $"{uuid:X8}", IsTemporaryName = true };
                    _lights.Add(light);
                }
            }

            light.Rssi = rssi;
            light.RssiRx = rssiRx;
            light.Retries = 0;
            light.UpdateNow = 0;
            light.UpdatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            switch (payload)
            {
                case ACK_GENERAL_INFO_001 info:
                    light.ProdId = info.ProdId;
                    light.HwRev = info.HwRev;
                    light.SerialNumber = info.SerialNumber;
                    light.FirmwareVersionBuildNumber = info.FirmwareVersionBuildNumber;
                    light.BatteryLevel = info.BatteryLevel;
                    light.IsCharging = info.IsCharging;
                    light.IsPoweredOn = info.IsPoweredOn;
                    light.Hours = info.Hours;
                    light.IsStandby = info.IsStandby;
                    light.IsOnAC = info.IsOnAC;
                    light.Runtime = info.Runtime;
                    light.DmxAddress = info.DmxAddress;
                    light.DmxPixels = info.DmxPixels;
                    light.DmxTable = info.DmxTable;
                    light.DmxStrobe = info.DmxStrobe;
                    light.DmxFail = info.DmxFail;
                    light.AcFailure = info.AcFailure;
                    light.InfoReceived = true;
                    break;
                case ACK_LIGHT_NAME_002 name:
                    light.Name = name.Name;
                    light.NameIsLocked = name.NameIsLocked;
                    light.IsTemporaryName = name.IsTemporaryName;
                    light.NameReceived = true;
                    break;
                case ACK_LOCKED_LIGHT_NAME_017 main:
                    light.MainName = main.Name;
                    light.MainNameReceived = true;
                    break;
                case ACK_SET_INFO_013 sets:
                    light.Set0Addr = sets.Sets[0].num;
                    light.Set1Addr = sets.Sets[1].num;
                    light.Set2Addr = sets.Sets[2].num;
                    light.Set3Addr = sets.Sets[3].num;
                    light.Set0Size = (int)sets.Sets[0].size;
                    light.Set1Size = (int)sets.Sets[1].size;
                    light.Set2Size = (int)sets.Sets[2].size;
                    light.Set3Size = (int)sets.Sets[3].size;
                    light.Set0Pos = (int)sets.Sets[0].pos;
                    light.Set1Pos = (int)sets.Sets[1].pos;
                    light.Set2Pos = (int)sets.Sets[2].pos;
                    light.Set3Pos = (int)sets.Sets[3].pos;
                    light.SetsReceived = true;
                    break;
                case ACK_MORE_INFO_014 more:
                    light.LedTemperature = more.LedTemperature;
                    light.MainboardTemperature = more.MainboardTemperature;
                    light.TurnBy180 = more.TurnBy180;
                    light.PwmFreq = more.PwmFreq;
                    light.PwmFps = more.PwmFps;
                    light.BatteryWear = more.BatteryCycles;
                    light.DmxDimmerCurve = more.DimmerCurve;
                    light.MoreInfoReceived = true;
                    break;
            }
            return light;
        }

        private void SaveAckLights(List<LightEntity> lights)
        {
            if (!lights.Any())
            {
                return;
            }
            SaveLights(lights);
            RefreshLightsVmCollection();
        }
    }
}
