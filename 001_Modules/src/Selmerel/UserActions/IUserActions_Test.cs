namespace JaldaLin
{
    public interface IUserActions_Test
    {
        object Tree();
        object List();
        void Start(string lang, bool smallTiles, bool namePages, float scaleFactor);
        object Info();
        void Tap(string id, int index = 0);
        void ScrollToPosition(string scrollId, int percentX = 0, int percentY = 100);
        void Back();
        void DismissAlert(int index);
    }
}
