/*
 * Holds the state of one target row: whether it is selected, whether its brightness is linked and
 * whether its last program is linked, with commands that the cell triggers. Selecting the row sets
 * the last-program flag. Outside scene editing the flag comes from the cached last program being a
 * tile; during editing DataService is queried again. Deselecting clears the flag. A target tap
 * toggles selection and then notifies the owning list.
 */
using System;
using System.Windows.Input;

namespace JaldaLin
{
    public class SceneTargetCellViewModel : ViewModelBase
    {
        private readonly SceneTargetsListView _list;

        public ITarget Target { get; }

        public string Text { get; }

        private string _detail;
        public string Detail
        {
            get => _detail;
            set => SetProperty(ref _detail, value);
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The property is set first, then the dependent flag, which is recomputed on every
                // assignment even if the value did not change.
                SetProperty(ref _isSelected, value);

                if (value)
                {
                    if (DataService.Instance.EditedScene == null)
                    {
                        IsLastProgramSelected = IsLastProgramSelectable;
                    }
                    else
                    {
                        // During editing the last program is looked up again instead of using the
                        // ExistingLastProgram cached in the constructor.
                        var last = DataService.Instance.GetExistingLastProgram(Target);
                        IsLastProgramSelected = last != null && last.IsTile;
                    }
                }
                else
                {
                    IsLastProgramSelected = false;
                }
            }
        }

        private bool _isBrightnessSelected;
        public bool IsBrightnessSelected
        {
            get => _isBrightnessSelected;
            set => SetProperty(ref _isBrightnessSelected, value);
        }

        private bool _isIsLastProgramSelected;
        public bool IsLastProgramSelected
        {
            get => _isIsLastProgramSelected;
            set => SetProperty(ref _isIsLastProgramSelected, value);
        }

        public readonly ICommand TargetTappedCommand;

        public readonly ICommand BrightnessTappedCommand;
        
        public readonly ICommand ProgramTappedCommand;

        public IProgram ExistingLastProgram { get; }

        /// <summary>
        /// True only when the target has an existing last program that is a tile; this gates both
        /// automatic and manual last-program linking.
        /// </summary>
        private bool IsLastProgramSelectable => ExistingLastProgram != null && ExistingLastProgram.IsTile;

        public SceneTargetCellViewModel(SceneTargetsListView list, ITarget target)
        {
            _list = list;
            
            Target = target;
            Text = Localization.Localize(target.Name);
            ExistingLastProgram = DataService.Instance.GetExistingLastProgram(Target);
            IsLastProgramSelected = false;
            UpdateDetail();
            TargetTappedCommand = new Xamarin.Forms.Command(TargetTappedHandler);
            BrightnessTappedCommand = new Xamarin.Forms.Command(BrightnessTappedHandler);
            ProgramTappedCommand = new Xamarin.Forms.Command(ProgramTappedHandler);
        }

        private void UpdateDetail()
        {
            // Targets whose type is not Titled get an empty detail.
            if (Target.Type != TargetTypes.Titled)
            {
                Detail = "";
            }
            else
            {
                var brightness = Target.Type == TargetTypes.Normal ? TargetsObserver.CurrentMaster : Target.Submaster;

                // P0 formats the fraction as a percentage without decimals; the leading space
                // separates it from "Master" in the cell label.
                Detail = $" {brightness:P0}";
            }

            // Appends " (linked)" when brightness is linked at the time UpdateDetail runs.
            Detail = IsBrightnessSelected ? Detail + " (linked)" : Detail;
        }

        private void ProgramTappedHandler()
        {
            // The last-program link can be toggled only on a selected row whose existing last
            // program is a tile; other taps do nothing.
            if (IsLastProgramSelectable && IsSelected)
            {
                IsLastProgramSelected = !IsLastProgramSelected;
            }
        }
        
        private void BrightnessTappedHandler()
        {
            IsBrightnessSelected = !IsBrightnessSelected;
        }
        
        private void TargetTappedHandler()
        {
            IsSelected = !IsSelected;

            // Called after the flag has changed, so the list sees the new selection.
            _list.OnSelectionChanged();
        }
    }
}
