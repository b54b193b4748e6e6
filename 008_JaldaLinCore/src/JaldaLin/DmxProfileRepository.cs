/*
 * Maps a fixture's DMX settings (the ax flag, the pixel mode and the strobe mode) to the DMX
 * tables it can offer and the profile behind each table, and maps them back again. The static
 * constructor fills two forward tables: _odata for ax false, keyed by pixels, and _idata for ax
 * true, keyed by pixels and then strobe. It then walks both tables to fill ProfileInfos, with one
 * AddProfile call per entry. GetOptions picks one inner table through GetOptionsInternal and turns
 * each profile into display text with DmxProfileStrings.FormatProfile. This class never changes
 * the forward tables after they are built, so every later call only reads them.
 */
using System.Collections.Generic;


namespace JaldaLin
{
    /// <summary>
    /// All state is static and filled by the static constructor, so one shared set of tables serves
    /// every caller in the application domain.
    /// </summary>
    public static class DmxProfileRepository
    {

        /// <summary>
        /// Reverse index that BuildReverseData fills from both forward tables. The setter is
        /// private and only BuildReverseData assigns it, so a caller sees a filled map from its
        /// first access, because reading the property runs the static constructor first.
        /// </summary>
        public static DmxProfileInfoMap ProfileInfos { get; private set; }

        /// <summary>
        /// BuildData must run first, because BuildReverseData enumerates _odata and _idata and
        /// would fail on a null field. The runtime runs this once, before the first use of any
        /// static member. If it throws, the runtime reports a TypeInitializationException on every
        /// later use of the class.
        /// </summary>
        static DmxProfileRepository() { BuildData(); BuildReverseData(); }

        /// <summary>
        /// Calling this early moves the table build, and any exception from it, to a point the
        /// caller chooses rather than the first GetOptions call.
        /// </summary>
        public static void Init() { } // the first call builds the tables (static constructor)

        /// <summary>
        /// Returns the offered tables for the given settings, each paired with its profile's
        /// display text, in a new dictionary on every call. It returns null, not an empty
        /// dictionary, when GetOptionsInternal finds no table for the combination, for instance ax
        /// true with strobe NOT_SET, so callers must check for null.
        /// </summary>
        public static Dictionary<DmxTable, string> GetOptions(bool ax, DmxStrobe strobe, DmxPixels pixels)
        {
            Dictionary<DmxTable, string> rv = new Dictionary<DmxTable, string>();
            DmxTableMap optionsInternal = GetOptionsInternal(ax, strobe, pixels);
            if (optionsInternal == null) return null;
            // Every inner table holds an UNDEFINED entry, so a non-null result always includes
            // DmxTable.UNDEFINED with the text of o0_UNKNOWN or i0_UNKNOWN.
            foreach (KeyValuePair<DmxTable, DmxProfile> kvp in optionsInternal)
            {
                string value = DmxProfileStrings.FormatProfile(kvp.Value);
                rv.Add(kvp.Key, value);
            }
            return rv;
        }
        // The fan channel comes after the profile's channels, so the tables on offer are the same with or without it.
        public static Dictionary<DmxTable, string> GetOptions(bool ax, DmxFan fan, DmxStrobe strobe, DmxPixels pixels) => GetOptions(ax, strobe, pixels);

