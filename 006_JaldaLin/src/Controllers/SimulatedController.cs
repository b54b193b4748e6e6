/*
 * Stands in for the Bluetooth controller. Starting discovery reports ten made-up peripherals, one
 * every 300 ms. Connecting waits 500 ms, sets the Connected state, then waits another 500 ms and
 * feeds a canned version reply into the app service. After each delay, discovery and connection
 * check the service's IsDiscovering or IsConnecting flag, so stopping partway ends the sequence.
 * Disconnect cancels the pending connect delays through the shared token source. Send and
 * UnpairAll do nothing, and Bluetooth is always reported as enabled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using System.Collections.Generic;

namespace JaldaLin
{
    public class SimulatedController : Controller
    {
        private CancellationTokenSource _cts;
        /// <summary>
        /// Running counter added to 1000 in each peripheral name. It is never reset, so names stay
        /// distinct across discovery runs.
        /// </summary>
        private int _id;
        const int CONNECTING_INTERVAL = 500;
        const int DISCOVERING_INTERVAL = 300;
        const int VERSION_RESPONSE_INTERVAL = 500;

        private bool _bluetoothEnabled;

        private void AddPeripheralToDiscovered(int index)
        {
            var uuid = Guid.NewGuid().ToString();
            // Even indexes become SelmerelBox and odd ones TITAN. For example, index 3 with _id at
            // 5 gives "TITAN_3 1005".
            string name = (index % 2 == 0) ? "SelmerelBox" : "TITAN";
            name = $"{name}_{index} {1000 + _id}";

            var peripheral = new SelmerelPeripheral(uuid, name, 0);

            var data = new List<byte>();
            data.Add(1);
            peripheral.ServiceData = data.ToArray();

            AppControllerService.OnDiscovered(peripheral);

            _id++;
        }

        private async void AddPeripheralsToDiscovered(int count)
        {
            for (int i = 0; i < count; i++)
            {
                await Task.Delay(DISCOVERING_INTERVAL);

                // This is checked after every delay, so stopping discovery drops the peripherals
                // not yet reported.
                if (!AppControllerService.IsDiscovering)
                {
                    return;
                }

                AddPeripheralToDiscovered(i);
            }
        }

        public override async void Connect()
        {
            try
            {
                // Each connect gets a fresh token source. Disconnect cancels the latest one, and
                // that cancellation ends up in the empty catch below.
                _cts = new CancellationTokenSource();
                await Task.Delay(CONNECTING_INTERVAL, _cts.Token);

                if (!AppControllerService.IsConnecting)
                {
                    return;
                }

                SetState(ConnectionState.Connected);
                await Task.Delay(VERSION_RESPONSE_INTERVAL, _cts.Token);

                SimulateVersionResponse();
            }
            catch (OperationCanceledException)
            {

            }
        }

        /// <summary>
        /// Builds the XML reply carrying the sh1002 element and passes it to ProcessResponse. With
        /// version 5.8.1 the element reads V5.8.1.U.
        /// </summary>
        private async void SimulateVersionResponse()
        {
            var version = "5.8.1";
            if (string.IsNullOrEmpty(version))
            {
                return;
            }

            var payload = $"<?xml version=\"1.0\" ?>\n" +
            $"<reply>\n" +
           $"<sh1002>V{version}.U</sh1002>\n" +
            $"</reply>\n";

            App.Current.Service.ProcessResponse(payload);
        }

        public override void Disconnect()
        {
            _cts?.Cancel();
        }

        public override void EnableBluetooth()
        {
            _bluetoothEnabled = true;
        }

        public override bool IsPaired(string id)
        {
            // The id is ignored. The answer is whatever the service reports for PairedExists.
            return AppControllerService.PairedExists;
        }

        public override void Send(string command)
        {
        }

        protected override void OnStartDiscovery()
        {
            AddPeripheralsToDiscovered(10);
        }

        protected override void OnStopDiscovery()
        {
            base.OnStopDiscovery();
        }

        public override bool IsBluetoothEnabled()
        {
            return true;
        }

        public override bool IsDiscovering()
        {
            // Always false, regardless of the service's IsDiscovering flag that the discovery loop
            // checks.
            return false;
        }

        public override void UnpairAll()
        {

        }
    }
}
