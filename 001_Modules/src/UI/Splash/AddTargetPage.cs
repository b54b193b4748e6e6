/*
 * Builds the screen for choosing what kind of target to add, and sends each choice to storage or
 * to the next page. It can offer an all-lights target, the sync, flow and solo set buttons, and,
 * once the user confirms, legacy product tiles and a pairing target. Each button holds a template
 * target from TargetFactory. Its handler either stores the target through DataService and pops to
 * the root, or pushes an edit page that carries `_deletedTarget`. If a deleted target is passed
 * in, the page shows only the set buttons and uses non-scrolling content.
 */
namespace JaldaLin
{
	using System;
	using System.Linq;
	using Xamarin.Forms;

	public class AddTargetPage : SelmerelPage
	{
		/// <summary>
		/// These sizes act as tags: BasicTargetSelected switches on the template's SetSize to
		/// choose the flow, sync or solo path, so the three values must stay distinct. The flow
		/// value of 5 is only a tag, because AddFlowSet builds a fresh target with size 2.
		/// </summary>
		private const int FLOW_SET_SIZE = 5;
		private const int SYNC_SET_SIZE = 1;
		private const int SOLO_SET_SIZE = 0;

		/// <summary>
		/// When this is non-null the page is in restore mode. It is handed to every edit page
		/// through PresentEditPage so that saving can finish the restore.
		/// </summary>
		readonly ITarget _deletedTarget;
		private readonly StackLayout _content;
		/// <summary>
		/// This is created only when no deleted target was given. Its handler removes it, so the
		/// legacy sections can be added only once.
		/// </summary>
		private readonly TextButton _showLegacyFeaturesButton;

		public AddTargetPage(ITarget deletedTarget = null)
		{
			_deletedTarget = deletedTarget;
			Title = Localization.Current.targets_add_new_target;

			_content = new StackLayout { Padding = new Thickness(20, 10) };

			var label = new SelmerelMicroLabel {
				Text = SelmerelPref.talkbackplus ? Localization.Current.targets_desc_talkback_on : Localization.Current.targets_desc_talkback_off,
				LineBreakMode = LineBreakMode.WordWrap
			};
			// Children are added in order, so the screen shows this label, then the optional
			// all-lights button, the set accordion, and the legacy button.
			_content.Children.Add(label);

			if (_deletedTarget == null)
			{
				InitAllLights();
			}

			InitBasicTargets();

			if (_deletedTarget == null)
			{
				// Init show legacy features button
				_showLegacyFeaturesButton = new TextButton()
				{
					BackgroundColor = SelmerelColors.GrayColor,
					TextColor = Color.Silver,
					Text = Localization.Current.targets_add_set_show_legacy_features,
					VerticalOptions = LayoutOptions.Center,
				};

				_showLegacyFeaturesButton.Clicked += ShowLegacyFeaturesButtonHandler;
				_content.Children.Add(_showLegacyFeaturesButton);
			}

			// Restore mode sets plain content, while the full list gets scrolling content.
			if (deletedTarget != null)
			{
				SetContent(_content);
				return;
			}
			SetScrollContent(_content);
		}

		/// <summary>
		/// If the user cancels, the button stays. If they confirm, the handler is detached and the
		/// button removed before the product and advanced sections are appended at the end of
		/// `_content`.
		/// </summary>
		private async void ShowLegacyFeaturesButtonHandler(object sender, EventArgs e)
		{
			bool res = await SelmerelNavigation.Current.DisplayConfirmationAlert(Localization.Current.legacy_features_use_alert);
			if (!res)
			{
				return;
			}

			_showLegacyFeaturesButton.Clicked -= ShowLegacyFeaturesButtonHandler;

			UIUtils.RemoveFromParent(_showLegacyFeaturesButton);
			InitProductTargets();
			InitAdvancedTargets();

		}

		private void InitAllLights()
		{
			// Returns early when an AllLights target already exists, which keeps it to one such
			// target.
			if (DataService.Instance.GetTargets().ToList().Any(x => x.Type == TargetTypes.AllLights))
			{
				return;
			}

			var targetAll = TargetFactory.Create();
			targetAll.Name = Localization.Current.target_all_lights;
			targetAll.Type = TargetTypes.AllLights;

			// Selecting this button goes to AdvancedTargetSelectedHandler, which stores it as an
			// all-lights target because of its Type.
			var allLightsButton = new TargetGoldButton(targetAll);
			allLightsButton.Description = Localization.Current.targets_all_lights_desc;
			allLightsButton.TargetSelected += AdvancedTargetSelectedHandler;

			_content.Children.Add(allLightsButton);
		}

