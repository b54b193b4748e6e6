/*
 * A modal popup that edits a copy of the shared target filter. OK checks the new filter against
 * the current selection and writes it back, while Cancel closes and leaves the shared filter as it
 * was.
 */
using System.Linq;

namespace JaldaLin
{
    public class TargetsFilterPopup : SelmerelPopup
    {
        readonly TargetFilterController _controller;

        public TargetsFilterPopup()
        {
            IsModal = true;
            Margin = 0;
            _content.Padding = 0;

            // replicate
            var filter = new TargetFilter();
            // A copy is edited so that Cancel leaves DataService's filter untouched.
            DataService.Instance.TargetFilter.CloneTo(filter);
            _controller = new TargetFilterController(filter);

            AddButton(Localization.Current.general_cancel, CancelClickedHandler);
            AddButton(Localization.Current.general_ok, OkClickedHandler);
            Content = _controller.Layout;
        }

        async void OkClickedHandler(object sender, System.EventArgs e)
        {
            var selectedTargets = DataService.Instance.GetSelectedTargets();
            var filteredTargets = DataService.Instance.GetFilteredAndSortedTargets(_controller.Filter).ToList();
            // Holds the selected targets missing from the new filtered list, meaning those the new
            // filter would hide.
            var selectedFilteredTargets = selectedTargets.Where(x => !filteredTargets.Contains(x)).ToList();
            if (selectedFilteredTargets.Any())
            {
                var result = await SelmerelNavigation.Current.CreateAlert()
                    .SetTitle(string.Empty)
                    .SetMessage("Selected targets cannot be filtered out.")
                    .AddAccept("Deselect")
                    .AddCancel()
                    .DisplayConfirmation();

                // Accepting calls SelectTarget for each hidden target and then applies the filter.
                // Declining returns early, which leaves the popup open and the filter unapplied.
                if (result)
                    foreach (var target in selectedFilteredTargets)
                        DataService.Instance.SelectTarget(target);
                else
                    return;
            }
            // Copies the edited filter back and marks the result DataChanged so the opener can
            // refresh.
            _controller.Filter.CloneTo(DataService.Instance.TargetFilter);
            PopupResult = PopupResult.DataChanged;
            Close();
        }

        void CancelClickedHandler(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}
