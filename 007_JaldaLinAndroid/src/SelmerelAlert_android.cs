using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace JaldaLin
{
	/// <summary>
	/// The Android alert dialog of a SelmerelAlert: Accept its positive button, Destruction its negative one, Cancel its
	/// neutral one and the items its list, so the dialog's Which is the Result; a dismissed alert closes its dialog.
	/// </summary>
	public class SelmerelAlert_android : SelmerelAlert
	{
		private AlertDialog _dialog;

		public SelmerelAlert_android(SelmerelAlertStyle style, string caller) : base(style, caller)
		{
		}

		protected override Task<int> Show()
		{
			var result = new TaskCompletionSource<int>();
			EventHandler<DialogClickEventArgs> clicked = (s, e) => result.TrySetResult(e.Which);
			var builder = new AlertDialog.Builder(Xamarin.Essentials.Platform.CurrentActivity);
			if (Items.Count == 0)
				builder.SetTitle(Title).SetMessage(Message);
			else
				builder.SetTitle(Message == null ? Title : Title == null ? Message : Title + "\n" + Message)
					.SetItems(Items.Select(i => i.Text).ToArray(), clicked);
			if (Accept != null || (Cancel == null && Destruction == null && Items.Count == 0))
				builder.SetPositiveButton(Accept?.Text ?? Localization.Current.general_ok, clicked);
			if (Destruction != null)
				builder.SetNegativeButton(Destruction.Text, clicked);
			if (Cancel != null)
				builder.SetNeutralButton(Cancel.Text, clicked);
			_dialog = builder.Create();
			_dialog.CancelEvent += (s, e) => result.TrySetResult((int)Result.Cancel);
			_dialog.Show();
			return result.Task;
		}

		protected override void Close()
		{
			_dialog?.Dismiss();
		}
	}
}
