namespace JaldaLin
{
    // The view model of one light in a list of lights: the light, whether it is selected, and a counter that
    // tells the cell to show the light again.
    public class LightCellViewModelBase : ViewModelBase
    {
        int _transactionId;

        public ILight Light { get; }

        public virtual bool IsSelected { get; set; }

        public int TransactionId
        {
            get => _transactionId;
            set => SetProperty(ref _transactionId, value);
        }

        protected LightCellViewModelBase(ILight light)
        {
            Light = light;
        }

        public void Update()
        {
            TransactionId += 1;
        }
    }
}
