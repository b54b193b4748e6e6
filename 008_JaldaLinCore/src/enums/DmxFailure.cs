/*
 * Lists the behaviors for DMX failure, 0 to 3, stored in XML as their numbers, with the same -2,
 * -1 and -3 states as the other DMX setting enums here; Failure2 aliases BLACKOUT_2.
 */
namespace JaldaLin
{
    using System.Xml.Serialization;

    /// <summary>
    /// Represents how the box should behavior when DMX Failure.
    /// </summary>
    public enum DmxFailure : int
    {
        [XmlEnum("-2")]
        NOT_SET = -2,
        [XmlEnum("-1")]
        UNDEFINED = -1,
        [XmlEnum("0")]
        HOLD_0 = 0x00,
        [XmlEnum("1")]
        EMERGENCYLIGHT_1 = 0x01,
        [XmlEnum("2")]
        BLACKOUT_2 = 0x02,
        [XmlEnum("3")]
        STANDALONE_3 = 0x03,

        [XmlIgnore]
        NoChange = NOT_SET,
        [XmlIgnore]
        Undefined = UNDEFINED,
        [XmlIgnore]
        Hold = HOLD_0,
        [XmlIgnore]
        Emergency = EMERGENCYLIGHT_1,
        [XmlIgnore]
        Blackout = BLACKOUT_2,
        [XmlIgnore]
        Failure2 = BLACKOUT_2,
        [XmlIgnore]
        Standalone = STANDALONE_3,
        /// <summary>
        /// Implicitly 4, following Standalone (3); Off is then 5, and both are written by name.
        /// </summary>
        OffAfter10Sec,
        [XmlIgnore]
        Maintain = NOT_SET,
        [XmlIgnore]
        Updating = -3,
        Off = 5,
    }
}
