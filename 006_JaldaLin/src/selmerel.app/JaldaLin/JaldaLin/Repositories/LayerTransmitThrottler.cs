/*
 * Collects pending layer edits and layer-effect calls and sends them together as one controller
 * command when the base throttler invokes OnSend. Each Send* method builds a package, removes the
 * queued packages it supersedes, appends the new one under the lock and queues a send. OnSend runs
 * under the same lock: it discards stale packages, packs the edit payloads and at most one call
 * into a BoxCommand for the program's targets, and stamps what remains. Packages stay in the list
 * after sending, so each flush repeats them until they go stale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldaLin.ControllerProtocol;

namespace JaldaLin
{
    public class LayerTransmitPackage
    {
        public LayerTransmitPackageType Type;
        public int LayerId;
        public LayerParam LayerEditParameter;
        public string Payload;
        public int TimeStamp;

        /// <summary>
        /// A package that has never been sent has TimeStamp 0 and is never old. Once stamped, it
        /// becomes old when 4000 ms or more pass before the next flush; for example, a package
        /// stamped at tick 10000 is kept at 13999 and dropped at 14000.
        /// </summary>
        public bool IsOld => TimeStamp != 0 && Environment.TickCount - TimeStamp >= 4000;
    }

    public class LayerTransmitThrottler : GenericThrottler
    {
        /// <summary>
        /// Must be assigned before SendCallLayers or any flush, because both read it.
        /// </summary>
        public IProgram Program;

        private readonly List<LayerTransmitPackage> _data;
        private readonly object _locker = new object();

        public LayerTransmitThrottler(int milliseconds) : base(milliseconds)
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

            // A newer edit of the same layer and parameter replaces the queued one, so only the
            // latest value is sent.
            Send(package, p => p.Type == LayerTransmitPackageType.Edit
                             && p.LayerId == layer.Id
                             && p.LayerEditParameter == parameter);
        }

        public void SendResetLayer(ILayer layer)
        {
            var package = new LayerTransmitPackage
            {
                Type = LayerTransmitPackageType.Edit,
                LayerId = layer.Id,
                LayerEditParameter = LayerParam.COMMAND,
                Payload = LayersCommander.GetPayload_ExtraResetLayer(layer.Id)
            };

            // Removes every queued edit-type package for this layer, including parameter edits, so
            // the reset is the only one left for it.
            Send(package, p => p.Type == LayerTransmitPackageType.Edit
                             && p.LayerId == layer.Id);
        }

        public void SendCopyLayer(ILayer layer, int originalLayerId)
        {
            var package = new LayerTransmitPackage
            {
                Type = LayerTransmitPackageType.Edit,
                LayerId = layer.Id,
                LayerEditParameter = LayerParam.EXTRA,
                Payload = LayersCommander.GetPayload_ExtraCopyLayer(originalLayerId, layer.Id)
            };

            Send(package, p => p.Type == LayerTransmitPackageType.Edit
                             && p.LayerId == layer.Id);
        }

        public void SendCallLayers()
        {
            var call = LayerEffect.Create(Program);
            var package = new LayerTransmitPackage
            {
                Type = LayerTransmitPackageType.Call,
                Payload = LayersCommander.GetPayload_CallLayerEffect(call)
            };

            // Only the latest call package is ever held.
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
            // While the broadcast starter reports starting, nothing is sent and the send is queued
            // again, leaving the list untouched.
            if (LayersBroadcastStarter.IsStartingEx())
            {
                QueueSend();
                return;
            }

            lock (_locker)
            {
                _data.RemoveAll(p => p.IsOld);
                
                BoxCommand command = new BoxCommand();
                var layers = _data.Where(p=>p.Type == LayerTransmitPackageType.Edit).Select(package => package.Payload);
                // Edit payloads are joined in list order with '|', so A then B gives A|B.
                // Parameter 694 is added even when there are no edits.
                var layersString = string.Join("|", layers);

                command.AddParam(694, layersString);
                var callPackage = _data.FirstOrDefault(p => p.Type == LayerTransmitPackageType.Call);
                if (callPackage != null)
                    command.AddParam(695, callPackage.Payload);

                if (Program.TargetList != null)
                    foreach (var target in Program.TargetList)
                        command.AddTarget(target);

                App.Current.Service.SendCommand(command, true, 0, false);

                // Stamping after the send starts or restarts each package's 4000 ms lifetime.
                foreach (var package in _data)
                    package.TimeStamp = Environment.TickCount;
            }
        }
    }
}
