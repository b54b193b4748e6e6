/*
 * Turns a tile's function into commands sent through CoreService. RunTileFunction dispatches on
 * FunctionType. Programs and effects first release any flash and then send a program or a scene.
 * The toggle flips blackout, and advanced tiles may send a tap-sync interval. Any other function
 * type does nothing.
 */
using System.Diagnostics;
using System.Linq;

namespace JaldaLin
{
    public static class TransmitProgramHelper
    {
        public static void RunTileFunction(IProgram program)
        {
            switch (program.FunctionType)
            {
                case ProgramFunction.Program:
                    // With a null program and a delay of -1, only the release is sent and the
                    // editor flag is left alone.
                    TransmitReleaseFlash(null, -1);
                    TransmitProgram(program);
                    break;
                case ProgramFunction.Toggle:
                    MasterBrightnessHelper.ToggleBlackout();
                    break;
                case ProgramFunction.Advanced:
                    // The interval is sent only when the tap handler returns true and the cached
                    // program has random chaser enabled.
                    if (TapSyncHelper.LauncherTileTappedHandler() && CoreService.Current.GetCachedProgram().RandomChaserEnabled)
                    {
                        var command = new BoxCommand();

                        command.AddParam(60, TapSyncHelper.Interval10ms);
                        CoreService.Current.SendCommand(command);
                    }

                    break;
                case ProgramFunction.Effect:
                    TransmitReleaseFlash(null, -1);
                    TransmitScene(program);
                    break;
            }
        }

        public static void TransmitProgram(IProgram program)
        {
            CoreService.Current.SendProgram(program);
        }

        private static void TransmitScene(IProgram program)
        {
            // When the preference is set, the target selection is cleared before the scene goes
            // out.
            if (SelmerelPref.scene_deletes_target_selection)
            {
                DataService.Instance.DeselectAllTargets();
            }

            var first = CoreService.Current.SendScene(program).FirstOrDefault();
            // An empty scene result breaks into an attached debugger, and null is then passed to
            // SelectSceneFirstProgram.
            if (first == null)
            {
                Debugger.Break();
            }

            DataService.Instance.SelectSceneFirstProgram(first);
        }

        public static void TransmitStrobe(int strobe)
        {
            var command = new BoxCommand();
            command.AddParam(32, strobe);
            CoreService.Current.SendCommand(command);
        }

        public static void TransmitReleaseFlash(IProgram program, int delay)
        {
            // The flag is set only for a non-negative delay on the program that the editor has
            // selected.
            if (program != null && delay >= 0 && DataService.Instance.SelectedProgram == program)
            {
                DataService.Instance.TransmitProgramOnEditorAppear = true;
            }

            CoreService.Current.SendReleaseProgram(program, delay);
        }
    }
}
