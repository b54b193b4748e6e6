using System;
using SQLite;

namespace JaldaLin
{
    /// <summary>
    /// Interface for a target attached to a program.
    /// </summary>
    public interface ITarget : ITileItem
    {
        Guid UniqueId { get; set; }

        bool IsDeleted { get; set; }

        long TransactionId { get; set; }

        /// <summary>
        /// Must be 0 for "di_all".
        /// </summary>
        int ProdId { get; set; }

        /// <summary>
        /// Must be 0 for "di_all".
        /// </summary>
        long LightUuid { get; set; }

        /// <summary>
        /// Type of target. For UUID target it has no matter which type is this, because UUID target works like special set.
        /// </summary>
        TargetTypes Type { get; set; }

        /// <summary>
        /// Set size of target. "Type" and "set_address" must be valid too. For UUID target set size is not relevant value.
        /// </summary>
        int SetSize { get; set; }

        /// <summary>
        /// Set address of target. "Type" must be valid too. For UUID target set address is not relevant value.
        /// </summary>
        int SetAddress { get; set; }
        /// <summary>
        /// Target virtual groups.
        /// NOTE: GROUPS FEATURE IS CURRENTLY NOT USED ANYWHERE IN THE APPLICATION,
        /// and therefore should return false when used.
        /// </summary>
        int __not__used__Groups { get; set; }

        int LastProgram { get; set; }

        bool Blackout { get; set; }

        /// <summary>
        /// Brightness, Submaster and ProgramBrightness are doubles, unlike the int Brightness of
        /// IProgram.
        /// </summary>
        double Brightness { get; set; }
        /// <summary>
        /// Program mixing ratio
        /// </summary>
        double Submaster { get; set; }
        /// <summary>
        /// Main program master
        /// </summary>
        double ProgramBrightness { get; set; }

        bool AutoBeat { get; set; }

        int AutoBeatFade { get; set; }

        int AutoBeatConfig { get; set; }

        bool IsLocked { get; set; }

        bool FlashingMaster { get; set; }

        bool FlashingSubMaster { get; set; }

        /// <summary>
        /// SetMask is a long, giving 64 bits, while SetAddress and SetSize are ints.
        /// </summary>
        long SetMask { get; set; }

        int TappingControl { get; set; }

        /// <summary>
        /// This flag is stored apart from Type, even though TargetTypes has Uuid and TargetSpecial
        /// (both 200).
        /// </summary>
        bool IsSpecialUuid { get; set; }

        bool IsSystemCommand { get; set; }

        bool IsIdentifyActive { get; set; }

        string TappingInfoString { get; set; }

        /// <summary>
        /// Returns true if target is described by single set.
        /// </summary>
        bool IsSoloSet { get; }
    }
}
