/*
 * Holds CRMX module status flags decoded from a hex response string. Parse maps bits 0–5 of the
 * first decoded byte to the six flags and sets Received. A response shorter than two characters,
 * or any exception while decoding, leaves the flags unchanged and breaks into an attached
 * debugger.
 */
using System;
using System.Diagnostics;

namespace JaldaLin
{
	public class CoreCrmxStatus
	{
		public bool Installed;

		public bool Powered;

		public bool Paired;

		public bool RadioLink;

		public bool DmxPresent;

		public bool UpdateMode;

		public int Rssi;

		public bool Received;

		public void Parse(string response)
		{
			try
			{
				int num = response.Length - 2;
				if (num < 0)
				{
					Debugger.Break();
					throw new Exception();
				}
				byte[] bytes = HexConvert.GetBytes(response, 1);
				response.Substring(2, num);
				HexConvert.GetBytes(response.Substring(response.Length));
				// Example: a byte of 0x15 sets Installed, Paired and DmxPresent.
				byte b = bytes[0];
				Installed = (b & 1) == 1;
				Powered = ((b >> 1) & 1) == 1;
				Paired = ((b >> 2) & 1) == 1;
				RadioLink = ((b >> 3) & 1) == 1;
				DmxPresent = ((b >> 4) & 1) == 1;
				UpdateMode = ((b >> 5) & 1) == 1;
				Received = true;
			}
			catch (Exception)
			{
				Debugger.Break();
			}
		}

		public override string ToString()
		{
			return $"Installed:{Installed}, Powered:{Powered}, Paired:{Paired}, RadioLink:{RadioLink}, DmxPresent:{DmxPresent}, UpdateMode:{UpdateMode}";
		}
	}
}
