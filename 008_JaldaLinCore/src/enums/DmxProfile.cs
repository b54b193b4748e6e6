/*
 * Numbers DMX profiles in two runs. Members named i0 to i143 take implicit values 0 to 143, so the
 * number in each name is its value; a second run restarts at 1000 with o0 to o5. Many channel
 * layouts repeat under different numbers, such as RGB_X_RGB_X at 17, 41 and 65, so a layout name
 * alone does not pick out a profile. No member holds 144 to 999.
 */
namespace JaldaLin
{
    /// <summary>
    /// Represents the DMX profiles.
    /// Source: DMX_Profile
    /// </summary>
    public enum DmxProfile : int
    {
        /// <summary>
        /// Values count from 0 by position, so inserting, removing or reordering any member before
        /// i143 shifts every later i value and breaks the match between name number and value. The
        /// 1000 run is unaffected because o0 sets its value explicitly.
        /// </summary>
        i0_UNKNOWN,
        i1_RGB,
        i2_RGBW,
        i3_RGBAW,
        i4_DIM_RGB,
        i5_DIM_RGBW,
        i6_DIM_RGBAW,
        i7_RGB_CCT_DIM_IND,
        i8_RGBS,
        i9_RGBWS,
        i10_RGBAWS,
        i11_DIM_RGBS,
        i12_DIM_RGBWS,
        i13_DIM_RGBAWS,
        i14_RGB_CCT_DIM_IND_S,
        i15_Effect_Mode_FIX,
        i16_Effect_Mode_RGB,

        /// <summary>
        /// The layouts i17 to i40 repeat as i41 to i64 and again as i65 to i88, each copy 24 values
        /// further on, so i17, i41 and i65 share one suffix.
        /// </summary>
        i17_RGB_X_RGB_X,
        i18_RGB_RGB,

        i19_RGBW_RGBW,
        i20_RGBAW_RGBAW,

        i21_DIM_RGB_DIM_RGB,
        i22_DIM_RGBW_DIM_RGBW,
        i23_DIM_RGBAW_DIM_RGBAW,

        i24_RGB_CCT_DIM_IND,

        i25_RGB_X_RGBS,
        i26_RGB_RGB_XX_S,

        i27_RGBW_RGBW_XX_S,
        i28_RGBAW_RGBAW_XX_S,

        i29_DIM_RGB_DIM_RGB_XX_S,
        i30_DIM_RGBW_DIM_RGBW_XX_S,
        i31_DIM_RGBAW_DIM_RGBAW_XX_S,

        i32_RGB_CCT_DIM_IND_S,

        i33_RGBS_RGBS,
        i34_RGB_RGB_XX_SS,

        i35_RGBWS_RGBWS,
        i36_RGBAWS_RGBAWS,

        i37_DIM_RGBS_DIM_RGBS,
        i38_DIM_RGBWS_DIM_RGBWS,
        i39_DIM_RGBAWS_DIM_RGBAWS,
        i40_RGB_CCT_DIM_IND_S,

        i41_RGB_X_RGB_X,
        i42_RGB_RGB,

        i43_RGBW_RGBW,
        i44_RGBAW_RGBAW,

        i45_DIM_RGB_DIM_RGB,
        i46_DIM_RGBW_DIM_RGBW,
        i47_DIM_RGBAW_DIM_RGBAW,

        i48_RGB_CCT_DIM_IND,

        i49_RGB_X_RGBS,
        i50_RGB_RGB_XX_S,
        i51_RGBW_RGBW_XX_S,
        i52_RGBAW_RGBAW_XX_S,

        i53_DIM_RGB_DIM_RGB_XX_S,
        i54_DIM_RGBW_DIM_RGBW_XX_S,
        i55_DIM_RGBAW_DIM_RGBAW_XX_S,
        i56_RGB_CCT_DIM_IND_S,

        i57_RGBS_RGBS,
        i58_RGB_RGB_XX_SS,

        i59_RGBWS_RGBWS,
        i60_RGBAWS_RGBAWS,

        i61_DIM_RGBS_DIM_RGBS,
        i62_DIM_RGBWS_DIM_RGBWS,
        i63_DIM_RGBAWS_DIM_RGBAWS,
        i64_RGB_CCT_DIM_IND_S,
        i65_RGB_X_RGB_X,
        i66_RGB_RGB,

        i67_RGBW_RGBW,
        i68_RGBAW_RGBAW,

        i69_DIM_RGB_DIM_RGB,
        i70_DIM_RGBW_DIM_RGBW,
        i71_DIM_RGBAW_DIM_RGBAW,

        i72_RGB_CCT_DIM_IND,

        i73_RGB_X_RGBS,
        i74_RGB_RGB_XX_S,
        i75_RGBW_RGBW_XX_S,
        i76_RGBAW_RGBAW_XX_S,