        /// <summary>
        /// Hands back the DmxTableMap stored inside _odata or _idata itself, not a copy, so any
        /// caller of this method must only read it. GetOptions does this by building its own
        /// dictionary from the entries.
        /// </summary>
        private static DmxTableMap GetOptionsInternal(bool ax, DmxStrobe strobe, DmxPixels pixels)
        {
            DmxTableMap rv = null;
            DmxStrobeMap dmxStrobeMap;
            // With ax false the strobe argument plays no part, because _odata has no strobe level.
            if (ax == false)
            {
                switch (pixels)
                {
                    case DmxPixels.ONE_0:
                        _odata.TryGetValue(DmxPixels.ONE_0, out rv);
                        break;
                    // Any pixels value other than ONE_0, such as QUARTER_1 or HALF_3, falls back
                    // to the ALL_2 table. So with ax false there are only two outcomes: 4 tables
                    // for ONE_0 and 5 for every other value.
                    default:
                        _odata.TryGetValue(DmxPixels.ALL_2, out rv); 
                        break;
                }
            }
            else
            {
                // ONE_0 has only OFF_2 and SINGLE_0 entries in _idata, so a MULTIPLE_1 request
                // would find nothing and is lowered to SINGLE_0. Example: ax true, ONE_0 and
                // MULTIPLE_1 return the SINGLE_0 table, whose RGBSRGBS_0_0 entry is i8_RGBS. Only
                // the local parameter changes.
                if (pixels == DmxPixels.ONE_0 && strobe == DmxStrobe.MULTIPLE_1) strobe = DmxStrobe.SINGLE_0;
                // TryGetValue leaves dmxStrobeMap null when pixels has no entry; only ONE_0,
                // QUARTER_1, ALL_2 and HALF_3 have one. The null-conditional call then skips the
                // strobe lookup, so rv stays null.
                _idata.TryGetValue(pixels, out dmxStrobeMap);
                // A strobe with no entry for these pixels, such as NOT_SET, makes TryGetValue set
                // rv to null through the out parameter.
                dmxStrobeMap?.TryGetValue(strobe, out rv);
            }
            return rv;
        }

        /// <summary>
        /// Forward table for ax false: pixels, then table, then profile. Only ONE_0 and ALL_2 are
        /// keys, which matches the two branches in GetOptionsInternal.
        /// </summary>
        private static DmxPixelsTableMap _odata;
        /// <summary>
        /// Forward table for ax true: pixels, then strobe, then table, then profile. ONE_0 has two
        /// strobe keys with 15 tables each and lacks RGBRGBSS_1_1. QUARTER_1, ALL_2 and HALF_3 each
        /// have three strobe keys with 16 tables each.
        /// </summary>
        private static DmxPixelsStrobeMap _idata;

