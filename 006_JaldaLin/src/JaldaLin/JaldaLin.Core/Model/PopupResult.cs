namespace JaldaLin
{
    public enum PopupResult
    {
        Undefined = 0,
        None,
        Cancel,
        OK,
        Ok = OK, DataChanged = OK,
        Okay,
        Accepted,
        Primary,
        Positive,
        Negative,
        Delete,
        Canceled,
        UserCanceled,
        Cancelled,
        LeftButton,
        Additional,
        Third,
        DONE,
        CONFIRM,
        Closed,
        Custom = Positive, // BridgeContextPopup2's "legacy menu": BridgeUserActions then opens BridgeContextPopup
    }
}
