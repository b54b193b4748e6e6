using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JaldaLin
{
    /// <summary>
    /// An observable list whose rows the user can reorder: OrderChanged reports the index a row was moved to.
    /// </summary>
    public class ObservableListCollection<T> : ObservableCollection<T>
    {
        public event Action<int> OrderChanged;

        public ObservableListCollection(IEnumerable<T> items) : base(items)
        {
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
            OrderChanged?.Invoke(newIndex);
        }
    }
}