        /// <summary>
        /// A row added here appears both in GetOptions and in ProfileInfos, because
        /// BuildReverseData derives the reverse map from these two fields alone. Each entry goes
        /// through the map type's Add via the collection initializer, so table keys within one
        /// inner map must stay distinct.
        /// </summary>
        private static void BuildData()
        {
            // In both pixel groups UNDEFINED maps to o0_UNKNOWN and the two effect-mode tables map
            // to o2 and o3; only the colour tables differ. ALL_2 also offers RGBRGBSS_1_1, which
            // ONE_0 lacks, giving 5 entries against 4.
            _odata = new DmxPixelsTableMap {
                { DmxPixels.ONE_0, new DmxTableMap {
                    { DmxTable.UNDEFINED, DmxProfile.o0_UNKNOWN },
                    { DmxTable.RGBSRGBS_0_0, DmxProfile.o1_RGBS },
                    { DmxTable.EFFECT_MODE_FIX_2_13, DmxProfile.o2_Effect_Mode_FIX },
                    { DmxTable.EFFECT_MODE_RGB_3_14, DmxProfile.o3_Effect_Mode_RGB },}
                },
                { DmxPixels.ALL_2, new DmxTableMap {
                    { DmxTable.UNDEFINED, DmxProfile.o0_UNKNOWN },
                    { DmxTable.RGBSRGBS_0_0, DmxProfile.o4_RGBS_RGBS },
                    { DmxTable.RGBRGBSS_1_1, DmxProfile.o5_RGB_RGB_SS },
                    { DmxTable.EFFECT_MODE_FIX_2_13, DmxProfile.o2_Effect_Mode_FIX },
                    { DmxTable.EFFECT_MODE_RGB_3_14, DmxProfile.o3_Effect_Mode_RGB },}
                },
            };
            // In all eleven inner maps, UNDEFINED maps to i0_UNKNOWN and the two effect-mode
            // tables map to i15_Effect_Mode_FIX and i16_Effect_Mode_RGB. Those three profiles are
            // the same whatever the pixels and strobe settings are.
            _idata = new DmxPixelsStrobeMap {
                { DmxPixels.ONE_0, new DmxStrobeMap {
                    { DmxStrobe.OFF_2, new DmxTableMap {
                        { DmxTable.UNDEFINED, DmxProfile.i0_UNKNOWN },
                        { DmxTable.RGBSRGBS_0_0, DmxProfile.i1_RGB },
                        { DmxTable.RGBW_6_2, DmxProfile.i2_RGBW },
                        { DmxTable.RGBAW_4_3, DmxProfile.i3_RGBAW },
                        { DmxTable.DRGB_7_4, DmxProfile.i4_DIM_RGB },
                        { DmxTable.DRGBW_8_5, DmxProfile.i5_DIM_RGBW },
                        { DmxTable.DRGBAW_9_6, DmxProfile.i6_DIM_RGBAW },
                        { DmxTable.RGBCCT_5_7, DmxProfile.i7_RGB_CCT_DIM_IND },
                        { DmxTable.DCCTGMCRORGB_10_8, DmxProfile.i89_D_CCT_GM_CRO_RGB },
                        { DmxTable.DCCTGMHUESAT_11_9, DmxProfile.i90_D_CCT_GM_HUE_SAT },
                        { DmxTable.D16CCTGMCRGB_12_10, DmxProfile.i91_D16_CCT_GM_C_RGB },
                        { DmxTable.D16CCTGMHSAT_13_11, DmxProfile.i92_D16_CCT_GM_H_SAT },
                        { DmxTable.D16XY_14_12, DmxProfile.i93_D16_X_Y },
                        { DmxTable.EFFECT_MODE_FIX_2_13, DmxProfile.i15_Effect_Mode_FIX },
                        { DmxTable.EFFECT_MODE_RGB_3_14, DmxProfile.i16_Effect_Mode_RGB },}
                    },
                    { DmxStrobe.SINGLE_0, new DmxTableMap {
                        { DmxTable.UNDEFINED, DmxProfile.i0_UNKNOWN },
                        { DmxTable.RGBSRGBS_0_0, DmxProfile.i8_RGBS },
                        { DmxTable.RGBW_6_2, DmxProfile.i9_RGBWS },
                        { DmxTable.RGBAW_4_3, DmxProfile.i10_RGBAWS },
                        { DmxTable.DRGB_7_4, DmxProfile.i11_DIM_RGBS },
                        { DmxTable.DRGBW_8_5, DmxProfile.i12_DIM_RGBWS },
                        { DmxTable.DRGBAW_9_6, DmxProfile.i13_DIM_RGBAWS },
                        { DmxTable.RGBCCT_5_7, DmxProfile.i14_RGB_CCT_DIM_IND_S },
                        { DmxTable.DCCTGMCRORGB_10_8, DmxProfile.i94_D_CCT_GM_CRO_RGB_S },
                        { DmxTable.DCCTGMHUESAT_11_9, DmxProfile.i95_D_CCT_GM_HUE_SAT_S },
                        { DmxTable.D16CCTGMCRGB_12_10, DmxProfile.i137_D16_CCT_GM_C_RGB_S },
                        { DmxTable.D16CCTGMHSAT_13_11, DmxProfile.i96_D16_CCT_GM_H_SAT_S },
                        { DmxTable.D16XY_14_12, DmxProfile.i97_D16_X_Y_S },
                        { DmxTable.EFFECT_MODE_FIX_2_13, DmxProfile.i15_Effect_Mode_FIX },
                        { DmxTable.EFFECT_MODE_RGB_3_14, DmxProfile.i16_Effect_Mode_RGB },}
                    },}
                },
                { DmxPixels.QUARTER_1, new DmxStrobeMap {
                    { DmxStrobe.OFF_2, new DmxTableMap {
                        { DmxTable.UNDEFINED, DmxProfile.i0_UNKNOWN },
                        { DmxTable.RGBSRGBS_0_0, DmxProfile.i17_RGB_X_RGB_X },
                        { DmxTable.RGBRGBSS_1_1, DmxProfile.i18_RGB_RGB },
                        { DmxTable.RGBW_6_2, DmxProfile.i19_RGBW_RGBW },
                        { DmxTable.RGBAW_4_3, DmxProfile.i20_RGBAW_RGBAW },
                        { DmxTable.DRGB_7_4, DmxProfile.i21_DIM_RGB_DIM_RGB },
                        { DmxTable.DRGBW_8_5, DmxProfile.i22_DIM_RGBW_DIM_RGBW },
                        { DmxTable.DRGBAW_9_6, DmxProfile.i23_DIM_RGBAW_DIM_RGBAW },
                        { DmxTable.RGBCCT_5_7, DmxProfile.i24_RGB_CCT_DIM_IND },
                        { DmxTable.DCCTGMCRORGB_10_8, DmxProfile.i98_D_CCT_GM_CRO_RGB },
                        { DmxTable.DCCTGMHUESAT_11_9, DmxProfile.i99_D_CCT_GM_HUE_SAT },
                        { DmxTable.D16CCTGMCRGB_12_10, DmxProfile.i100_D16_CCT_GM_C_RGB },
                        { DmxTable.D16CCTGMHSAT_13_11, DmxProfile.i101_D16_CCT_GM_H_SAT },
                        { DmxTable.D16XY_14_12, DmxProfile.i102_D16_X_Y },
                        { DmxTable.EFFECT_MODE_FIX_2_13, DmxProfile.i15_Effect_Mode_FIX },
                        { DmxTable.EFFECT_MODE_RGB_3_14, DmxProfile.i16_Effect_Mode_RGB },}
                    },
                    { DmxStrobe.SINGLE_0, new DmxTableMap {
                        { DmxTable.UNDEFINED, DmxProfile.i0_UNKNOWN },
                        { DmxTable.RGBSRGBS_0_0, DmxProfile.i25_RGB_X_RGBS },
                        { DmxTable.RGBRGBSS_1_1, DmxProfile.i26_RGB_RGB_XX_S },
                        { DmxTable.RGBW_6_2, DmxProfile.i27_RGBW_RGBW_XX_S },
                        { DmxTable.RGBAW_4_3, DmxProfile.i28_RGBAW_RGBAW_XX_S },
                        { DmxTable.DRGB_7_4, DmxProfile.i29_DIM_RGB_DIM_RGB_XX_S },
                        { DmxTable.DRGBW_8_5, DmxProfile.i30_DIM_RGBW_DIM_RGBW_XX_S },
                        { DmxTable.DRGBAW_9_6, DmxProfile.i31_DIM_RGBAW_DIM_RGBAW_XX_S },
                        { DmxTable.RGBCCT_5_7, DmxProfile.i32_RGB_CCT_DIM_IND_S },
                        { DmxTable.DCCTGMCRORGB_10_8, DmxProfile.i103_D_CCT_GM_CRO_RGB_S },
                        { DmxTable.DCCTGMHUESAT_11_9, DmxProfile.i104_D_CCT_GM_HUE_SAT_S },
                        { DmxTable.D16CCTGMCRGB_12_10, DmxProfile.i138_D16_CCT_GM_C_RGB_S },
                        { DmxTable.D16CCTGMHSAT_13_11, DmxProfile.i105_D16_CCT_GM_H_SAT_S },
                        { DmxTable.D16XY_14_12, DmxProfile.i106_D16_X_Y_S },
                        { DmxTable.EFFECT_MODE_FIX_2_13, DmxProfile.i15_Effect_Mode_FIX },
                        { DmxTable.EFFECT_MODE_RGB_3_14, DmxProfile.i16_Effect_Mode_RGB },}
                    },
                    { DmxStrobe.MULTIPLE_1, new DmxTableMap {
                        { DmxTable.UNDEFINED, DmxProfile.i0_UNKNOWN },
                        { DmxTable.RGBSRGBS_0_0, DmxProfile.i33_RGBS_RGBS },
                        { DmxTable.RGBRGBSS_1_1, DmxProfile.i34_RGB_RGB_XX_SS },
                        { DmxTable.RGBW_6_2, DmxProfile.i35_RGBWS_RGBWS },
                        { DmxTable.RGBAW_4_3, DmxProfile.i36_RGBAWS_RGBAWS },
                        { DmxTable.DRGB_7_4, DmxProfile.i37_DIM_RGBS_DIM_RGBS },
                        { DmxTable.DRGBW_8_5, DmxProfile.i38_DIM_RGBWS_DIM_RGBWS },
                        { DmxTable.DRGBAW_9_6, DmxProfile.i39_DIM_RGBAWS_DIM_RGBAWS },
                        { DmxTable.RGBCCT_5_7, DmxProfile.i40_RGB_CCT_DIM_IND_S },
                        { DmxTable.DCCTGMCRORGB_10_8, DmxProfile.i107_D_CCT_GM_CRO_RGB_S },
                        { DmxTable.DCCTGMHUESAT_11_9, DmxProfile.i108_D_CCT_GM_HUE_SAT_S },
                        { DmxTable.D16CCTGMCRGB_12_10, DmxProfile.i139_D16_CCT_GM_C_RGB_S },
                        { DmxTable.D16CCTGMHSAT_13_11, DmxProfile.i109_D16_CCT_GM_H_SAT_S },
                        { DmxTable.D16XY_14_12, DmxProfile.i110_D16_X_Y_S },
                        { DmxTable.EFFECT_MODE_FIX_2_13, DmxProfile.i15_Effect_Mode_FIX },
                        { DmxTable.EFFECT_MODE_RGB_3_14, DmxProfile.i16_Effect_Mode_RGB },}
                    },}
                },
                { DmxPixels.ALL_2, new DmxStrobeMap {
                    { DmxStrobe.OFF_2, new DmxTableMap {
                        { DmxTable.UNDEFINED, DmxProfile.i0_UNKNOWN },
                        { DmxTable.RGBSRGBS_0_0, DmxProfile.i41_RGB_X_RGB_X },
                        { DmxTable.RGBRGBSS_1_1, DmxProfile.i42_RGB_RGB },
                        { DmxTable.RGBW_6_2, DmxProfile.i43_RGBW_RGBW },
                        { DmxTable.RGBAW_4_3, DmxProfile.i44_RGBAW_RGBAW },
                        { DmxTable.DRGB_7_4, DmxProfile.i45_DIM_RGB_DIM_RGB },
                        { DmxTable.DRGBW_8_5, DmxProfile.i46_DIM_RGBW_DIM_RGBW },
                        { DmxTable.DRGBAW_9_6, DmxProfile.i47_DIM_RGBAW_DIM_RGBAW },
                        { DmxTable.RGBCCT_5_7, DmxProfile.i48_RGB_CCT_DIM_IND },
                        { DmxTable.DCCTGMCRORGB_10_8, DmxProfile.i111_D_CCT_GM_CRO_RGB },
                        { DmxTable.DCCTGMHUESAT_11_9, DmxProfile.i112_D_CCT_GM_HUE_SAT },
                        { DmxTable.D16CCTGMCRGB_12_10, DmxProfile.i113_D16_CCT_GM_C_RGB },
                        { DmxTable.D16CCTGMHSAT_13_11, DmxProfile.i114_D16_CCT_GM_H_SAT },
                        { DmxTable.D16XY_14_12, DmxProfile.i115_D16_X_Y },
                        { DmxTable.EFFECT_MODE_FIX_2_13, DmxProfile.i15_Effect_Mode_FIX },
                        { DmxTable.EFFECT_MODE_RGB_3_14, DmxProfile.i16_Effect_Mode_RGB },}
                    },
                    { DmxStrobe.SINGLE_0, new DmxTableMap {
                        { DmxTable.UNDEFINED, DmxProfile.i0_UNKNOWN },
                        { DmxTable.RGBSRGBS_0_0, DmxProfile.i49_RGB_X_RGBS },
                        { DmxTable.RGBRGBSS_1_1, DmxProfile.i50_RGB_RGB_XX_S },
                        { DmxTable.RGBW_6_2, DmxProfile.i51_RGBW_RGBW_XX_S },
                        { DmxTable.RGBAW_4_3, DmxProfile.i52_RGBAW_RGBAW_XX_S },
                        { DmxTable.DRGB_7_4, DmxProfile.i53_DIM_RGB_DIM_RGB_XX_S },
                        { DmxTable.DRGBW_8_5, DmxProfile.i54_DIM_RGBW_DIM_RGBW_XX_S },
                        { DmxTable.DRGBAW_9_6, DmxProfile.i55_DIM_RGBAW_DIM_RGBAW_XX_S },
                        { DmxTable.RGBCCT_5_7, DmxProfile.i56_RGB_CCT_DIM_IND_S },
                        { DmxTable.DCCTGMCRORGB_10_8, DmxProfile.i116_D_CCT_GM_CRO_RGB_S },
                        { DmxTable.DCCTGMHUESAT_11_9, DmxProfile.i117_D_CCT_GM_HUE_SAT_S },
                        { DmxTable.D16CCTGMCRGB_12_10, DmxProfile.i140_D16_CCT_GM_C_RGB_S },
                        { DmxTable.D16CCTGMHSAT_13_11, DmxProfile.i118_D16_CCT_GM_H_SAT_S },
                        { DmxTable.D16XY_14_12, DmxProfile.i119_D16_X_Y_S },
                        { DmxTable.EFFECT_MODE_FIX_2_13, DmxProfile.i15_Effect_Mode_FIX },
                        { DmxTable.EFFECT_MODE_RGB_3_14, DmxProfile.i16_Effect_Mode_RGB },}
                    },
                    { DmxStrobe.MULTIPLE_1, new DmxTableMap {
                        { DmxTable.UNDEFINED, DmxProfile.i0_UNKNOWN },
                        { DmxTable.RGBSRGBS_0_0, DmxProfile.i57_RGBS_RGBS },
                        { DmxTable.RGBRGBSS_1_1, DmxProfile.i58_RGB_RGB_XX_SS },
                        { DmxTable.RGBW_6_2, DmxProfile.i59_RGBWS_RGBWS },
                        { DmxTable.RGBAW_4_3, DmxProfile.i60_RGBAWS_RGBAWS },
                        { DmxTable.DRGB_7_4, DmxProfile.i61_DIM_RGBS_DIM_RGBS },
                        { DmxTable.DRGBW_8_5, DmxProfile.i62_DIM_RGBWS_DIM_RGBWS },
                        { DmxTable.DRGBAW_9_6, DmxProfile.i63_DIM_RGBAWS_DIM_RGBAWS },
                        { DmxTable.RGBCCT_5_7, DmxProfile.i64_RGB_CCT_DIM_IND_S },
                        { DmxTable.DCCTGMCRORGB_10_8, DmxProfile.i120_D_CCT_GM_CRO_RGB_S },
                        { DmxTable.DCCTGMHUESAT_11_9, DmxProfile.i121_D_CCT_GM_HUE_SAT_S },
                        { DmxTable.D16CCTGMCRGB_12_10, DmxProfile.i141_D16_CCT_GM_C_RGB_S },
                        { DmxTable.D16CCTGMHSAT_13_11, DmxProfile.i122_D16_CCT_GM_H_SAT_S },
                        { DmxTable.D16XY_14_12, DmxProfile.i123_D16_X_Y_S },
                        { DmxTable.EFFECT_MODE_FIX_2_13, DmxProfile.i15_Effect_Mode_FIX },
                        { DmxTable.EFFECT_MODE_RGB_3_14, DmxProfile.i16_Effect_Mode_RGB },}
                    },}
                },
                { DmxPixels.HALF_3, new DmxStrobeMap {
                    { DmxStrobe.OFF_2, new DmxTableMap {
                        { DmxTable.UNDEFINED, DmxProfile.i0_UNKNOWN },
                        { DmxTable.RGBSRGBS_0_0, DmxProfile.i65_RGB_X_RGB_X },
                        { DmxTable.RGBRGBSS_1_1, DmxProfile.i66_RGB_RGB },
                        { DmxTable.RGBW_6_2, DmxProfile.i67_RGBW_RGBW },
                        { DmxTable.RGBAW_4_3, DmxProfile.i68_RGBAW_RGBAW },
                        { DmxTable.DRGB_7_4, DmxProfile.i69_DIM_RGB_DIM_RGB },
                        { DmxTable.DRGBW_8_5, DmxProfile.i70_DIM_RGBW_DIM_RGBW },
                        { DmxTable.DRGBAW_9_6, DmxProfile.i71_DIM_RGBAW_DIM_RGBAW },
                        { DmxTable.RGBCCT_5_7, DmxProfile.i72_RGB_CCT_DIM_IND },
                        { DmxTable.DCCTGMCRORGB_10_8, DmxProfile.i124_D_CCT_GM_CRO_RGB },
                        { DmxTable.DCCTGMHUESAT_11_9, DmxProfile.i125_D_CCT_GM_HUE_SAT },
                        { DmxTable.D16CCTGMCRGB_12_10, DmxProfile.i126_D16_CCT_GM_C_RGB },
                        { DmxTable.D16CCTGMHSAT_13_11, DmxProfile.i127_D16_CCT_GM_H_SAT },
                        { DmxTable.D16XY_14_12, DmxProfile.i128_D16_X_Y },
                        { DmxTable.EFFECT_MODE_FIX_2_13, DmxProfile.i15_Effect_Mode_FIX },
                        { DmxTable.EFFECT_MODE_RGB_3_14, DmxProfile.i16_Effect_Mode_RGB },}
                    },
                    { DmxStrobe.SINGLE_0, new DmxTableMap {
                        { DmxTable.UNDEFINED, DmxProfile.i0_UNKNOWN },
                        { DmxTable.RGBSRGBS_0_0, DmxProfile.i73_RGB_X_RGBS },
                        { DmxTable.RGBRGBSS_1_1, DmxProfile.i74_RGB_RGB_XX_S },
                        { DmxTable.RGBW_6_2, DmxProfile.i75_RGBW_RGBW_XX_S },
                        { DmxTable.RGBAW_4_3, DmxProfile.i76_RGBAW_RGBAW_XX_S },
                        { DmxTable.DRGB_7_4, DmxProfile.i77_DIM_RGB_DIM_RGB_XX_S },
                        { DmxTable.DRGBW_8_5, DmxProfile.i78_DIM_RGBW_DIM_RGBW_XX_S },
                        { DmxTable.DRGBAW_9_6, DmxProfile.i79_DIM_RGBAW_DIM_RGBAW_XX_S },
                        { DmxTable.RGBCCT_5_7, DmxProfile.i80_RGB_CCT_DIM_IND_S },
                        { DmxTable.DCCTGMCRORGB_10_8, DmxProfile.i129_D_CCT_GM_CRO_RGB_S },
                        { DmxTable.DCCTGMHUESAT_11_9, DmxProfile.i130_D_CCT_GM_HUE_SAT_S },
                        { DmxTable.D16CCTGMCRGB_12_10, DmxProfile.i142_D16_CCT_GM_C_RGB_S },
                        { DmxTable.D16CCTGMHSAT_13_11, DmxProfile.i131_D16_CCT_GM_H_SAT_S },
                        { DmxTable.D16XY_14_12, DmxProfile.i132_D16_X_Y_S },
                        { DmxTable.EFFECT_MODE_FIX_2_13, DmxProfile.i15_Effect_Mode_FIX },
                        { DmxTable.EFFECT_MODE_RGB_3_14, DmxProfile.i16_Effect_Mode_RGB },}
                    },
                    { DmxStrobe.MULTIPLE_1, new DmxTableMap {
                        { DmxTable.UNDEFINED, DmxProfile.i0_UNKNOWN },
                        { DmxTable.RGBSRGBS_0_0, DmxProfile.i81_RGBS_RGBS },
                        { DmxTable.RGBRGBSS_1_1, DmxProfile.i82_RGB_RGB_XX_SS },
                        { DmxTable.RGBW_6_2, DmxProfile.i83_RGBWS_RGBWS },
                        { DmxTable.RGBAW_4_3, DmxProfile.i84_RGBAWS_RGBAWS },
                        { DmxTable.DRGB_7_4, DmxProfile.i85_DIM_RGBS_DIM_RGBS },
                        { DmxTable.DRGBW_8_5, DmxProfile.i86_DIM_RGBWS_DIM_RGBWS },
                        { DmxTable.DRGBAW_9_6, DmxProfile.i87_DIM_RGBAWS_DIM_RGBAWS },
                        { DmxTable.RGBCCT_5_7, DmxProfile.i88_RGB_CCT_DIM_IND_S },
                        { DmxTable.DCCTGMCRORGB_10_8, DmxProfile.i133_D_CCT_GM_CRO_RGB_S },
                        { DmxTable.DCCTGMHUESAT_11_9, DmxProfile.i134_D_CCT_GM_HUE_SAT_S },
                        { DmxTable.D16CCTGMCRGB_12_10, DmxProfile.i143_D16_CCT_GM_C_RGB_S },
                        { DmxTable.D16CCTGMHSAT_13_11, DmxProfile.i135_D16_CCT_GM_H_SAT_S },
                        { DmxTable.D16XY_14_12, DmxProfile.i136_D16_X_Y_S },
                        { DmxTable.EFFECT_MODE_FIX_2_13, DmxProfile.i15_Effect_Mode_FIX },
                        { DmxTable.EFFECT_MODE_RGB_3_14, DmxProfile.i16_Effect_Mode_RGB },}
                    },}
                },
            };
        }

