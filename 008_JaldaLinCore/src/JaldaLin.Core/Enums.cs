/*
 * Defines the numeric codes for light targets, layer effects, layer parameters, layer states,
 * police patterns, program functions, logging levels, product, platform, version and radio-region
 * indexes, and firmware update instructions. Codes written to XML carry an XmlEnum attribute with
 * their number as text, so the number is serialized rather than the member name. Many members are
 * aliases that share a value with a coded member and are marked XmlIgnore, so the coded member is
 * the one tied to the XML text. Aliases with the same value can't be told apart once stored: two
 * case labels for them in one switch won't compile, and Enum.ToString may return either name.
 */
using System;
using System.Xml.Serialization;

namespace JaldaLin
{
    /******* aoConst.php => types of targets *******/
    public enum TargetTypes
    {
        /// <summary>
        /// Members without an explicit value take the previous value plus one, so Set through
        /// SetWizard become 1 to 5, matching their XmlEnum text. Inserting a member in this run
        /// would shift those numbers away from their XML strings.
        /// </summary>
        [XmlEnum("0")]
        All = 0,

        [XmlEnum("1")]
        Set,

        [XmlEnum("2")]
        Product,

        /// <summary>
        /// The next member counts on from this alias. ProductType is 2, so __not__used__Groups
        /// becomes 3, which still agrees with its XmlEnum text.
        /// </summary>
        [XmlIgnore]
        ProductType = Product,

        [XmlEnum("3")]
        __not__used__Groups,

        [XmlEnum("4")]
        Tapping,

        [XmlEnum("5")]
        SetWizard,

        [XmlEnum("6")]
        Mood = 6,

        [XmlEnum("7")]
        RemoteFactoryResetSettingsCrmx_7 = 7,

        [XmlEnum("8")]
        RemoteFactoryResetSettings_8 = 8,

        [XmlEnum("9")]
        RemoteFactoryResetCrmx_9 = 9,

        [XmlEnum("10")]
        RemoteFactoryResetBluetooth_10 = 10,

        [XmlEnum("11")]
        RemoteFactoryResetBluetoothCrmx_11 = 11,

        [XmlEnum("12")]
        RemoteFactoryResetBluetoothSettings_12 = 12,

        [XmlEnum("13")]
        RemoteFactoryResetBluetoothSetttingsCrmx_13 = 13,

        /// <summary>
        /// The eight multi-set codes occupy 100 to 107, apart from the single-target codes below
        /// 14.
        /// </summary>
        [XmlEnum("100")]
        MultiSet1 = 100,

        [XmlEnum("101")]
        MultiSet2 = 101,

        [XmlEnum("102")]
        MultiSet3 = 102,

        [XmlEnum("103")]
        MultiSet4 = 103,

        [XmlEnum("104")]
        MultiSet5 = 104,

        [XmlEnum("105")]
        MultiSet6 = 105,

        [XmlEnum("106")]
        MultiSet7 = 106,

        [XmlEnum("107")]
        MultiSet8 = 107,

        [XmlIgnore]
        Effect = Set,


        [XmlEnum("200")]
        Uuid = 200,

        [XmlEnum("201")]
        TappingWithInfo = 201,

        [XmlIgnore]
        AllLights = All,

        [XmlIgnore]
        SelectAll = All,

        [XmlIgnore]
        Single = SetWizard,
        [XmlIgnore]
        Target = Set, Titled = Set, Sync = Set,
        [XmlIgnore]
        LFX = Set, Pairing = Tapping, TargetSpecial = Uuid,

        /// <summary>
        /// Master and Node are negative and marked XmlIgnore, so they have no numeric XML code.
        /// Normal shares Master's value of -1.
        /// </summary>
        [XmlIgnore]
        Master = -1,
        [XmlIgnore]
        Normal = Master,

        [XmlIgnore]
        Node = -2,
        /// <summary>
        /// Center and OnBoard have neither attribute, so XmlSerializer writes them by member name
        /// rather than by number, unlike the coded members.
        /// </summary>
        Center = 202,
        OnBoard = 203,

        [XmlIgnore]
        TargetBroadcast = All,
    }

    public enum LayerFx
    {
        [XmlEnum("0")]
        Chaser = 0,

        [XmlEnum("1")]
        Police,

        [XmlEnum("2")]
        Fluorescent,

        [XmlEnum("3")]
        Paparazzi,

