/*
 * Holds the RF link state, the DMX address and the CRMX status together.
 */
using Newtonsoft.Json;

namespace JaldaLin
{
	public class CoreServiceStatus
	{
		public CoreServiceRfLink Link { get; set; }

		public int DMXAddress { get; set; }

		public CoreCrmxStatus Crmx { get; set; }
	}
}
