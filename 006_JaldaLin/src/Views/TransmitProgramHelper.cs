/*
 * Turns a tapped program tile into an action chosen by the program's function type. Light programs
 * and scenes first send a release reset and then transmit through App.Current.Service. Blackout
 * toggles master brightness, tap sync goes to its helper, and other types send nothing. Every tap,
 * whatever its type, ends by showing the tap-tile hint. Scenes can clear the target selection
 * first and then select the first program the service returns.
 */
using System.Diagnostics;
using System.Linq;

namespace JaldaLin
{
    public static class TransmitProgramHelper
    {
        public static void RunTileFunction(ProgramTileView programTile)
        {
            var program = programTile.Program;

            switch (program.FunctionType)
            {
                case ProgramFunction.LightProgram:
                    if (program.EffectId == 999)
                    {
                        App.Current.CorePage.ShowLayersHints(false, false);
                    }

                    TransmitReleaseFlash(null, -1); //reset any release flashes
                    TransmitProgram(program);
                    break;

                case ProgramFunction.BlackOut:
                    MasterBrightnessHelper.ToggleBlackout();
                    break;

                case ProgramFunction.TapSync:
                    TapSyncHelper.LauncherTileTappedHandler();
                    break;

                case ProgramFunction.Scene:
                    TransmitReleaseFlash(null, -1); //reset any release flashes
                    TransmitScene(program);
                    break;
            }

            // The hint is shown after any function type and depends on whether the program is at
            // position 0 and whether it is a tap sync tile.
            var isFirstPage = program.Position == 0;
            var isTapSyncTile = program.FunctionType == ProgramFunction.TapSync;
            App.Current.CorePage.ShowTapTileHint(isFirstPage, isTapSyncTile);
        }

        public static void TransmitProgram(IProgram program)
        {
            App.Current.Service.SendProgram(program);
        }

        private static void TransmitScene(IProgram program)
        {
            // The preference decides whether sending a scene clears the current target selection
            // first.
            if (SelmerelPref.SceneDeletesTargetSelection)
            {
                DataService.Instance.DeselectAllTargets();
            }

            // Only the first program returned by SendScene is passed on to be selected.
            var selectedProgram = App.Current.Service.SendScene(program).FirstOrDefault();

            if (selectedProgram == null)
            {
                Debugger.Break();
            }

            DataService.Instance.SelectSceneFirstProgram(selectedProgram);
        }

        public static void TransmitStrobe(int strobe)
        {
            var command = new BoxCommand();

            command.AddParam(0x20, strobe);
            App.Current.Service.SendCommand(command, true, 0, false);
        }

        public static void TransmitReleaseFlash(IProgram program, int delay)
        {

            // Releasing the currently selected program with a delay of zero or more sets a flag so
            // it is transmitted again when the editor appears. The null, -1 reset call skips the
            // flag but is still sent.
            if (program != null && delay >= 0 && program == DataService.Instance.SelectedProgram)
            {
                DataService.Instance.TransmitProgramOnEditorAppear = true;
            }

            App.Current.Service.SendReleaseProgram(program, delay);
        }
    }
}
