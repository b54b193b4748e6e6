using System;

namespace JaldaLin
{
    /// <summary>
    /// Asks for a target's brightness in percent and sets it as the target's submaster (the master for the master target).
    /// </summary>
    public class TargetBrightnessPopup : BaseEntryPopup
    {
        private const String TAG = "TargetBrightnessPopup";

        private readonly ITarget _target;
        private readonly SelmerelIntegerEntry _entry;

        public TargetBrightnessPopup(ITarget target) : base(true)
        {
            _target = target;
            Description = Localization.Localize(target.Name);
            var percent = (int)Math.Round(MasterBrightnessHelper.GetMasterOrSubmaster(target.Type == TargetTypes.Master ? null : target) * 100);
            _entry = AddEntry(new SelmerelIntegerEntry(0, 100, 0, percent));
            AddLabel("%");
        }

        protected override void OnConfirm()
        {
            var brightness = _entry.Value.Value / 100f;
            Logger.Info(TAG, $"target:{_target.Name}, brightness:{brightness}");
            if (_target.Type == TargetTypes.Master)
            {
                MasterBrightnessHelper.SetMaster(brightness, false);
            }
            else
            {
                MasterBrightnessHelper.SetMasterOrSubMaster(_target, brightness);
            }

            base.OnConfirm();
        }
    }
}
