namespace JaldaLin
{
<<<<<<< HEAD
    // How light firmware updates are run (SelmerelPref.update_mode); Unknown until the user or sp_auto_update picks one.
=======
>>>>>>> main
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
