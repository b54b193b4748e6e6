/*
 * Turns a DmxProfile enum value into display text. FormatProfile gets a fixed label from
 * ProfileToString and then prefixes it with the value's integer form, unless the value is 0 or
 * lies in 1000 through 1005. ProfileToString is one switch with a case per listed member, and it
 * throws for anything else, so every call to FormatProfile can raise that exception too. The class
 * is static and holds no state, so its methods can be called in any order.
 */
using System;

namespace JaldaLin
{
    public static class DmxProfileStrings
    {
        /// <summary>
        /// Returns "value: label" for most inputs and the bare label for value 0 and for 1000
        /// through 1005. Many labels repeat across members, so for prefixed values the number is
        /// what can tell two members with the same text apart.
        /// </summary>
        public static string FormatProfile(DmxProfile profile)
        {
            // The lookup runs before the range check, so a value with no case throws here even if
            // it would have been shown without a prefix.
            string desc = ProfileToString(profile);

            // Both tests compare the integer form. The second is a closed range, so 1000 and 1005
            // are shown bare, while 999 and 1006 get the prefix. A value of 0 passes the first
            // test and comes back as just its label.
            if (((int)profile == 0) || ((int)profile >= 1000 && (int)profile <= 1005))
            {
                return desc;
            }

            // Worked example: a profile whose integer value is 25 and whose label is "RGB . RGBS"
            // produces "25: RGB . RGBS".
            return string.Format("{0}: {1}", (int)profile, desc);
        }

