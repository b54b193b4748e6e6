namespace JaldaLin
{
    public enum PopupResult
    {
        Undefined = 0,
        None,
        Cancel,
        OK,
        Ok,
        Okay,
        Accepted,
        Primary,
        Positive,
        Negative,
        Delete,
        Canceled,
        UserCanceled,
        LeftButton,
        Additional,
        Third,
        DONE,
        CONFIRM,
        DataChanged,
        Closed,
        Custom = Positive, // BridgeContextPopup2's "legacy menu": BridgeUserActions then opens BridgeContextPopup
    }
}
