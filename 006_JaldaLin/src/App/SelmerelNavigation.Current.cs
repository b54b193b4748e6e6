namespace JaldaLin
{
    public static partial class SelmerelNavigation
    {
        public static ISelmerelNavigation Current => SelmerelContainer.Current.Resolve<ISelmerelNavigation>();
    }
}
