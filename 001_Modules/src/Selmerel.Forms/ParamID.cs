namespace JaldaLin
{
    // Command parameters under the names the popups use (see BoxCommandParam).
    public static class ParamID
    {
        public const int LIGHT_GLOBAL_MASTERPIN = BoxCommandParam.OWNER_CHANGE_PIN;
    }
}
