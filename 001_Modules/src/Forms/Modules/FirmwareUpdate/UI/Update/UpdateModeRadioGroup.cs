using System;

namespace JaldaLin
{
    /// <summary>
    /// The update mode buttons of UpdatePage: a click only reports the mode (ButtonClicked); the page asks, stores
    /// the mode and then sets Value.
    /// </summary>
    public class UpdateModeRadioGroup : RadioGroup<FirmwareUpdateMode, IRadioButton>
    {
        public event Action<FirmwareUpdateMode> ButtonClicked;

        protected override void OnButtonClicked(FirmwareUpdateMode value)
        {
            ButtonClicked?.Invoke(value);
        }
    }
}
