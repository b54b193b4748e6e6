/*
 * A toolbar button that starts or stops the firmware scheduler after a confirmation. It shows a
 * play icon while the scheduler is stopped and a stop icon while it runs. Refresh must be called
 * again whenever the scheduler state changes from elsewhere.
 */
namespace JaldaLin
{
	using System;

	public class UpdateSchedulerStartStopToolbarButton : ToolbarButton
	{
		public UpdateSchedulerStartStopToolbarButton() : base(images: "")
		{
			Refresh();
			this.Clicked += ClickedHandler;
		}

		async void ClickedHandler()
		{
			if (!await SelmerelNavigation.Current.DisplayConfirmationAlert())
			{
				return;
			}

			var scheduler = FirmwareBroadcastScheduler.Current;
			if (scheduler.Stopped)
			{
				scheduler.Start();
			}
			else
			{
				scheduler.Stop();
			}

			Refresh();
		}

		public void Refresh()
		{
			ImageName = FirmwareBroadcastScheduler.Current.Stopped ? @"ic_action_play.png" : @"ic_action_stop.png";
		}
	}
}