        [XmlEnum("4")]
        Welding,

        [XmlEnum("5")]
        Fire,

        [XmlEnum("6")]
        RandomColor,

        [XmlEnum("7")]
        Fireworks,

        [XmlEnum("8")]
        TV,

        [XmlEnum("9")]
        Gradient,

        [XmlEnum("10")]
        Zebra,

        /// <summary>
        /// None is -1, below every effect index from 0 to 10. Static, NONE and LayerNone all alias
        /// it, so a layer set to Static stores the same value as no effect.
        /// </summary>
        [XmlEnum("-1")]
        None = -1,

        [XmlIgnore]
        LayerNone = None,
        [XmlIgnore]
        LayerOneColorFade = Chaser,
        [XmlIgnore]
        LayerPoliceLights = Police,
        [XmlIgnore]
        LayerFluorescent = Fluorescent,
        [XmlIgnore]
        LayerPaparazzi = Paparazzi,
        [XmlIgnore]
        LayerWelding = Welding,
        [XmlIgnore]
        LayerFire = Fire,
        [XmlIgnore]
        LayerRandom = RandomColor,
        [XmlIgnore]
        LayerFireworks = Fireworks,
        [XmlIgnore]
        LayerTV = TV,
        [XmlIgnore]
        LayerGradient = Gradient,
        [XmlIgnore]
        LayerZebra = Zebra,
        [XmlIgnore]
        NONE = None,
        [XmlIgnore]
        Static = None,
        [XmlIgnore]
        Random = RandomColor,
        [XmlIgnore]
        Rainbow = Gradient,
        [XmlIgnore]
        ColorGradient = Gradient,
        /// <summary>
        /// Flicker, FLICKER and Random all equal RandomColor (6). Rainbow, ColorGradient and WAVE_1
        /// all equal Gradient (9).
        /// </summary>
        [XmlIgnore]
        Flicker = RandomColor,
        [XmlIgnore]
        FLICKER = RandomColor,
        [XmlIgnore]
        FLUORESCENT = Fluorescent,
        [XmlIgnore]
        Firework = Fireworks,
        [XmlIgnore]
        SPARK_1 = Paparazzi,
        [XmlIgnore]
        SPARK_AND_SHINE_1 = Welding,
        [XmlIgnore]
        WAVE_1 = Gradient,
        [XmlIgnore]
        THEATER_1 = Chaser,
    }

    /// <summary>
    /// The byte base type limits these codes to 0 through 255. Only four edge shapes (0 to 3) are
    /// defined, each with an unsuffixed alias.
    /// </summary>
    public enum LayerEdge : byte
    {

        [XmlEnum("0")]
        InOut_0 = 0,

        [XmlEnum("1")]
        EasyInOut_1,

        [XmlEnum("2")]
        InEasyOut_2,

        [XmlEnum("3")]
        EasyInEasyOut_3,

        [XmlIgnore]
        InOut = InOut_0,

        [XmlIgnore]
        EasyInOut = EasyInOut_1,

        [XmlIgnore]
        InEasyOut = InEasyOut_2,

        [XmlIgnore]
        EasyInEasyOut = EasyInEasyOut_3,
    }

    public enum LayerParam
    {
        /// <summary>
        /// Values count up from 0 with no gaps. Speed is 3, Fx is 11, FxParam0 to FxParam3 are 12
        /// to 15, ColorCount is 16, and RGB0 to RGB7 are 17 to 24. The order of these members
        /// therefore fixes each parameter's index.
        /// </summary>
        Brightness = 0,
        Start,
        Length,
        Speed,
        Direction,
        Loop,
        Edge,
        EdgeFade,
        Repeat,
        PreDelay,
        PostDelay,
        Fx,
        FxParam0,
        FxParam1,
        FxParam2,
        FxParam3,
        ColorCount,
        RGB0,
        RGB1,
        RGB2,
        RGB3,
        RGB4,
        RGB5,
        RGB6,
        RGB7,
        /// <summary>
        /// The reset and copy commands sit at 254 and 255, at the top of the byte range and far
        /// from the parameter indexes. LayerExtraParam reuses these two numbers.
        /// </summary>
        Extra_ResetLayer = 254,
        Extra_CopyLayer = 255,

