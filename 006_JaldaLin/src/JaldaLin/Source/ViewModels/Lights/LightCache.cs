/*
 * Keeps one CacheEntry per light setting, so that each setting has a saved value next to the value
 * the light currently reports. CreateCache seeds every entry from the light as always valid, with
 * the same value as reference. FillReferenceValues later pushes the light's latest values into the
 * same entries. Once a reported value differs from the saved one, that entry stops being always
 * valid and switches to the reported value after its interval.
 */
namespace JaldaLin
{
    public class LightCache
    {
        /// <summary>
        /// Fields are public and mutable. The implicit conversion in CacheEntry lets a plain value
        /// be assigned to any of them, which creates an entry that is not always valid and expires
        /// after 5000 ms.
        /// </summary>
        public CacheEntry<int> DmxAddress;
        public CacheEntry<int> DmxInputSelect;
        public CacheEntry<DmxPixels> DmxPixels;
        public CacheEntry<DmxTable> DmxTable;
        public CacheEntry<DmxStrobe> DmxStrobe;
        public CacheEntry<DmxFailure> DmxFail;
        public CacheEntry<DmxDimmerCurve> DmxDimmer;
        public CacheEntry<DmxAcFailure> DmxAcFailure;
        public CacheEntry<bool> TurnBy180;

        public CacheEntry<int> Runtime;
        public CacheEntry<bool> PwmHighSpeed;
        public CacheEntry<float> PwmFreq;
        public CacheEntry<float> PwmFps;
        public CacheEntry<bool> IsArmed;
        public CacheEntry<bool> IsStandby;
        public CacheEntry<bool> IsPoweredOn;
        public CacheEntry<bool> BluetoothBonded;
        public CacheEntry<silent_state_t> AlarmSilent;
        public CacheEntry<intext_batt_mode_e> IntExtBattMode;
        public CacheEntry<intext_batt_type_e> ExtBattStatus;
        public CacheEntry<fan_ctrl_mode_e> FanMode;
        public CacheEntry<DmxFan> FanByDmx;
        public CacheEntry<bool> EnableBlueModeByIR;

        /// <summary>
        /// Every field must be set here, because FillReferenceValues calls SetReferenceValue on
        /// each one without a null check, so a new field has to be added to both methods. Some
        /// light properties have other names, e.g. InputSelectRaw feeds DmxInputSelect and
        /// AcFailure feeds DmxAcFailure.
        /// </summary>
        public static LightCache CreateCache(ILight light)
        {
            return new LightCache
            {
                DmxAddress = CreateEntry(light.DmxAddress),
                DmxInputSelect = CreateEntry(light.InputSelectRaw),
                DmxPixels = CreateEntry(light.DmxPixels),
                DmxTable = CreateEntry(light.DmxTable),
                DmxStrobe = CreateEntry(light.DmxStrobe),
                DmxFail = CreateEntry(light.DmxFail),
                DmxDimmer = CreateEntry(light.DmxDimmerCurve),
                DmxAcFailure = CreateEntry(light.AcFailure),
                TurnBy180 = CreateEntry(light.TurnBy180),
                PwmHighSpeed = CreateEntry(light.PwmHighSpeed),
                PwmFreq = CreateEntry(light.PwmFreq),
                PwmFps = CreateEntry(light.PwmFps),
                IsArmed = CreateEntry(light.IsArmed),
                IsStandby = CreateEntry(light.IsStandby),
                IsPoweredOn = CreateEntry(light.IsPoweredOn),
                Runtime = CreateEntry(light.Runtime),
                BluetoothBonded = CreateEntry(light.BluetoothBonded),
                AlarmSilent = CreateEntry(light.AlarmSilent),
                IntExtBattMode = CreateEntry(light.IntExtBattMode),
                ExtBattStatus = CreateEntry(light.ExtBattStatus),
                FanMode = CreateEntry(light.FanMode),
                FanByDmx = CreateEntry(light.FanByDmx),
                EnableBlueModeByIR = CreateEntry(light.EnableBlueModeByIR)
            };
        }

        /// <summary>
        /// Marks the entry always valid so the saved value stays in force regardless of age.
        /// ReferenceValue starts equal to it, so nothing differs until the light reports a change.
        /// </summary>
        private static CacheEntry<T> CreateEntry<T>(T referenceValue) where T : System.IComparable
        {
            return new CacheEntry<T>(referenceValue, alwaysValid: true)
            {
                ReferenceValue = referenceValue,
            };
        }

        /// <summary>
        /// Called on every lookup of a known light through LightsCacheStorage's indexer, so entries
        /// are compared against the light's latest values each time.
        /// </summary>
        public void FillReferenceValues(ILight light)
        {
            DmxAddress.SetReferenceValue(light.DmxAddress);
            DmxInputSelect.SetReferenceValue(light.InputSelectRaw);
            DmxPixels.SetReferenceValue(light.DmxPixels);
            DmxTable.SetReferenceValue(light.DmxTable);
            DmxStrobe.SetReferenceValue(light.DmxStrobe);
            DmxFail.SetReferenceValue(light.DmxFail);
            DmxDimmer.SetReferenceValue(light.DmxDimmerCurve);
            DmxAcFailure.SetReferenceValue(light.AcFailure);
            TurnBy180.SetReferenceValue(light.TurnBy180);
            PwmFps.SetReferenceValue(light.PwmFps);
            PwmHighSpeed.SetReferenceValue(light.PwmHighSpeed);
            PwmFreq.SetReferenceValue(light.PwmFreq);
            IsArmed.SetReferenceValue(light.IsArmed);
            IsStandby.SetReferenceValue(light.IsStandby);
            IsPoweredOn.SetReferenceValue(light.IsPoweredOn);
            Runtime.SetReferenceValue(light.Runtime);
            BluetoothBonded.SetReferenceValue(light.BluetoothBonded);
            AlarmSilent.SetReferenceValue(light.AlarmSilent);
            IntExtBattMode.SetReferenceValue(light.IntExtBattMode);
            ExtBattStatus.SetReferenceValue(light.ExtBattStatus);
            FanMode.SetReferenceValue(light.FanMode);
            FanByDmx.SetReferenceValue(light.FanByDmx);
            EnableBlueModeByIR.SetReferenceValue(light.EnableBlueModeByIR);
        }
    }
}
