using SQLite;

namespace JaldaLin
{
    /// <summary>
    /// Interface for dmx lights.
    /// </summary>
    public interface ILight
    {
        #region GeneralProperties

        /******* General light properties & functions *******/
        int Id { get; set; }

        long TransactionId { get; set; }

        bool IsSelected { get; set; }

        /// <summary>
        /// Uuid is a long, the same width as ITarget.LightUuid.
        /// </summary>
        long Uuid { get; set; }

        long UpdatedAt { get; set; }

        bool Alarm { get; set; }

        bool IsArmed { get; set; }

        bool IsStandby { get; set; }

        bool IsPoweredOn { get; set; }

        bool IsTapped { get; set; }

        bool IsCrmxPaired { get; set; }

        bool IsCrmxConnected { get; set; }

        bool IsCrmxDmxAvailable { get; set; }

        bool IsUpdateAvailable { get; set; }

        bool IsUpdateRf2Saved { get; set; }

        bool IsUpdateReceiving { get; set; }

        bool IsCharging { get; set; }

        bool IsOnAC { get; set; }

        bool IsOwnerPinDefault { get; set; }

        bool IsCrmxInstalled { get; set; }

        bool InfoReceived { get; set; }

        bool MoreInfoReceived { get; set; }

        bool NameReceived { get; set; }

        bool LockedNameReceived { get; set; }

        bool SetsReceived { get; set; }

        int Retries { get; set; }

        int ProdId { get; set; }

        int HwRev { get; set; }

        long SerialNumber { get; set; }

        int FirmwareVersionBuildNumber { get; set; }

        int BatteryLevel { get; set; }

        int Rssi { get; set; }

        double RssiRx { get; set; }

        int CrmxSignalLevel { get; set; }

        /// <summary>
        /// Actual received setPrimary/setSize for AUTO mode
        /// and stored setPrimary/setSize for manual mode,
        /// both shifted 5 bits to the left and added to setPrimary.
        /// See DmxStatus.getInputSelectStoreAndActual() in app AODMX.
        /// </summary>
        int InputSelectRaw { get; set; }

        /// <summary>
        /// Only for AOTx1 v2.1 build 13 and above.
        /// </summary>
        int InputSelectIsAuto { get; set; }

        DmxAcFailure AcFailure { get; set; }

        /// <summary>
        /// Option if light is mounted below instead of above.
        /// </summary>
        bool TurnBy180 { get; set; }

        /// <summary>
        /// Distinct 12 numeric characters, but in the Xamarin app represented by hex string due to RAM optimisation
        /// </summary>
        string CpuSn { get; set; }

        /// <summary>
        /// Light total operation counter.
        /// </summary>
        int Hours { get; set; }

        string Name { get; set; }

        /// <summary>
        /// max length 16 characters (php var_name)
        /// </summary>
        string LockedName { get; set; }

        string NameSortable { get; set; }

        bool NameIsLocked { get; set; }

        /// <summary>
        /// Also known as "is multilight".
        /// </summary>
        bool IsTemporaryName { get; set; }

        double CapacityDesign { get; set; }

        double CapacityMeasured { get; set; }

        double Fuel { get; set; }

        /// <summary>
        /// positive: in, negative: out
        /// </summary>
        double BatteryCurrent { get; set; }

        /// <summary>
        /// BatteryVolt and DcinVolt are doubles, unlike the int millivolt cell readings.
        /// </summary>
        double BatteryVolt { get; set; }

        double DcinVolt { get; set; }

        int ChargerBlockedFor { get; set; }
        /// <summary>
        /// millivolt
        /// </summary>
        int Cell0 { get; set; }
        /// <summary>
        /// millivolt
        /// </summary>
        int Cell1 { get; set; }
        /// <summary>
        /// millivolt
        /// </summary>
        int Cell2 { get; set; }
        /// <summary>
        /// millivolt
        /// </summary>
        int Cell3 { get; set; }
        /// <summary>
        /// millivolt especially for 4S3P Li-Ion
        /// </summary>
        int Cell4 { get; set; }
        /// <summary>
        /// millivolt especially for 4S3P Li-Ion
        /// </summary>
        int Cell5 { get; set; }
        /// <summary>
        /// millivolt especially for 4S3P Li-Ion
        /// </summary>
        int Cell6 { get; set; }
        /// <summary>
        /// millivolt especially for 4S3P Li-Ion
        /// </summary>
        int Cell7 { get; set; }
        /// <summary>
        /// millivolt especially for 4S3P Li-Ion
        /// </summary>
        int Cell8 { get; set; }
        /// <summary>
        /// millivolt especially for 4S3P Li-Ion
        /// </summary>
        int Cell9 { get; set; }
        /// <summary>
        /// millivolt especially for 4S3P Li-Ion
        /// </summary>
        int Cell10 { get; set; }
        /// <summary>
        /// millivolt especially for 4S3P Li-Ion
        /// </summary>
        int Cell11 { get; set; }
        /// <summary>
        /// Cell voltages are whole millivolts, so 3.7 V reads as 3700. Only twelve slots exist,
        /// Cell0 to Cell11, so a count above 12 has no matching properties.
        /// </summary>
        int CellCount { get; set; }
        /// <summary>
        /// See Cell0 - Cell11 for actual cell voltages. The formatted version skips empty cells.
        /// </summary>
        int[] CellVoltage { get; }

