/*
 * Builds the action sheets for the update page, the queue page and single queue items. It wires
 * their entries to queue operations on FirmwareBroadcastScheduler, to the UpdateQueueWizard
 * presets, to a text report and to the product selection page. The delete actions first ask for
 * confirmation and then act on the shared scheduler queue. The report is written to a cached text
 * file and shown in a text page together with that file's path.
 */
namespace JaldaLin
{
	using System;
	using System.IO;
	using System.Diagnostics;

	public static class UpdateQueueTools
	{
		const string TAG = "FirmwareBroadcastScheduler/UpdateQueueTools";

		public static async void DisplayUpdatePageActions()
		{
			await SelmerelNavigation.Current.CreateActionSheet()
				.AddCancel()
				.AddItem("Queue: Add task", ShowSelectPage)
				.AddItem("Queue: Delete finished", DeleteFinished)
				.AddItem("Queue: Create report", CreateReport)
				.AddItem("Wizard 1: Each Latest Last", UpdateQueueWizard.EachLatestLast)
				.AddItem("Wizard 2: Each Latest Each Last", UpdateQueueWizard.EachLatestEachLast)
				.AddItem("Wizard 3: Each Latest", UpdateQueueWizard.EachLatest)
				.AddItem("Wizard 4: Each Last", UpdateQueueWizard.EachLast)
				.AddItem("Tests: Add dummy custom fws", AddDummyCustomFirmwares)
				.Display();
		}

		static void AddDummyCustomFirmwares()
		{
			ProductRepositoryHelper.AddDummyCustom();
		}

		public static async void DisplayUpdateQueuePageActions()
		{
			await SelmerelNavigation.Current.CreateActionSheet()
				.AddCancel()
				.AddDestruction("Delete all", DeleteAll)
				.AddItem("Delete finished", DeleteFinished)
				.AddItem("Create report", CreateReport)
				.Display();
		}

		/// <summary>
		/// A Delete entry is offered only for a task whose Broadcast is null. For any other task
		/// the sheet has only Cancel.
		/// </summary>
		public static async void DisplayUpdateQueuePageItemActions(FirmwareBroadcastTask task)
		{
			var builder = SelmerelNavigation.Current.CreateActionSheet();
			builder.AddCancel();

			if (task.Broadcast == null)
			{
				builder.AddDestruction("Delete", () =>
				{
					DeleteQueueItem(task);
				});
			}

			await builder.Display();
		}

		static void ShowSelectPage()
		{
			var page = new UpdateSelectPage();
			SelmerelNavigation.Current.PushAsync(page);
		}

		static async void DeleteAll()
		{
			if (! await SelmerelNavigation.Current.DisplayConfirmationAlert())
			{
				return;
			}

			FirmwareBroadcastScheduler.Current.DeleteAll();
		}

		static async void DeleteFinished()
		{
			if (! await SelmerelNavigation.Current.DisplayConfirmationAlert())
			{
				return;
			}

			FirmwareBroadcastScheduler.Current.DeleteFinished();
		}

		/// <summary>
		/// Build reads the scheduler queue at call time. Any exception in building, writing or
		/// navigating is caught and passed to Debugger.Break instead of being shown.
		/// </summary>
		static async void CreateReport()
		{
			try
			{
				var report = new UpdateReport();
				var result = report.Build();

				var path = SelmerelFileTools.GenerateCachedFilePath("update_report", "txt");
				File.WriteAllText(path, result);

				var page = new DevelopmentTextPage("Update report", result, path);
				await SelmerelNavigation.Current.PushAsync(page);
			}
			catch (Exception)
			{
				Debugger.Break();
			}
		}

		static async void DeleteQueueItem(FirmwareBroadcastTask broadcast)
		{
			if (!await SelmerelNavigation.Current.DisplayConfirmationAlert())
			{
				return;
			}

			FirmwareBroadcastScheduler.Current.Queue.Remove(broadcast);
		}
	}
}