        [XmlIgnore]
        Color_Count = ColorCount,
        [XmlIgnore]
        Color_0 = RGB0,
        [XmlIgnore]
        Color0 = RGB0,
        [XmlIgnore]
        Color1 = RGB1,
        [XmlIgnore]
        Color2 = RGB2,
        [XmlIgnore]
        Color3 = RGB3,
        [XmlIgnore]
        Color4 = RGB4,
        [XmlIgnore]
        Color5 = RGB5,
        [XmlIgnore]
        Color6 = RGB6,
        [XmlIgnore]
        Color7 = RGB7,

        // names the editor elements use
        [XmlIgnore]
        Repetitions = Repeat,
        [XmlIgnore]
        Speed16Bit = Speed,
        /// <summary>
        /// Red, Green and Blue all equal RGB0 (17), and Red2, Green2 and Blue2 all equal RGB1 (18).
        /// The channel names do not give separate indexes.
        /// </summary>
        [XmlIgnore]
        Red = RGB0,
        [XmlIgnore]
        Green = RGB0,
        [XmlIgnore]
        Blue = RGB0,
        [XmlIgnore]
        Red2 = RGB1,
        [XmlIgnore]
        Green2 = RGB1,
        [XmlIgnore]
        Blue2 = RGB1,
        /// <summary>
        /// C1 to C8 map to RGB0 to RGB7, which are 17 to 24. C9 maps to ColorCount, which is 16 and
        /// lies below C1.
        /// </summary>
        [XmlIgnore]
        C1 = RGB0,
        [XmlIgnore]
        C2 = RGB1,
        [XmlIgnore]
        C3 = RGB2,
        [XmlIgnore]
        C4 = RGB3,
        [XmlIgnore]
        C5 = RGB4,
        [XmlIgnore]
        C6 = RGB5,
        [XmlIgnore]
        C7 = RGB6,
        [XmlIgnore]
        C8 = RGB7,
        [XmlIgnore]
        C9 = ColorCount,

        // not stored in the layer's values (beyond ColorCount)
        [XmlIgnore]
        None = 100,
        /// <summary>
        /// Counting on from None (100), Speed16Bit_H is 101, FxSound 102, Resolution 103,
        /// Orientation 104 and Emphasis 105.
        /// </summary>
        [XmlIgnore]
        Speed16Bit_H,
        [XmlIgnore]
        FxSound,
        [XmlIgnore]
        Resolution,
        [XmlIgnore]
        Orientation,
        [XmlIgnore]
        Emphasis,
    }

    public enum LayerExtraParam
    {
        /// <summary>
        /// These take their numbers from LayerParam (254 and 255), so casting between the two enums
        /// keeps the meaning.
        /// </summary>
        Reset = LayerParam.Extra_ResetLayer,
        Copy = LayerParam.Extra_CopyLayer,
    }

    public enum LayerState
    {
        /// <summary>
        /// States run from Free (0) to Saved (4) by implicit numbering. ReadOnly shares 4 with
        /// Saved, and On shares 1 with Added.
        /// </summary>
        [XmlEnum("0")]
        Free = 0,

        [XmlEnum("1")]
        Added,

        [XmlEnum("2")]
        Volatile,

        [XmlEnum("3")]
        Modified,

        [XmlEnum("4")]
        Saved,

        [XmlIgnore]
        ReadOnly = Saved,

        [XmlIgnore]
        On = Added,
    }

    public enum LayerPoliceEffectPattern : int
    {
        /// <summary>
        /// These members have no XmlEnum attributes, so XmlSerializer uses the member names. The
        /// numeric suffix of each name repeats its value.
        /// </summary>
        None = -1,
        QuintRLRL_1 = 1,
        QuintRLLR_2 = 2,
        P1P1_3 = 3,
        P1P2_4 = 4,
        SingleRLRL_5 = 5,
        SingleRLLR_6 = 6,
        SingleP1P1_7 = 7,
        SingleP1P2_8 = 8,
        DoubleRLRL_9 = 9,
        DoubleRLLR_10 = 10,
        DoubleP1P1_11 = 11,
        DoubleP1P2_12 = 12,
        QuadRLRL_13 = 13,
        QuadRLLR_14 = 14,
        QuadP1P1_15 = 15,
        QuadP1P2_16 = 16,
        CycleAll_17 = 17,
        /// <summary>
        /// The EU patterns start at 21, which leaves 18 to 20 unassigned. Values 25 to 28 are the
        /// Unsync forms of 21 to 24, in the same order.
        /// </summary>
        EU1_21 = 21,
        EU2_22 = 22,
        EU3_23 = 23,
        EU4_24 = 24,
        EU1Unsync_25 = 25,
        EU2Unsync_26 = 26,
        EU3Unsync_27 = 27,
        EU4Unsync_28 = 28,