        /// <summary>
        /// Passes every forward entry to ProfileInfos.AddProfile along with the ax flag, pixels,
        /// strobe and table that select it. The same profile arrives more than once:
        /// i15_Effect_Mode_FIX comes from all eleven inner maps of _idata, and o2 and o3 come twice
        /// from _odata. How repeats are stored is up to AddProfile.
        /// </summary>
        private static void BuildReverseData()
        {
            // A fresh map is assigned before filling. The static constructor calls this once,
            // after BuildData has set both fields.
            ProfileInfos = new DmxProfileInfoMap();

            foreach (KeyValuePair<DmxPixels, DmxTableMap> dTP in _odata)
            {
                foreach (KeyValuePair<DmxTable, DmxProfile> tP in dTP.Value)
                {
                    // Entries from _odata carry ax false and DmxStrobe.NOT_SET, because that table
                    // has no strobe level to report.
                    ProfileInfos.AddProfile(false, dTP.Key, DmxStrobe.NOT_SET, tP.Key, tP.Value);
                }
            }
            // _odata above yields 9 calls. _idata yields 174: 2 strobe maps of 15 entries for
            // ONE_0, plus 9 maps of 16 for the other three pixel values.
            foreach (KeyValuePair<DmxPixels, DmxStrobeMap> dSM in _idata)
            {
                foreach (KeyValuePair<DmxStrobe, DmxTableMap> sTP in dSM.Value)
                {
                    foreach (KeyValuePair<DmxTable, DmxProfile> tP in sTP.Value)
                    {
                        // Here ax is true and the strobe is the actual key from _idata, never
                        // NOT_SET, so the reverse entries from the two tables can be told apart by
                        // both values.
                        ProfileInfos.AddProfile(true, dSM.Key, sTP.Key, tP.Key, tP.Value);
                    }
                }
            }
        }
    }
}
