/*
 * Helpers shared by the flow set pages. They cover an optional test effect sent to a finished set,
 * the text for "position N of M", and a light check that asks the user to confirm only when a
 * problem is found.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using JaldaLin.CommonAbstractions.Programs;
using JaldaLin.CommonAbstractions.BinaryWriters;

namespace JaldaLin
{
    public static class SetCommon
    {
        #region == Test UI ==

        /// <summary>
        /// Sends the test only if the user confirms the dialog; declining does nothing.
        /// </summary>
        public static async Task TestUI (ITarget target)
        {
            if (!await App.CurrentPage.DisplayConfirmationAlert(Localization.Current.targets_edit_flow_set_auto_finished_headline, Localization.Current.targets_edit_flow_set_auto_finished_msg))
                return;

            Test(target);
        }

		/// <summary>
		/// Shared across all calls so that each test starts at a different pair of colors.
		/// </summary>
		static int _testColorIndex;
		static readonly Color[] _testColors = { Color.Red, Color.Green, Color.Blue, Color.Magenta, Color.Cyan };

        public static void Test(ITarget target)
        {
            IProgram prog = ProgramFactory.CreateProgram();
            prog.SetDefaultValues();

            prog.EffectId = 8;
            prog.Effect = 8;
            prog.Fade = 0;
            var size = target.SetSize;
            // Sets smaller than 1 count as 1 here, so the speed is never zero or negative.
            // Example: SetSize 8 gives Speed16bit 800.
            if (size < 1)
                size = 1;
            prog.Speed16bit = size * 100;
			int index = _testColorIndex % _testColors.Length;
			prog.SetColor (TrueColorFactoryX.FromColor (_testColors [index]), 0);
			// Each test uses two colors next to each other in the list, wrapping around at the
			// end. Example: index 4 uses Cyan then Red and stores 0 for the next call.
			index = (index + 1) % _testColors.Length;
			prog.SetColor (TrueColorFactoryX.FromColor (_testColors [index]), 1);
            prog.AddTarget(target);
            App.Current.Service.SendProgram(prog);

			// select different color next time
			_testColorIndex = index;
        }

        #endregion

        public static string FormatFlowSetLightsInPositionString(int size, int position)
        {
            // position is shown exactly as passed in, so callers pass a number counted from 1.
            return Localization.Current.target_light_count_in_position + " " + (position) + " " + Localization.Current.targets_of + " " + size;
        }

        public static async Task<bool> CheckLights(System.Collections.Generic.IEnumerable<ILight> lights)
        {
            string message = SetHelper.CheckLights(lights);

            // An empty or null message means no problem was found, so no dialog is shown.
            if (string.IsNullOrEmpty(message))
            {
                return true;
            }
            else
            {
                return await App.CurrentPage.DisplayConfirmationAlert(message);
            }
        }
    }
}
