/*
 * Brings back a deleted target once the user confirms. The target first gets the next free set
 * address. A deleted single light with its own set of size 1 is rebuilt directly. If that light
 * can no longer be found, the user picks a replacement from a single-select light list. Any other
 * target opens AddTargetPage so the set can be rebuilt there. The callback runs only at the end of
 * the single-light path.
 */
using System;
using System.Linq;
using Xamarin;
using JaldaLin.CommonAbstractions.Programs;
using JaldaLin.CommonAbstractions.Commands;
using JaldaLin.CommonAbstractions;

namespace JaldaLin
{
	public static class SetRestorer
    {
        public static async void RestoreDeletedTarget(ITarget deletedTarget, Action callback)
        {
			// Expects a target already marked as deleted; otherwise the debugger breaks, and when
			// no debugger is attached the restore simply goes on.
			if (!deletedTarget.IsDeleted)
                System.Diagnostics.Debugger.Break();

            if (!await App.Current.CorePage.DisplayConfirmationAlert ())
                return;

            // Runs before either branch, so both the single-light rebuild and AddTargetPage see
            // the new address.
            SetHelper.SetNextFreeAddress (deletedTarget);

            if (deletedTarget.ProdId > 0 && deletedTarget.SetSize == 1) // deleted target was a single light in its own set, restore light plus set
                RestoreSoloSet (deletedTarget, callback);
            else // deleted target was a collection of lights in a set, restore set w/ lights.
                RestoreSet (deletedTarget);
        }

        private static async void RestoreSoloSet (ITarget target, Action callback)
        {
            // Looks for the light by the UUID stored on the deleted target.
            var light = DataService.Instance.FindLights (l => l.Uuid.Equals (target.LightUuid)).FirstOrDefault ();
            if (light != null) // light is still here, just restore it again
            {
                RestoreSoloSetForLight (target, light, callback);
                return;
            }

            if (!await App.CurrentPage.DisplayConfirmationAlert (Localization.Current.targets_restore_lights_not_found_desc))
                return;

            // -1 as the set address and false to allow only one light. The list therefore offers
            // lights by the set-membership test against -1, and only one can be chosen.
            var page = new LightSelectionPage (-1, false);
            page.Finished += (lights) => 
            {
				// The selection page is popped first, and the restore then starts without waiting
				// for that navigation to finish.
				SelmerelNavigation.PopAsync();

				var lt = lights.FirstOrDefault ();
                RestoreSoloSetForLight (target, lt, callback);
            };			
            SelmerelNavigation.PushAsync (page);
        }

        private static async void RestoreSoloSetForLight (ITarget deletedTarget, ILight light, Action callback)
        {
			// Creates a new single-light target for the light and sends its set commands. Only
			// then are the deleted record and the new target reconciled and the target observer
			// refreshed.
			var target = SetHelper.CreateSoloTarget(light);

			await MultiUuidSenderAsync.SendCommands (SetHelper.CreateSoloSetCommands(light, target.SetAddress));

			DataService.Instance.FinalizeDeletedTargetRestore (target, deletedTarget);
            DataService.Instance.RefreshTargetObserver ();

            if (callback != null)
                callback ();
        }

        private static void RestoreSet (ITarget deletedTarget)
        {
			SelmerelNavigation.PushAsync (new AddTargetPage (deletedTarget));
        }
    }
}
