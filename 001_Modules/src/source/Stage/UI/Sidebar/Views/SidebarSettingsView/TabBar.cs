namespace JaldaLin
{
    // The core page's tabs by index, as the sidebar opens them (the first tab is where the quick-start hints begin).
    public enum TabBar
    {
        Menu
    }
}
