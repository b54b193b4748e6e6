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
        Cancelled,
        Closed,
        LeftButton,
        Additional,
        Third,
        DONE,
        CONFIRM,
    }
}
