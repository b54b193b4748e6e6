/*
 * Lists the DMX strobe settings as int values. Each member with XmlEnum is written to XML as its
 * own number, "-2" to "2". The XmlIgnore members are other names for those same values, and
 * Updating (-3) sits below both NOT_SET (-2) and UNDEFINED (-1).
 */
namespace JaldaLin
{
    using System.Xml.Serialization;

    /// <summary>
    /// Represents the behavior when the DMX input is in strobe behavior.
    /// </summary>
    public enum DmxStrobe : int
    {
        [XmlEnum("-2")]
        NOT_SET = -2,
        [XmlEnum("-1")]
        UNDEFINED = -1,
        [XmlIgnore]
        None = UNDEFINED,
        [XmlEnum("0")]
        SINGLE_0 = 0x00,
        [XmlEnum("1")]
        MULTIPLE_1 = 0x01,
        [XmlEnum("2")]
        OFF_2 = 0x02,

        [XmlIgnore]
        NoChange = NOT_SET,
        [XmlIgnore]
        Undefined = UNDEFINED,
        [XmlIgnore]
        Unknown = UNDEFINED,
        [XmlIgnore]
        Single = SINGLE_0,
        [XmlIgnore]
        Strobe0 = SINGLE_0,
        [XmlIgnore]
        Multiple = MULTIPLE_1,
        [XmlIgnore]
        Off = OFF_2,
        [XmlIgnore]
        OFF = OFF_2,
        /// <summary>
        /// Has no value of its own, so it follows OFF (2) and becomes 3; INSTANT is then 4 and
        /// Continuous 5. Without XmlEnum, these are written under their own names.
        /// </summary>
        Condition256slow,
        INSTANT,
        Continuous,
        [XmlIgnore]
        Maintain = NOT_SET,
        [XmlIgnore]
        NotAssigned = NOT_SET,
        [XmlIgnore]
        Updating = -3,
        [XmlIgnore]
        No = OFF_2,
        [XmlIgnore]
        Yes = SINGLE_0,
        Old = 6,
    }
}