		private void InitBasicTargets()
		{
			// The three templates differ only in name and SetSize. The size is what
			// BasicTargetSelected later dispatches on.
			var soloTarget = TargetFactory.Create();
			soloTarget.Name = Localization.Current.targets_name_solo_set;
			soloTarget.Type = TargetTypes.Set;
			soloTarget.SetSize = SOLO_SET_SIZE;

			var syncTarget = TargetFactory.Create();
			syncTarget.Name = Localization.Current.targets_name_sync_set;
			syncTarget.Type = TargetTypes.Set;
			syncTarget.SetSize = SYNC_SET_SIZE;

			var flowTarget = TargetFactory.Create();
			flowTarget.Name = Localization.Current.targets_name_flow_set;
			flowTarget.Type = TargetTypes.Set;
			flowTarget.SetSize = FLOW_SET_SIZE;

			var addSyncButton = new TargetGoldButton(syncTarget) { AutomationId = "sync_button" };
			addSyncButton.Description = Localization.Current.targets_desc_sync_set;
			addSyncButton.TargetSelected += BasicTargetSelected;

			var addFlowButton = new TargetGoldButton(flowTarget) { AutomationId = "flow_button" };
			addFlowButton.Description = Localization.Current.targets_desc_flow_set;
			addFlowButton.TargetSelected += BasicTargetSelected;

			var addSoloButton = new TargetGoldButton(soloTarget) { AutomationId = "solo_button" };
			addSoloButton.Description = Localization.Current.targets_desc_solo_set;
			addSoloButton.TargetSelected += BasicTargetSelected;

			var accordion = new AccordionView(Localization.Current.targets_sets, true) { IsExpanded = true };
			var layout = new StackLayout { Padding = new Thickness(0, SelmerelSizes.Spacing) };

			layout.Children.Add(addSyncButton);
			layout.Children.Add(addFlowButton);
			// The solo option appears only when talkbackplus is on and no deleted target is being
			// restored.
			if (SelmerelPref.talkbackplus && _deletedTarget == null)
			{
				layout.Children.Add(addSoloButton);
			}
			accordion.Content = layout;
			_content.Children.Add(accordion);
		}

		void InitProductTargets()
		{
			var accordion = new AccordionView(Localization.Current.targets_lights, true);
			var products = new TargetGrid() { Padding = new Thickness(0, SelmerelSizes.Spacing) };

			// Lights from both GetLights(true) and GetLights(false) are merged. Products that
			// already have a target are then removed, so each tile offers a new product.
			var oldLights = ProductRepositoryHelper.GetLights(true);
			var newLights = ProductRepositoryHelper.GetLights(false);

			var allLights = oldLights.Union(newLights);

			allLights = DataService.Instance.ExcludeWithExistingTargets(allLights);

			// Each remaining product becomes a target that carries its ProdId and Name, and a tile
			// click passes that target to ProductTargetClickedHandler.
			var productTargets = allLights.Select(p => TargetFactory.CreateForProduct(p.Key.ProdId, p.Name));

			products.LoadData(productTargets, true);

			products.TileClicked += ProductTargetClickedHandler;

			accordion.Content = products;
			_content.Children.Add(accordion);
		}

		void InitAdvancedTargets()
		{
			// The whole advanced section is skipped if a Pairing target already exists.
			if (DataService.Instance.GetTargets().ToList().Any(x => x.Type == TargetTypes.Pairing))
			{
				return;
			}

			var advancedLayout = new StackLayout { Padding = new Thickness(0, SelmerelSizes.Spacing) };

			var pairingTarget = TargetFactory.Create();
			pairingTarget.Name = Localization.Current.targets_name_tapping;
			pairingTarget.Type = TargetTypes.Pairing;

			var addPairingButton = new TargetGoldButton(pairingTarget);
			addPairingButton.Description = Localization.Current.targets_desc_tapping;
			addPairingButton.TargetSelected += AdvancedTargetSelectedHandler;

			advancedLayout.Children.Add(addPairingButton);

			var accordion = new AccordionView(Localization.Current.targets_advanced, true);
			accordion.Content = advancedLayout;

			_content.Children.Add(accordion);
		}

