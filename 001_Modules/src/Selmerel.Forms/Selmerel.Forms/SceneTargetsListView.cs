/*
 * Lists effect targets and deleted targets as checkable cells for choosing which targets a scene
 * program uses. ReloadData rebuilds the cell view models from DataService and pre-checks the ones
 * already stored for the program. Callers read the choice back through SelectedItems and
 * SelectedTargets. Selection lives in each view model's IsSelected flag rather than in the
 * ListView. Each view model holds this list so it can report changes through OnSelectionChanged,
 * which asks the page to recheck its accept button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selmerel.Core;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SceneTargetsListView : ListView
    {
        private readonly ScenePage _page;
        private readonly IProgram _program;

        private IEnumerable<SceneTargetCellViewModel> Items => ItemsSource as IEnumerable<SceneTargetCellViewModel>;
        public IEnumerable<SceneTargetCellViewModel> SelectedItems => Items.Where(t => t.IsSelected);
        public IEnumerable<ITarget> SelectedTargets => SelectedItems.Select(t => t.Target);

        public SceneTargetsListView(ScenePage page, IProgram program)
            : base(ListViewCachingStrategy.RecycleElementAndDataTemplate)
        {
            _page = page;
            _program = program;
            Margin = new Thickness(0, 1, 0, 0);
            BackgroundColor = Colors.Transparent;
            HasUnevenRows = true;
            IsGroupingEnabled = false;
            SeparatorColor = Colors.Black;
            
            SelectionMode = ListViewSelectionMode.None;

            ItemTemplate = new DataTemplate(() => new TargetViewCell
            {
                View = new SceneTargetCell()
            });
        }

        public void ReloadData()
        {
            ItemsSource = null;

            var effects = DataService.Instance.FindTargets(x => x.Type == TargetTypes.Effect);
            var deleted = DataService.Instance.GetDeletedTargets();

            var vms = effects.Concat(deleted).Select(target => new SceneTargetCellViewModel(this, target)).ToList();
            List<Selection> selections;

            // Program Id 0 takes its selection from targets flagged selected with LastProgram
            // above 0, never with a submaster. Any other Id uses that program's stored scene
            // entries: for example, an entry with SetId 12 and HasSubmaster true checks target 12
            // and its brightness box.
            if (_program.Id == 0)
            {
                selections = DataService.Instance
                    .FindTargets(x => x.IsSelected && x.Type == TargetTypes.Effect && x.LastProgram > 0)
                    .Select(x => new Selection { TargetId = x.Id, HasSubmaster = false })
                    .ToList();
            }
            else
            {
                selections = DataService.Instance.GetScenePrograms(_program)
                    .Select(x => new Selection { TargetId = x.SetId, HasSubmaster = x.HasSubmaster })
                    .ToList();
            }

            foreach (var vm in vms)
            {
                // If several selections share a target, the first one wins; selections for targets
                // not in the list are ignored.
                var selection = selections.FirstOrDefault(s => s.TargetId == vm.Target.Id);
                if (selection != null)
                {
                    vm.IsSelected = true;
                    vm.IsBrightnessSelected = selection.HasSubmaster;
                }
            }

            ItemsSource = vms;
        }
        
        public void OnSelectionChanged()
        {
            _page.ValidateAcceptButton();
        }

        private class Selection
        {
            public int TargetId;
            public bool HasSubmaster;
        }
    }
}
