namespace JaldaLin.BleCore
{
    public enum BleResult
    {
        Success,
        Timeout,
        NotConnected,// issued cannot issue command to a not connected peripheral
        NotConnectable,// attempted to issue Connect but peripheral is not connectable
        NotAbleToConnect,// when a plugin cannot connect to the peripheral
        NotSupported, // for instance when in iOS where Bonding requests not supported
        Failure,//= when generic implementation Error occurred
        /// <summary>
        /// These aliases share values with the members above, so one switch cannot name both, and
        /// ToString may print either name.
        /// </summary>
        SUCCESS = Success,
        DEVICE_NOT_CONNECTED = NotConnected,
        OPERATION_FAILED = Failure,
        NOT_SUPPORTED = NotSupported,
    }
}
