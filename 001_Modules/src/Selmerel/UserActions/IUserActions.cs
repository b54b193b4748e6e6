namespace JaldaLin
{
    /// <summary>A set of actions that callers outside the screen (the remote API, tests) run in the app.</summary>
    public interface IUserActions
    {
    }
}
