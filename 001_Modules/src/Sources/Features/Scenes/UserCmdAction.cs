namespace JaldaLin
{
    /// <summary>
    /// Action codes that SetHelper writes into set commands: the ack type asked for after a set is set up (603,
    /// the set-info ack 13) and the action of the delete-set command (607) that detaches one set number.
    /// </summary>
    public enum UserCmdAction
    {
        DetachSetOneNo = 0x0001,
        ModeSelmerel = 0x0D,
    }
}
