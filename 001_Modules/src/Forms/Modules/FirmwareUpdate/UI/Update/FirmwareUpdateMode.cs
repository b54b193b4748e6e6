namespace JaldaLin
{
    public enum FirmwareUpdateMode
    {
        Unknown,
        Auto,
        Manual,
        Batch,
        Classic,
        Simple,
        Schedulable,
        ConcurrentRF
    }
}
