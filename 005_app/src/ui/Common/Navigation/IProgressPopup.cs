namespace JaldaLin
{
    /// <summary>
    /// A progress popup: closing it cancels the work it shows.
    /// </summary>
    public interface IProgressPopup
    {
        void Cancel();
    }
}
