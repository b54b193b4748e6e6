using System.Collections.Generic;

namespace JaldaLin
{
    public partial class RadioGroup<TKey, TView>
    {
        /// <summary>
        /// Shows the value: the button of the current key is selected, every other one not.
        /// </summary>
        private void RefreshButtons()
        {
            if (_buttons == null)
                return;
            foreach (var item in _buttons)
                item.Value.IsSelected = EqualityComparer<TKey>.Default.Equals(item.Key, _value);
        }
    }
}
