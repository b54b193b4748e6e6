/*
 * Hosts the main screen as a six-row grid holding the navbar, sidebar and hamburger, a tab button
 * bar, a banner, the tab content, and an optional blackout banner. The five tab buttons form a
 * RadioGroup. Setting its value raises TabButtonsValueChangedHandler, which asks
 * SelmerelCoreTabContainer to show that tab and rebuilds the navbar toolbar from the tab's
 * buttons. Global touches are passed to the hints and to the targets or editor tab. Online and
 * data messages refresh the lights icon and the blackout banner. The back button either hides the
 * sidebar, returns to the programs tab, or asks before closing the app.
 */
using Xamarin.Forms;

namespace JaldaLin 
{
	public class SelmerelCorePage : SelmerelBasePage, IGlobalTouchHandler, INavigationOnlineElement, INavigationDataElement, ISelmerelCorePage
	{	
		readonly RadioGroup<int, SelmerelImageButton> _tabButtons;
		readonly SelmerelImageButton _lightsButton;
		readonly SelmerelCoreTabContainer _tabs;
		readonly Grid _layout;
		readonly CoreNavbar _navbar;
		readonly SelmerelSidebar _sidebar;
		readonly Hamburger _hamburger;
		readonly HintsMixin _hints;

		BlackoutBanner _blackout;

		public SelmerelCorePage()
		{
			NavigationPage.SetHasNavigationBar(this, false);
			_hints = new HintsMixin();

			// Row 1 has zero height on iOS and row 5 has zero height elsewhere. The tab bar is
			// placed in whichever of the two is sized, so it sits under the header on other
			// platforms and at the bottom on iOS.
			_layout = new Grid
			{
				RowSpacing = 0,
				BackgroundColor = Color.Black,
				RowDefinitions =
				{
					new RowDefinition { Height = SelmerelSizes.Header },
                    new RowDefinition { Height = SystemInfo.Current.IsIOS ? 0.0 : SelmerelSizes.Header },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = SystemInfo.Current.IsIOS ? GridLength.Auto : 0.0 },
                }
			};

			_navbar = new CoreNavbar();
			_layout.Children.Add(_navbar, 0, 0);

			_sidebar = new SelmerelSidebar(_layout);
			// The sidebar, navbar and hamburger share row 0. Later children draw on top, so the
			// hamburger added below sits above the sidebar.
			_layout.Children.Add(_sidebar, 0, 0); // position over hamburger icon

			_hamburger = new Hamburger
			{
				StyleId = HintAnchors.Hamburger,
				HorizontalOptions = LayoutOptions.End
			};
			_layout.Children.Add(_hamburger, 0, 0);
			_hamburger.Command = new Command(SwitchSidebar);
			
			// The sidebar calls back when it shows or hides, and the hamburger animation follows.
			_sidebar.ShowHideSidebarAction = SidebarAnimatingAction;

			var banner = new CoreBanner();
			_layout.Children.Add(banner, 0, 2);

