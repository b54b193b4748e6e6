/*
 * Hosts the update wizard as a title row above a content area that holds one step view at a time.
 * Setting Step builds the matching view, initializes it with this wizard, calls its OnAppearing
 * and then shows it and its title. Step views reach the shared UpdateWizardData through Data. On
 * construction and on every Refresh, the wizard goes back to step 1 if the bridge is connected, or
 * to step 0 if not. Each refresh therefore discards the current step view.
 */
namespace JaldaLin
{
	using Xamarin.Forms;

	public class UpdateWizardView : Grid, IUpdatePage2Content
	{
		readonly SelmerelLabel _title;
		readonly ContentView _content;
		readonly UpdateWizardData _data;

		public UpdateWizardData Data => _data;

		public UpdateWizardView()
		{
			_data = new UpdateWizardData();

			this.RowDefinitions = new RowDefinitionCollection
			{
				new RowDefinition { Height = GridLength.Auto },
				new RowDefinition { Height = GridLength.Star },
			};

			_title = new SelmerelLabel();
			Children.Add(_title);

			_content = new ContentView { VerticalOptions = LayoutOptions.FillAndExpand };
			this.Children_Add(_content, 0, 1);

			ValidateStep();
		}

		/// <summary>
		/// Only steps handled in CreateStepView can be set: for any other value no view is built to
		/// initialize or show.
		/// </summary>
		public UpdateWizardStep Step
		{
			set
			{
				var view = CreateStepView(value);
				view.Init(this);
				view.OnAppearing();
				_content.Content = view;
				_title.Text = view.Title;
			}
		}

		UpdateWizardStepView CreateStepView(UpdateWizardStep step)
		{
			switch (step)
			{
				case UpdateWizardStep.Step_0:
					return new UpdateWizardStepView0();
				case UpdateWizardStep.Step1_Question1:
					return new UpdateWizardStepView1();
				case UpdateWizardStep.Step2_Question2:
					return new UpdateWizardStepView2();
				case UpdateWizardStep.Step3_Question3:
					return new UpdateWizardStepView3();
				case UpdateWizardStep.Step5_Question5_OnlyVersionGroupsWithBulbs:
					return new UpdateWizardStepView5();
				case UpdateWizardStep.Step6_Question5b_VersionToInstallSelect:
					return new UpdateWizardStepView6();
				case UpdateWizardStep.Step7_Progress:
					return new UpdateWizardStepView7();
				case UpdateWizardStep.Step8_Question6_Results:
					return new UpdateWizardStepView8();
				default:
					return null;
			}
		}

		void ValidateStep()
		{
			var step = BridgeData.Current.IsConnected ? UpdateWizardStep.Step1_Question1 : UpdateWizardStep.Step_0;
			Step = step;
		}

		void IUpdatePage2Content.Refresh()
		{
			ValidateStep();
		}
	}
}
