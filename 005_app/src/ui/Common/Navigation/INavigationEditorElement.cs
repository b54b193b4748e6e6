namespace JaldaLin
{
    /// <summary>
    /// A view told by SelmerelNavigationMessageBroker that the program in the editor changed.
    /// </summary>
    public interface INavigationEditorElement
    {
        void OnProgramForEditorChanged();
    }
}
