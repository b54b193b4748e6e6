/*
 * Runs a list of name-change items one at a time, each with a new LightChangeNameWorker, and
 * closes the popup with Ok only when the loop ends in success. While the popup is shown, the core
 * service runs at high priority: OnAppearing sets it before processing starts, and OnDisappearing
 * clears it. In assistant mode the content is a view that shows the item currently being
 * processed. Otherwise it is a fixed please-wait label.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace JaldaLin
{
	public class LightChangeNameProgressPopup : BasePopup
	{
		private const string TAG = "LightChangeName/LightChangeNameProgressPopup";

		private readonly LightChangeNameItemView _info;
		private readonly IEnumerable<LightChangeNameItem> _items;

		private LightChangeNameWorker _worker;

		//-------------------------------------------------------------
		public LightChangeNameProgressPopup(IEnumerable<LightChangeNameItem> items, bool assistant = false)
		{
			Logger.Info(TAG, $"assistant:{assistant}");
			
			Title = AppInfo.AppName;
			IsModal = true;

			// _info is set only in assistant mode, so code that uses it later checks it for null.
			if (assistant)
			{
				_info = new LightChangeNameItemView();
				Content = _info;
			}
			else
			{
				Content = new SelmerelLabel { LineBreakMode = LineBreakMode.WordWrap, HorizontalTextAlignment = TextAlignment.Center, Text = Localization.Current.general_please_wait };
			}
			Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
			foreach (var item in items)
			{
				Logger.Info(TAG, $"item:{item}");
			}
			Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");

			_items = items;

			AddButton(Localization.Current.general_cancel, CancelHandler);
		}

		//-------------------------------------------------------------
		public override void OnAppearing()
		{
			Logger.Info(TAG);

			base.OnAppearing();

			CoreService.Current.HighPriority = true;

			Process();
		}
		public override void OnDisappearing()
		{
			Logger.Info(TAG);

			base.OnDisappearing();

			CoreService.Current.HighPriority = false;
		}

		//-------------------------------------------------------------
		private void CancelHandler(object sender, EventArgs e)
		{
			Logger.Info(TAG);
			// Cancelling makes the awaited worker task cancelled, so Process jumps to its catch,
			// sets success to false and closes the popup with Cancel. _worker is null between
			// items and after the loop, so a click at those times does nothing.
			_worker?.Cancel();
		}

		//-------------------------------------------------------------
		private void Close(bool success)
		{
			Logger.Info(TAG, $"success:{success}");
			PopupResult = success ? PopupResult.Ok : PopupResult.Cancel;
			Close();
		}

		//-------------------------------------------------------------
		private async void Process()
		{
			Logger.Info(TAG);

			// Because success starts as false, an empty list, or one where no item is enabled,
			// closes with Cancel. A disabled item leaves the previous item's result in place.
			bool success = false;

			try
			{
				foreach (var item in _items)
				{
					// instantiate
					_worker = new LightChangeNameWorker();

					Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
					Logger.Info(TAG, $"info:{item}");

					// executed only if enabled
					if (item.IsEnabled)
					{
						// set info for view
						if (_info != null)
							_info.BindingContext = item;

						success = await _worker.Start(item);

						Logger.Info(TAG, $"success:{success}");
						// The first failed item ends the loop, so the items after it are never
						// sent.
						if (!success)
							break;

						Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");

						// dispose
						_worker = null;
					}
				}
			}
			catch (Exception e)
			{
				success = false;
				Logger.Warn(TAG, e);
			}
			finally
			{
				_worker = null;
			}
			Close(success);
		}
	}
}
