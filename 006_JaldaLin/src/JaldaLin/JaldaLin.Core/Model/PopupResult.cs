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
        LeftButton,
        Additional,
        Third,
        DONE,
        CONFIRM,
    }
}
