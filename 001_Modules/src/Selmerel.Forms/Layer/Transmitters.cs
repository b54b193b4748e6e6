/*
 * Batches layer changes before they are saved or sent to lights. LayerSaveThrottler defers saving
 * the current layer and the last program, but saves the previous layer at once when another layer
 * starts being edited. LayerTransmitThrottler keeps a list of pending packages under a lock, and a
 * new package replaces any queued ones it supersedes. Each flush merges all edit payloads and at
 * most one call payload into one BoxCommand for the program's targets. It then restamps the
 * packages, so they are resent with later flushes until they age out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LayerSaveThrottler : GenericThrottler
    {
        /// <summary>
        /// -1 means no layer has been queued yet, so the first Send has nothing earlier to save.
        /// </summary>
        private int _layerId = -1;
        public IProgram Program;

        public LayerSaveThrottler() : base(200)
        {
        }

        public void Send(int layerId)
        {
            // A switch to another layer saves the earlier layer now, because the pending flush
            // saves only whichever id is current at that time.
            if(layerId != _layerId && _layerId != -1)
                SaveLayer();
            
            _layerId = layerId;
            QueueSend();
        }

        protected override void OnSend()
        {
            SaveLayer();
            DataService.Instance.SaveLastProgram(Program, null);
        }

        private void SaveLayer()
        {
            DataService.Instance.SaveLayers(new []{_layerId});
        }
    }

    public class LayerTransmitPackage
    {
        public LayerTransmitPackageType Type;
        public int LayerId;
        public LayerParam LayerEditParameter;
        public string Payload;

        // auto filled by throttler
        public int TimeStamp;

        /// <summary>
        /// A zero stamp means the package has not been sent yet and is never old. Otherwise it is
        /// old once 4000 ms of Environment.TickCount have passed since the last flush restamped it.
        /// </summary>
        public bool IsOld => TimeStamp == 0 ? false : Environment.TickCount - TimeStamp >= 4000;
    }

    public class LayerTransmitThrottler : GenericThrottler
    {
        private readonly List<LayerTransmitPackage> _data;
        private readonly object _locker = new object();
        public IProgram Program;

        public LayerTransmitThrottler(int milliseconds)
            : base(milliseconds)
        {
            _data = new List<LayerTransmitPackage>();
        }

        public void SendNull()
        {
            QueueNull();
        }

        public void SendEditLayer(ILayer layer, LayerParam parameter)
        {
            var package = new LayerTransmitPackage
            {
                Type = LayerTransmitPackageType.Edit,
                LayerId = layer.Id,
                LayerEditParameter = parameter,
                Payload = LayersCommander.GetPayload_EditParameter(layer, parameter)
            };

            Send(package, p => p.Type == LayerTransmitPackageType.Edit && 
                               p.LayerId == layer.Id && 
                               p.LayerEditParameter == parameter);
        }

        public void SendResetLayer(ILayer layer)
        {
            var package = new LayerTransmitPackage
            {
                Type = LayerTransmitPackageType.Edit,
                LayerId = layer.Id,
                LayerEditParameter = (LayerParam)LayerExtraParam.Reset,
                Payload = LayersCommander.GetPayload_ExtraResetLayer(layer.Id)
            };

            // A reset removes every queued edit for this layer, whatever its parameter, so no
            // earlier edit for the layer is sent alongside the reset.
            Send(package, p => p.Type == LayerTransmitPackageType.Edit &&
                               p.LayerId == layer.Id);
        }

        public void SendCopyLayer(ILayer layer, int originalLayerId)
        {
            var package = new LayerTransmitPackage
                          {
                              Type = LayerTransmitPackageType.Edit,
                              LayerId = layer.Id,
                              LayerEditParameter = (LayerParam)LayerExtraParam.Copy,
                              Payload = LayersCommander.GetPayload_ExtraCopyLayer(originalLayerId, layer.Id)
                          };

            Send(package, p => p.Type == LayerTransmitPackageType.Edit &&
                               p.LayerId == layer.Id);
        }

        public void SendCallLayers()
        {
            var effect = LayerEffect.Create(Program);
            var package = new LayerTransmitPackage
                          {
                              Type = LayerTransmitPackageType.Call,
                              Payload = LayersCommander.GetPayload_CallLayerEffect(effect)
                          };

            // Only one call package is kept; a newer one replaces any queued one.
            Send(package, p => p.Type == LayerTransmitPackageType.Call);
        }

        private void Send(LayerTransmitPackage package, Predicate<LayerTransmitPackage> predicate)
        {
            lock (_locker)
            {
                if (predicate != null)
                    _data.RemoveAll(predicate);

                _data.Add(package);
            }

            QueueSend();
        }

        protected override void OnSend()
        {
            // wait for startup broadcast!
            if (LayersBroadcastStarter.IsStartingEx())
            {
                QueueSend();
                return;
            }

            lock (_locker)
            {
                // Every flush restamps all remaining packages, so a package is dropped only when
                // no flush happened for 4 s. For example, with flushes at 0, 1 s and 6 s, a
                // package is resent at 1 s and dropped at 6 s.
                _data.RemoveAll(p => p.IsOld);

                var command = new BoxCommand();
                var payloads = _data.Where(p => p.Type == LayerTransmitPackageType.Edit).Select(package => package.Payload);
                var mergedPayload = string.Join("|", payloads);
                // The edit payloads are joined with '|', and parameter 694 is added even when the
                // joined string is empty.
                command.AddParam(694, mergedPayload);
                var call = _data.FirstOrDefault(p => p.Type == LayerTransmitPackageType.Call);
                if (call != null)
                    command.AddParam(695, call.Payload);

                if (Program.TargetList != null)
                {
                    foreach (ITarget target in Program.TargetList)
                    {
                        command.AddTarget(target);
                    }
                }

                CoreService.Current.SendCommand(command, true, 0);
                foreach (var package in _data)
                    package.TimeStamp = Environment.TickCount;
            }
        }
    }
}
