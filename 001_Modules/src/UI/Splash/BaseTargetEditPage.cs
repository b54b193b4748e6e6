/*
 * Serves as the base for set edit pages and saves `_target` each time the page appears or
 * disappears, taking the name from Header. A target with Id 0 is added as a new set. If
 * DeletedTarget is also set, that restore is finalized and ReloadData is broadcast. Otherwise the
 * target is updated with Pause. Transmission stops before the save on disappearing.
 */
namespace JaldaLin
{
	using Xamarin.Forms;

	public class BaseTargetEditPage : BaseTargetPage
	{
		protected SetHeaderView Header;

		protected BaseTargetEditPage(ITarget target) : base(target)
		{
			Header = new SetHeaderView();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			Header.Name = _target.Name;

			// set name if updated
			SaveData();
		}

		protected override void OnDisappearing()
		{
			StopTransmit();

			SaveData();

			base.OnDisappearing();
		}

		protected override void OnNavigatingBack()
		{
			SelmerelNavigation.Current.PopToRootAsync();
		}

		private void SaveData()
		{
			_target.Name = Header.Name;

			if (_target.Id != 0)
			{
				DataService.Instance.UpdateTarget(_target, DataService.TargetUpdateType.Pause);
			}
			else
			{
				DataService.Instance.AddSetTarget(_target);

				if (DeletedTarget != null)
				{
					DataService.Instance.FinalizeDeletedTargetRestore(_target, DeletedTarget);
					SelmerelMessaging.Current.Send(new Messages.ReloadData());
				}
			}
            DataService.Instance.RefreshTargetObserver();
        }

		private void StopTransmit()
		{
			var core = CoreService.Current;
			core.StopTransmit(true);
		}
	}
}
