/*
 * Combo box for picking a fan control mode, labeled by FanMode.CreateData.
 */
namespace JaldaLin
{
    public class FanModeComboBox : TextComboBox<fan_ctrl_mode_e>
    {
        public FanModeComboBox()
        {
            AutomationId = "fan_mode";
            Data = FanMode.CreateData();
        }
    }
}
