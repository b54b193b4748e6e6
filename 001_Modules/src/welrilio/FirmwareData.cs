/*
 * An immutable holder for a firmware version, Wi-Fi and node status values, and an API key, each
 * set once through the constructor.
 */
using Selmerel.PartsDetector;

namespace JaldaLin
{
	public class InitResult
	{
		public FirmwareVersion Version { get; }

		public wifi_status_for_app_t WifiStatus { get; }

		public node_status_for_app_t NodeStatus { get; }

		public string ApiKey { get; }

		public InitResult(FirmwareVersion version, wifi_status_for_app_t wifiStatus, node_status_for_app_t nodeStatus, string apiKey)
		{
			Version = version;
			WifiStatus = wifiStatus;
			NodeStatus = nodeStatus;
			ApiKey = apiKey;
		}
	}
}
