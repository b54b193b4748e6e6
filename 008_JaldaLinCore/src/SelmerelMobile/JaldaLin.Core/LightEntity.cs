using System;
using System.Linq;
using SQLite;
using System.Xml.Serialization;

namespace JaldaLin
{
    /// <summary>
    /// A light known to the app, as it is kept in the "lights" table and in a backup.
    /// </summary>
    [Table("lights")]
    public class LightEntity : ILight
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Ignore]
        public long TransactionId { get; set; }

        [Ignore]
        public bool IsSelected { get; set; }

        public long Uuid { get; set; }

        public long UpdatedAt { get; set; }

        public bool Alarm { get; set; }

        public bool IsArmed { get; set; }

        public bool IsStandby { get; set; }

        public bool IsPoweredOn { get; set; }

        public bool IsTapped { get; set; }

        public bool IsCrmxPaired { get; set; }

        public bool IsCrmxConnected { get; set; }

        public bool IsCrmxDmxAvailable { get; set; }

        public bool IsUpdateAvailable { get; set; }

        public bool IsUpdateRf2Saved { get; set; }

        public bool IsUpdateReceiving { get; set; }

        public bool IsCharging { get; set; }

        public bool IsOnAC { get; set; }

        public bool IsOwnerPinDefault { get; set; }

        public bool IsCrmxInstalled { get; set; }

        public bool InfoReceived { get; set; }

        public bool MoreInfoReceived { get; set; }

        public bool NameReceived { get; set; }

        public bool LockedNameReceived { get; set; }

        public bool SetsReceived { get; set; }

        public int Retries { get; set; }

        public int ProdId { get; set; }

        public int HwRev { get; set; }

        public long SerialNumber { get; set; }

        public int FirmwareVersionBuildNumber { get; set; }

        public int BatteryLevel { get; set; }

        public int Rssi { get; set; }

        public double RssiRx { get; set; }

        public int CrmxSignalLevel { get; set; }

        public int InputSelectRaw { get; set; }

        public int InputSelectIsAuto { get; set; }

        public DmxAcFailure AcFailure { get; set; }

        public bool TurnBy180 { get; set; }

        public string CpuSn { get; set; }

        public int Hours { get; set; }

        public string Name { get; set; }

        public string LockedName { get; set; }

        public string NameSortable { get; set; }

        public bool NameIsLocked { get; set; }

        public bool IsTemporaryName { get; set; }

        public double CapacityDesign { get; set; }

        public double CapacityMeasured { get; set; }

        public double Fuel { get; set; }

        public double BatteryCurrent { get; set; }

        public double BatteryVolt { get; set; }

        public double DcinVolt { get; set; }

        public int ChargerBlockedFor { get; set; }

        public int Cell0 { get; set; }

        public int Cell1 { get; set; }

        public int Cell2 { get; set; }

        public int Cell3 { get; set; }

        public int Cell4 { get; set; }

        public int Cell5 { get; set; }

        public int Cell6 { get; set; }

        public int Cell7 { get; set; }

        public int Cell8 { get; set; }

        public int Cell9 { get; set; }

        public int Cell10 { get; set; }

        public int Cell11 { get; set; }

        public int CellCount { get; set; }

        public int BatteryWear { get; set; }

        public int BatteryQuality { get; set; }

        public int Chemistry { get; set; }

        public int ChargerLastError { get; set; }

        public int ChargerState { get; set; }

        public double BatteryTemperature { get; set; }

        public string BatteryName { get; set; }

        public int SystemPower { get; set; }

        public double LedTemperature { get; set; }

        public double MainboardTemperature { get; set; }

        public double RfDeviation { get; set; }

        public int BroadcastId { get; set; }

        public int BroadcastCompleteStatus { get; set; }

        public int BroadcastVersion { get; set; }

        public int BroadcastProdId { get; set; }

        public int BroadcastHwRev { get; set; }

        public string BroadcastFilename { get; set; }

        public int TappingToken { get; set; }

        public bool PwmHighSpeed { get; set; }

        public float PwmFps { get; set; }

        public float PwmFreq { get; set; }

        public int UpdateNow { get; set; }

        public int Runtime { get; set; }

        public int SetActive { get; set; }

        public int SetPrimary { get; set; }

        public int Set0Addr { get; set; }

        public int Set1Addr { get; set; }

        public int Set2Addr { get; set; }

        public int Set3Addr { get; set; }

        public int Set0Size { get; set; }

        public int Set1Size { get; set; }

        public int Set2Size { get; set; }

        public int Set3Size { get; set; }

        public int Set0Pos { get; set; }

        public int Set1Pos { get; set; }

        public int Set2Pos { get; set; }

        public int Set3Pos { get; set; }

        public bool Set0IsFlow { get; set; }

        public bool Set1IsFlow { get; set; }

        public bool Set2IsFlow { get; set; }

        public bool Set3IsFlow { get; set; }

        public int DmxAddress { get; set; }

        public DmxTable DmxTable { get; set; }

        public DmxPixels DmxPixels { get; set; }

        public DmxStrobe DmxStrobe { get; set; }

        public DmxFailure DmxFail { get; set; }

        public DmxDimmerCurve DmxDimmerCurve { get; set; }

        public bool IsValidLayersCrc { get; set; }

        [Ignore]
        public bool IsIdentifyActive { get; set; }

        public int RebootedAt { get; set; }

        [Ignore]
        public int DiscoveredLightsCount { get; set; }

        public bool BluetoothBonded { get; set; }

        public bool BluetoothPowered { get; set; }

        [Ignore, XmlIgnore]
        public int[] CellVoltage => new[] { Cell0, Cell1, Cell2, Cell3, Cell4, Cell5, Cell6, Cell7, Cell8, Cell9, Cell10, Cell11 }.Take(CellCount).ToArray();

        [Ignore, XmlIgnore]
        public int[] SetAddr => new[] { Set0Addr, Set1Addr, Set2Addr, Set3Addr };

        [Ignore, XmlIgnore]
        public int[] SetSize => new[] { Set0Size, Set1Size, Set2Size, Set3Size };

        [Ignore, XmlIgnore]
        public int[] SetPos => new[] { Set0Pos, Set1Pos, Set2Pos, Set3Pos };

        [Ignore, XmlIgnore]
        public bool[] SetIsFlow => new[] { Set0IsFlow, Set1IsFlow, Set2IsFlow, Set3IsFlow };

        [Ignore, XmlIgnore]
        public bool[] SetIsObsolete { get; set; } = new bool[4];

        [Ignore, XmlIgnore]
        public bool HasPwm => PwmFreq > 0 || PwmFps > 0;

        [Ignore, XmlIgnore]
        public bool HasTheftAlarm => IsArmed || Alarm;

        // The name the light keeps while a temporary (locked) name shows: the locked name it reports.
        [Ignore, XmlIgnore]
        public string MainName { get => LockedName; set => LockedName = value; }

        [Ignore, XmlIgnore]
        public bool MainNameReceived { get => LockedNameReceived; set => LockedNameReceived = value; }

        [Ignore, XmlIgnore]
        public bool Rebooting { get; set; }

        [Ignore, XmlIgnore]
        public silent_state_t AlarmSilent { get; set; } = silent_state_t.ALARM_SIREN_OFF;

        [Ignore, XmlIgnore]
        public intext_batt_mode_e IntExtBattMode { get; set; }

        [Ignore, XmlIgnore]
        public intext_batt_type_e ExtBattStatus { get; set; }

        [Ignore, XmlIgnore]
        public fan_ctrl_mode_e FanMode { get; set; }

        [Ignore, XmlIgnore]
        public DmxFan FanByDmx { get; set; } = DmxFan.None;

        [Ignore, XmlIgnore]
        public bool EnableBlueModeByIR { get; set; }

        public bool SetIsLightIn(int address)
        {
            for (int i = 0; i < 4; i++)
            {
                if (SetAddr[i] == address && SetSize[i] > 0) return true;
            }
            return false;
        }

        public void SetResetAddress(int address)
        {
            if (Set0Addr == address) { Set0Addr = 0; Set0Size = 0; Set0Pos = 0; Set0IsFlow = false; }
            if (Set1Addr == address) { Set1Addr = 0; Set1Size = 0; Set1Pos = 0; Set1IsFlow = false; }
            if (Set2Addr == address) { Set2Addr = 0; Set2Size = 0; Set2Pos = 0; Set2IsFlow = false; }
            if (Set3Addr == address) { Set3Addr = 0; Set3Size = 0; Set3Pos = 0; Set3IsFlow = false; }
        }

        public string FormatDbmString()
        {
            return $"{Rssi} dBm";
        }

        public string FormatChargerLastErrorToString()
        {
            return ChargerLastError.ToString();
        }

        public string FormatChargerStateToString()
        {
            return ChargerState.ToString();
        }

        public bool CheckFirmwareVersion(int v1, int v2, int v3)
        {
            var version = FirmwareVersion.CreateFromVersionNumber(FirmwareVersionBuildNumber);
            if (version.V1 != v1) return version.V1 > v1;
            if (version.V2 != v2) return version.V2 > v2;
            return version.V3 >= v3;
        }
    }
}