        i77_DIM_RGB_DIM_RGB_XX_S,
        i78_DIM_RGBW_DIM_RGBW_XX_S,
        i79_DIM_RGBAW_DIM_RGBAW_XX_S,
        i80_RGB_CCT_DIM_IND_S,

        i81_RGBS_RGBS,
        i82_RGB_RGB_XX_SS,

        i83_RGBWS_RGBWS,
        i84_RGBAWS_RGBAWS,

        i85_DIM_RGBS_DIM_RGBS,
        i86_DIM_RGBWS_DIM_RGBWS,
        i87_DIM_RGBAWS_DIM_RGBAWS,
        i88_RGB_CCT_DIM_IND_S,

        i89_D_CCT_GM_CRO_RGB,
        i90_D_CCT_GM_HUE_SAT,
        i91_D16_CCT_GM_C_RGB,
        i92_D16_CCT_GM_H_SAT,
        i93_D16_X_Y,

        i94_D_CCT_GM_CRO_RGB_S,
        i95_D_CCT_GM_HUE_SAT_S,
        i96_D16_CCT_GM_H_SAT_S,
        i97_D16_X_Y_S,

        i98_D_CCT_GM_CRO_RGB,
        i99_D_CCT_GM_HUE_SAT,
        i100_D16_CCT_GM_C_RGB,
        i101_D16_CCT_GM_H_SAT,
        i102_D16_X_Y,

        i103_D_CCT_GM_CRO_RGB_S,
        i104_D_CCT_GM_HUE_SAT_S,
        i105_D16_CCT_GM_H_SAT_S,
        i106_D16_X_Y_S,

        i107_D_CCT_GM_CRO_RGB_S,
        i108_D_CCT_GM_HUE_SAT_S,
        i109_D16_CCT_GM_H_SAT_S,
        i110_D16_X_Y_S,

        i111_D_CCT_GM_CRO_RGB,
        i112_D_CCT_GM_HUE_SAT,
        i113_D16_CCT_GM_C_RGB,
        i114_D16_CCT_GM_H_SAT,
        i115_D16_X_Y,

        i116_D_CCT_GM_CRO_RGB_S,
        i117_D_CCT_GM_HUE_SAT_S,
        i118_D16_CCT_GM_H_SAT_S,
        i119_D16_X_Y_S,

        i120_D_CCT_GM_CRO_RGB_S,
        i121_D_CCT_GM_HUE_SAT_S,
        i122_D16_CCT_GM_H_SAT_S,
        i123_D16_X_Y_S,

        i124_D_CCT_GM_CRO_RGB,
        i125_D_CCT_GM_HUE_SAT,
        i126_D16_CCT_GM_C_RGB,
        i127_D16_CCT_GM_H_SAT,
        i128_D16_X_Y,

        i129_D_CCT_GM_CRO_RGB_S,
        i130_D_CCT_GM_HUE_SAT_S,
        i131_D16_CCT_GM_H_SAT_S,
        i132_D16_X_Y_S,

        i133_D_CCT_GM_CRO_RGB_S,
        i134_D_CCT_GM_HUE_SAT_S,
        i135_D16_CCT_GM_H_SAT_S,
        i136_D16_X_Y_S,

        /// <summary>
        /// i137 to i143 carry the same layout suffix but are seven separate values, 137 to 143.
        /// </summary>
        i137_D16_CCT_GM_C_RGB_S,
        i138_D16_CCT_GM_C_RGB_S,
        i139_D16_CCT_GM_C_RGB_S,
        i140_D16_CCT_GM_C_RGB_S,
        i141_D16_CCT_GM_C_RGB_S,
        i142_D16_CCT_GM_C_RGB_S,
        i143_D16_CCT_GM_C_RGB_S,

        /// <summary>
        /// Setting 1000 restarts the numbering, so o1_RGBS is 1001, o2_Effect_Mode_FIX 1002,
        /// o3_Effect_Mode_RGB 1003, o4_RGBS_RGBS 1004 and o5_RGB_RGB_SS 1005.
        /// </summary>
        o0_UNKNOWN = 1000,
        o1_RGBS,
        o2_Effect_Mode_FIX,
        o3_Effect_Mode_RGB,

        o4_RGBS_RGBS,
        o5_RGB_RGB_SS,

        /// <summary>
        /// i1002_UNKNOWN and i1003_UNKNOWN reuse 1002 and 1003, the values of o2_Effect_Mode_FIX
        /// and o3_Effect_Mode_RGB. Comparing by value cannot tell them apart, and Enum.ToString on
        /// 1002 or 1003 may return either name.
        /// </summary>
        i1002_UNKNOWN = 1002,
        i1003_UNKNOWN = 1003,
    }
}
