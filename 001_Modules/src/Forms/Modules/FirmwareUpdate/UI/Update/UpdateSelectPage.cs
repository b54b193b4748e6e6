/*
 * A page that lists product infos, built with true where the update page passes false, and reloads
 * product data each time it appears; the queue sheet's "Add task" entry opens it.
 */
namespace JaldaLin
{
	using Xamarin.Forms;

	public class UpdateSelectPage : SelmerelPage, INavigationOnlineRequiredElement
	{
		const string TAG = "FirmwareBroadcast/UpdateSelectPage";

		readonly ProductInfoListView _content;

		public UpdateSelectPage()
		{
			Logger.Info(TAG);

			Title = "Update Select";
			_content = new ProductInfoListView(true);
			SetContent(_content);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			Logger.Info(TAG);

			DataService.Instance.RefreshProductInfos();
		}
	}
}
