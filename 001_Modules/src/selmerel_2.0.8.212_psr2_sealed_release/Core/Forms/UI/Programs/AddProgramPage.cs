/*
 * Builds the add-program page as three collapsible sections: programs, scenes and functions. Each
 * section holds buttons, and each button carries a freshly created program entity that is
 * preconfigured for one kind of tile. Picking a scene button opens the scene editor for that
 * program. Picking any other button marks its program as a tile, stores it in DataService as the
 * pending new program and pops back to the grid, which picks it up from there.
 */
#region

using System;
using System.Linq;
using Selmerel;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.UI.Views;

#endregion


namespace JaldaLin
{
    public class AddProgramPage : SelmerelPage
    {
        public AddProgramPage()
        {
            Title = Localization.Current.programs_add_program;

            // The program and scene sections start expanded, and the function section starts
            // collapsed.
            var programAccordionView = new AccordionView(Localization.Current.programs_add_program, true)
            {
                IsExpanded = true,
                Content = CreateProgramAccordionTemplate(),
            };
            var sceneAccordionView = new AccordionView(Localization.Current.scenes_add_scene, true)
            {
                IsExpanded = true,
                Content = CreateSceneAccordionTemplate(),
            };
            var functionAccordionView = new AccordionView(Localization.Current.programs_add_function, true)
            {
                IsExpanded = false,
                Content = CreateFunctionAccordionTemplate(),
            };

            var layout = new StackLayout
            {
                Padding = new Thickness(SelmerelSizes.Spacing, 10),
                Children = { programAccordionView, sceneAccordionView, functionAccordionView },
            };
            SetScrollContent(layout);
        }

        private StackLayout CreateProgramAccordionTemplate()
        {
            var layout = new StackLayout { Padding = new Thickness(0, SelmerelSizes.Spacing) };

            // SetDefaultValues is called only on this blank program. The other entities on this
            // page keep whatever Create gives them, apart from the fields set explicitly.
            var newProgram = ProgramEntity.Create();
            newProgram.SetDefaultValues();
            newProgram.FunctionType = ProgramFunction.PGM;
            newProgram.Name = Localization.Current.programs_new_program;
            var newProgramItem = new AddProgramButton(newProgram)
            {
                Title = Localization.Current.programs_static_red_program,
                Description = Localization.Current.programs_add_new_description,
                ProgramSelected = AddNewProgramTileHandler,
            };
            layout.Children.Add(newProgramItem);

            var clearedProgram = ProgramEntity.Create();
            // Copies the cached program into a fresh entity. The new Guid on the next line gives
            // the copy its own identity, separate from the source.
            DataService.CloneProgramTo(CoreService.Current.GetCachedProgram(), clearedProgram);
            clearedProgram.UniqueId = Guid.NewGuid();
            clearedProgram.Name = Localization.Current.programs_new_program;
            var capturedProgramItem = new AddProgramButton(clearedProgram)
            {
                Title = Localization.Current.programs_add_captured,
                Description = Localization.Current.programs_add_captured_description,
                ProgramSelected = AddNewProgramTileHandler,
            };
            layout.Children.Add(capturedProgramItem);

            return layout;
        }

        private StackLayout CreateSceneAccordionTemplate()
        {
            var layout = new StackLayout { Padding = new Thickness(0, SelmerelSizes.Spacing) };

            // Scenes need at least one LFX target. Without one, the section shows only an
            // explanatory label and offers no button.
            if (!DataService.Instance.FindTargets(x => x.Type == TargetTypes.LFX).Any())
            {
                var label = new SelmerelLabel
                {
                    MaxLines = 10,
                    Text = Localization.Current.scenes_page_create_not_possible,
                };
                layout.Children.Add(label);
                return layout;
            }

            var newScene = ProgramEntity.Create();
            newScene.FunctionType = ProgramFunction.SCENE;
            newScene.Name = Localization.Current.scenes_new_scene_name;
            var newSceneItem = new AddProgramButton(newScene)
            {
                Title = "Scene",
                ProgramSelected = AddNewSceneTileHandler
            };
            layout.Children.Add(newSceneItem);

            return layout;
        }

        private StackLayout CreateFunctionAccordionTemplate()
        {
            var layout = new StackLayout { Padding = new Thickness(0, SelmerelSizes.Spacing) };

            var tapProgram = ProgramEntity.Create();
            tapProgram.FunctionType = ProgramFunction.TAP;
            var tapSyncItem = new AddProgramButton(tapProgram)
            {
                Title = Localization.Current.programs_tap_sync,
                Description = Localization.Current.programs_tap_sync_description,
                ProgramSelected = AddNewProgramTileHandler
            };
            layout.Children.Add(tapSyncItem);

            var blackoutProgram = ProgramEntity.Create();
            blackoutProgram.FunctionType = ProgramFunction.BLO;
            var blackoutItem = new AddProgramButton(blackoutProgram)
            {
                Title = Localization.Current.programs_blackout,
                Description = Localization.Current.programs_blackout_description,
                ProgramSelected = AddNewProgramTileHandler
            };
            layout.Children.Add(blackoutItem);

            var strobeProgram = ProgramEntity.Create();
            strobeProgram.FunctionType = ProgramFunction.STROBE;
            // Strobe tiles start with these preset strobe and mask values. The carousel's pan
            // handling later adjusts the strobe rate relative to the stored value.
            strobeProgram.Strobe = 220;
            strobeProgram.SelectiveMask = 0x7FFF7F7F;
            var strobeItem = new AddProgramButton(strobeProgram)
            {
                Title = Localization.Current.programs_strobe_flash,
                Description = Localization.Current.programs_strobe_flash_description,
                ProgramSelected = AddNewProgramTileHandler
            };
            layout.Children.Add(strobeItem);

            return layout;
        }

        /// <summary>
        /// Scenes are not registered as pending new programs here. The scene editor is pushed on
        /// top, and this page stays on the stack underneath it.
        /// </summary>
        private void AddNewSceneTileHandler(IProgram program)
        {
            var page = new ScenePage(program);
            SelmerelNavigation.Current.PushAsync(page);
        }

        /// <summary>
        /// SetNewProgram parks the program in DataService. The grid takes it with TakeNewProgram in
        /// GetItems while WaitNewItemsPosition is set, and ProgramsTab.AddHandler sets that flag
        /// before pushing this page.
        /// </summary>
        private void AddNewProgramTileHandler(IProgram program)
        {
            program.IsTile = true;
            DataService.Instance.SetNewProgram(program);
            SelmerelNavigation.Current.PopAsync();
        }
    }
}
