/*
 * Holds the bindable state of one target row: its target, its selection, identify and deleted
 * flags, its last program and a brightness text. The values are copied from the ITarget in the
 * constructor, and afterwards TargetsListView pushes changes in through the setters and Update
 * methods when DataService reports updates. User actions coming from TargetCell are handed on to
 * DataService, SetRestorer, LightIdentifyHelper, a popup or TargetNavigation; only
 * OnBrightnessTapped refreshes this object's own Detail afterwards.
 */
using System.Linq;

using Selmerel.Base.Logging;
using Selmerel.UI.Forms.Components;
using Selmerel.UI.Forms.Ext;
using Selmerel.UI.Forms.Popups;
using Selmerel.UI.Forms.Scripts;
using Selmerel.UI.Forms.Utils;
using Selmerel.UI.Forms.Script;
using Xamarin.Forms;

namespace JaldaLin
{
    public class TargetCellViewModel : ViewModelBase
    {
        /// <summary>
        /// The owning list, used only by OnIdentifyAllTapped to reach the other rows.
        /// </summary>
        private TargetsListView _listView;
        private ITarget _target;
        private string _text;
        private string _detail;
        private bool _isSelected;
        private bool _isBrightnessSelected;
        private bool _isIsLastProgramSelected;
        private bool _isIdentifyActive;
        private bool _isDeleted;
        private IProgram _existingLastProgram;

        public ITarget Target
        {
            get => _target;
            // The private setter keeps the target fixed for the life of the row.
            private set => SetProperty(ref _target, value, nameof(Target));
        }

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value, nameof(Text));
        }

        public string Detail
        {
            get => _detail;
            set => SetProperty(ref _detail, value, nameof(Detail));
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value, nameof(IsSelected));
        }

        public bool IsBrightnessSelected
        {
            get => _isBrightnessSelected;
            set => SetProperty(ref _isBrightnessSelected, value, nameof(IsBrightnessSelected));
        }

        public bool IsLastProgramSelected
        {
            get => _isIsLastProgramSelected;
            set => SetProperty(ref _isIsLastProgramSelected, value, nameof(IsLastProgramSelected));
        }

        public bool IsIdentifyActive
        {
            get => _isIdentifyActive;
            set => SetProperty(ref _isIdentifyActive, value, nameof(IsIdentifyActive));
        }

        /// <summary>
        /// A plain auto-property with no change notification; it is set once in the constructor.
        /// </summary>
        public bool IsArranging { get; set; }

        public bool IsDeleted
        {
            get => _isDeleted;
            set => SetProperty(ref _isDeleted, value, nameof(IsDeleted));
        }

        public IProgram ExistingLastProgram
        {
            get => _existingLastProgram;
            set => SetProperty(ref _existingLastProgram, value, nameof(ExistingLastProgram));
        }

        public TargetCellViewModel(TargetsListView listView, ITarget target, bool isArranging)
        {
            _listView = listView;
            Target = target;
            Text = Localization.Localize(target.Name);

            // UpdateLastProgram repeats this lookup when the list reports a LastProgram update for
            // this target.
            ExistingLastProgram = DataService.Instance.GetExistingLastProgram(Target);
            IsLastProgramSelected = false;

            IsArranging = isArranging;
            IsSelected = Target.IsSelected;
            IsIdentifyActive = Target.IsIdentifyActive;
            IsDeleted = Target.IsDeleted;

            // Computed last, once Target is set, because UpdateDetail reads its type and
            // submaster.
            UpdateDetail();
        }

        public void UpdateLastProgram()
        {
            ExistingLastProgram = DataService.Instance.GetExistingLastProgram(Target);
        }

        public void UpdateDetail()
        {
            // Only plain targets show a brightness value; any other type gets an empty detail.
            if (Target.Type != TargetTypes.Target)
            {
                Detail = "";
                return;
            }
            double brightness = Target.Type == TargetTypes.Master ? TargetsObserver.CurrentMaster : Target.Submaster;
            // P0 formats the fraction as a whole percentage after a leading space; for example a
            // submaster of 0.75 gives " 75%", with spacing and sign set by the current culture.
            Detail = string.Format(" {0:P0}", brightness);
        }

        public void OnTargetTappedHandler()
        {
            DataService.Instance.SelectTarget(Target);
        }

        public void OnRestoreTappedHandler()
        {
            SetRestorer.RestoreDeletedTarget(Target);
        }

        public void OnIdentifyTapped()
        {
            // The new value is based on the target's own flag, not on this row's cached
            // IsIdentifyActive; the row's copy changes only through the list's Identify update
            // handling.
            LightIdentifyHelper.SetIdentifyForTarget(this.Target, !Target.IsIdentifyActive);
        }

        public async void OnBrightnessTapped()
        {
            TargetBrightnessPopup popup = new TargetBrightnessPopup(Target);
            // Awaiting the popup means Detail is recomputed with whatever brightness was left when
            // it closed.
            await SelmerelNavigation.Current.ShowPopup(popup);
            UpdateDetail();
        }

        public void OnIdentifyAllTapped()
        {
            ObservableListCollection<TargetCellViewModel> observableListCollection = _listView.ItemsSource as ObservableListCollection<TargetCellViewModel>;
            // ItemsSource is null while the list is reloading, so nothing happens then.
            if (observableListCollection == null) return;
            // Every plain target row, this one included, gets the inverse of this row's cached
            // identify state.
            LightIdentifyHelper.SetIdentifyForTargets(observableListCollection
                .Where(vm => vm.Target.Type == TargetTypes.Target)
                .Select(vm => vm.Target), !IsIdentifyActive);
        }

        /// <summary>
        /// Icons are shown only for plain targets that are not deleted.
        /// </summary>
        public bool IsIconsVisible =>
            Target.Type == TargetTypes.Target && !IsDeleted;
        public void EditProgram()
        {
            TargetNavigation.EditLastProgram(Target);
        }

    }
}
