namespace JaldaLin
{
    /// <summary>An activity that passes every touch of the screen to one handler (hints).</summary>
    public interface IGlobalTouchSource
    {
        void SetGlobalTouchHandler(IGlobalTouchHandler handler);
    }
}