			var tabsBar = new Grid
			{
				HeightRequest = SelmerelSizes.StandardHeight,
				BackgroundColor = SelmerelColors.DarkGrayColor,
				ColumnSpacing = 1,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.End,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star },
				}
			};

			_lightsButton = new SelmerelImageButton
			{
				HorizontalOptions = LayoutOptions.Fill,
				Source = ResourceHelper.GetImageSource("ic_action_lights_list_offline.png"),
				AutomationId="lightstab_button"
				
			};

			var targetsButton = new SelmerelImageButton
			{
				HorizontalOptions = LayoutOptions.Fill,
				Source = ResourceHelper.GetImageSource("ab_device_access_location_found.png"),
				AutomationId="targetstab_button"
			};

			var programsButton = new SelmerelImageButton
			{
				HorizontalOptions = LayoutOptions.Fill,
				Source = ResourceHelper.GetImageSource("ic_action_view_as_grid.png"),
				AutomationId="programstab_button"
			};

			var editorButton = new SelmerelImageButton
			{
				StyleId = HintAnchors.EditorButton,
				HorizontalOptions = LayoutOptions.Fill,
				Source = ResourceHelper.GetImageSource("ic_action_editor_new.png"),
				AutomationId="editortab_button"
			};

			var brightnessButton = new SelmerelImageButton
			{
				HorizontalOptions = LayoutOptions.Fill,
				Source = ResourceHelper.GetImageSource("ic_action_brightness_high.png"),
				AutomationId="brightnesstab_button"
				
			};
	
			tabsBar.Children.Add(_lightsButton, 0, 0);
			tabsBar.Children.Add(targetsButton, 1, 0);
			tabsBar.Children.Add(programsButton, 2, 0);
			tabsBar.Children.Add(editorButton, 3, 0);
			tabsBar.Children.Add(brightnessButton, 4, 0);

			// Keys 0 to 4 match the bar's columns and the indices that SelmerelCoreTabContainer
			// maps to tab pages.
			_tabButtons = new RadioGroup<int, SelmerelImageButton>
			{
				Buttons = new System.Collections.Generic.Dictionary<int, SelmerelImageButton>
				{
					{0, _lightsButton},
					{1, targetsButton},
					{2, programsButton},
					{3, editorButton},
					{4, brightnessButton}
				}
			};
			_tabButtons.ValueChanged += TabButtonsValueChangedHandler;

			_layout.Children.Add(tabsBar, 0, SystemInfo.Current.IsIOS ? 5 : 1);
			
			_tabs = new SelmerelCoreTabContainer(length: 5);
			
			_layout.Children.Add(_tabs, 0, 3);
			
			_layout.BindingContext = this;
            
            this.Content = _layout;
		}

	    /// <summary>
	    /// Every touch is offered to the hints first. The result is true only when the top
	    /// navigation object is a TargetsTab and that tab accepts the point.
	    /// </summary>
	    bool IGlobalTouchHandler.CanTouch(double x, double y)
	    {
		    _hints.GlobalTouchHandler(this, x, y);
		    var tab = AppNavigationTools.GetTopObject() as TargetsTab;
		    var result = tab != null && tab.CanTouch(x, y);
		    return result;
	    }

	    /// <summary>
	    /// Touch events are forwarded only when the top object is a TargetsTab or an EditorTab,
	    /// after the hints have seen them.
	    /// </summary>
	    void IGlobalTouchHandler.GlobalTouchHandler(TouchActionType type, double x, double y)
	    {
		    _hints.GlobalTouchHandler(this, x, y);
		    var top = AppNavigationTools.GetTopObject();
		    if (top is TargetsTab tab)
		    {
			    tab.GlobalTouchHandler(type, x, y);
		    }
		    else if (top is EditorTab tab2)
		    {
			    tab2.GlobalTouchHandler(type, x, y);
		    }
	    }

		private void SwitchSidebar()
		{
			// Taps on the hamburger are ignored while its animation is running.
			if (_hamburger.IsAnimating())
				return;
			
			if (_sidebar.IsVisible)
				HideSidebar();
			else
				ShowSidebar();
		}

		public async void ShowSidebar()
		{
            // The storage permission check is awaited before the sidebar opens.
            await PermissionChecker.CheckStoragePermission();

			_sidebar.Show();
		}

		private void HideSidebar()
		{
			_sidebar.Hide();
		}

		private void TabButtonsValueChangedHandler(object sender, ValueChangedEventArgsT<int> e)
		{
			var index = e.NewValue;
			var success = _tabs.ShowTab(index);
			// If the container cannot show the tab, the toolbar and the editor program stay as
			// they were.
			if (!success)
			{
				return;
			}

			var oldPage = e.OldValue;
			// Leaving tab 3 asks DataService to reset the editor program if needed.
			if (oldPage == 3) // editor tab
			{
				DataService.Instance.ResetEditorProgramIfNeeded();
			}

			var tab = _tabs.CurrentTab as CoreTab;
			if (tab == null)
			{
				// A tab that is not a CoreTab stops in an attached debugger and leaves the toolbar
				// unchanged.
				System.Diagnostics.Debugger.Break();
				return;
			}

			var tabButtons = tab.GetToolbarButtons();
			// The toolbar slot for this tab index is cleared, refilled with the tab's buttons, and
			// then activated, so repeat visits do not stack buttons.
			_navbar.ClearToolbar(_tabs.CurrentTabIndex);
			_navbar.AddTabToolbarButtons(_tabs.CurrentTabIndex, tabButtons);
			_navbar.ActivateTabToolbar(_tabs.CurrentTabIndex);
			
			CoreBanner.Update();
		}

		private void SidebarAnimatingAction(bool isVisible)
		{
			if (!isVisible)
			{
				// When hiding, the hamburger is raised to the top of the grid's z-order before it
				// animates back from the cross.
				_layout.RaiseChild(_hamburger);
				_hamburger.RunAnimation(makeCross: false);
				return;
			}
			
			_hamburger.RunAnimation(makeCross: true);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			
			try
			{
				_hints.OnAppearing(this);

				// A non-negative index means a tab was already shown. Otherwise this is the first
				// appearance, so hints are raised and the lights tab or the programs tab opens
				// depending on blackout.
				if (_tabs.CurrentTabIndex >= 0)
                {
                    // detected state restore from a phone sleep
                    // need to restore tab that was previosly visible and notify it about OnAppearing 
                    _tabs.CurrentTab.OnAppearing();
                }
                else
                {
                    _hints.RaiseHints();
	                if (Blackout.IsActive)
	                {
		                ShowTab(0);
	                }
	                else
	                {
		                ShowTab(2); // programs by default
	                }
                }

				// Both refreshes and the import check run on every appearance, not only the first.
				RefreshOnOnlineChange();
				RefreshOnDataChange();
				SelmerelContainer.Current.Resolve<IImporter>().CheckForImport();

				if (_sidebar.IsVisible)
					_sidebar.Refresh();
			}
			catch (System.Exception e)
			{
				Tiamat.ShitHappens(e);
			}
		}

		protected override void OnDisappearing()
		{
			_hints.OnDisappearing();
			// The current tab may be null if no tab was ever shown.
			_tabs.CurrentTab?.OnDisappearing();
			base.OnDisappearing();
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true at once claims the back press. The real handling is posted to the
			// main thread because it may await a confirmation dialog.
			Device.BeginInvokeOnMainThread(async () =>
			{
				if (_sidebar.IsVisible)
				{
					_sidebar.Hide();
				}
				else
				{
					if (_tabs.CurrentTab is ProgramsTab)
					{
						var result = await SelmerelNavigation.Current.DisplayConfirmationAlert(Localization.Current.close_app_confirmation_desc);
						if (!result)
						{
							return;
						}

						// After confirmation on the programs tab, the process closes its main
						// window and is then killed.
						var proc = System.Diagnostics.Process.GetCurrentProcess();
						proc.CloseMainWindow();
						proc.Kill();
					}
					else
					{
						ShowTab(2);
					}
				}
			});
			return true;
		}
		
		private void RefreshOnOnlineChange()
		{
			try
			{
				var img = SystemInfo.Current.IsOnline ? "ic_action_lights_list.png" : "ic_action_lights_list_offline.png";
				_lightsButton.Source = ResourceHelper.GetImageSource(img);
			}
			catch (System.Exception e)
			{
				Tiamat.ShitHappens(e);
			}
		}
		
		private void RefreshOnDataChange()
		{
			// The blackout banner is created once and placed in row 4 while blackout is active. It
			// is removed and dropped when blackout ends, so a later activation creates a new one.
			if (Blackout.IsActive)
			{
				if (_blackout == null)
				{
					_blackout = new BlackoutBanner();
					_layout.Children.Add(_blackout, 0, 4);
				}
			}
			else if (_blackout != null)
			{
				_layout.Children.Remove(_blackout);
				_blackout = null;
			}
			
			CoreBanner.Update();
		}

        // INavigationOnlineElement

        void INavigationOnlineElement.OnMessage(bool online)
		{ 
			RefreshOnOnlineChange();
		}
        
        // INavigationDataElement

        void INavigationDataElement.OnMessage()
		{
			RefreshOnDataChange();
		}

		void ISelmerelCorePage.ShowHint(Hint hint, object anchor)
		{
			if (_sidebar.IsVisible)
				return;

			_hints.ShowHint(hint, this, anchor);
		}

		void ISelmerelCorePage.ShowTab(int index)
		{
			// Callers must be on the main thread. The sidebar is hidden before the tab switches.
			SelmerelMainThread.AssertInvokeOnMainThread();
			
			HideSidebar();
			ShowTab(index);
		}

		private void ShowTab(int index)
		{	
			// TabButtonsValueChangedHandler will be raised
			_tabButtons.Value = index;
		}
	}
}
