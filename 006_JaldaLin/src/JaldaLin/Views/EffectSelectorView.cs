/*
 * Shows the effects of one group as a row of square icons and tracks which effect is highlighted.
 * SetGroupAndEffect rebuilds the row only when the group changes, then selects the effect. A tap
 * selects its icon and raises Changed. Colors go to the icons at once through SetColors or after a
 * 500 ms debounce through RenderIcons.
 */
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class EffectSelectorView : StackLayout
    {
        private EffectIconView _selectedIcon;
        public System.Action Changed;
        private int _renderCounter;

        public int EffectId
        {
            get => _effectId;
            set
            {
                if (_effectId == value)
                    return;

                _effectId = value;
                // The search covers the current children, so the group's icons must already be
                // built.
                var icon = Children.OfType<EffectIconView>().FirstOrDefault(x => x.EffectId == EffectId);
                if (icon != null)
                    SetCurrentIcon(icon);
            }
        }

        private int _effectId = -1;
        private int _groupId = -1;

        public EffectSelectorView()
        {

            Spacing = App.Sizes.Spacing;
            HeightRequest = App.Sizes.EffectSelectorHeight;
            HorizontalOptions = LayoutOptions.CenterAndExpand;
            Orientation = StackOrientation.Horizontal;
        }

        public void SetGroupAndEffect(int effectId)
        {
            // The group is set first so that the EffectId setter finds the new icons.
            var group = EffectsRepository.GetGroup(effectId);
            SetGroup(group);
            EffectId = effectId;
        }

        private void SetGroup(EffectGroup group)
        {
            // The same group keeps its existing icons. A null group compares unequal to any id, so
            // it still reaches the clear below.
            if (group?.EffectId == _groupId)
                return;

            // The children are cleared before the null check, so a null group leaves an empty row
            // and _groupId unchanged.
            Children.Clear();
            if (group == null)
            {
                System.Diagnostics.Debugger.Break();
                return;
            }
            foreach (var effect in group.Effects)
            {
                // WidthRequest copies the HeightRequest set in the constructor, which makes each
                // icon square.
                var icon = new EffectIconView(effect.EffectId)
                {
                    DefaultColor = Color.Transparent,
                    WidthRequest = HeightRequest
                };
                icon.Clicked += IconClickedHandler;

                Children.Add(icon);
            }
            _groupId = group.EffectId;
        }

        public void SetColors(EffectColors colors)
        {
            // A null argument leaves the icons' current colors in place.
            if (colors == null)
                return;

            foreach (var icon in Children.OfType<EffectIconView>())
                icon.EColors = new EffectColors(colors);
        }

        public async void RenderIcons(EffectColors colors)
        {
            // A null argument returns before the counter moves, so an earlier pending call still
            // applies its colors.
            if (colors == null)
                return;
            
            // Only the latest call within the 500 ms window reaches SetColors; earlier calls see a
            // newer counter and stop.
            _renderCounter++;
            var index = _renderCounter;
            await Task.Delay(500);

            if (index == _renderCounter)
                SetColors(colors);
        }


        private void SetCurrentIcon(EffectIconView icon)
        {
            if (_selectedIcon != null)
                _selectedIcon.IsSelected = false;

            _selectedIcon = icon;
            _selectedIcon.IsSelected = true;
        }

        private void IconClickedHandler(EffectIconView icon)
        {
            EffectId = icon.EffectId;
            // Changed fires even when the tapped effect was already selected.
            Changed?.Invoke();
        }
    }
}
