/*
 * Holds the choices gathered across wizard steps: the update type, the product info and the
 * firmware version to install.
 */
namespace JaldaLin
{
	public class UpdateWizardData
	{
		public UpdateType Type { get; set; }
		public ProductInfo Info { get; set;  }
		public FirmwareVersion VersionToInstall { get; set; }
	}
}
