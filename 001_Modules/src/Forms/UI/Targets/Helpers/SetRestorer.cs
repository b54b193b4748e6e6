/*
 * Restores a deleted target after the user confirms, giving it the next free set address first. A
 * deleted solo set, meaning product id above zero and size one, is rebuilt for its light. That
 * light is found by UUID or picked by the user, then setup commands are sent and the restore is
 * finalized in DataService. Any other set is handed to AddTargetPage.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
	public static class SetRestorer
	{
		public static async void RestoreDeletedTarget(ITarget deletedTarget, Action callback = null)
		{
			if (!deletedTarget.IsDeleted)
			{
				// Stops in an attached debugger when the target is not marked deleted, then
				// carries on with the restore.
				Debugger.Break();
			}

			if (!await SelmerelNavigation.Current.DisplayConfirmationAlert())
			{
				return;
			}

			SetHelper.SetNextFreeAddress(deletedTarget);

			if(deletedTarget.ProdId > 0 && deletedTarget.SetSize == 1)
			{
				// The callback is passed only on this path; the AddTargetPage path never invokes
				// it.
				RestoreSoloSet(deletedTarget, callback);
			}
			else
			{
				RestoreSet(deletedTarget);
			}
		}

		private static async void RestoreSoloSet(ITarget target, Action callback)
		{
			var light = DataService
				.Instance
				.FindLights(l => l.Uuid.Equals(target.LightUuid))
				.FirstOrDefault();

			if (light != null)
			{
				RestoreSoloSetForLight(target, light, callback);
				return;
			}

			if (!await SelmerelNavigation.Current.DisplayConfirmationAlert(Localization.Current.targets_restore_lights_not_found_desc))
			{
				return;
			}

			var page = new LightSelectionPage2(null, false);
			page.Finished += (lights) => {

				SelmerelNavigation.Current.PopAsync();
				var finishedLight = lights.FirstOrDefault();
				RestoreSoloSetForLight(target, finishedLight, callback);
			};
			SelmerelNavigation.Current.PushAsync(page);
		}

		private static async void RestoreSoloSetForLight(ITarget deletedTarget, ILight light, Action callback)
		{
			var target = SetHelper.CreateSoloTarget(light);
			var commands = SetHelper.CreateSoloSetCommands(light, target.SetAddress);
			// The commands are awaited before the data store is updated, so the restore is
			// recorded only after sending returns.
			await MultiUuidSenderAsync.SendCommands(commands);
			DataService.Instance.FinalizeDeletedTargetRestore(target, deletedTarget);
			DataService.Instance.RefreshTargetObserver();
			SelmerelMessaging.Current.Send(new Messages.ReloadData());
			callback?.Invoke();
		}

		private static void RestoreSet(ITarget deletedTarget)
		{
			var page = new AddTargetPage(deletedTarget);
			SelmerelNavigation.Current.PushAsync(page);
		}
	}
}
