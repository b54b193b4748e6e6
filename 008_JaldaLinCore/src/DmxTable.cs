/*
 * Numbers the DMX tables 0 to 14 as int values, with NOT_SET (-2), UNDEFINED (-1) and Updating
 * (-3) as non-table states. XmlEnum members are stored as their decimal number, so RGBAW_4_3
 * becomes "4", and the first number in each name matches the value. XmlIgnore members are aliases
 * of those values.
 */
namespace JaldaLin
{
    using System.Xml.Serialization;

    /// <summary>
    /// Represents the DMX Table Ids that can be selected in the setting window.
    /// </summary>
    public enum DmxTable : int
    {
        [XmlEnum("-2")]
        NOT_SET = -2,
        [XmlEnum("-1")]
        UNDEFINED = -1,
        [XmlIgnore]
        None = UNDEFINED,
        [XmlEnum("0")]
        RGBSRGBS_0_0 = 0x00,
        [XmlEnum("1")]
        RGBRGBSS_1_1 = 0x01,
        [XmlEnum("2")]
        EFFECT_MODE_FIX_2_13 = 0x02,
        [XmlEnum("3")]
        EFFECT_MODE_RGB_3_14 = 0x03,
        [XmlEnum("4")]
        RGBAW_4_3 = 0x04,
        [XmlEnum("5")]
        RGBCCT_5_7 = 0x05,
        [XmlEnum("6")]
        RGBW_6_2 = 0x06,
        [XmlEnum("7")]
        DRGB_7_4 = 0x07,
        [XmlEnum("8")]
        DRGBW_8_5 = 0x08,
        [XmlEnum("9")]
        DRGBAW_9_6 = 0x09,
        [XmlEnum("10")]
        DCCTGMCRORGB_10_8 = 0x0A,
        [XmlEnum("11")]
        DCCTGMHUESAT_11_9 = 0x0B,
        [XmlEnum("12")]
        D16CCTGMCRGB_12_10 = 0x0C,
        [XmlEnum("13")]
        D16CCTGMHSAT_13_11 = 0x0D,
        [XmlEnum("14")]
        D16XY_14_12 = 0x0E,

        [XmlIgnore]
        NoChange = NOT_SET,
        [XmlIgnore]
        TABLE_0 = RGBSRGBS_0_0,
        [XmlIgnore]
        Table10 = DCCTGMCRORGB_10_8,
        [XmlIgnore]
        Table01 = RGBRGBSS_1_1,
        [XmlIgnore]
        Maintain = NOT_SET,
        [XmlIgnore]
        NotAssigned = NOT_SET,
        [XmlIgnore]
        Updating = -3,
        /// <summary>
        /// Set to 0x0F (15), one past D16XY_14_12. The members after it count on implicitly, so
        /// MultiModePerFixtureOnly3 is 16 and Unlimited is 20; none has XmlEnum, so each is written
        /// by name.
        /// </summary>
        MultiModePerFixtureOnlyNoStrobe3 = 0x0F,
        MultiModePerFixtureOnly3,
        Mode1_6ch,
        Mode3_7ch,
        Mode3_9chWithLinkKey,
        Unlimited,
    }
}
