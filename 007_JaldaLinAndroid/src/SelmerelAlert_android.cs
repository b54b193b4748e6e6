using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
	/// <summary>
	/// The Android alert dialog of a SelmerelAlert: an alert with its buttons, or a list of items for an action sheet,
	/// shown over the page on top through Xamarin.Forms.
	/// </summary>
	public class SelmerelAlert_android : SelmerelAlert
	{
		public SelmerelAlert_android(SelmerelAlertStyle style, string caller) : base(style, caller)
		{
		}

		protected override async Task<int> Show()
		{
			var page = Xamarin.Forms.Application.Current.MainPage;
			while (page is NavigationPage navigation && navigation.CurrentPage != null)
				page = navigation.CurrentPage;
			page = Xamarin.Forms.Application.Current.ModalStack.LastOrDefault() ?? page;

			if (Style == SelmerelAlertStyle.Alert && Items.Count == 0 && Destruction == null)
			{
				if (Cancel == null)
				{
					await page.DisplayAlert(Title, Message, Accept?.Text ?? Localization.Current.general_ok);
					return (int)Result.Accept;
				}
				bool accepted = await page.DisplayAlert(Title, Message, Accept?.Text, Cancel.Text);
				return (int)(accepted ? Result.Accept : Result.Cancel);
			}

			var buttons = Items.Select(i => i.Text).ToList();
			if (Accept != null)
				buttons.Insert(0, Accept.Text);
			string title = Message == null ? Title : Title == null ? Message : Title + "\n" + Message;
			string chosen = await page.DisplayActionSheet(title, Cancel?.Text, Destruction?.Text, buttons.ToArray());
			if (chosen == null || chosen == Cancel?.Text)
				return (int)Result.Cancel;
			if (chosen == Accept?.Text)
				return (int)Result.Accept;
			if (chosen == Destruction?.Text)
				return (int)Result.Destruction;
			return (int)Result.Item + Items.FindIndex(i => i.Text == chosen);
		}
	}
}
