/*
 * Shows an in-page popup. BasePopup stacks a title, an accent line, a content area and an optional
 * row of buttons, and Show wraps it in a PopupContainer that AddView places over the page content.
 * The caller awaits the task returned by Show. That task completes when the container's Close
 * calls OnDisappearing, which passes on the current PopupResult. A tap on the dimmed backdrop of a
 * non-modal popup closes it with Cancel, while buttons set PopupResult themselves before calling
 * Close.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
	public class BasePopup : StackLayout, IPopup
	{
		protected readonly Label _title;
		private readonly BoxView _titleLine;
		protected readonly ContentView _content;
		private readonly BoxView _buttonsLine;
		protected readonly Grid _buttons;

		/// <summary>
		/// Read only in Show, when the container is built, so it must be set before Show for
		/// backdrop taps to be ignored.
		/// </summary>
		public bool IsModal { get; set; }

		/// <summary>
		/// Created in Show, then completed and cleared in OnDisappearing, so a second
		/// OnDisappearing without a new Show does nothing.
		/// </summary>
		private TaskCompletionSource<PopupResult> _tcs;

		public PopupResult PopupResult { get; protected set; }

		public void SetPopupResult(PopupResult result)
		{
			PopupResult = result;
		}

		public string Title
		{
			get { return _title.Text; }
			set { _title.Text = value; }
		}

		public View Content
		{
			get { return _content.Content; }
			set { _content.Content = value; }
		}

		private bool _isShown;

		public bool IsShown
		{
			get
			{
				return _isShown;
			}
		}

		public BasePopup()
		{
			Spacing = 0;

			_title = new SelmerelLabel
			{
				HeightRequest = SelmerelSizes.StandardHeight,
				Padding = new Thickness(12, 6),
				FontAttributes = FontAttributes.Bold,
				TextColor = SelmerelColors.AccentColor,
				VerticalTextAlignment = TextAlignment.Center
			};
			Children.Add(_title);

			_titleLine = new BoxView()
			{
				HeightRequest = 2,
				Color = SelmerelColors.AccentColor,
			};
			Children.Add(_titleLine);

			_content = new ContentView()
			{
				Padding = 12,
			};
			Children.Add(_content);

			_buttonsLine = new SeparatorLine
			{
				IsVisible = false
			};
			Children.Add(_buttonsLine);

			// The single row holds every button and separator, and each child gets a column of its
			// own.
			_buttons = new Grid()
			{
				ColumnSpacing = 1,
				IsVisible = false,
				RowDefinitions = { new RowDefinition() }
			};
			Children.Add(_buttons);

			PopupResult = PopupResult.Undefined;
		}

		public void ClearButtons()
		{
			_buttons.ColumnDefinitions.Clear();
			_buttons.Children.Clear();
			_buttonsLine.IsVisible = _buttons.IsVisible = false;
		}

		public Button AddButton(string text, EventHandler clicked = null)
		{
			var button = CreateButton(text, clicked);
			AddButtonView(button);
			return button;
		}

		public Button AddOKButton(EventHandler clicked = null)
		{
			var button = CreateButton(Localization.Current.general_ok, clicked);
			button.AutomationId = "popup_ok";
			AddButtonView(button);
			return button;
		}

		public Button AddCancelButton(EventHandler clicked = null)
		{
			var button = CreateButton(Localization.Current.general_cancel, clicked);
			button.AutomationId = "popup_cancel";
			AddButtonView(button);
			return button;
		}

		/// <summary>
		/// Columns alternate between a button, a 1-wide separator and the next button. Because
		/// every child sits in its own column, the child count before an add is the next column
		/// index. Example: the first button goes to column 0; the second add puts a separator in
		/// column 1 and the button in column 2. Only the first add makes the grid and the line
		/// above it visible.
		/// </summary>
		protected void AddButtonView(View view)
		{
			if (_buttons.Children.Count == 0)
			{
				_buttonsLine.IsVisible = _buttons.IsVisible = true;
			}
			else
			{
				_buttons.ColumnDefinitions.Add(new ColumnDefinition() { Width = 1 });
				var separator = new SeparatorLine(false);
				_buttons.Children_Add(separator, _buttons.Children.Count, 0);
			}

			_buttons.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
			Grid.SetColumn(view, _buttons.Children.Count);
			_buttons.Children.Add(view);
			// Brings the new view in front of the separators.
			_buttons.RaiseChild(view);
		}

		protected virtual Button CreateButton(string text, EventHandler clicked)
		{
			var button = new Button
			{
				Text = text,
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Fill,
				TextColor = Color.White,
				FontSize = SelmerelSizes.Small,
			};
			if (clicked != null)
				button.Clicked += clicked;
			return button;
		}

		/// <summary>
		/// If any step throws, the debugger is stopped and a finished task with PopupResult.None is
		/// returned, so the caller does not wait. This happens, for example, when the page is not a
		/// ContentPage or its Content is not a Layout&lt;View&gt;.
		/// </summary>
		public Task<PopupResult> Show(ISelmerelPage selmerelPage)
		{
			try
			{
				ContentPage page = selmerelPage as ContentPage;
				var popupContainer = new PopupContainer(isModalContent: IsModal) { Content = this };
				page.AddView(popupContainer);
				(page.Content as Layout)?.RaiseChild(popupContainer);
				_tcs = new TaskCompletionSource<PopupResult>();

				popupContainer.Show();

				_isShown = true;

				return _tcs.Task;
			}
			catch (Exception)
			{
				System.Diagnostics.Debugger.Break();
			}
			return Task.FromResult(PopupResult.None);
		}

		public void Close()
		{
			_isShown = false; 
			// Passes false so the result the popup already set is kept. If the popup has no
			// PopupContainer ancestor, nothing more happens.
			UIUtils.GetSuperParent<PopupContainer>(this)?.Close(false);
		}

		public virtual void OnAppearing()
		{

		}

		/// <summary>
		/// Completes the task returned by Show with whatever PopupResult holds at this moment.
		/// </summary>
		public virtual void OnDisappearing()
		{
			_tcs?.SetResult(PopupResult);
			_tcs = null;
		}

		protected class SeparatorLine : BoxView
		{
			public SeparatorLine(bool horizontal = true)
			{
				if (horizontal)
				{
					HeightRequest = 1;
				}
				else
				{
					WidthRequest = 1;
				}

				Color = Color.FromUint(0xff555555);
			}
		}
	}

	public static class ContentPageExtensions
	{
		public static void AddView(this ContentPage page, View view)
		{
			// The overlay is appended to the page layout. In a Grid with several rows or columns
			// it spans all of them, so it covers the whole page.
			if (page.Content is Layout<View> layout)
			{
				layout.Children.Add(view);

				if (layout is Grid grid)
				{
					// Fit the page size
					if (grid.RowDefinitions != null && grid.RowDefinitions.Count > 1)
						Grid.SetRowSpan(view, grid.RowDefinitions.Count);

					if (grid.ColumnDefinitions != null && grid.ColumnDefinitions.Count > 1)
						Grid.SetColumnSpan(view, grid.ColumnDefinitions.Count);
				}
			}
			else
			{
				throw new Exception("Page.Content is not a Layout<View>. You need a layout on the page content to use this method. For example you can set a Grid to the Page.Content property");
			}
		}
	}

	public class GridContent : Grid
	{
		public GridContent(View view)
		{
			Children.Add(view);
		}
	}

	public class MessagePopup : SelmerelPopup
	{
		private readonly Label _message;

		public string Message
		{
			get => _message.Text;
			set => _message.Text = value;
		}

		public MessagePopup()
		{
			_message = new SelmerelLabel()
			{
				Margin = 4,
				LineBreakMode = LineBreakMode.WordWrap
			};

			// The message area is capped at half the screen height, and longer text scrolls.
			var scrollView = new ScrollView()
			{
				HeightRequest = SelmerelSizes.ScreenHeight * 0.5,
				Orientation = ScrollOrientation.Vertical,
				VerticalOptions = LayoutOptions.Center,
				Content = _message
			};

			Content = scrollView;
			var button = AddButton(Localization.Current.general_ok);
			button.Clicked += (s, e) =>
			{
				PopupResult = PopupResult.OK;
				Close();
			};
		}
	}

	public class PopupContainer : Grid
	{
		private readonly ContentView _frame;

		public View Content
		{
			get => _frame.Content;
			set => _frame.Content = value;
		}

		public PopupContainer(bool isModalContent = false)
		{
			// Semi-transparent backdrop. The frame shares its single grid cell and is drawn on top
			// of it.
			var box = new BoxView
			{
				Color = Color.FromUint(0xA0000000),
			};
			Children.Add(box);

			_frame = new ContentView
			{
				BackgroundColor = Color.FromUint(0xff333333),
				Margin = new Thickness(SelmerelSizes.PopupPadding, 0),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Fill,
			};
			Children.Add(_frame);

			// Modal popups get no tap handler, so only their own buttons can close them.
			if (!isModalContent)
			{
				var gesture1 = new TapGestureRecognizer();
				gesture1.Tapped += (s, e) => Close(true);
				box.GestureRecognizers.Add(gesture1);
			}
		}

		public void Show()
		{
			(_frame.Content as BasePopup)?.OnAppearing();
		}

		/// <summary>
		/// fromUser marks a backdrop tap, which forces Cancel; popup code passes false, so its own
		/// result stands. The popup is told first, which completes its Show task, and then the
		/// container removes itself from its parent layout.
		/// </summary>
		public void Close(bool fromUser)
		{
			SelmerelMainThread.AssertInvokeOnMainThread();

			if (_frame.Content is BasePopup popup)
			{
				if (fromUser)
					popup.SetPopupResult(PopupResult.Cancel);
				popup.OnDisappearing();
			}
			if (Parent is Layout<View> parentPaneLayout)
				parentPaneLayout.Children.Remove(this);
		}
	}
}
