/*
 * Lists the AC-failure behaviors as int values: four settings from 0 to 3, stored in XML as their
 * decimal numbers, plus NOT_SET (-2), UNDEFINED (-1) and Updating (-3). XmlIgnore members are
 * aliases of those values.
 */
namespace JaldaLin
{
    using System.Xml.Serialization;

    /// <summary>
    /// Represents how the box should behave when AC failure.
    /// </summary>
    public enum DmxAcFailure : int
    {
        [XmlEnum("-2")]
        NOT_SET = -2,
        [XmlEnum("-1")]
        UNDEFINED = -1,
        [XmlEnum("0")]
        EMERGENCY_LIGHT_0 = 0x00,
        [XmlEnum("1")]
        NO_ACTION_1 = 0x01,
        [XmlEnum("2")]
        BLACKOUT_2 = 0x02,
        [XmlEnum("3")]
        POWER_OFF_3 = 0x03,

        [XmlIgnore]
        NoChange = NOT_SET,
        [XmlIgnore]
        NotAvailable = UNDEFINED,
        [XmlIgnore]
        EmergencyState = EMERGENCY_LIGHT_0,
        [XmlIgnore]
        Ignore = NO_ACTION_1,
        [XmlIgnore]
        Failure1 = NO_ACTION_1,
        [XmlIgnore]
        Blackout = BLACKOUT_2,
        [XmlIgnore]
        ReturnToOutOfBox = POWER_OFF_3,
        [XmlIgnore]
        Off = POWER_OFF_3,
        [XmlIgnore]
        Maintain = NOT_SET,
        [XmlIgnore]
        Updating = -3,
        /// <summary>
        /// Set to 4, one past POWER_OFF_3; without XmlEnum it is written by its name, not as "4".
        /// </summary>
        On = 4,
    }
}
