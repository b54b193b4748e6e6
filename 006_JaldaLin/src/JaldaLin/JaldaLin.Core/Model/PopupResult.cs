namespace JaldaLin
{
    public enum PopupResult
    {
        Undefined = 0,
        None,
        Cancel,
        OK,
        Ok = OK, DataChanged = OK, Accepted = OK, // CRMX popups answer OK/Accepted, CrmxNavigation checks Accepted
        Okay,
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
