/*
 * Base page for editing a target: the name typed in a header view is written back to the target,
 * which is stored through DataService both when the page appears and when it disappears. Leaving
 * the page stops transmission before the last save, and Back runs the OnNavigatingBack hook before
 * popping to the root page.
 */
using System.Threading.Tasks;

namespace JaldaLin
{
	public class BaseTargetEditPage : BaseTargetPage
	{
		protected SetHeaderView _header;
						   
		protected BaseTargetEditPage(ITarget target) : base(target, false)
		{
			_header = new SetHeaderView();
			_navigationBar.Back += NavigationBackHandler;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			_header.Name = _target.Name;
			// Saving here as well as on disappearing stores the target even if the user never
			// edits anything.
			SaveData();
		}

		protected override void OnDisappearing()
		{
			StopTransmit();
			SaveData();
			base.OnDisappearing();
		}

		protected virtual Task OnNavigatingBack()
		{
			return Task.CompletedTask;
		}

		private async void NavigationBackHandler()
		{
			await OnNavigatingBack();
			// The pop waits for whatever work a subclass awaits in OnNavigatingBack.
			await SelmerelNavigation.PopToRootAsync();
		}

		private void SaveData()
		{
			_target.Name = _header.Name;
			// Id 0 marks a target not yet stored, so it is added. If it replaces a deleted target,
			// the restore is then finalised against that deleted one.
			if (_target.Id != 0)
			{
				DataService.Instance.UpdateTarget(_target);
			}
			else
			{
				DataService.Instance.AddSetTarget(_target);
				if (DeletedTarget != null)
					DataService.Instance.FinalizeDeletedTargetRestore(_target, DeletedTarget);
			}
			DataService.Instance.RefreshTargetObserver();
		}

		private void StopTransmit()
		{
			App.Current.Service.StopTransmit(true, 0);
		}
	}
}
