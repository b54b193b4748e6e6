/*
 * Final wizard step: lists the lights that share the product ID and hardware revision of the
 * wizard's current product info, one row per firmware build with its light count. Restart sends
 * the wizard back to the progress step and Done back to the first question. The list is rebuilt
 * each time the view appears, so it reflects the light data at that moment.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    public class UpdateWizardStepView8 : UpdateWizardStepView
    {
        private readonly CollectionView _list;

        public UpdateWizardStepView8()
        {
            Title = "STEP8. <explanation that it is finished now>";
            RowDefinitions = new RowDefinitionCollection()
            {
                new RowDefinition() {Height = GridLength.Star},
                new RowDefinition() {Height = GridLength.Auto}
            };
            var listTemplate = new CollectionView
            {
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) {ItemSpacing = 1},
                ItemTemplate = new DataTemplate(typeof(ProductInfoVersionGroupTemplate))
            };
            _list = listTemplate;
            var doneButton = new SelmerelButton()
            {
                TextColor = Colors.White,
                Text = "Done",
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill
            };
            var restartButton = new SelmerelButton()
            {
                TextColor = Colors.White,
                Text = "Restart",
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill
            };
            doneButton.Clicked += DoneClickedHandler;
            restartButton.Clicked += RestartClickedHandler;
            // The list spans both columns of the star row, and the two buttons share the
            // auto-height row below it, Restart on the left and Done on the right.
            _list.SetRow(0).SetColumnSpan(2);
            restartButton.SetRow(1).SetColumn(0);
            doneButton.SetRow(1).SetColumn(1);
            Children.Add(_list);
            Children.Add(restartButton);
            Children.Add(doneButton);
        }

        public override void OnAppearing()
        {
            var info = Wizard.Data.Info;
            // Example: five matching lights, three on build 100 and two on build 101, give two
            // groups, (key, 3, 100) and (key, 2, 101). The query is deferred LINQ, so it runs when
            // the list enumerates it, not at this line.
            IEnumerable<ProductInfoVersionGroup> groups=DataService.Instance.FindLights(l=>l.ProdId==info.Key.ProdId&&l.HwRev==info.Key.HwRev)
                .GroupBy(l=>l.FirmwareVersionBuildNumber)
                .Select(group=>new ProductInfoVersionGroup(info.Key, group.Count(), group.Key));
            _list.ItemsSource = groups;
        }

        private void RestartClickedHandler(object sender, EventArgs e)
        {
            Wizard.Step = UpdateWizardStep.Step7_Progress;
        }

        private void DoneClickedHandler(object sender, EventArgs e)
        {
            Wizard.Step = UpdateWizardStep.Step1_Question1;
        }
    }
}
