namespace JaldaLin
{
    public enum SelmerelAlertStyle
    {
        Alert,
        ActionSheet
    }
}