        /// <summary>
        /// Maps each listed member to a fixed label that has no number in it. Because it is
        /// private, only FormatProfile in this class reaches it.
        /// </summary>
        static string ProfileToString(DmxProfile profile)
        {
            // Labels are not unique: "RGB CCT DIM IND" comes back for i7, i24, i48 and i72, for
            // example, so a label cannot be mapped back to a single member. A member added to the
            // enum without a case here makes both methods throw for it.
            switch (profile)
            {
                // This unknown member returns three dashes, while o0_UNKNOWN further down returns
                // two, so the two unknown labels stay distinguishable.
                case DmxProfile.i0_UNKNOWN: return "---";
                case DmxProfile.i1_RGB: return "RGB";
                case DmxProfile.i2_RGBW: return "RGBW";
                case DmxProfile.i3_RGBAW: return "RGBAW";
                case DmxProfile.i4_DIM_RGB: return "DIM RGB";
                case DmxProfile.i5_DIM_RGBW: return "DIM RGBW";
                case DmxProfile.i6_DIM_RGBAW: return "DIM RGBAW";
                case DmxProfile.i7_RGB_CCT_DIM_IND: return "RGB CCT DIM IND";
                case DmxProfile.i8_RGBS: return "RGBS";
                case DmxProfile.i9_RGBWS: return "RGBWS";
                case DmxProfile.i10_RGBAWS: return "RGBAWS";
                case DmxProfile.i11_DIM_RGBS: return "DIM RGBS";
                case DmxProfile.i12_DIM_RGBWS: return "DIM RGBWS";
                case DmxProfile.i13_DIM_RGBAWS: return "DIM RGBAWS";
                case DmxProfile.i14_RGB_CCT_DIM_IND_S: return "RGB CCT DIM IND S";
                case DmxProfile.i15_Effect_Mode_FIX: return "Effect Mode FIX";
                case DmxProfile.i16_Effect_Mode_RGB: return "Effect Mode RGB";
                // From here on, i41 to i64 and then i65 to i88 return the labels of i17 to i40 in
                // the same order, giving three copies of that run.
                case DmxProfile.i17_RGB_X_RGB_X: return "RGB . RGB .";
                case DmxProfile.i18_RGB_RGB: return "RGB RGB";
                case DmxProfile.i19_RGBW_RGBW: return "RGBW RGBW";
                case DmxProfile.i20_RGBAW_RGBAW: return "RGBAW RGBAW";
                case DmxProfile.i21_DIM_RGB_DIM_RGB: return "DIM RGB DIM RGB";
                case DmxProfile.i22_DIM_RGBW_DIM_RGBW: return "DIM RGBW DIM RGBW";
                case DmxProfile.i23_DIM_RGBAW_DIM_RGBAW: return "DIM RGBAW DIM RGBAW";
                case DmxProfile.i24_RGB_CCT_DIM_IND: return "RGB CCT DIM IND";
                case DmxProfile.i25_RGB_X_RGBS: return "RGB . RGBS";
                case DmxProfile.i26_RGB_RGB_XX_S: return "RGB RGB .. S";
                case DmxProfile.i27_RGBW_RGBW_XX_S: return "RGBW RGBW .. S";
                case DmxProfile.i28_RGBAW_RGBAW_XX_S: return "RGBAW RGBAW .. S";
                case DmxProfile.i29_DIM_RGB_DIM_RGB_XX_S: return "DIM RGB DIM RGB .. S";
                case DmxProfile.i30_DIM_RGBW_DIM_RGBW_XX_S: return "DIM RGBW DIM RGBW .. S";
                case DmxProfile.i31_DIM_RGBAW_DIM_RGBAW_XX_S: return "DIM RGBAW DIM RGBAW .. S";
                case DmxProfile.i32_RGB_CCT_DIM_IND_S: return "RGB CCT DIM IND S";
                case DmxProfile.i33_RGBS_RGBS: return "RGBS RGBS";
                case DmxProfile.i34_RGB_RGB_XX_SS: return "RGB RGB .. SS";
                case DmxProfile.i35_RGBWS_RGBWS: return "RGBWS RGBWS";
                case DmxProfile.i36_RGBAWS_RGBAWS: return "RGBAWS RGBAWS";
                case DmxProfile.i37_DIM_RGBS_DIM_RGBS: return "DIM RGBS DIM RGBS";
                case DmxProfile.i38_DIM_RGBWS_DIM_RGBWS: return "DIM RGBWS DIM RGBWS";
                case DmxProfile.i39_DIM_RGBAWS_DIM_RGBAWS: return "DIM RGBAWS DIM RGBAWS";
                case DmxProfile.i40_RGB_CCT_DIM_IND_S: return "RGB CCT DIM IND S";
                case DmxProfile.i41_RGB_X_RGB_X: return "RGB . RGB .";
                case DmxProfile.i42_RGB_RGB: return "RGB RGB";
                case DmxProfile.i43_RGBW_RGBW: return "RGBW RGBW";
                case DmxProfile.i44_RGBAW_RGBAW: return "RGBAW RGBAW";
                case DmxProfile.i45_DIM_RGB_DIM_RGB: return "DIM RGB DIM RGB";
                case DmxProfile.i46_DIM_RGBW_DIM_RGBW: return "DIM RGBW DIM RGBW";
                case DmxProfile.i47_DIM_RGBAW_DIM_RGBAW: return "DIM RGBAW DIM RGBAW";
                case DmxProfile.i48_RGB_CCT_DIM_IND: return "RGB CCT DIM IND";
                case DmxProfile.i49_RGB_X_RGBS: return "RGB . RGBS";
                case DmxProfile.i50_RGB_RGB_XX_S: return "RGB RGB .. S";
                case DmxProfile.i51_RGBW_RGBW_XX_S: return "RGBW RGBW .. S";
                case DmxProfile.i52_RGBAW_RGBAW_XX_S: return "RGBAW RGBAW .. S";
                case DmxProfile.i53_DIM_RGB_DIM_RGB_XX_S: return "DIM RGB DIM RGB .. S";
                case DmxProfile.i54_DIM_RGBW_DIM_RGBW_XX_S: return "DIM RGBW DIM RGBW .. S";
                case DmxProfile.i55_DIM_RGBAW_DIM_RGBAW_XX_S: return "DIM RGBAW DIM RGBAW .. S";
                case DmxProfile.i56_RGB_CCT_DIM_IND_S: return "RGB CCT DIM IND S";
                case DmxProfile.i57_RGBS_RGBS: return "RGBS RGBS";
                case DmxProfile.i58_RGB_RGB_XX_SS: return "RGB RGB .. SS";
                case DmxProfile.i59_RGBWS_RGBWS: return "RGBWS RGBWS";
                case DmxProfile.i60_RGBAWS_RGBAWS: return "RGBAWS RGBAWS";
                case DmxProfile.i61_DIM_RGBS_DIM_RGBS: return "DIM RGBS DIM RGBS";
                case DmxProfile.i62_DIM_RGBWS_DIM_RGBWS: return "DIM RGBWS DIM RGBWS";
                case DmxProfile.i63_DIM_RGBAWS_DIM_RGBAWS: return "DIM RGBAWS DIM RGBAWS";
                case DmxProfile.i64_RGB_CCT_DIM_IND_S: return "RGB CCT DIM IND S";
                case DmxProfile.i65_RGB_X_RGB_X: return "RGB . RGB .";
                case DmxProfile.i66_RGB_RGB: return "RGB RGB";
                case DmxProfile.i67_RGBW_RGBW: return "RGBW RGBW";
                case DmxProfile.i68_RGBAW_RGBAW: return "RGBAW RGBAW";
                case DmxProfile.i69_DIM_RGB_DIM_RGB: return "DIM RGB DIM RGB";
                case DmxProfile.i70_DIM_RGBW_DIM_RGBW: return "DIM RGBW DIM RGBW";
                case DmxProfile.i71_DIM_RGBAW_DIM_RGBAW: return "DIM RGBAW DIM RGBAW";
                case DmxProfile.i72_RGB_CCT_DIM_IND: return "RGB CCT DIM IND";
                case DmxProfile.i73_RGB_X_RGBS: return "RGB . RGBS";
                case DmxProfile.i74_RGB_RGB_XX_S: return "RGB RGB .. S";
                case DmxProfile.i75_RGBW_RGBW_XX_S: return "RGBW RGBW .. S";
                case DmxProfile.i76_RGBAW_RGBAW_XX_S: return "RGBAW RGBAW .. S";
                case DmxProfile.i77_DIM_RGB_DIM_RGB_XX_S: return "DIM RGB DIM RGB .. S";
                case DmxProfile.i78_DIM_RGBW_DIM_RGBW_XX_S: return "DIM RGBW DIM RGBW .. S";
                case DmxProfile.i79_DIM_RGBAW_DIM_RGBAW_XX_S: return "DIM RGBAW DIM RGBAW .. S";
                case DmxProfile.i80_RGB_CCT_DIM_IND_S: return "RGB CCT DIM IND S";
                case DmxProfile.i81_RGBS_RGBS: return "RGBS RGBS";
                case DmxProfile.i82_RGB_RGB_XX_SS: return "RGB RGB .. SS";
                case DmxProfile.i83_RGBWS_RGBWS: return "RGBWS RGBWS";
                case DmxProfile.i84_RGBAWS_RGBAWS: return "RGBAWS RGBAWS";
                case DmxProfile.i85_DIM_RGBS_DIM_RGBS: return "DIM RGBS DIM RGBS";
                case DmxProfile.i86_DIM_RGBWS_DIM_RGBWS: return "DIM RGBWS DIM RGBWS";
                case DmxProfile.i87_DIM_RGBAWS_DIM_RGBAWS: return "DIM RGBAWS DIM RGBAWS";
                case DmxProfile.i88_RGB_CCT_DIM_IND_S: return "RGB CCT DIM IND S";
                // From i89 on, the nine labels of i89 to i97 recur for later members through i136.
                // They come back either as the full run of nine or as only its last four, the ones
                // ending in S.
                case DmxProfile.i89_D_CCT_GM_CRO_RGB: return "D CCT GM CRO RGB";
                case DmxProfile.i90_D_CCT_GM_HUE_SAT: return "D CCT GM HUE SAT";
                case DmxProfile.i91_D16_CCT_GM_C_RGB: return "D16 CCT GM C RGB";
                case DmxProfile.i92_D16_CCT_GM_H_SAT: return "D16 CCT GM H SAT";
                case DmxProfile.i93_D16_X_Y: return "D16 X Y";
                case DmxProfile.i94_D_CCT_GM_CRO_RGB_S: return "D CCT GM CRO RGB S";
                case DmxProfile.i95_D_CCT_GM_HUE_SAT_S: return "D CCT GM HUE SAT S";
                case DmxProfile.i96_D16_CCT_GM_H_SAT_S: return "D16 CCT GM H SAT S";
                case DmxProfile.i97_D16_X_Y_S: return "D16 X Y S";
                case DmxProfile.i98_D_CCT_GM_CRO_RGB: return "D CCT GM CRO RGB";
                case DmxProfile.i99_D_CCT_GM_HUE_SAT: return "D CCT GM HUE SAT";
                case DmxProfile.i100_D16_CCT_GM_C_RGB: return "D16 CCT GM C RGB";
                case DmxProfile.i101_D16_CCT_GM_H_SAT: return "D16 CCT GM H SAT";
                case DmxProfile.i102_D16_X_Y: return "D16 X Y";
                case DmxProfile.i103_D_CCT_GM_CRO_RGB_S: return "D CCT GM CRO RGB S";
                case DmxProfile.i104_D_CCT_GM_HUE_SAT_S: return "D CCT GM HUE SAT S";
                case DmxProfile.i105_D16_CCT_GM_H_SAT_S: return "D16 CCT GM H SAT S";
                case DmxProfile.i106_D16_X_Y_S: return "D16 X Y S";
                case DmxProfile.i107_D_CCT_GM_CRO_RGB_S: return "D CCT GM CRO RGB S";
                case DmxProfile.i108_D_CCT_GM_HUE_SAT_S: return "D CCT GM HUE SAT S";
                case DmxProfile.i109_D16_CCT_GM_H_SAT_S: return "D16 CCT GM H SAT S";
                case DmxProfile.i110_D16_X_Y_S: return "D16 X Y S";
                case DmxProfile.i111_D_CCT_GM_CRO_RGB: return "D CCT GM CRO RGB";
                case DmxProfile.i112_D_CCT_GM_HUE_SAT: return "D CCT GM HUE SAT";
                // The seven members i137 to i143 all return the same text, so only a numeric
                // prefix from FormatProfile can separate them in displayed output.
                case DmxProfile.i113_D16_CCT_GM_C_RGB: return "D16 CCT GM C RGB";
                case DmxProfile.i114_D16_CCT_GM_H_SAT: return "D16 CCT GM H SAT";
                case DmxProfile.i115_D16_X_Y: return "D16 X Y";
                case DmxProfile.i116_D_CCT_GM_CRO_RGB_S: return "D CCT GM CRO RGB S";
                case DmxProfile.i117_D_CCT_GM_HUE_SAT_S: return "D CCT GM HUE SAT S";
                case DmxProfile.i118_D16_CCT_GM_H_SAT_S: return "D16 CCT GM H SAT S";
                case DmxProfile.i119_D16_X_Y_S: return "D16 X Y S";
                case DmxProfile.i120_D_CCT_GM_CRO_RGB_S: return "D CCT GM CRO RGB S";
                case DmxProfile.i121_D_CCT_GM_HUE_SAT_S: return "D CCT GM HUE SAT S";
                case DmxProfile.i122_D16_CCT_GM_H_SAT_S: return "D16 CCT GM H SAT S";
                case DmxProfile.i123_D16_X_Y_S: return "D16 X Y S";
                case DmxProfile.i124_D_CCT_GM_CRO_RGB: return "D CCT GM CRO RGB";
                case DmxProfile.i125_D_CCT_GM_HUE_SAT: return "D CCT GM HUE SAT";
                case DmxProfile.i126_D16_CCT_GM_C_RGB: return "D16 CCT GM C RGB";
                case DmxProfile.i127_D16_CCT_GM_H_SAT: return "D16 CCT GM H SAT";
                case DmxProfile.i128_D16_X_Y: return "D16 X Y";
                case DmxProfile.i129_D_CCT_GM_CRO_RGB_S: return "D CCT GM CRO RGB S";
                case DmxProfile.i130_D_CCT_GM_HUE_SAT_S: return "D CCT GM HUE SAT S";
                case DmxProfile.i131_D16_CCT_GM_H_SAT_S: return "D16 CCT GM H SAT S";
                case DmxProfile.i132_D16_X_Y_S: return "D16 X Y S";
                case DmxProfile.i133_D_CCT_GM_CRO_RGB_S: return "D CCT GM CRO RGB S";
                case DmxProfile.i134_D_CCT_GM_HUE_SAT_S: return "D CCT GM HUE SAT S";
                case DmxProfile.i135_D16_CCT_GM_H_SAT_S: return "D16 CCT GM H SAT S";
                case DmxProfile.i136_D16_X_Y_S: return "D16 X Y S";
                case DmxProfile.i137_D16_CCT_GM_C_RGB_S: return "D16 CCT GM C RGB S";
                case DmxProfile.i138_D16_CCT_GM_C_RGB_S: return "D16 CCT GM C RGB S";
                case DmxProfile.i139_D16_CCT_GM_C_RGB_S: return "D16 CCT GM C RGB S";
                case DmxProfile.i140_D16_CCT_GM_C_RGB_S: return "D16 CCT GM C RGB S";
                case DmxProfile.i141_D16_CCT_GM_C_RGB_S: return "D16 CCT GM C RGB S";
                case DmxProfile.i142_D16_CCT_GM_C_RGB_S: return "D16 CCT GM C RGB S";
                case DmxProfile.i143_D16_CCT_GM_C_RGB_S: return "D16 CCT GM C RGB S";
                // Uses two dashes, unlike the three returned for i0_UNKNOWN, so the two unknown
                // members still produce different labels.
                case DmxProfile.o0_UNKNOWN: return "--";
                case DmxProfile.o1_RGBS: return "RGBS";
                case DmxProfile.o2_Effect_Mode_FIX: return "Effect Mode FIX";
                case DmxProfile.o3_Effect_Mode_RGB: return "Effect Mode RGB";
                case DmxProfile.o4_RGBS_RGBS: return "RGBS RGBS";
                // This label has no dots, unlike the similar i-series labels such as "RGB RGB ..
                // SS".
                case DmxProfile.o5_RGB_RGB_SS: return "RGB RGB SS";
                default:
                    // Any value without a case ends here, such as an integer cast to DmxProfile
                    // that matches no member. The message embeds the enum's string form of the
                    // value, which for such a cast is just the number. The base Exception type is
                    // thrown, so callers have no narrower type to catch.
                    throw new Exception(string.Format("Unknown dmx profile: {0}", profile));
            }
        }
    }
}
