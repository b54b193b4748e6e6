/*
 * Scrollable list of light rows. An inner StackLayout is bound as a BindableLayout to a
 * LightViewModelObservableCollection, and a template renders each item as a selectable
 * LightSelectionCellView with 1-unit vertical padding. RefreshLights syncs the collection and
 * creates view models that point back to this list. The view models call the three handler
 * methods, which raise LightSelected, LightLongPress and SetIdentifyHandler.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightSelectionListView : ScrollView
    {
        private readonly LightViewModelObservableCollection _source;

        public LightViewModelObservableCollection Source => _source;

        public event Action<LightCellViewModelBase> LightSelected;
        public event Action<LightCellViewModelBase> LightLongPress;
        public event Action<LightCellViewModelBase> SetIdentifyHandler;

        /// <summary>
        /// Setter only. Each assignment appends another view to the outer stack below the items
        /// rather than replacing the previous one.
        /// </summary>
        public View Footer
        {
            set
            {
                (Content as StackLayout)?.Children.Add(value);
            }
        }

        public LightSelectionListView()
        {
            BackgroundColor = Color.Transparent;

            _source = new LightViewModelObservableCollection();

            StackLayout content = new StackLayout { Orientation = StackOrientation.Vertical };

            // Items live in this inner stack, so footer views added to the outer stack always come
            // after them.
            StackLayout stack = new StackLayout { Orientation = StackOrientation.Vertical };

            BindableLayout.SetItemsSource(stack, _source);

            DataTemplate dataTemplate = new DataTemplate(() =>
            {
                LightSelectionCellView cell = new LightSelectionCellView { IsSelectable = true };
                return new ContentView { Padding = new Thickness(0, 1), Content = cell };
            });

            BindableLayout.SetItemTemplate(stack, dataTemplate);

            content.Children.Add(stack);

            Content = content;
        }

        public void RefreshLights(IEnumerable<ILight> lights)
        {
            // Any exception from the sync is discarded. The collection keeps whatever changes were
            // applied before it.
            try
            {
                _source.UpdateFromLights(lights,
                    (light) =>
                    {
                        return new LightSelectionCellViewModel(this, light);
                    });
            }
            catch { }
        }

        public void OnLightSelected(LightSelectionCellViewModel vm)
        {
            // With no subscribers, the null-conditional call does nothing.
            LightSelected?.Invoke(vm);
        }

        public void OnLightLongPress(LightSelectionCellViewModel vm)
        {
            LightLongPress?.Invoke(vm);
        }

        public void IdentifyLongPressHandler(LightSelectionCellViewModel vm)
        {
            SetIdentifyHandler?.Invoke(vm);
        }
        
    }
}
