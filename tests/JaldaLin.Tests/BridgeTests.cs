using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JaldaLin;
using SimDevice;
using Xunit;

namespace JaldaLin.Tests
{
    // The simulated world is one static current world: these tests run one at a time.
    [Collection("SimWorld")]
    public class BridgeTests
    {
        public BridgeTests()
        {
        }

        private class Client : IControllerClient
        {
            public readonly BlockingCollection<string> Responses = new BlockingCollection<string>();

            public void OnResponse(string response) => Responses.Add(response);

            public void OnPeripheralDisconnected(bool offline)
            {
            }
        }

        [Fact]
        public async Task Scan_OffersBridgesWithKnownNamesAndTheSimulation()
        {
            SimWorld.Current = new SimWorld("esp32:TITAN_4711:1;box:AsteraBox 0815:1;esp32:Kettle_12:1");
            var found = new ConcurrentDictionary<string, BridgeScan>();
            var scanners = new ConnectionFactory().CreateBridgeScanners(BridgeScanFlags.Bluetooth | BridgeScanFlags.Simulation).ToList();
            scanners.ForEach(s => s.StartScan(scan => found[scan.Name] = scan));
            await Task.Delay(1500);
            scanners.ForEach(s => s.StopScan());

            Assert.Equal(new[] { "AsteraBox 0815", "AsteraBox Simulation", "TITAN_4711" }, found.Keys.OrderBy(k => k));
            Assert.Equal(SimWorld.Current.Bridges[0].Address, found["TITAN_4711"].Id);
            Assert.True(found["AsteraBox Simulation"].Flags.HasFlag(BridgeScanFlags.Simulation));
        }

        [Fact]
        public async Task ConnectEsp32_HandshakeAnswersVersion_LongLinesAreSplit()
        {
            SimWorld.Current = new SimWorld("esp32:TITAN_4711:1");
            var bridge = SimWorld.Current.Bridges[0];
            var controller = new ConnectionFactory().CreateController(ControllerType.LE);
            var client = new Client();
            controller.Init(client);
            controller.Open();

            var result = await controller.Connect(bridge.Address, CancellationToken.None);
            Assert.True(result.Success);
            Assert.Equal(bridge.Uuid, result.Esp32Uuid);

            controller.Send(BinModeHelper.EncodeTelegram("s2015=2147470331&s1002&sh1000=0&s2004=1&s2031=1&s2006=1&s63=1234&s130\n"));
            Assert.True(client.Responses.TryTake(out var reply, 5000));
            Assert.Contains(">V5.15.42.U</", reply);
            Assert.Equal("1234", bridge.Params[63]);

            var name = new string('A', 600);
            controller.Send(BinModeHelper.EncodeTelegram($"s2903={name}\n"));
            Assert.True(client.Responses.TryTake(out reply, 5000));
            Assert.Equal(name, bridge.Params[2903]);

            Assert.True(await controller.Disconnect(CancellationToken.None));
            await Task.Delay(200);
            Assert.False(bridge.IsConnected);
        }

        [Fact]
        public async Task ConnectBoxOverClassic_AnswersVersion()
        {
            SimWorld.Current = new SimWorld("box:AsteraBox 0815:1");
            var box = SimWorld.Current.Bridges[0];
            var controller = new ConnectionFactory().CreateController(ControllerType.Classic);
            var client = new Client();
            controller.Init(client);

            Assert.True((await controller.Connect(box.Address, CancellationToken.None)).Success);
            controller.Send(Encoding.UTF8.GetBytes("s1002\n"));

            Assert.True(client.Responses.TryTake(out var reply, 5000));
            Assert.Contains(">V5.15.42.U</", reply);
            await controller.Disconnect(CancellationToken.None);
        }

        [Fact]
        public async Task ConnectEsp32_NotPairedAndNotInBlueMode_FailsWithModeChanged()
        {
            SimWorld.Current = new SimWorld("esp32:TITAN_4711:1");
            var bridge = SimWorld.Current.Bridges[0];
            bridge.BlueMode = false;
            var controller = new ConnectionFactory().CreateController(ControllerType.LE);
            controller.Init(new Client());

            var result = await controller.Connect(bridge.Address, CancellationToken.None);

            Assert.False(result.Success);
            Assert.Contains(controller.GetErrors(), e => e.Type == ControllerErrorType.ModeChanged);
        }
            [Fact]
        public async Task SimController_AnswersHandshakeAndKeepsParameters()
        {
            var controller = new SimController();
            var client = new Client();
            controller.Init(client);
            Assert.True((await controller.Connect(BridgeScannerSimulation.SimulationId, CancellationToken.None)).Success);

            controller.Send(Encoding.UTF8.GetBytes("s2015=2147470331&s1002&s63=1234\ns63\n"));

            Assert.True(client.Responses.TryTake(out var reply, 2000));
            Assert.Contains("<s1002>" + SimController.VERSION + "</s1002>", reply);
            Assert.True(client.Responses.TryTake(out reply, 2000));
            Assert.Contains("<s63>1234</s63>", reply);
        }
    }
}
