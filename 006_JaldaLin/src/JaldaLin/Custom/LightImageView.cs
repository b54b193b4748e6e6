/*
 * Product image whose product key, connection state and selection state are copied from a light on
 * each Update call.
 */
namespace JaldaLin
{
    public class LightImageView : ProductImageView
    {
        public LightImageView(bool inputTransparent)
            :base(inputTransparent)
        {
        }

        public void Update(ILight light)
        {
            ProdKey = new ProductKey(light.ProdId, light.HwRev);
            IsConnected = light.BluetoothPowered;
            IsSelected = light.IsSelected;
            
        }
    }
}
