using System.Collections.Generic;
using System.Linq;
using JaldaLin;
using SimDevice;
using Xunit;

namespace JaldaLin.Tests
{
    public class CommandTests
    {
        [Fact]
        public void BoxCommand_RendersInitTelegramInDeviceOrder()
        {
            var command = new BoxCommand { IsNoTargetCommand = true };
            command.AddParam(1002);
            command.AddParam(2006, 1);
            command.AddParam(2015, 2147470331);
            command.AddParam(1000, 0);
            command.AddParam(2004, 1);
            command.AddParam(63, 1234);
            command.AddParam(130);
            command.AddParam(600, "my light?");
            Assert.Equal("s2015=2147470331&sh1000=0&s2004=1&s63=1234&s130&s600=my%20light%3F&s2006=1&s1002", command.GetString());
        }

        // an effect without a time parameter (60) is packed as the no-time macro 802
        [Fact]
        public void BoxCommand_MacroWithoutTimeParamIsPackedAs802()
        {
            var command = new BoxCommand();
            foreach (var key in new[] { 805, 6, 8, 5, 51, 32, 43, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23 })
                command.AddParam(key, 1);
            command.CheckForMacro();
            Assert.Equal(new[] { 802 }, command.Params.Keys);
        }

        [Fact]
        public void BoxCommandFactory_AddressesTargetsAsTheBridgeExpects()
        {
            var light = TargetFactory.Create(0x0001E240);
            Assert.Equal("s505=0001E240", light.BuildFromTarget());
            light.IsSpecialUuid = true;
            Assert.Equal("s507=0001E240", light.BuildFromTarget());
            Assert.Equal("s99=19", TargetFactory.Create(TargetTypes.All).BuildFromTarget());
        }

        [Fact]
        public void BinMode_EncodesCompressedParams()
        {
            BinModeHelper.Enabled = true;
            Assert.Equal(new byte[] { 0xF5, 0x03, 0x02 }, BinModeHelper.EncodeTelegram("s501=2\n"));
            BinModeHelper.Enabled = false;
            Assert.Equal("s501=2\n"u8.ToArray(), BinModeHelper.EncodeTelegram("s501=2\n"));
        }

        [Fact]
        public void Reply_SplitOnReplyEndAndParsedToParams()
        {
            var replies = new List<string>();
            var buffer = new CommandReceiveBuffer();
            buffer.Received += replies.Add;
            buffer.OnDataReceived("<?xml version=\"1.0\" ?>\n<reply>\n<sh1002>V5.8.1.U</sh1002>\n<sh10");
            buffer.OnDataReceived("00>TX: IDLE</sh1000>\n</reply>\n<?xml version=\"1.0\" ?>\n<reply>\n");
            Assert.Single(replies);

            var nodes = new NanoXmlDocument(replies[0], true).Root.Children;
            Assert.Equal(new[] { 1002, 1000 }, nodes.Select(n => NanoXmlBase.ParseTag(n.Tag)));
            Assert.Equal(new[] { "V5.8.1.U", "TX: IDLE" }, nodes.Select(n => n.Value));
        }

        [Fact]
        public void AckData_ParsesRecordAsTheBridgeSendsIt()
        {
            var light = new SimLight(0x0001E240, 46, 3, "Stage left") { Rssi = -61, Special = true };
            var record = light.BuildRecord(0x02, 4711);
            var ack = AckData.Parse(HexConvert.GetString(record, record.Length));
            Assert.Equal(0x0001E240, ack.uuid);
            Assert.Equal(4711, ack.timestamp);
            Assert.Equal(-61, ack.rssi);
            Assert.True(ack.isSpecial);
            Assert.Equal(2, ack.ackType);
            Assert.Equal("Stage left", ((ACK_LIGHT_NAME_002)ack.payload).Name);

            var info = (ACK_GENERAL_INFO_001)AckData.Parse(HexConvert.GetString(light.BuildRecord(0x01, 9), 65)).payload;
            Assert.Equal((46, 3, (5 << 16) | (15 << 8) | 42, 87), (info.ProdId, info.HwRev, info.FirmwareVersionBuildNumber, info.BatteryLevel));
            Assert.Equal(1, AckData.Parse(HexConvert.GetString(light.BuildRecord(0x01, 1), 65)).timestamp);
        }
    }
}
