/*
 * Opens a target's last program for editing. It clones that program, assigns it the tapped target
 * plus any other selected targets, makes the clone the current last program and switches tab. When
 * the tapped target is part of a multi-selection the user must confirm first, and the clone is
 * then also sent to the core.
 */
using System.Linq;
using System.Threading.Tasks;

using Selmerel.UI.Forms.Components;
using Selmerel.UI.Forms.Page;
using Selmerel.UI.Forms.Scripts;
using Selmerel.UI.Forms.Utils.ContentPageExtensions;
using Selmerel.UI.Forms.Views;

namespace JaldaLin
{
    public static class TargetNavigation
    {
        public static async void EditLastProgram(ITarget target)
        {
            var selectedTargets = DataService.Instance.GetSelectedTargets();
            int count = selectedTargets.Count();

            bool parallel = false;
            // Confirmation is needed only when the tapped target is one of more than one selected
            // target; cancelling abandons the edit.
            if (count > 1 && target.IsSelected)
            {
                bool answer = await SelmerelNavigation.Current.CreateAlert()
                    .SetMessage(Localization.Current.targets_program_edit_with_several_sets_selected_desc)
                    .DisplayConfirmationOkCancel();

                if (!answer) return;
                parallel = true;
            }

            IProgram lastProgram = DataService.Instance.GetExistingLastProgram(target);
            // Without a last program there is nothing to edit.
            if (lastProgram == null) return;

            IProgram program = DataService.CreateClonedProgram(lastProgram, false);
            // The clone's target list is emptied so it can be refilled from the current selection
            // below.
            program.TargetList?.Clear();

            if (target.IsSelected)
            {
                // The other selected targets are added here, and the tapped target is added last,
                // after the send step.
                foreach (ITarget t in selectedTargets)
                {
                    if (t != target)
                    {
                        program.AddTarget(t);
                    }
                }
            }

            CoreService.Current.ClearCache();
            // Sent only when the user confirmed editing several targets at once.
            if (parallel)
            {
                CoreService.Current.SendProgram(program);
            }

            program.AddTarget(target);
            program.IsOpenedFromTEM = true;
            DataService.Instance.SelectLastProgram(program);

            // Waits 100 ms before switching to tab index 3.
            await Task.Delay(100);
            SelmerelNavigation.Current.ShowTab(3);
        }
    }
}
