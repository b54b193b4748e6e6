/*
 * A popup body stacked as title, divider, content, and an optional divider and button row. Show
 * wraps it in a PopupContainer added to a page and returns a task. PopupContainer.Close calls
 * OnDisappearing, which completes that task with the current PopupResult. The result must
 * therefore be set before closing for the caller to see it.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
	public class BasePopup : StackLayout
	{
		public bool IsModal { get; set; }

		/// <summary>
		/// Starts as None. MessagePopup sets OK, and a background tap on a non-modal container sets
		/// Cancel.
		/// </summary>
		public PopupResult PopupResult { get; protected set; }

		public void SetPopupResult(PopupResult result)
		{
			PopupResult = result;
		}

		protected readonly Label _title;
		public string Title
		{
			get { return _title.Text; }
			set { _title.Text = value; }
		}

		private readonly BoxView _titleLine;

		protected readonly ContentView _content;
		public View Content
		{
			get { return _content.Content; }
			set { _content.Content = value; }
		}

		private readonly BoxView _buttonsLine;

		protected readonly StackLayout _buttons;

		private TaskCompletionSource<PopupResult> _tcs;

		private bool _isShown;
		public bool IsShown
		{
			get { return _isShown; }
		}

		public BasePopup()
		{
			Spacing = 0;

			_title = new Label
			{
				Margin = new Thickness(12, 0),
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.FromUint(0xFF419BF9),
				VerticalTextAlignment = TextAlignment.Center
			};
			Children.Add(_title);

			_titleLine = new BoxView
			{
				HeightRequest = 2,
				Color = Color.FromUint(0xFF419BF9)
			};
			Children.Add(_titleLine);

			_content = new ContentView
			{
				Padding = 12
			};
			Children.Add(_content);

			_buttonsLine = new BoxView
			{
				HeightRequest = 1,
				Color = Color.FromUint(0xFF555555),
				IsVisible = false
			};
			Children.Add(_buttonsLine);

			_buttons = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 0,
				IsVisible = false
			};
			Children.Add(_buttons);

			PopupResult = PopupResult.None;
		}

		public void ClearButtons()
		{
			_buttons.Children.Clear();
			// The divider is hidden together with the row, so no empty divider is shown.
			_buttonsLine.IsVisible = _buttons.IsVisible = false;
		}

		public Button AddButton(string text, EventHandler clicked = null)
		{
			var button = CreateButton(text, clicked);
			AddButtonView(button);
			return button;
		}

		protected void AddButtonView(View view)
		{
			// The first button reveals the row, and each later button gets a 1-wide separator
			// before it. Three buttons give button, separator, button, separator, button.
			if (_buttons.Children.Count == 0)
			{
				_buttonsLine.IsVisible = _buttons.IsVisible = true;
			}
			else
			{
				var separator = new BoxView
				{
					WidthRequest = 1,
					Color = Color.FromUint(0xFF555555)
				};
				_buttons.Children.Add(separator);
			}
			_buttons.Children.Add(view);
		}

		protected virtual Button CreateButton(string text, EventHandler clicked)
		{
			var button = new Button
			{
				Text = text,
				TextColor = Color.White,
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			if (clicked != null)
			{
				button.Clicked += clicked;
			}
			return button;
		}

		public Task<PopupResult> Show(BasePage page)
		{
			_isShown = true;
			// Each Show creates a fresh completion source, and the returned task completes only
			// when OnDisappearing runs.
			_tcs = new TaskCompletionSource<PopupResult>();
            
			var pagePadding = page.Padding;
			// The negative margins cancel the page's padding, so the overlay covers the full page
			// area.
			var popup = new PopupContainer(IsModal)
			{
				Content = this,
				Margin = new Thickness(-pagePadding.Left, -pagePadding.Top, -pagePadding.Right, -pagePadding.Bottom)
			};
			page.AddView(popup);
			popup.Show();
            
			return _tcs.Task;
		}

		public void Close()
		{
			_isShown = false;
			// Walks up the parents to the nearest PopupContainer. If the popup is not hosted in
			// one, nothing is closed.
			var popupContainer = Utils.GetSuperParent<PopupContainer>(this);
			popupContainer?.Close();
		}

		public virtual void OnAppearing()
		{
		}

		public virtual void OnDisappearing()
		{
			// Clearing the source after SetResult makes a second OnDisappearing a no-op instead of
			// a second SetResult, which would throw.
			if (_tcs != null)
			{
				_tcs.SetResult(PopupResult);
				_tcs = null;
			}
		}
	}
}
