/*
 * Lists dimmer curves 0 to 4, stored in XML by their XmlEnum numbers, with NOT_SET (-2), UNDEFINED
 * (-1) and Updating (-3) as states; Curve2 and Incandescent both alias HALOGEN_2.
 */
namespace JaldaLin
{
    using System.Xml.Serialization;

    /// <summary>
    /// Represents the available dimmer curves.
    /// </summary>
    public enum DmxDimmerCurve : int
    {
        [XmlEnum("-2")]
        NOT_SET = -2,
        [XmlEnum("-1")]
        UNDEFINED = -1,
        [XmlEnum("0")]
        FAST_0 = 0x00,
        [XmlEnum("1")]
        STANDARD_1 = 0x01,
        [XmlEnum("2")]
        HALOGEN_2 = 0x02,
        [XmlEnum("3")]
        THEATER_3 = 0x03,
        [XmlEnum("4")]
        TV_4 = 0x04,

        [XmlIgnore]
        NoChange = NOT_SET,
        [XmlIgnore]
        Undefined = UNDEFINED,
        [XmlIgnore]
        Fast = FAST_0,
        [XmlIgnore]
        Standard = STANDARD_1,
        [XmlIgnore]
        Halogen = HALOGEN_2,
        [XmlIgnore]
        Curve2 = HALOGEN_2,
        [XmlIgnore]
        Theater = THEATER_3,
        [XmlIgnore]
        Tv = TV_4,
        /// <summary>
        /// Comes after Tv (4) with no value, so it is 5; Gamma24 is then set to 6, and both are
        /// written by name.
        /// </summary>
        Square,
        [XmlIgnore]
        Incandescent = HALOGEN_2,
        [XmlIgnore]
        Maintain = NOT_SET,
        [XmlIgnore]
        Updating = -3,
        Gamma24 = 6,
    }
}
