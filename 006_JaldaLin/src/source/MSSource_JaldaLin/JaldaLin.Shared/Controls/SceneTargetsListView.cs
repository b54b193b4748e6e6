/*
 * Lists every set target for a scene and, after each data reload, marks those that belong to the
 * program. A new program (Id 0) preselects sets already marked selected that have a last program
 * above 0, with no submaster. An existing program takes its sets and submaster flags from its
 * stored scene programs.
 */
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
	public class SceneTargetsListView : TargetsListView
	{
		private readonly IProgram _program;

		public SceneTargetsListView(IProgram program) : base(true)
		{
			_program = program;
		}

		protected override Xamarin.Forms.View GetCellView()
		{
			return new SceneTargetCell();
		}

		protected override IEnumerable<ITarget> GetTargets()
		{
			return DataService.Instance.FindTargets(x => x.Type == TargetTypes.TGT_SET);
		}

		protected override void OnDataReloaded()
		{
			base.OnDataReloaded();

			if (_program.Id == 0)
			{
				var selections = DataService.Instance.FindTargets(x => x.IsSelected && x.Type == TargetTypes.TGT_SET && x.LastProgram > 0).Select(x => new Selection { TargetId = x.Id, HasSubmaster = false });
				SetSelection(selections);
			}
			else
			{
				var programTargets = DataService.Instance.GetScenePrograms(_program);
				var selections = programTargets.Select(x => new Selection { TargetId = x.SetId, HasSubmaster = x.HasSubmaster });
				SetSelection(selections);
			}
		}

		private void SetSelection(IEnumerable<Selection> selections)
		{
			foreach (var vm in _listSource)
			{
				// Items with no matching selection are left as they are rather than cleared. If an
				// id appears twice, the first match wins.
				var item = selections.FirstOrDefault(s => s.TargetId == vm.Target.Id);
				if (item != null)
				{
					vm.IsSelected = true;
					vm.IsBrightnessSelected = item.HasSubmaster;
				}
			}
		}

		private class Selection
		{
			public int TargetId;
			public bool HasSubmaster;
		}
	}
}
