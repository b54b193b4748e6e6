namespace JaldaLin
{
    public static class TalkbackStatus
    {
        public static bool IsEnabled
        {
            get { return SelmerelPref.talkbackplus; }
        }
    }
}
