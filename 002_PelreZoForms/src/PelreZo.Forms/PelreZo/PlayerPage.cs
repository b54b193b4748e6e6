using System;
using System.IO;
using JaldaLin;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace PelreZo
{
	/// <summary>
	/// The main page of the Exhibition Player: the gallery that GalleryIO loads (from a zip, or downloaded from the
	/// links of download.txt), with its progress; tapping an item plays its video; tapping the title goes back to the app.
	/// </summary>
	public class PlayerPage : ContentPage, IMainPagePlayer
	{
		private const String TAG = "PelreZo/PlayerPage";

		private readonly Label _title;
		private readonly Label _status;
		private readonly GalleryItemCollectionView _gallery;
		private readonly MediaElement _media;
		private Action _tapCallback;

		public PlayerPage()
		{
			NavigationPage.SetHasNavigationBar(this, false);
			_title = new Label { Text = "Selmerel Exhibition Player" };
			_title.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => _tapCallback?.Invoke()) });
			_status = new Label();
			_gallery = new GalleryItemCollectionView
			{
				ItemTemplate = new DataTemplate(() => new GalleryItemView { TapCommand = new Command<GalleryItem>(Play) })
			};
			_media = new MediaElement();
			Content = new StackLayout { Children = { _title, _status, _gallery, _media } };
		}

		public void Init(Action tapCallback)
		{
			_tapCallback = tapCallback;
		}

		public async void OpenUrl(String url)
		{
			Logger.Info(TAG, url);
			if (!string.IsNullOrEmpty(url))
				File.WriteAllText(FileTools.GetPath("download.txt"), url);

			var data = await GalleryIO.Reload(text => Device.BeginInvokeOnMainThread(() => _status.Text = text));
			_status.Text = data.Count == 0 ? data.Log : null;
			_gallery.ItemsSource = data;
		}

		private void Play(GalleryItem item)
		{
			Logger.Info(TAG, item.Video);
			_media.Source = MediaSource.FromFile(item.VideoPath);
			_media.Play();
		}
	}
}
