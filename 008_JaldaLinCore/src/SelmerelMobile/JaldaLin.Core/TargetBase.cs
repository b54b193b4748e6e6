/*
 * A controllable light target persisted in the "my_targets" table and serializable to XML,
 * positioned on the tile grid through BaseTileItem. Most settings map to explicit columns. Several
 * others (FlashingMaster, SetMask, tapping and identify state) are runtime-only and skipped by
 * both SQLite and XML. The calculated properties derive the target's grid page and slot and
 * whether it is a single-light set.
 */
using SQLite;
using System;
using System.Xml.Serialization;

namespace JaldaLin
{
    [Table("my_targets")]
    public class Target : BaseTileItem, ITarget
    {
        [Column("unique_id")]
        [XmlAttribute("unique_id")]
        public Guid UniqueId { get; set; }

        [Column("is_deleted")]
        [XmlAttribute("is_deleted")]
        public bool IsDeleted { get; set; }

        [Ignore, XmlIgnore]
        public long TransactionId { get; set; }

        /// <summary>
        /// Unlike Program.IsSelected, this selection state is persisted, in the "checked" column.
        /// </summary>
        [Column("checked"), XmlAttribute("checked")]
        public bool IsSelected { get; set; }

        [Column("model_id"), XmlAttribute("model_id")]
        public int ProdId { get; set; }

        [Column("light_uuid"), XmlAttribute("light_uuid")]
        public long LightUuid { get; set; }

        [XmlAttribute("type")]
        public TargetTypes Type { get; set; }

        [Column("set_size"), XmlAttribute("set_size")]
        public int SetSize { get; set; }

        [Column("set_address"), XmlAttribute("set_address")]
        public int SetAddress { get; set; }

        /// <summary>
        /// New targets start with -1 here.
        /// </summary>
        [Column("last_program"), XmlAttribute("last_program")]
        public int LastProgram { get; set; } = -1;

        [XmlAttribute("groups")]
        [Column("groups")]
        public int __not__used__Groups { get; set; }

        /// <summary>
        /// Brightness, Submaster and Blackout have no Column or Ignore attribute, so SQLite-net
        /// maps them under their property names. Brightness and Submaster default to 1.
        /// </summary>
        [XmlAttribute("brightness")]
        public double Brightness { get; set; } = 1;

        [XmlAttribute("submaster")]
        public double Submaster { get; set; } = 1;

        [XmlAttribute("blackout")]
        public bool Blackout { get; set; }

        /// <summary>
        /// The float literal widens to about 0.9900000095 as a double, not exactly 0.99.
        /// </summary>
        [Column("program_brightness"), XmlAttribute("program_brightness")]
        public double ProgramBrightness { get; set; } = 0.99f;

        [Column("auto_beat"), XmlAttribute("auto_beat")]
        public bool AutoBeat { get; set; }

        [Column("auto_beat_fade"), XmlAttribute("auto_beat_fade")]
        public int AutoBeatFade { get; set; }

        [Column("auto_beat_config"), XmlAttribute("auto_beat_config")]
        public int AutoBeatConfig { get; set; }

        [Column("is_locked"), XmlAttribute("is_locked")]
        public bool IsLocked { get; set; }

        [Ignore, XmlIgnore]
        public bool FlashingMaster { get; set; }

        [Ignore, XmlIgnore]
        public bool FlashingSubMaster { get; set; }

        // Not Stored in database
        [Ignore, XmlIgnore]
        public long SetMask { get; set; } = 0;

        [Ignore, XmlIgnore]
        public bool IsSpecialUuid { get; set; } = false;

        [Ignore, XmlIgnore]
        public bool IsSystemCommand { get; set; } = false;

        [Ignore, XmlIgnore]
        public int TappingControl { get; set; } = 0;

        [Ignore, XmlIgnore]
        public string TappingInfoString { get; set; }

        [Ignore, XmlIgnore]
        public bool IsIdentifyActive { get; set; } = false;

        #region calculated properties
        /// <summary>
        /// Splits TilePosition by the target grid's cell count, which can differ from the program
        /// grid's.
        /// </summary>
        [Ignore, XmlIgnore]
        public int PagePosition
        {
            get
            {
                return TilePosition % GridConfiguration.Targets.CellsCount;
            }
        }

        [Ignore, XmlIgnore]
        public       int Page
        {
            get
            {
                return TilePosition / GridConfiguration.Targets.CellsCount;
            }
        }

        /// <summary>
        /// All four conditions must hold: a Set of size 1 with a nonzero ProdId and LightUuid. A
        /// size-1 Set with LightUuid 0 is not solo.
        /// </summary>
        [Ignore, XmlIgnore]
        public bool IsSoloSet
        {
            get
            {
                return Type == TargetTypes.Set && SetSize == 1 && ProdId != 0 && LightUuid != 0;
            }
        }
        #endregion
    }
}
