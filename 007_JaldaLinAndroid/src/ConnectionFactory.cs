/*
 * Turns a set of scan flags into the matching list of bridge scanners, and a controller type into
 * a controller. Each flag that is set adds at most one scanner, so one call can return several
 * scanners that run side by side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace JaldaLin
{
	public class ConnectionFactory : IConnectionFactory
	{
		public IEnumerable<IBridgeScanner> CreateBridgeScanners(BridgeScanFlags flags)
		{
			var scanners = new List<IBridgeScanner>();

			if (flags.HasFlag(BridgeScanFlags.Simulation))
			{
				scanners.Add(new BridgeScannerSimulation(flags));
			}
			
			// EssentialBleOnly adds its own scanner. The else-if chain below still adds at most
			// one more, so EssentialBleOnly|EssentialBleAll yields two Bluetooth scanners: one
			// with EssentialBleOnly and one with EssentialBleOnly|EssentialBleAll.
			if (flags.HasFlag(BridgeScanFlags.EssentialBleOnly))
			{
				scanners.Add(new BridgeScannerBluetooth_android(BridgeScanFlags.EssentialBleOnly));
			}

			// Only the first matching BLE variant is used, in the order Invisibles, All,
			// AllStandard.
			if (flags.HasFlag(BridgeScanFlags.EssentialBleInvisibles))
			{
				scanners.Add(new BridgeScannerBluetooth_android(BridgeScanFlags.EssentialBleInvisibles | BridgeScanFlags.EssentialBleOnly));
			}
			else if (flags.HasFlag(BridgeScanFlags.EssentialBleAll))
			{
				scanners.Add(new BridgeScannerBluetooth_android(BridgeScanFlags.EssentialBleOnly | BridgeScanFlags.EssentialBleAll));
			}
			else if (flags.HasFlag(BridgeScanFlags.EssentialBleAllStandard))
			{
				scanners.Add(new BridgeScannerBluetooth_android(BridgeScanFlags.EssentialBleAllStandard));
			}
			
			if (flags.HasFlag(BridgeScanFlags.ArtNet))
			{
				scanners.Add(new BridgeScannerArtNet());
			}

			if (flags.HasFlag(BridgeScanFlags.WifiAccessPoint))
			{
				scanners.Add(new BridgeScannerWifiAccessPoint_android());
			}

			// Flags that select nothing throw instead of returning an empty list.
			if (!scanners.Any())
			{
				throw new Exception($"Unknown scanner flags:{flags}");
			}

			return scanners;
		}

		public IController CreateController(ControllerType type)
		{
			switch (type)
			{
                case ControllerType.Physical:
                    return new ControllerClassicDroid();

				case ControllerType.Bridge:
                    return new BleController(BleContext.CreateForBridge());

				case ControllerType.Ownership:
					return new BleController(BleContext.CreateForPassOnControl());
					
				// Unhandled controller types give null, not an exception.
				default:
					return null;
			}
		}

	}
}
