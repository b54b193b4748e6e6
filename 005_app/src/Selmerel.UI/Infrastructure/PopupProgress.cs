/*
 * Runs an awaited callback while a progress popup is shown, then reports an error or a success
 * message through alerts. The popup is given CTS when it is constructed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
	public partial class PopupProgress<T>
	{
		public readonly CancellationTokenSource CTS;
		public readonly SelmerelProgressPopup Popup;
		/// <summary>
		/// Set only by the Result setter. The success alert in Run depends on this field, not on
		/// the flag Run returns.
		/// </summary>
		public bool Success;
		T _result;
		public T Result
		{
			get { return _result; }
			set
			{
				_result = value;
				Success = true;
			}
		}
		public string Message { set { Popup.Message = value; } }
		public PopupProgress()
		{
			CTS = new CancellationTokenSource();
			Popup = new SelmerelProgressPopup(CTS, true, null);
		}
		/// <summary>
		/// Returns true when the callback finished without throwing. A TaskCanceledException
		/// returns false with no alert; any other exception shows its message once the popup is
		/// closed. If the callback set Result before throwing, both alerts appear.
		/// </summary>
		public async Task<bool> Run(Func<Task> callback)
		{
			SelmerelNavigation.Current.ShowPopup(Popup);
			string errorMessage = null;
			bool success=false;

			try
			{
				await callback();
				success = true;
			}
			catch (TaskCanceledException)
			{
				// ignore
			}
			catch (Exception e)
			{
				errorMessage = e.Message;
			}
			finally
			{
				SelmerelNavigation.Current.ClosePopup(Popup);
			}

			if (errorMessage != null)
				await SelmerelNavigation.Current.DisplayAlert(errorMessage);

			if (Success)
			{
				string msg = FormatResult();
				await SelmerelNavigation.Current.DisplayAlert("Success:" + msg);
			}

			return success;
		}
	}
}
