using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// The row of a target list (targets tab list, scene targets): a ViewCell that holds the target's cell view.
    /// </summary>
    public class TargetViewCell : ViewCell
    {
    }
}
