/*
 * Describes the XML layout of a backup document for XmlSerializer: a jaldalin_backup root element
 * with a few attributes and one child element per settings or data block. Each block class maps
 * its scalar values to XML attributes and its lists to repeated child elements, so the nesting of
 * these classes is the nesting of the file. When a document lacks an attribute or element, the
 * property keeps its CLR default, except runtime_h, which has its own initial value.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldaLin.Backup
{
    /// <summary>
    /// Root element. It has no XmlRoot attribute, so its element name is the class name, and its
    /// four scalar properties become attributes on it.
    /// </summary>
    public class jaldalin_backup {
        /// <summary>
        /// Const members are not serialized, so this number reaches the XML only when code copies
        /// it into file_version.
        /// </summary>
        public const int VERSION = 2;

        [XmlAttribute()]
        public int file_version { get; set; }
        [XmlAttribute()]
        public string name { get; set; }
        [XmlAttribute()]
        public long timestamp { get; set; }
        [XmlAttribute()]
        public bool autobackup { get; set; }
        [XmlElement()]
        public system_settings_type system_settings { get; set; }
        [XmlElement()]
        public brightness_type brightness { get; set; }
        [XmlElement()]
        public blower_type blower { get; set; }
        [XmlElement()]
        public target_block_type target_block { get; set; }
        [XmlElement()]
        public last_program_block_type last_program_block { get; set; }
        [XmlElement()]
        public color_block_type color_block { get; set; }
        [XmlElement()]
        public program_page_block_type program_page_block { get; set; }
        [XmlElement()]
        public program_block_type program_block { get; set; }
        [XmlElement()]
        public layers_block_type layers_block { get; set; }
        [XmlElement()]
        public scene_block_type scene_block { get; set; }
        [XmlElement()]
        public runtime_type runtime { get; set; }
    }

    public class blower_type {
        [XmlAttribute()]
        public int blowerspeed { get; set; }
    }

    public class brightness_type {
        [XmlAttribute()]
        public int master { get; set; }

        [XmlIgnore()]
        public int? runtime { get; set; }
        /// <summary>
        /// XmlSerializer cannot write a Nullable&lt;int&gt; as an attribute, so this string
        /// property stands in for runtime under the same attribute name. Null writes no attribute.
        /// On read, an absent attribute leaves runtime null, an empty value gives null, and any
        /// other text goes through Int32.Parse, which throws on non-numeric text.
        /// </summary>
        [XmlAttribute("runtime")]
        public string runtime_as_text {
            get => this.runtime?.ToString() ?? null;
            set => this.runtime = String.IsNullOrEmpty(value) ? (int?)null : Int32.Parse(value);
        }

        /// <summary>
        /// Starts at negative infinity, so a document without this attribute leaves that value in
        /// place. A missing value can then be told apart from a stored 0.
        /// </summary>
        [XmlAttribute()]
        public float runtime_h { get; set; } = Single.NegativeInfinity;
        [XmlAttribute()]
        public bool runtime_seamless { get; set; }
    }

    public class color_block_type {
        /// <summary>
        /// An XmlElement with a name on a list writes each entry as a sibling &lt;color&gt; element
        /// directly inside the block element, with no extra wrapper. The other named block lists
        /// follow the same pattern.
        /// </summary>
        [XmlElement("color")]
        public List<ColorEntity> color { get; set; }
    }

    public class last_program_block_type {
        [XmlElement("last_program")]
        public List<LastProgramEntity> last_program { get; set; }
    }

    public class layers_block_type {
        [XmlElement("layer")]
        public List<Layer> layer { get; set; }
    }

    public class program_block_type {
        [XmlElement("program")]
        public List<ProgramEntity> program { get; set; }

        /// <summary>
        /// Stored as an attribute of the block element, separate from the list; nothing here ties
        /// it to the number of program entries.
        /// </summary>
        [XmlAttribute()]
        public int page_count { get; set; }
    }

    public class program_page_block_type {
        [XmlElement("program_page")]
        public List<ProgramPage> program_page { get; set; }
    }

    public class runtime_type {
        [XmlAttribute()]
        public string box_name { get; set; }
        [XmlElement()]
        public ProgramEntity editor_program { get; set; }
        [XmlAttribute()]
        public Guid selected_program { get; set; }
        [XmlElement("light")]
        public List<LightEntity> light { get; set; }
        [XmlAttribute()]
        public string light_filter { get; set; }
        [XmlAttribute()]
        public string target_filter { get; set; }
    }

    public class scene_block_type {
        /// <summary>
        /// No element name is given here, so each list entry is written as a repeated
        /// &lt;scene_programs&gt; element.
        /// </summary>
        [XmlElement()]
        public List<SceneProgram> scene_programs { get; set; }
    }

    public class system_settings_type {
        [XmlAttribute()]
        public int radio_pin { get; set; }
        [XmlAttribute()]
        public bool talkback_p { get; set; }
        [XmlAttribute()]
        public bool background_upd { get; set; }
        /// <summary>
        /// Enum-typed attributes are written as the enum member's name. An attribute value that
        /// matches no member makes deserialization of the whole document fail.
        /// </summary>
        [XmlAttribute()]
        public RadioFreqRegion rf_region { get; set; }
        [XmlAttribute()]
        public bool expert_mode { get; set; }
        [XmlAttribute()]
        public bool runtime_send_to_all { get; set; }
        [XmlAttribute()]
        public bool no_auto_bpm { get; set; }
        [XmlAttribute()]
        public bool scree_keep_alive { get; set; }
        [XmlAttribute()]
        public float runtime { get; set; }
        [XmlAttribute()]
        public int standby_on_mode { get; set; }
        [XmlAttribute()]
        public int standby_on_hour { get; set; }
        [XmlAttribute()]
        public int standby_on_minute { get; set; }
        [XmlAttribute()]
        public int standby_off_mode { get; set; }
        [XmlAttribute()]
        public int standby_off_hour { get; set; }
        [XmlAttribute()]
        public int standby_off_minute { get; set; }
        [XmlAttribute()]
        public int dmx_light_model { get; set; }
        [XmlAttribute()]
        public DmxDimmerCurve dmx_dimmer_curve { get; set; }
        [XmlAttribute()]
        public DmxTable dmx_table { get; set; }
        [XmlAttribute()]
        public DmxStrobe dmx_strobe { get; set; }
        [XmlAttribute()]
        public int dmx_address { get; set; }
        [XmlAttribute()]
        public int dmx_inputselect { get; set; }
        [XmlAttribute()]
        public DmxFailure dmx_dmxfailure { get; set; }
        [XmlAttribute()]
        public DmxAcFailure dmx_acfailure { get; set; }
        [XmlAttribute()]
        public DmxPixels dmx_pixels { get; set; }
        [XmlAttribute()]
        public int alarm_siren { get; set; }
        [XmlAttribute()]
        public int alarm_sensitivity { get; set; }
        [XmlAttribute()]
        public bool alarm_permanent { get; set; }
        [XmlAttribute()]
        public bool alarm_blink { get; set; }
        [XmlAttribute()]
        public bool alarm_armed { get; set; }
        [XmlAttribute()]
        public float antiflicker_fps { get; set; }
        [XmlAttribute()]
        public float antiflicker_pwm { get; set; }
        [XmlAttribute()]
        public bool scene_deletes_target_selection { get; set; }
        [XmlAttribute()]
        public bool tem { get; set; }
        [XmlAttribute()]
        public int custom_firmware_code { get; set; }
        [XmlAttribute()]
        public bool auto_update { get; set; }
        [XmlAttribute()]
        public bool name_pages { get; set; }
        [XmlAttribute()]
        public bool lock_buttons { get; set; }
        [XmlAttribute()]
        public bool flash_buttons { get; set; }
    }

    public class target_block_type {
        [XmlAttribute()]
        public int current_target { get; set; }
        [XmlElement("target")]
        public List<Target> target { get; set; }
        [XmlAttribute()]
        public int page_count { get; set; }
    }

}
