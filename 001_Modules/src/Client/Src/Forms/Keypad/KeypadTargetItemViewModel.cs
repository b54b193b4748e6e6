/*
 * Wraps a KeypadTarget for a list row. Selection, identify state and localized text can change and
 * are set through SetProperty, while type, set size, product ID and the target itself are fixed at
 * construction.
 */
using JaldaLin.Keypad;

namespace JaldaLin
{
    public class KeypadTargetItemViewModel : ViewModelBase
    {
        private bool _isSelected;
        private bool _isIdentifyActive;
        private string _text;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
        
        public bool IsIdentifyActive
        {
            get => _isIdentifyActive;
            set => SetProperty(ref _isIdentifyActive, value);
        }

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public TargetTypes Type { get; }
        public int SetSize { get; }
        public int ProdId { get; }
        public KeypadTarget Target { get; }

        public KeypadTargetItemViewModel(KeypadTarget target)
        {
            Type = (TargetTypes) target.Type;
            SetSize = target.SetSize;
            // Identify state is copied from the target once; later toggles change only this view
            // model, not the KeypadTarget.
            IsIdentifyActive = target.IsIdentifyActive;
            Text = Localization.Localize(target.Name);
            ProdId=target.ProdId;
            Target = target;
        }
    }
}
