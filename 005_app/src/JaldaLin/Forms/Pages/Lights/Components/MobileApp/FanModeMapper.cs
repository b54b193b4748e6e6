/*
 * Builds the label table for fan control modes.
 */
using System.Collections.Generic;

namespace JaldaLin
{
    public static class FanMode
    {
        /// <summary>
        /// Each call returns a new dictionary, so one caller's changes do not reach another's. NONE
        /// shows "--", and MID is shown as "MED".
        /// </summary>
        public static Dictionary<fan_ctrl_mode_e, string> CreateData()
        {
            return new Dictionary<fan_ctrl_mode_e, string>
            {
                { fan_ctrl_mode_e.FAN_CTRL_MODE_NONE, "--" },
                { fan_ctrl_mode_e.FAN_CTRL_MODE_OFF, "OFF" },
                { fan_ctrl_mode_e.FAN_CTRL_MODE_AUTO, "AUTO" },
                { fan_ctrl_mode_e.FAN_CTRL_MODE_SLOW, "SLOW" },
                { fan_ctrl_mode_e.FAN_CTRL_MODE_MID, "MED" },
                { fan_ctrl_mode_e.FAN_CTRL_MODE_FAST, "FAST" }
            };
        }
    }
}
