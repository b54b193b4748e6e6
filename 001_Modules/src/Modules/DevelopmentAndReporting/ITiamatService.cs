namespace JaldaLin
{
    public interface ITiamatService
    {
        void OnAppStart();

        void OnAppResume();

        void SessionStart();

        void SessionSend();
    }
}
