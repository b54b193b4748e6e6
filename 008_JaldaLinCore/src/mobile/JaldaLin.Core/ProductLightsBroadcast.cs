/*
 * Tracks one firmware broadcast to the lights through States. Selection moves Normal or Rebooted
 * to Broadcasting, OnBroadcasted moves it to Broadcasted, and OnLightsRebooted moves it to
 * Rebooted. OnBroadcastStarted and OnBroadcastFinished reset the id, extra text and, on start, the
 * progress; a cancelled finish also returns to Normal.
 */
using System;
using System.Diagnostics;

namespace JaldaLin {
	public class ProductLightsBroadcast {

		public ProductLightsBroadcast.States State;

		public ProductFirmware Firmware {
			get;
			private set;
		}

		public long BroadcastId;
		public int BroadcastProgress;
		public int BroadcastedAt;
		public int RebootedAt;

		public string BroadcastExtraInfo = "";

		private FirmwareUpdateTypes _type;

		public ProductLightsBroadcast () {
			State = States.Normal;
		}

		public bool IsBroadcasting () {
			return State == States.Broadcasting || State == States.Broadcasted;
		}

		public void OnSelectedForBroadcast (ProductFirmware firmware, FirmwareUpdateTypes type) {
			// Selection from any other state still proceeds after Debugger.Break.
			if (State != States.Normal && State != States.Rebooted) {
				Debugger.Break ();
			}
			State = States.Broadcasting;
			Firmware = firmware;
			BroadcastProgress = 0;
			_type = type;
		}

		public void OnBroadcastStarted (long broadcastId) {
			BroadcastId = broadcastId;
			BroadcastProgress = 0;
			BroadcastExtraInfo = "";
		}

		public void OnBroadcasted (int broadcastedAt) {
			State = States.Broadcasted;
			BroadcastedAt = broadcastedAt;
		}

		public void OnLightsRebooted () {
			State = States.Rebooted;
			// Environment.TickCount counts milliseconds since system start.
			RebootedAt = Environment.TickCount;
		}

		public void OnBroadcastFinished (bool cancelled) {
			BroadcastId = 0;
			BroadcastExtraInfo = "";

			if (cancelled) {
				State = States.Normal;
			}
		}

		/// <summary>
		/// Non-default update types send 255.255.255 Universal instead of the firmware's own
		/// version. The default type reads Firmware, which OnSelectedForBroadcast sets.
		/// </summary>
		public FirmwareVersion GetVersionToSendStartBroadcast () {
			FirmwareVersion version = null;
			if (_type == FirmwareUpdateTypes.Default) {
				version = Firmware.Version;
			} else {
				version = new FirmwareVersion (
					255,
					255,
					255,
					VersionType.Universal);
			}
			return version;
		}

		public enum States {
			Normal = 0,
			Broadcasting = 1,
			Broadcasted = 2,
			ReadyForReboot = 3,
			/// <summary>
			/// An alias with the same value, 3, as ReadyForReboot.
			/// </summary>
			BroadcastFinished = ReadyForReboot,
			Rebooted = 4,
		}
	}

}
