/*
 * Page offering the kinds of target that can be added, with the whole layout built in the
 * constructor. It shows an all-lights button (only if none exists and no deleted target is given),
 * an accordion of sync, flow and, with Talkback, solo sets, and a button that reveals product
 * lights and an advanced tapping target. Each choice either stores a target through DataService
 * and pops to the root, or pushes an edit or light-selection page. A deleted target passed in is
 * handed on to the edit pages.
 */
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
	public class AddTargetPage : SelmerelPage
	{
		private readonly ITarget _deletedTarget;

		private readonly StackLayout _content;
		private readonly TextButton _showLegacyFeaturesButton;

		/// <summary>
		/// The flag passed to the base is true only when no deleted target is given.
		/// </summary>
		public AddTargetPage(ITarget deletedTarget = null) : base(deletedTarget == null)
		{
			_deletedTarget = deletedTarget;

			Title = Localization.Current.targets_add_new_target;

			_content = new StackLayout
			{
				Padding = new Thickness(20, 10)
			};

			var label = new SelmerelLabel
			{
				Text = SelmerelPref.Talkbackplus ? Localization.Current.targets_desc_talkback_on : Localization.Current.targets_desc_talkback_off,
				LineBreakMode = LineBreakMode.WordWrap,
				TextColor = Color.Silver,
				FontSize = App.Sizes.Micro
			};
			_content.Children.Add(label);

			// When a deleted target is given, the all-lights and legacy options are left out, so
			// only sets can be chosen.
			if (_deletedTarget == null)
				InitAllLights();
			
			InitBasicTargets();

			if (_deletedTarget == null)
			{
				_showLegacyFeaturesButton = new TextButton
				{
					BackgroundColor = App.Colors.GrayColor,
					TextColor = Color.Silver,
					Text = Localization.Current.targets_add_set_show_legacy_features,
					VerticalOptions = LayoutOptions.Center,
				};
				_showLegacyFeaturesButton.Clicked += ShowLegacyFeaturesButtonHandler;
				_content.Children.Add(_showLegacyFeaturesButton);
			}

			Content = _content;
		}

		private void ShowLegacyFeaturesButtonHandler(object sender, System.EventArgs e)
		{
			// The handler unhooks itself and the button is removed, so the product and advanced
			// blocks are added only once.
			_showLegacyFeaturesButton.Clicked -= ShowLegacyFeaturesButtonHandler;

			Utils.RemoveFromParent(_showLegacyFeaturesButton);

			InitProductTargets();
			InitAdvancedTargets();
		}

		private void InitAllLights()
		{
			var existingTargets = DataService.Instance.GetTargets().ToList();
			// If a broadcast target is already stored, no all-lights option is offered.
			if (existingTargets.Any(x => x.Type == TargetTypes.TGT_BROADCAST))
				return;

			var target = TargetFactory.Create();
			target.Name = Localization.Current.target_all_lights;
			target.Type = TargetTypes.TGT_BROADCAST;

			var button = new TargetGoldButton(target)
			{
				Description = Localization.Current.targets_all_lights_desc
			};
			button.TargetSelected += AdvancedTargetSelectedHandler;
			_content.Children.Add(button);
		}

		private void InitBasicTargets()
		{
			var soloTarget = TargetFactory.Create();
			soloTarget.Name = Localization.Current.targets_name_solo_set;
			soloTarget.Type = TargetTypes.TGT_SET;
			// SetSize 0, 1 and 5 are only the keys BasicTargetSelected switches on to tell the
			// three template targets apart. The real sizes are set later, e.g. a flow set starts
			// at 2.
			soloTarget.SetSize = 0;

			var syncTarget = TargetFactory.Create();
			syncTarget.Name = Localization.Current.targets_name_sync_set;
			syncTarget.Type = TargetTypes.TGT_SET;
			syncTarget.SetSize = 1;

			var flowTarget = TargetFactory.Create();
			flowTarget.Name = Localization.Current.targets_name_flow_set;
			flowTarget.Type = TargetTypes.TGT_SET;
			flowTarget.SetSize = 5;

			var syncButton = new TargetGoldButton(syncTarget)
			{
				Description = Localization.Current.targets_desc_sync_set
			};
			syncButton.TargetSelected += BasicTargetSelected;

			var flowButton = new TargetGoldButton(flowTarget)
			{
				Description = Localization.Current.targets_desc_flow_set
			};
			flowButton.TargetSelected += BasicTargetSelected;

			var soloButton = new TargetGoldButton(soloTarget)
			{
				Description = Localization.Current.targets_desc_solo_set
			};
			soloButton.TargetSelected += BasicTargetSelected;

			var setBlockView = new AccordionView(Localization.Current.targets_sets, true)
			{
				ExpandOnShow = true
			};

			// The buttons are built once, outside the template, so every call of the template
			// returns a new stack holding the same button instances.
			var template = new DataTemplate(() =>
			{
				var stack = new StackLayout
				{
					Padding = new Thickness(0, App.Sizes.Spacing)
				};
				stack.Children.Add(syncButton);
				stack.Children.Add(flowButton);
				// Solo sets are offered only with Talkback on and no deleted target to replace.
				if (TalkbackStatus.IsEnabled && _deletedTarget == null)
					stack.Children.Add(soloButton);
				return stack;
			});
			setBlockView.ContentTemplate = template;
			_content.Children.Add(setBlockView);
		}

		private void InitProductTargets()
		{
			var block = new AccordionView(Localization.Current.targets_lights, true);

			var grid = new TargetGrid
			{
				Padding = new Thickness(0, App.Sizes.Spacing)
			};
			var lightsOld = ProductRepository.GetLights(true);
			var lightsCurrent = ProductRepository.GetLights(false);
			// Old and current lights are merged with Union and then filtered by DataService
			// against the existing targets before tiles are made.
			var lights = lightsOld.Union(lightsCurrent);
			lights = DataService.Instance.ExcludeWithExistingTargets(lights);
			var targets = TargetFactory.Create(lights);
			grid.LoadData(targets);
			grid.TileClicked += ProductTargetClickedHandler;
			var template = new DataTemplate(() => grid);
			block.ContentTemplate = template;
			_content.Children.Add(block);
		}

		private void InitAdvancedTargets()
		{
			var existingTargets = DataService.Instance.GetTargets().ToList();
			// If a tapping (sync) target is already stored, the whole advanced block is skipped.
			if (existingTargets.Any(x => x.Type == TargetTypes.TGT_SYNC))
				return;

			var stack = new StackLayout
			{
				Padding = new Thickness(0, App.Sizes.Spacing)
			};

			var target = TargetFactory.Create();
			target.Name = Localization.Current.targets_name_tapping;
			target.Type = TargetTypes.TGT_SYNC;

			var button = new TargetGoldButton(target)
			{
				Description = Localization.Current.targets_desc_tapping
			};
			button.TargetSelected += AdvancedTargetSelectedHandler;
			stack.Children.Add(button);

			var block = new AccordionView(Localization.Current.targets_advanced, true);
			var template = new DataTemplate(() => stack);
			block.ContentTemplate = template;
			_content.Children.Add(block);
		}

		private async void ProductTargetClickedHandler(ITarget target)
		{
			var result = true;
			// Products 101 and 25 ask for confirmation first. Declining returns without adding
			// anything or navigating.
			if (target.ProdId == 101 || target.ProdId == 25)
			{
				result = await App.CurrentPage.DisplayConfirmationAlert(Localization.Current.target_too_old_description);
			}

			if (!result)
				return;

			DataService.Instance.AddProductTarget(target, target.ProdId, target.Name);
			await SelmerelNavigation.PopToRootAsync();
		}

		private void BasicTargetSelected(ITarget target)
		{
			// Dispatches on the key sizes set in InitBasicTargets; any other size does nothing.
			switch (target.SetSize)
			{
				case 0:
					AddSoloSet();
					break;
				case 1:
					AddSyncSet();
					break;
				case 5:
					AddFlowSet();
					break;
			}
		}

		private async void AdvancedTargetSelectedHandler(ITarget target)
		{
			// Only the all-lights and tapping buttons use this handler, so any target that is not
			// broadcast is stored as a tapping target.
			if (target.Type == TargetTypes.TGT_BROADCAST)
			{
				DataService.Instance.AddAllLightsTarget(target);
			}
			else
			{
				DataService.Instance.AddTappingTarget(target);
			}
			await SelmerelNavigation.PopToRootAsync();
		}

		#region checked

		private async void AddSoloSet()
		{
			var page = new LightSelectionPage(-1, true);
			// After lights are chosen they are checked, and on failure nothing more happens.
			// Otherwise solo addresses are created, the lights are cleaned against them and the
			// solo set commands are sent, and only after the send does the app pop to the root.
			page.Finished += async lights =>
			{
				var succeed = await SetCommon.CheckLights(lights);
				if (!succeed)
					return;
				
				var addresses = SetHelper.CreateSoloTargets(lights);
				SetHelper.CleanLights(lights, addresses);
				
				await MultiUuidSenderAsync.SendCommands(SetHelper.CreateSoloSetCommands(lights, addresses));
				await SelmerelNavigation.PopToRootAsync();
			};
			await SelmerelNavigation.PushAsync(page);
		}

		private void AddFlowSet()
		{
			var target = SetHelper.CreateForAdd();
			// A new flow set starts with 2 positions rather than the key value 5.
			target.SetSize = 2;
			target.Name = Localization.Current.targets_name_flow_set_short;
			if (TalkbackStatus.IsEnabled)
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

		private void AddSyncSet()
		{
			var target = SetHelper.CreateForAdd();
			// With Talkback the sync set gets its short name and size 1 here. Otherwise
			// SyncSetPage receives the target exactly as SetHelper created it.
			if (TalkbackStatus.IsEnabled)
			{
				target.Name = Localization.Current.targets_name_sync_set_short;
				target.SetSize = 1;
				var page = new SetEditTalkbackPage(target, false);
				PresentEditPage(page);
			}
			else
			{
				var page = new SyncSetPage(target);
				PresentEditPage(page);
			}
		}
		
		private void PresentEditPage(BaseTargetPage page)
		{
			// BaseTargetEditPage uses this when it adds the new set, to finalise the restore of
			// the deleted target.
			page.DeletedTarget = _deletedTarget;
			SelmerelNavigation.PushAsync(page);
		}

		#endregion
	}
}
