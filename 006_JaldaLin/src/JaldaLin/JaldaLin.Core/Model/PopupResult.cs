namespace JaldaLin
{
    public enum PopupResult
    {
        Undefined = 0,
        None,
        Cancel,
        OK,
        Ok = OK, DataChanged = OK, Accepted = OK, // CRMX popups answer OK/Accepted, CrmxNavigation checks Accepted
        /// <summary>
        /// Positive is 4: an unassigned member takes the previous member's value plus one, and
        /// Accepted (OK) is 3.
        /// </summary>
        Positive,
        Negative,
        UserCanceled,
        Cancelled,
        Additional,
        DONE,
        Custom = Positive, // BridgeContextPopup2's "legacy menu": BridgeUserActions then opens BridgeContextPopup
        // entry, filter and theft alarm popups answer OK where their callers read these (MapTools, layer sliders,
        // OneLightPage, SetEditTalkbackPage, MultiLightPage, FilteredLightsViewHelper)
        Okay = OK, Primary = OK, Delete = OK, LeftButton = OK, Third = OK, CONFIRM = OK,
        /// <summary>
        /// Canceled equals Cancel (2), not Cancelled (7).
        /// </summary>
        Canceled = Cancel, Closed = Additional, // CrmxLinkKeyPopup's Cancel and "don't link", as DmxConfiguratorPage reads them
    }
}
