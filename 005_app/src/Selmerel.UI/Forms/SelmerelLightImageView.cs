/*
 * Product image for a light. Update copies the product key from ProdId and HwRev, plus Bluetooth
 * power, selection and ESP32 capability, into the base view.
 */
using Selmerel.UI;

namespace JaldaLin
{
    public class LightImageView : ProductImageView
    {
        public LightImageView(bool inputTransparent)
            : base(inputTransparent)
        {
            AutomationId = "light_item_image";
        }

        public void Update(ILight light)
        {
            ProdKey = new ProductKey(light.ProdId, light.HwRev);
            IsConnected = light.BluetoothPowered;
            IsSelected = light.IsSelected;
            CanBluetooth = ProductId.IsEsp32(ProdKey);
        }
    }
}