        [XmlIgnore]
        Quint_RL_RL = QuintRLRL_1,
        [XmlIgnore]
        Quint_RL_LR = QuintRLLR_2,
        [XmlIgnore]
        Quint_P1_P1 = P1P1_3,
        [XmlIgnore]
        Quint_P1_P2 = P1P2_4,
        [XmlIgnore]
        Single_RL_RL = SingleRLRL_5,
        [XmlIgnore]
        Single_RL_LR = SingleRLLR_6,
        [XmlIgnore]
        Single_P1_P1 = SingleP1P1_7,
        [XmlIgnore]
        Single_P1_P2 = SingleP1P2_8,
        [XmlIgnore]
        Double_RL_RL = DoubleRLRL_9,
        [XmlIgnore]
        Double_RL_LR = DoubleRLLR_10,
        [XmlIgnore]
        Double_P1_P1 = DoubleP1P1_11,
        [XmlIgnore]
        Double_P1_P2 = DoubleP1P2_12,
        [XmlIgnore]
        Quad_RL_RL = QuadRLRL_13,
        [XmlIgnore]
        Quad_RL_LR = QuadRLLR_14,
        [XmlIgnore]
        Quad_P1_P1 = QuadP1P1_15,
        [XmlIgnore]
        Quad_P1_P2 = QuadP1P2_16,
        [XmlIgnore]
        Cycle_All = CycleAll_17,
        [XmlIgnore]
        EU_1_Flash = EU1_21,
        [XmlIgnore]
        EU_2_Flashes = EU2_22,
        [XmlIgnore]
        EU_3_Flashes = EU3_23,
        [XmlIgnore]
        EU_4_Flashes = EU4_24,
        [XmlIgnore]
        EU_1_Flash_Alt = EU1Unsync_25,
        [XmlIgnore]
        EU_2_Flashes_Alt = EU2Unsync_26,
        [XmlIgnore]
        EU_3_Flashes_Alt = EU3Unsync_27,
        [XmlIgnore]
        EU_4_Flashes_Alt = EU4Unsync_28,
    }

    public enum ProgramFunction
    {
        // Strobe flash programs; media tiles (a media player) are not a function the tree's programs have.
        [XmlIgnore] Strobe = StrobeFlash, [XmlIgnore] Media = 6,

        /// <summary>
        /// Program is given 0 explicitly, so the aliases declared above it do not affect the
        /// implicit numbering. TapSync through Scene become 1 to 5, matching their XmlEnum text.
        /// </summary>
        [XmlEnum("0")]
        Program = 0,

        [XmlEnum("1")]
        TapSync,

        [XmlEnum("2")]
        Blackout,

        [XmlEnum("3")]
        DirectControl,

        [XmlEnum("4")]
        StrobeFlash,

        [XmlEnum("5")]
        Scene,

        [XmlIgnore]
        PGM = Program,
        [XmlIgnore]
        TAP = TapSync,
        [XmlIgnore]
        BLO = Blackout,
        [XmlIgnore]
        STROBE = StrobeFlash,
        [XmlIgnore]
        SCENE = Scene,
        [XmlIgnore]
        Toggle = Blackout, Advanced = TapSync, Effect = Scene,
        /// <summary>
        /// Several aliases share targets. Toggle and Tempo both equal Blackout (2), Advanced and
        /// Auto both equal TapSync (1), and Effect and PresetScene both equal Scene (5).
        /// </summary>
        [XmlIgnore]
        None = Program, Tempo = Blackout, Crossfader = DirectControl, Flash = StrobeFlash, PresetScene = Scene, Auto = TapSync,
        [XmlIgnore]
        NONE = Program, TAP_SYNC = TapSync, BLACKOUT = Blackout, STROBE_FLASH = StrobeFlash,
    }

    public enum LogLevel
    {
        /// <summary>
        /// Values run from Off (0) to All (6) in declaration order, so reordering these members
        /// changes every level's number.
        /// </summary>
        Off,
        Fatal,
        Error,
        Warn,
        Info,
        Debug,
        All
    }

