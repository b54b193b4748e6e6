namespace JaldaLin
{
    // The DMX input a light listens to (param 39), by the numbers of DmxInputSelect; Automatic is the dmx_inputselect default.
    public enum DmxInputSource
    {
        Wired = DmxInputSelect.XLR,
        Selmerel = DmxInputSelect.SELMEREL_WIRELESS_DMX,
        AppControl = DmxInputSelect.REMOTE,
        Standalone = DmxInputSelect.STANDALONE,
        Crmx = DmxInputSelect.CRMX,
        Automatic = DmxInputSelect.AUTO2
    }
}
