/*
 * Lists the pixel settings 0 to 3, written to XML as their numbers, with NOT_SET (-2), UNDEFINED
 * (-1) and Updating (-3) states and many XmlIgnore aliases for the same values.
 */
namespace JaldaLin
{
    using System.Xml.Serialization;

    /// <summary>
    /// Represents the video pixels setting.
    /// </summary>
    public enum DmxPixels : int
    {
        [XmlEnum("-2")]
        NOT_SET = -2,
        [XmlEnum("-1")]
        UNDEFINED = -1,
        [XmlEnum("0")]
        ONE_0 = 0x00,
        [XmlEnum("1")]
        QUARTER_1 = 0x01,
        [XmlEnum("2")]
        ALL_2 = 0x02,
        [XmlEnum("3")]
        HALF_3 = 0x03,

        [XmlIgnore]
        NoChange = NOT_SET,
        [XmlIgnore]
        Undefined = UNDEFINED,
        [XmlIgnore]
        Unknown = UNDEFINED,
        [XmlIgnore]
        One = ONE_0,
        /// <summary>
        /// Here None equals ONE_0 (0), while in DmxStrobe and DmxTable None equals UNDEFINED (-1).
        /// </summary>
        [XmlIgnore]
        None = ONE_0,
        [XmlIgnore]
        Pixels0 = ONE_0,
        [XmlIgnore]
        Quarter = QUARTER_1,
        [XmlIgnore]
        All = ALL_2,
        [XmlIgnore]
        Full = ALL_2,
        [XmlIgnore]
        Half = HALF_3,
        [XmlIgnore]
        SingleColor = ONE_0,
        [XmlIgnore]
        Different = UNDEFINED,
        [XmlIgnore]
        Maintain = NOT_SET,
        [XmlIgnore]
        NotAssigned = NOT_SET,
        [XmlIgnore]
        Updating = -3,
        /// <summary>
        /// Set to 4, after HALF_3 (3); StraightLeft follows as 5.
        /// </summary>
        NumberOfControllingChips = 4,
        StraightLeft,
    }
}
