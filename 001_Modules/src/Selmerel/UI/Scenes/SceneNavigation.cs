/*
 * Ends scene editing. If a scene is being edited, the programs tab reloads it, the edited scene is
 * cleared and the core banner is updated; otherwise nothing happens.
 */
namespace JaldaLin
{
    public static class SceneNavigation
    {
        public static void CancelSceneEditing()
        {
            if (DataService.Instance.EditedScene == null)
            {
                return;
            }

            SelmerelNavigation.Current.FindFirst<ProgramsTab>()?.RefreshProgram(DataService.Instance.EditedScene);
                
            DataService.Instance.EditedScene = null;
                
            CoreBanner.Update();
        }
    }
}
