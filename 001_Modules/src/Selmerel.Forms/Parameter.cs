namespace JaldaLin
{
    // Command parameters the light detail page names (see BoxCommandParam for the full list).
    public enum Parameter
    {
        LightBoardInfo = BoxCommandParam.REQUEST_ACK
    }
}
