/*
 * Tab base whose AutoRefresh does nothing unless a subclass overrides it.
 */
namespace JaldaLin
{
    public class CrmxMainTab : SelmerelTab
    {
        public virtual void AutoRefresh() { }


    }
}
