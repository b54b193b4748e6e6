/*
 * Icons that a layer can show, where None means no icon.
 */
namespace JaldaLin
{
    public enum LayerIcon
    {
        None,
        Fire,
        Paparazzi
    }
}
