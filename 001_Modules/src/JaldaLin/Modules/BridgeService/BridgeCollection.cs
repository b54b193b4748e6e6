using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace JaldaLin
{
    public class BridgeCollection
    {
        public ObservableCollection<BridgeViewModel> Bridges { get; } = new ObservableCollection<BridgeViewModel>();

        public BridgeViewModel GetById(string id)
        {
            return Bridges.FirstOrDefault(b => string.Equals(b.Bridge.Identifier, id, StringComparison.OrdinalIgnoreCase));
        }

        public BridgeViewModel GetByName(string name)
        {
            return Bridges.FirstOrDefault(b => b.Name == name);
        }
    }
}