        #endregion GeneralProperties

        #region ExtendedInfoLightOnly

        /******* Extended info - para1: 161, para2: 1, index: 4 *******/
        int BatteryWear { get; set; }
        int BatteryQuality { get; set; }
        int Chemistry { get; set; }
        int ChargerLastError { get; set; }
        int ChargerState { get; set; }
        double BatteryTemperature { get; set; }
        string BatteryName { get; set; }
        int SystemPower { get; set; }
        double LedTemperature { get; set; }
        double MainboardTemperature { get; set; }
        /// <summary>
        /// RF link broadcast deviation in hertz units. 0 is normal/calibrated TX frequency
        /// </summary>
        double RfDeviation { get; set; }

        #endregion ExtendedInfoLightOnly

        #region FwUpdate

        /******* FW Update - para 19 *******/
        int BroadcastId { get; set; }
        int BroadcastCompleteStatus { get; set; }
        int BroadcastVersion { get; set; }
        int BroadcastProdId { get; set; }
        int BroadcastHwRev { get; set; }
        string BroadcastFilename { get; set; }

        #endregion FwUpdate

        #region Operation

        /******* Operation - para1: 160, para2: 1, index: 0 *******/
        int TappingToken { get; set; }

        bool PwmHighSpeed { get; set; }

        float PwmFps { get; set; }

        float PwmFreq { get; set; }

        int UpdateNow { get; set; }

        int Runtime { get; set; }

        #endregion Operation

        #region SetProperties

        /******* Set properties - para1: 2, para2: 1, index: 0 *******/
        int SetActive { get; set; }

        int SetPrimary { get; set; }

        /// <summary>
        /// SetAddr, SetSize, SetPos and SetIsFlow have no setter. Each has four settable numbered
        /// properties, Set0 to Set3, beside it.
        /// </summary>
        int[] SetAddr { get; }

        int Set0Addr { get; set; }

        int Set1Addr { get; set; }

        int Set2Addr { get; set; }

        int Set3Addr { get; set; }

        /******* Set size - para1: 2, para2: 2, index: 0 *******/
        int[] SetSize { get; }

        int Set0Size { get; set; }

        int Set1Size { get; set; }

        int Set2Size { get; set; }

        int Set3Size { get; set; }

        /******* Set position - para1: 2, para2: 3, index: 0 *******/
        int[] SetPos { get; }

        int Set0Pos { get; set; }

        int Set1Pos { get; set; }

        int Set2Pos { get; set; }

        int Set3Pos { get; set; }

        bool[] SetIsFlow { get; }

        bool Set0IsFlow { get; set; }

        bool Set1IsFlow { get; set; }

        bool Set2IsFlow { get; set; }

        bool Set3IsFlow { get; set; }

        /******* Set obsolete - para1: 2, para2: 5, index: 0 *******/
        bool[] SetIsObsolete { get; set; }

        #endregion SetProperties

        #region FunctionsAndFlags

        /******* Functions and flags *******/
        bool SetIsLightIn(int address);

        void SetResetAddress(int address);

        /// <summary>
        /// HasPwm and HasTheftAlarm are read-only, so callers cannot assign them the way they
        /// assign the received flags above.
        /// </summary>
        bool HasPwm { get; }

        bool HasTheftAlarm { get; }

        #endregion FunctionsAndFlags

        #region DmxProperties

        /******* DMX properties - para1: 1, para2: 0, index: 0 *******/
        int DmxAddress { get; set; }

        /******* DMX properties - para1: 1, para2: 5, index: 0 *******/
        DmxTable DmxTable { get; set; }

        DmxPixels DmxPixels { get; set; }

        /******* DMX properties - para1: 1, para2: 6, index: 0 *******/
        DmxStrobe DmxStrobe { get; set; }

        /******* DMX properties - para1: 1, para2: 7, index: 0 *******/
        DmxFailure DmxFail { get; set; }

        DmxDimmerCurve DmxDimmerCurve { get; set; }

        #endregion DmxProperties

        #region FormatFunctions

        /******* Format functions *******/
        string FormatDbmString();

        string FormatChargerLastErrorToString();

        string FormatChargerStateToString();

        #endregion FormatFunctions

        bool IsValidLayersCrc { get; set; }

        bool IsIdentifyActive { get; set; }

        int RebootedAt { get; set; }

        int DiscoveredLightsCount { get; set; }

        bool BluetoothBonded { get; set; }

        bool BluetoothPowered { get; set; }

        /// <summary>
        /// The version is passed as three separate int parts.
        /// </summary>
        bool CheckFirmwareVersion(int v1, int v2, int v3);

        string MainName { get; set; }

        bool MainNameReceived { get; set; }

        bool Rebooting { get; set; }

        silent_state_t AlarmSilent { get; set; }

        intext_batt_mode_e IntExtBattMode { get; set; }

        intext_batt_type_e ExtBattStatus { get; set; }

        fan_ctrl_mode_e FanMode { get; set; }

        DmxFan FanByDmx { get; set; }

        bool EnableBlueModeByIR { get; set; }
    }
}
