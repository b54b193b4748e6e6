/*
 * Builds the broadcast commands of a firmware update and sends them through the service as
 * commands with no target: start, data chunk, status query and stop, plus a power command aimed at
 * a product type. Parameters 700 and 702 carry hex-encoded payloads. The start and data commands
 * also carry parameter 701, the same one SendBroadcastStatus sends alone.
 */
using System;

namespace JaldaLin
{
	public class LightFirmwareUpdaterCommander
	{
		private readonly CoreService _service;

		public LightFirmwareUpdaterCommander(CoreService service)
		{
			_service = service;
		}

		public void SendBroadcastStatus()
		{
			var command = new BoxCommand { IsNoTargetCommand = true };
			command.AddParam(701, null);
			_service.SendCommand(command);
		}

		public void SendBroadcastStop()
		{
			var command = new BoxCommand { IsNoTargetCommand = true };
			command.AddParam(703, null);
			_service.SendCommand(command);
		}

		public void SendBroadcastStartWithStatus(FirmwareVersion version, int productId, int hwRev,
			int chunksSize, uint chunksCrc32)
		{
			// Start payload: three version bytes, product id and hardware revision as two hex
			// digits each, then size and CRC-32 as eight digits each, then the fixed byte A0. That
			// makes 28 characters, though a value above 255 in a two-digit field prints longer and
			// shifts every later field.
			var chunkSizeHex = chunksSize.ToString("X8") + chunksCrc32.ToString("X8");
			var productIdHex = productId.ToString("X2");
			var broadcastNoChangeHex = 0xA0.ToString("X2");

			var value = $"{version.V1:X2}{version.V2:X2}{version.V3:X2}{productIdHex}{hwRev:X2}{chunkSizeHex}{broadcastNoChangeHex}";

			var command = new BoxCommand { IsNoTargetCommand = true };
			command.AddParam(700, value);
			command.AddParam(701, null);
			_service.SendCommand(command);
		}

		public void SendBroadcastDataWithStatus(long broadcastId, DataChunk chunk)
		{
			var dataHex = SelmerelUtils.bytesToHex(chunk.Buffer, chunk.Size);
			// Data payload: id and offset as eight hex digits each, size as four, then the chunk
			// bytes in hex. For example, 256 bytes at offset 512 give "00000200", "0100" and 512
			// hex characters; four digits hold sizes up to 65535.
			var value = $"{broadcastId:X8}{chunk.Offset:X8}{chunk.Size:X4}{dataHex}";

			var command = new BoxCommand { IsNoTargetCommand = true };
			command.AddParam(702, value);
			command.AddParam(701, null);
			_service.SendCommand(command);
		}

		public void SendPowerCommand(int prodId)
		{
			var target = TargetFactory.Create();
			target.Type = TargetTypes.ProductType;
			target.ProdId = prodId;
			var cmd = new BoxCommand();
			cmd.AddTarget(target);
			cmd.AddParam(705, 30241);
			// Sent through CoreService.Current, not the service passed to the constructor.
			CoreService.Current.SendCommand(cmd);
		}
	}
}
