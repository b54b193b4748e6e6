/*
 * Builds a page of three collapsible sections whose tiles each wrap a preconfigured program:
 * starter programs, a scene, and special functions. Each section's content comes from a factory
 * method passed to a DataTemplate. Picking a program or function tile marks its program as a tile,
 * hands it to DataService and pops this page. Picking the scene tile opens a ScenePage for further
 * editing instead.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class AddProgramPage : SelmerelPage
    {
        public AddProgramPage() : base(true)
        {
            Title = Localization.Current.programs_add_program;

            // The program and scene sections open expanded when shown, while the function section
            // starts collapsed.
            var programsAccordion = new AccordionView(Localization.Current.programs_add_program, true)
            {
                ExpandOnShow = true,
                ContentTemplate = new DataTemplate(CreateProgramAccordionTemplate)
            };

            var scenesAccordion = new AccordionView(Localization.Current.scenes_add_scene, true)
            {
                ExpandOnShow = true,
                ContentTemplate = new DataTemplate(CreateSceneAccordionTemplate)
            };

            var functionsAccordion = new AccordionView(Localization.Current.programs_add_function, true)
            {
                ExpandOnShow = false,
                ContentTemplate = new DataTemplate(CreateFunctionAccordionTemplate)
            };

            var panel = new StackLayout
            {
                Padding = new Thickness(20, 10),
                Children = {programsAccordion, scenesAccordion, functionsAccordion}
            };

            Content = panel;
        }

        private object CreateProgramAccordionTemplate()
        {
            var panel = new StackLayout {Padding = new Thickness(0, App.Sizes.Spacing)};

            // This preset starts from SetDefaultValues and then forces the Static function type,
            // so it begins from a known baseline rather than the current device state.
            var pr1 = ProgramFactory.CreateProgram();
            pr1.SetDefaultValues();
            pr1.FunctionType = ProgramFunction.Static;
            pr1.Name = Localization.Current.programs_new_program;
            var tile1 = new AddProgramButton(pr1)
            {
                Title = Localization.Current.programs_static_red_program,
                Description = Localization.Current.programs_add_new_description,
                ProgramSelected = AddNewProgramTileHandler
            };
            panel.Children.Add(tile1);

            var pr2 = ProgramFactory.CreateProgram();
            // Copies the service's cached program into a fresh instance, so editing or saving the
            // new program never alters the cached object itself.
            ProgramFactory.CloneTo(App.Current.Service.CachedProgram, pr2, false);
            // The clone gets its own Guid so it is stored as a distinct program rather than
            // sharing the cached program's identity.
            pr2.UniqueId = Guid.NewGuid();
            pr2.Name = Localization.Current.programs_new_program;
            var tile2 = new AddProgramButton(pr2)
            {
                Title = Localization.Current.programs_add_captured,
                Description = Localization.Current.programs_add_captured_description,
                ProgramSelected = AddNewProgramTileHandler
            };
            panel.Children.Add(tile2);

            return panel;
        }

        private object CreateSceneAccordionTemplate()
        {
            var panel = new StackLayout {Padding = new Thickness(0, App.Sizes.Spacing)};

            // A scene needs at least one Local target; when none exists, the section shows only an
            // explanatory label and offers no scene tile.
            var targets = DataService.Instance.FindTargets(x => x.Type == TargetTypes.Local);
            if (!targets.Any())
            {
                var notPossibleLabel = new SelmerelLabel
                {
                    TextColor = Color.Silver,
                    MaxLines = 10,
                    Text = Localization.Current.scenes_page_create_not_possible
                };
                panel.Children.Add(notPossibleLabel);
                return panel;
            }

            // Unlike the static preset, the scene program skips SetDefaultValues and only gets its
            // function type and default scene name before ScenePage takes over.
            var scenePr = ProgramFactory.CreateProgram();
            scenePr.FunctionType = ProgramFunction.Scene;
            scenePr.Name = Localization.Current.scenes_new_scene_name;
            var tile = new AddProgramButton(scenePr)
            {
                Title = Localization.Current.scenes,
                ProgramSelected = AddNewSceneTileHandler
            };
            panel.Children.Add(tile);

            return panel;
        }

        private object CreateFunctionAccordionTemplate()
        {
            var panel = new StackLayout {Padding = new Thickness(0, App.Sizes.Spacing)};

            // The function presets get no Name here, unlike the program and scene presets.
            var pr0 = ProgramFactory.CreateProgram();
            pr0.FunctionType = ProgramFunction.PickupOnSync;
            var tile0 = new AddProgramButton(pr0)
            {
                Title = Localization.Current.programs_tap_sync,
                Description = Localization.Current.programs_tap_sync_description,
                ProgramSelected = AddNewProgramTileHandler
            };
            panel.Children.Add(tile0);

            var pr1 = ProgramFactory.CreateProgram();
            pr1.FunctionType = ProgramFunction.Blackout;
            var tile2 = new AddProgramButton(pr1)
            {
                Title = Localization.Current.programs_blackout,
                Description = Localization.Current.programs_blackout_description,
                ProgramSelected = AddNewProgramTileHandler
            };
            panel.Children.Add(tile2);

            var pr3 = ProgramFactory.CreateProgram();
            pr3.FunctionType = ProgramFunction.Strobe;
            // The strobe preset fixes its strobe value and its selective mask up front, so the
            // saved tile starts with these exact settings.
            pr3.Strobe = 220;
            pr3.SelectiveMask = 2147450751;
            var tile3 = new AddProgramButton(pr3)
            {
                Title = Localization.Current.programs_strobe_flash,
                Description = Localization.Current.programs_strobe_flash_description,
                ProgramSelected = AddNewProgramTileHandler
            };
            panel.Children.Add(tile3);

            return panel;
        }

        /// <summary>
        /// Scene tiles are not saved here; ScenePage receives the unsaved program and stays on top
        /// of this page.
        /// </summary>
        private void AddNewSceneTileHandler(IProgram program)
        {
            SelmerelNavigation.PushAsync(new ScenePage(program));
        }

        /// <summary>
        /// Sets IsTile before SetNewProgram so the program is stored as a tile, then leaves this
        /// page without awaiting the pop.
        /// </summary>
        private void AddNewProgramTileHandler(IProgram program)
        {
            program.IsTile = true;
            DataService.Instance.SetNewProgram(program, null);
            SelmerelNavigation.PopAsync();
        }
    }
}
