/*
 * Base class for tabs that supply their own toolbar buttons, show themselves at full opacity on
 * appearing, and can reach their enclosing core page.
 */
using System.Collections.Generic;

namespace JaldaLin
{
    public abstract class CoreTab : SelmerelTab
    {
        public abstract IEnumerable<SelmerelImageButton> GetToolbarButtons();

        public override void OnAppearing()
        {
            Opacity = 0;
            IsVisible = true;
            Opacity = 1;
        }

        protected SelmerelCorePage CorePage
        {
            get
            {
                return UIUtils.GetSuperParent<SelmerelCorePage>(this);
            }
        }
    }
}
