/*
 * Builds the payload for the change-name command, sent as parameter 600 with no target, as one hex
 * string: the uuid, the master pin, a flag byte, then the name.
 */
using System.Text;

namespace JaldaLin
{
	public static class LightNameHelper
	{
		//-------------------------------------------------------------
		public static void SendChangeLightNameCommand(long uuid, string name, long masterPin, bool locked, bool isTemporaryName = false)
		{
			string changeLightNamePayload = GetChangeLightNamePayload(uuid, name, masterPin, locked, isTemporaryName);

			BoxCommand cmd = new BoxCommand { IsNoTargetCommand = true };
			cmd.AddParam(600, changeLightNamePayload);

			CoreService.Current.SendCommand(cmd);
		}

		//-------------------------------------------------------------
		public static string EncodeLightName(string name)
		{
			// lets go FU utf8, convert from utf 16 to 850 codepage -byte stream
			byte[] encodedName = Encoding.GetEncoding(850).GetBytes(name);

			// build command string
			StringBuilder builder = new StringBuilder();

			// copy bytes and build text
			foreach (byte b in encodedName)
			{
				// Each byte of the name becomes two lowercase hex digits, so "AB" becomes "4142".
				builder.AppendFormat("{0:x2}", b);
			}

			return builder.ToString();
		}

		//-------------------------------------------------------------
		public static string GetChangeLightNamePayload(long uuid, string name, long masterPin, bool locked, bool isTemporaryName)
		{
			var encodedName = EncodeLightName(name);

			byte flags = 0;
			if (locked)
				flags = BitUtils.SetBit(flags, 0);
			if (isTemporaryName)
				flags = BitUtils.SetBit(flags, 1);

			// For example, uuid 0x1A, pin 0, locked and not temporary, name "AB" gives "0000001a"
			// "00000000" "01" "4142". x8 sets only a minimum width, so a value above 32 bits gives
			// more digits.
			return $"{uuid:x8}{masterPin:x8}{flags:x2}{encodedName}";
		}		
	}
}