		async void ProductTargetClickedHandler(ITarget target)
		{
			bool res = true;
			// For ProdId 101 or 25 the user must confirm first, and declining returns without
			// adding anything. Any other ProdId is added straight away.
			if (target.ProdId == 101 || target.ProdId == 25)
			{
				res = await SelmerelNavigation.Current.DisplayConfirmationAlert(Localization.Current.target_too_old_description);
			}
			if (!res)
			{
				return;
			}

			DataService.Instance.AddProductTarget(target, target.ProdId, target.Name);

			await SelmerelNavigation.Current.PopToRootAsync();
		}

		/// <summary>
		/// A SetSize that matches none of the three constants does nothing.
		/// </summary>
		private void BasicTargetSelected(ITarget target)
		{
			switch (target.SetSize)
			{
				case SOLO_SET_SIZE:
					AddSoloSet();
					break;
				case SYNC_SET_SIZE:
					AddSyncSet();
					break;
				case FLOW_SET_SIZE:
					AddFlowSet();
					break;
			}
		}

		/// <summary>
		/// Only the all-lights and pairing buttons use this handler, so any type other than
		/// AllLights is stored as a tapping target.
		/// </summary>
		async void AdvancedTargetSelectedHandler(ITarget target)
		{
			if (target.Type == TargetTypes.AllLights)
			{
				DataService.Instance.AddAllLightsTarget(target);
			}
			else
			{
				DataService.Instance.AddTappingTarget(target);
			}

			await SelmerelNavigation.Current.PopToRootAsync();
		}

		/// <summary>
		/// Solo sets skip PresentEditPage. After multi-selection, CheckLights must pass; otherwise
		/// the user stays on the selection page. Addresses come from CreateSoloTargets, the lights
		/// are cleaned for those addresses, and then the setup commands are sent before popping to
		/// the root.
		/// </summary>
		async void AddSoloSet()
		{
			var lightSelectionPage = new LightSelectionPage2(multiSelect: true);

			lightSelectionPage.Finished += async (lights) =>
			{
				var check = await SetCommon.CheckLights(lights);
				if (!check)
				{
					return;
				}

				var addresses = SetHelper.CreateSoloTargets(lights);
				SetHelper.CleanLights(lights, addresses);

				var cmds = SetHelper.CreateSoloSetCommands(lights, addresses);
				await MultiUuidSenderAsync.SendCommands(cmds);
				await SelmerelNavigation.Current.PopToRootAsync();
			};
			await SelmerelNavigation.Current.PushAsync(lightSelectionPage);
		}

		void AddFlowSet()
		{
			// Starts at size 2, the minimum that FlowSetAddPage allows. talkbackplus then picks
			// which add page is shown.
			var target = SetHelper.CreateForAdd();
			target.SetSize = 2;
			target.Name = Localization.Current.targets_name_flow_set_short;

			if (SelmerelPref.talkbackplus)
			{
				var page = new FlowSetAddTalkbackPage(target);
				PresentEditPage(page);
			}
			else
			{
				var page = new FlowSetAddPage(target);
				PresentEditPage(page);
			}
		}

		void AddSyncSet()
		{
			// Only the talkback path names the target and sets size 1 here. SyncSetPage receives
			// the target exactly as CreateForAdd returned it.
			var target = SetHelper.CreateForAdd();

			if (SelmerelPref.talkbackplus)
			{
				target.Name = Localization.Current.targets_name_sync_set_short;
				target.SetSize = 1;
				var page = new SetEditTalkbackPage(target);
				PresentEditPage(page);
			}
			else
			{
				var page = new SyncSetPage(target);
				PresentEditPage(page);
			}
		}

		/// <summary>
		/// Copies the deleted target onto the page so its save step can restore it. The push is not
		/// awaited.
		/// </summary>
		void PresentEditPage(BaseTargetPage page)
		{
			page.DeletedTarget = _deletedTarget;
			SelmerelNavigation.Current.PushAsync(page);
		}
	}
}
