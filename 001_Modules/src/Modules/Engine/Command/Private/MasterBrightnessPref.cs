using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    /// <summary>
    /// The stored side of master and submaster brightness: targets' brightness, blackout and flashing, the master in
    /// SelmerelPref and the TargetsObserver. MasterBrightnessCommander sends what this returns.
    /// </summary>
    public static class MasterBrightnessPref
    {
        private const string TAG = "MasterBrightnessPref";

        public static IEnumerable<ITarget> ToggleBlackout()
        {
            var targets = DataService.Instance.GetSelectedTargetsForBrightness().ToList();
            if (!targets.Any())
            {
                return null;
            }

            var withBlackout = targets.Count(t => t.Blackout);
            var blackoutOn = !(withBlackout * 2 < targets.Count);
            foreach (var target in targets)
            {
                target.Blackout = !blackoutOn;
            }

            DataService.Instance.UpdateTargets(targets);
            DataService.Instance.RefreshTargetObserver();
            return targets;
        }

        public static IEnumerable<ITarget> SetMaster(float brightness, bool flashing)
        {
            Logger.Info(TAG, $"brightness:{brightness}, flashing:{flashing}");
            var onlySetTargets = DataService.Instance.IsOnlySetTargetsSelected();
            var targets = (onlySetTargets
                ? DataService.Instance.GetSetTargets()
                : DataService.Instance.GetSelectedTargetsForBrightness2()).ToList();

            foreach (var target in targets)
            {
                target.FlashingMaster = flashing;
            }

            if (brightness >= 0)
            {
                foreach (var target in targets)
                {
                    target.Blackout = false;
                    target.Brightness = onlySetTargets
                        ? BrightnessConvert.MultiplyByDouble(brightness, target.Submaster)
                        : brightness;
                }

                DataService.Instance.UpdateTargets(targets);

                if (onlySetTargets)
                {
                    SelmerelPref.sp_master_brightness = brightness;
                }
                DataService.Instance.RefreshTargetObserver();
            }

            return targets;
        }

        public static void SetSubMaster(ITarget target, double brightness, bool flashing)
        {
            target.FlashingSubMaster = flashing;
            if (brightness < 0)
            {
                return;
            }

            target.Brightness = BrightnessConvert.MultiplyByDouble(brightness, TargetsObserver.MasterForSubmasters);
            target.Submaster = brightness;
            target.Blackout = false;
            DataService.Instance.UpdateTarget(target);
            DataService.Instance.RefreshTargetObserver();
        }

        public static void UpdateTargetsObserver_PrefMasteraBrightness_from_SelmerelPref()
        {
            DataService.Instance.RefreshTargetObserver();
        }
    }
}
