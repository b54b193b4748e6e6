namespace JaldaLin
{
    // Fan mode of a light (param 27), as the firmware numbers it.
    public enum fan_ctrl_mode_e
    {
        FAN_CTRL_MODE_NONE,
        FAN_CTRL_MODE_OFF,
        FAN_CTRL_MODE_AUTO,
        FAN_CTRL_MODE_SLOW,
        FAN_CTRL_MODE_MID,
        FAN_CTRL_MODE_FAST
    }
}
