/*
 * A paged grid view of targets: arrange mode, selection and removal of selected targets, identify
 * toggling for one or all targets, adding and removing pages, and data reloads, with hooks for
 * appearing and disappearing.
 */
using System.Collections.Generic;

namespace JaldaLin
{
	public interface ITargetsView
	{
		bool ArrangeMode { get; }
		bool WaitNewItemsPosition { get; set; }

		void OnAppeared();
		void OnDisappearing();

		void StartArrangeMode();
		void EndArrangeMode();

		void ReloadData();

		IEnumerable<ITarget> Targets { get; }
		IEnumerable<ITarget> SelectedTargets { get; }
		void RemoveSelectedTargets();

		void SelectionChanged(TargetCellViewModel viewModel);

		void ToggleIdentify(TargetCellViewModel viewModel);
		void IdentifyAll(bool enabled);

		void AddEmptyPage(bool next);

		GridConfiguration GridConfiguration { get; }

		void RemoveCurrentPage();
	}
}
