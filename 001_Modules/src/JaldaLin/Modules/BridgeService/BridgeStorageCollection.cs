using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace JaldaLin
{
    // The user's bridges, saved as JSON in the preference paired_devices.
    public class BridgeStorageCollection : BridgeCollection
    {
        private const string TAG = "Connection/BridgeStorageCollection";

        private string _lastConnectedId;
        private string _lastConnectedName;

        public void Load(string json, string lastConnectedId, string lastConnectedName)
        {
            Logger.Info(TAG, $"lastConnectedId:{lastConnectedId}, lastConnectedName:{lastConnectedName}");
            _lastConnectedId = lastConnectedId;
            _lastConnectedName = lastConnectedName;
            Bridges.Clear();
            List<Bridge> bridges = null;
            try
            {
                bridges = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<List<Bridge>>(json);
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
            }
            foreach (var bridge in bridges ?? new List<Bridge>())
            {
                bridge.Runtime.State |= BridgeState.Paired;
                Bridges.Add(new BridgeViewModel(bridge));
            }
        }

        public string Save()
        {
            return JsonConvert.SerializeObject(Bridges.Select(b => b.Bridge).ToList());
        }

        public IEnumerable<BridgeViewModel> GetBridges() => Bridges.ToList();

        public Bridge GetLastConnectedBridge()
        {
            var vm = (string.IsNullOrEmpty(_lastConnectedId) ? null : GetById(_lastConnectedId))
                     ?? (string.IsNullOrEmpty(_lastConnectedName) ? null : GetByName(_lastConnectedName));
            return vm?.Bridge;
        }

        public void OnConnected(Bridge bridge)
        {
            Logger.Info(TAG, $"bridge:{bridge}");
            _lastConnectedId = bridge.Identifier;
            _lastConnectedName = bridge.Name;
            var known = GetById(bridge.Identifier) ?? GetByName(bridge.Name);
            if (known != null && known.Bridge != bridge)
            {
                Bridges.Remove(known);
                known = null;
            }
            if (known == null)
            {
                Bridges.Add(new BridgeViewModel(bridge));
            }
        }

        public void ForgetBridge(Bridge bridge)
        {
            Logger.Info(TAG, $"bridge:{bridge}");
            var known = Bridges.FirstOrDefault(b => b.Bridge == bridge) ?? GetById(bridge.Identifier);
            if (known != null)
            {
                Bridges.Remove(known);
            }
        }

        public void AddWifiBridge(string networkAddress)
        {
            Logger.Info(TAG, $"networkAddress:{networkAddress}");
            if (Bridges.Any(b => b.Bridge.NetworkAddress == networkAddress))
            {
                return;
            }
            var bridge = new Bridge(networkAddress, networkAddress, BridgeScanFlags.WifiDirect, 0) { NetworkAddress = networkAddress };
            bridge.Runtime.State |= BridgeState.Paired;
            Bridges.Add(new BridgeViewModel(bridge));
        }

        // Bluetooth bridges follow the phone's pairing list; simulated and Wi-Fi bridges stay.
        public void InvalidateMyBridges(IEnumerable<BridgeScan> pairedBridges)
        {
            var paired = pairedBridges.ToList();
            foreach (var vm in Bridges)
            {
                var bridge = vm.Bridge;
                if (bridge.Simulation || string.IsNullOrEmpty(bridge.BluetoothAddress))
                {
                    continue;
                }
                var isPaired = paired.Any(p => string.Equals(p.Id, bridge.BluetoothAddress, StringComparison.OrdinalIgnoreCase));
                bridge.Runtime.State = isPaired
                    ? (bridge.Runtime.State | BridgeState.Paired) & ~BridgeState.Unpaired
                    : (bridge.Runtime.State | BridgeState.Unpaired) & ~BridgeState.Paired;
            }
        }
    }
}
