/*
 * Holds the values one sidebar entry shows for a target. Only Target is set when it is built, and
 * the other properties keep their defaults until Refresh fills them. Refresh copies the target's
 * selection, localizes its name, and looks up its last existing program, taking the used flag from
 * the caller.
 */
namespace JaldaLin
{
    public class MapSideBarItemViewModel : ViewModelBase
    {
        #region Fields
        private bool _isUsed;
        private bool _isSelected;
        private string _title;
        private IProgram _program;
        private ITarget _target;
        #endregion

        #region Properties
        public bool IsUsed
        {
            get => _isUsed;
            set => SetProperty(ref _isUsed, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public IProgram Program
        {
            get => _program;
            set => SetProperty(ref _program, value);
        }

        public ITarget Target
        {
            get => _target;
            set => SetProperty(ref _target, value);
        }
        #endregion
        #region Constructors
        public MapSideBarItemViewModel(ITarget target)
        {
            Target = target;
        }
        #endregion
        #region Methods
        public void Refresh(bool isUsed)
        {
            IsUsed = isUsed;
            // IsSelected is copied from the target when Refresh runs and does not follow later
            // changes until Refresh runs again.
            IsSelected = Target.IsSelected;
            Title = Localization.Localize(Target.Name);
            Program = DataService.Instance.GetExistingLastProgram(Target);
        }
        #endregion
    }
}
