/*
 * Button that summarizes PWM settings as frequency, frame rate and highspeed text. Each isSame
 * flag says whether that value is shared, and a value that is not shared shows dashes instead.
 */
namespace JaldaLin
{
    public class LightPwmButton : TextButton
    {
        public LightPwmButton()
        {
            AutomationId = "light_pwm_button";
        }

        public void Update(PwmData data, bool isSameHighSpeed, bool isSameFps, bool isSameFreq)
        {
            string freqString = "--- " + Localization.Current.general_hz;
            string fpsString = "(--- " + Localization.Current.general_fps + ")";
            string highSpeedString = "";

            if (isSameFreq)
            {
                freqString = PwmData.FormatFreq(data.Freq) + Localization.Current.general_hz;
            }

            if (isSameFps)
            {
                string fpsValue = PwmData.FormatFps(data.Fps);
	            // An fps of 23 or lower shows nothing at all, not even the dash placeholder. An
	            // fps of 25 appends "/" plus the formatted value and the fps unit.
	            fpsString = data.Fps <= 23
		            ? ""
		            : "/" + fpsValue + Localization.Current.general_fps;
            }

            // Without a HighSpeed value no text is added. A mixed value shows "(---)", a shared
            // true value shows " (highspeed)", and a shared false value shows nothing.
            if(data.HighSpeed.HasValue)
            {
                highSpeedString = "(---)";
                if (isSameHighSpeed)
                {
                    highSpeedString = data.HighSpeed.Value ? " (highspeed)" : "";
                }
            }

            string text = freqString + fpsString + highSpeedString;

            Text = text;
        }
    }
}
