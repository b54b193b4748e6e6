/*
 * Base class for connection controllers: subclasses override the adapter, pairing, connect and
 * send hooks, whose defaults do nothing or return a fixed value. This class owns the discovery
 * cycle and forwards discovered devices, connection state, adapter state and responses to
 * AppControllerService or App.Current.Service. StartDiscovery sets the static discovery flag,
 * waits for the adapter, calls OnStartDiscovery and then waits up to 10 seconds. StopDiscovery,
 * called on timeout, on a matching name or from outside, clears the flag and cancels the wait,
 * after which OnStopDiscovery runs.
 */
using System;
using Selmerel.Core;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    public abstract class Controller : IController, IDisposable
    {
        private const string TAG = "Connection/Controller";

        private string _peripheralNameToDiscover;
        private CancellationTokenSource _cts;
        private readonly ConditionValidator _bluetoothValidator;

        protected Controller()
        {
            Logger.Info(TAG);
            _bluetoothValidator = new ConditionValidator();
        }

        public virtual bool IsBluetoothEnabled()
        {
            return false;
        }

        public virtual bool IsDiscovering()
        {
            return false;
        }

        public void ProcessResponse(string response)
        {
            App.Current.Service.ProcessResponse(response);
        }

        public async Task StartDiscovery(string peripheralNameToDiscover)
        {
            Logger.Info(TAG, $"peripheralNameToDiscover:{peripheralNameToDiscover}");

            // The flag is static on AppControllerService, so a second StartDiscovery from any
            // controller returns at once until StopDiscovery clears it.
            if (AppControllerService.IsDiscovering)
            {
                Debugger.Break();
                return;
            }

            AppControllerService.IsDiscovering = true;

            // StopDiscovery cancels this validator as well; a false result stops the cycle before
            // any scan starts.
            var enabled = await _bluetoothValidator.Run(IsBluetoothEnabled, 1000, 100);
            Logger.Info(TAG, $"enabled:{enabled}");
            if (!enabled)
            {
                StopDiscovery();
                return;
            }

            _peripheralNameToDiscover = peripheralNameToDiscover;
            
            OnStartDiscovery();

            _cts = new CancellationTokenSource();
            
            try
            {
                // StopDiscovery cancels this delay early, the resulting cancellation exception is
                // swallowed, and the finally block always ends the scan through OnStopDiscovery.
                await Task.Delay(TimeSpan.FromSeconds(10), _cts.Token);
            }
            catch
            {
            }
            finally
            {
                _cts = null;
                OnStopDiscovery();
            }
        }

        public void StopDiscovery()
        {
            Logger.Info(TAG);
            AppControllerService.IsDiscovering = false;
            _cts?.Cancel();
            _bluetoothValidator.Cancel();
        }

        protected virtual void OnStartDiscovery()
        {
            Logger.Info(TAG);
        }

        protected virtual void OnStopDiscovery()
        {
            Logger.Info(TAG);
            // Overrides that call the base, as BleController does, keep the flag cleared and the
            // wait cancelled.
            StopDiscovery();
        }

        /// <summary>
        /// Every device is forwarded; a name equal to the requested one ends discovery early, and a
        /// null requested name never matches.
        /// </summary>
        protected void OnDiscovered(string id, string name, short rssi, byte[] serviceData = null)
        {
            Logger.Info(TAG, $"id:{id}, name:{name}, rssi:{rssi}");
            var device = new SelmerelPeripheral(id, name, rssi)
            {
                ServiceData = serviceData
            };
            AppControllerService.OnDiscovered(device);

            if (device.Name != null && device.Name.Equals(_peripheralNameToDiscover))
            {
                StopDiscovery();
            }
        }

        public virtual void UnpairAll()
        {
            Logger.Info(TAG);
        }

        public virtual bool IsPaired(string id)
        {
            return false;
        }

        public virtual void Pair(string id)
        {
            Logger.Info(TAG);
        }

        public virtual void Connect()
        {
            Logger.Info(TAG);
        }

        public virtual void Disconnect()
        {
            Logger.Info(TAG);
        }

        public virtual void EnableBluetooth()
        {
            Logger.Info(TAG);
        }

        public virtual void Send(string message)
        {
        }

        protected void OnAdapterStateChanged(bool on)
        {
            Logger.Info(TAG);
            AppControllerService.OnControllerAdapterStateChanged(on);
        }

        public virtual void SetState(ConnectionState state)
        {
            Logger.Info(TAG, $"state:{state}");
            AppControllerService.SetState(state);
        }

        public virtual void Dispose()
        {
            Logger.Info(TAG);
        }

        public virtual bool CanWrite()
        {
            return true;
        }

        /// <summary>
        /// Reports Disconnected only when a link was up or in progress, so a drop while idle does
        /// not re-report the state.
        /// </summary>
        protected void OnPeripheralDisconnected()
        {
            var connectedOrConnecting = AppControllerService.IsConnected || AppControllerService.IsConnecting;
            Logger.Info(TAG, $"AppControllerService.DebugState:{AppControllerService.DebugState}, connectedOrConnecting:{connectedOrConnecting}");
            if (connectedOrConnecting)
            {
                SetState(ConnectionState.Disconnected);
            }
        }
    }

    public abstract class ControllerClassic : Controller
    {
    }
}
