/*
 * Shared helpers for set pages: a test-pattern sender, the position label formatter, and a light
 * check whose reported problem the user may override.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SelmerelCore.Commands;
using SelmerelForms;
using Xamarin.Forms;

namespace JaldaLin
{
	public static class SetCommon
	{
		/// <summary>
		/// Kept across calls, so each test starts with the second colour of the previous test.
		/// </summary>
		private static int _testColorIndex;
		private static readonly TrueColor[] _testColors = new[]
		{
			TrueColorFactory.RED,
			TrueColorFactory.GREEN,
			TrueColorFactory.BLUE,
			TrueColorFactory.MAGENTA,
			TrueColorFactory.CYAN
		};

		public static async Task TestUI(ITarget target)
		{

			bool confirmation = await SelmerelNavigation
				.Current
				.CreateAlert()
				.SetTitle(Localization.Current.targets_edit_flow_set_auto_finished_headline)
				.SetMessage(Localization.Current.targets_edit_flow_set_auto_finished_msg)
				.DisplayConfirmation();

			if (!confirmation)
			{
				return;
			}

			Test(target);
		}

		public static void Test(ITarget target)
		{
			var program = ProgramEntity.Create();
			program.SetDefaultValues();
			program.EffectId = 8;
			program.Effect = 8;
			program.Fade = 0;
			var delay = target.SetSize;
			if (delay < 1)
			{
				delay = 1;
			}
			// Speed scales with set size, clamped to at least 1: a set of 4 gives 400 and an empty
			// set gives 100.
			program.Speed16bit = delay * 100;

			var index = _testColorIndex % _testColors.Length;
			program.SetColor(_testColors[index], 0);
			// Pairs the colour at the stored index with the next one, wrapping. A stored 1 sends
			// GREEN and BLUE and stores 2; a stored 4 sends CYAN and RED and stores 0.
			index = (index + 1) % _testColors.Length;
			program.SetColor(_testColors[index], 1);

			program.AddTarget(target);
			CoreService.Current.SendProgram(program);

			_testColorIndex = index;

		}

		public static string FormatFlowSetLightsInPositionString(int size, int position)
		{
			return string.Format
				(
				 "{0} {1} {2} {3}",
				 Localization.Current.target_light_count_in_position,
				 position,
				 Localization.Current.targets_of,
				 size
				);
		}

		public static async Task<bool> CheckLights(IEnumerable<ILight> lights)
		{
			string errorMessage = SetHelper.CheckLights(lights);
			// An empty or null message passes at once; otherwise the user's answer to the message
			// decides the result.
			if (string.IsNullOrEmpty(errorMessage))
			{
				return true;
			}

			return await SelmerelNavigation.Current.DisplayConfirmationAlert(errorMessage);
		}
	}
}