    /// <summary>
    /// Index for ProductsTable value.
    /// </summary>
    public enum ProductType
    {
        Box = 0,
        Light = 1,
        Lights = Light
    }

    /// <summary>
    /// Index for Prod_Platform value.
    /// </summary>
    public enum ProductPlatform
    {
        Other = 0,
        Esp32 = 1,
        /// <summary>
        /// T4Plus is an alias with the same value, 2, as FIXSW.
        /// </summary>
        FIXSW = 2,
        T4Plus = FIXSW
    }

    /// <summary>
    /// Index for VersionList value.
    /// </summary>
    public enum VersionType
    {
        Universal = 0,
        US = 1,
        EU = 2,
        /// <summary>
        /// None is 3, between EU (2) and RU (4). Release is an alias of Universal (0).
        /// </summary>
        None = 3,
        RU = 4,
        Release = Universal
    }

    /// <summary>
    /// Index for RadioFreqRegionList value.
    /// First tested with AORoboSpot Beta.
    /// </summary>
    public enum RadioFreqRegion
    {
        // Eco regions (talkback always on): their codes are not named in the tree.
        [XmlIgnore] ECO1 = 16, [XmlIgnore] ECO2 = 17, [XmlIgnore] ECO3 = 18,

        /// <summary>
        /// Every member has an explicit value, so the declaration order (SI_11 before EU500MW_3)
        /// does not affect the numbers. Values 4, 9, 10 and 12 are unassigned.
        /// </summary>
        [XmlEnum("0")]
        EU_0 = 0,

        [XmlEnum("1")]
        US_1 = 1,

        [XmlEnum("2")]
        IS_2 = 2,

        [XmlEnum("11")]
        SI_11 = 11,

        [XmlEnum("3")]
        EU500MW_3 = 3,

        [XmlEnum("5")]
        UNKNOWN_5 = 5,

        [XmlEnum("6")]
        UNKNOWN_6 = 6,

        [XmlEnum("7")]
        UNKNOWN_7 = 7,

        [XmlEnum("8")]
        UNKNOWN_8 = 8,

        [XmlEnum("13")]
        RU_13 = 13,

        [XmlEnum("14")]
        KO_14 = 14,

        [XmlEnum("15")]
        JP_15 = 15,

        /// <summary>
        /// DEFAULT_255 is the largest byte value. NONE, Auto and NotSet all alias it.
        /// </summary>
        [XmlEnum("255")]
        DEFAULT_255 = 255,

        [XmlIgnore]
        NONE = DEFAULT_255,
        [XmlIgnore]
        Auto = DEFAULT_255,
        [XmlIgnore]
        NotSet = DEFAULT_255
    }

    /// <summary>
    /// Set of instructions depends on flash type.
    /// </summary>
    public enum UpdateInstruction
    {
        /// <summary>
        /// A16: Old school 1 button: FW flasher button => Flasher FW => Power off AP and hold FW flasher button, power on AP again
        /// </summary>
        OneButton,
        /// <summary>
        /// AX: New school 1 button: Power off AP => Power on AP and hold OK button => Flash
        /// </summary>
        OneButtonAX,
        /// <summary>
        /// OTA: Power off AP => Power on AP and hold OK button + 2 bar => Flash
        /// </summary>
        AX,
        /// <summary>
        /// ESP32: Power on AP and hold OK button (with or without cable) => Flash
        /// </summary>
        A16,

        /// <summary>
        /// The four coded instructions take 0 to 3 implicitly: OneButton 0, OneButtonAX 1, AX 2,
        /// A16 3. The aliases that follow reuse those values.
        /// </summary>
        [XmlIgnore]
        ONEBUTTON = OneButton,
        [XmlIgnore]
        ONEBUTTON_AX = OneButtonAX,
        [XmlIgnore]
        AL6 = A16,
        [XmlIgnore]
        OneButtonAx = OneButtonAX,
        [XmlIgnore]
        TwoButtonsAx = AX,
        [XmlIgnore]
        FourButtonsAl6 = A16,
        /// <summary>
        /// Old counts on from the alias just before it. FourButtonsAl6 equals A16 (3), so Old is 4,
        /// Peripheral 5, LegacyConnection 6 and Immediate 7.
        /// </summary>
        Old,
        Peripheral,
        LegacyConnection,
        Immediate,
    }
}
