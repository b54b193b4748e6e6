/*
 * A lighting program whose parameters live in one dictionary of decimal strings keyed by
 * ProgramParam constants. Its typed properties (Effect, Speed16bit, Fade, Brightness and others)
 * read and write through GetParam/SetParam, so SQLite columns and XML attributes all land in that
 * dictionary. The four colors sit in _colors, and SetColor mirrors each one into three COLOR_n
 * channel params. ColorData0-3 are a separate flattened copy used by the XML color attributes,
 * synced only by LoadColorToColorData and LoadColorDataToColor. SelectiveMask filters which keys
 * GetParamKeys reports, and AreEqual compares two programs field by field.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace JaldaLin
{
    public abstract class Program : BaseTileItem, IProgram
    {
        /// <summary>
        /// Speed written by SetDefaultValues, in the 16-bit units stored under SPEED.
        /// </summary>
        public const int DEFAULT_SPEED_VALUE = 1000;
        public const int LAYERS_DEFAULT_SPEED_VALUE = 120;
        /// <summary>
        /// Sentinel for RANDOM_CHASER_MAX_SPEED: this exact value means the random chaser is
        /// disabled (see RandomChaserEnabled).
        /// </summary>
        public const int RANDOM_CHASER_MAX_SPEED_VALUE = 0xFFFF;

        /// <summary>
        /// EffectId is a plain property, separate from the EFFECT param behind Effect. New
        /// instances start at -1, and SetDefaultValues changes it to 0.
        /// </summary>
        [Column("effect_id"), XmlAttribute("effect_id")]
        public int EffectId { get; set; } = -1;

        /// <summary>
        /// Four color slots indexed 0-3 with no bounds check, so any other index throws
        /// IndexOutOfRangeException. The initial BLACK entries are not written into the COLOR
        /// params.
        /// </summary>
        private readonly TrueColor[] _colors = new[] { TrueColorFactory.BLACK, TrueColorFactory.BLACK, TrueColorFactory.BLACK, TrueColorFactory.BLACK };

        /// <summary>
        /// Flattened color records serialized through the colorN_* XML attributes. SetColor does
        /// not update them, so call LoadColorToColorData before serializing. After deserializing,
        /// call LoadColorDataToColor.
        /// </summary>
        [Ignore, XmlIgnore] public ColorData ColorData0 { get; set; } = new ColorData();
        [Ignore, XmlIgnore] public ColorData ColorData1 { get; set; } = new ColorData();
        [Ignore, XmlIgnore] public ColorData ColorData2 { get; set; } = new ColorData();
        [Ignore, XmlIgnore] public ColorData ColorData3 { get; set; } = new ColorData();

        private ProgramFunction _functionType;
        /// <summary>
        /// Parameter store: values are decimal strings. A fresh instance has it empty, so every
        /// param-backed property reads 0 until SetDefaultValues runs or values are loaded.
        /// </summary>
        private readonly IDictionary<int, string> _params = new Dictionary<int, string>();
        /// <summary>
        /// Created lazily by AddTarget, so it stays null until the first target is added.
        /// </summary>
        private List<ITarget> _targetList;


        /// <summary>
        /// Colors go through SetColor so their COLOR params are written too. A SelectiveMask of 0
        /// leaves every group unmasked, so GetParamKeys then reports all 24 keys.
        /// </summary>
        public void SetDefaultValues()
        {
            this.Name = "";
            this.EffectId = 0;
            this.Effect = 0;
            this.SetParam(ProgramParam.FADE, 100);
            this.SetParam(ProgramParam.SPEED, DEFAULT_SPEED_VALUE);
            this.SetParam(ProgramParam.STROBE, 0);
            this.SetParam(ProgramParam.DIRECTION, 0);
            this.SetParam(ProgramParam.BRIGHTNESS, 100);
            this.SetParam(ProgramParam.EXT_AUX, 0);
            this.SetParam(ProgramParam.RANDOM_CHASER_CONFIG, 0);
            this.SetParam(ProgramParam.RANDOM_CHASER_FADE, 80); // Default random chaser fade
            this.SetParam(ProgramParam.RANDOM_CHASER_MAX_SPEED, RANDOM_CHASER_MAX_SPEED_VALUE);
            this.SetParam(ProgramParam.BPM_RANGE, 0x0004); // Default BPM Range is 4
            this.SetParam(ProgramParam.CROSSFADE_TIME, 0x0064); // Default Cross Fade time
            this.SetColor(TrueColorFactory.RED, 0);
            this.SetColor(TrueColorFactory.BLUE, 1);
            this.SetColor(TrueColorFactory.OLIVE, 2);
            this.SetColor(TrueColorFactory.MAGENTA, 3);
            this.SelectiveMask = 0;
        }


        /// <summary>
        /// Persists Layers as a comma-joined string: [3, 7] becomes "3,7" and back. A null or empty
        /// value yields an empty list. A non-integer piece, including an empty one as in "3,,7",
        /// makes int.Parse throw FormatException.
        /// </summary>
        [Column("layers")]
        [XmlAttribute("layers")]
        public string __Layers
        {
            get
            {
                return string.Join(",", Layers.Select(l => l.ToString()));
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Layers = new List<int>();
                    return;
                }
                Layers = value.Split(',').Select(int.Parse).ToList();
            }
        }

        /// <summary>
        /// ProgramEntity.Create fills this with a new Guid. Constructing the object directly leaves
        /// it at its default.
        /// </summary>
        [Column("unique_id")]
        [XmlAttribute("unique_id")]
        public Guid UniqueId { get; set; }

        [Column("is_tile")]
        [XmlAttribute("is_tile")]
        public bool IsTile { get; set; } = false;

        [Ignore]
        [XmlIgnore]
        public long TransactionId { get; set; }

        [Ignore]
        [XmlIgnore]
        public bool IsSelected { get; set; }

        [Ignore]
        [XmlIgnore]
        public List<int> Layers { get; set; } = new List<int>();

        /// <summary>
        /// Any positive Flash counts as flash. Setting FunctionType to StrobeFlash forces Flash to
        /// 1.
        /// </summary>
        public override bool IsFlash
        {
            get { return Flash > 0; }
        }

        /// <summary>
        /// Backed by the EFFECT param, so loading the "effect" column or attribute goes through
        /// SetParam.
        /// </summary>
        [Column("effect")]
        [XmlAttribute("effect")]
        public int Effect
        {
            get { return GetParam(ProgramParam.EFFECT); }
            set { SetParam(ProgramParam.EFFECT, value); }
        }

        [Column("direction")]
        [XmlAttribute("direction")]
        public int Direction
        {
            get { return GetParam(ProgramParam.DIRECTION); }
            set { SetParam(ProgramParam.DIRECTION, value); }
        }

        /// <summary>
        /// XML-only 8-bit form of the speed, converted through SpeedConvert. It and Speed16bit
        /// write the same SPEED param, so whichever is assigned last during deserialization wins.
        /// </summary>
        [Ignore]
        [XmlAttribute("speed")]
        public int __Speed8bit
        {
            // Reads the 16-bit value and converts it down for the "speed" attribute.
            get { return (int)SpeedConvert.To8bit(Speed16bit); }
            set { Speed16bit = SpeedConvert.To16bit(value); }
        }

        /// <summary>
        /// The stored speed: column "speed", XML attribute "speed_16bit".
        /// </summary>
        [Column("speed")]
        [XmlAttribute("speed_16bit")]
        public int Speed16bit
        {
            get { return GetParam(ProgramParam.SPEED); }
            set { SetParam(ProgramParam.SPEED, value); }
        }

        [Column("fade")]
        [XmlAttribute("fade")]
        public int Fade
        {
            get { return GetParam(ProgramParam.FADE); }
            set { SetParam(ProgramParam.FADE, value); }
        }

        [Column("strobe")]
        [XmlAttribute("strobe")]
        public int Strobe
        {
            get { return GetParam(ProgramParam.STROBE); }
            set { SetParam(ProgramParam.STROBE, value); }
        }

        [Column("brightness")]
        [XmlAttribute("brightness")]
        public int Brightness
        {
            get { return GetParam(ProgramParam.BRIGHTNESS); }
            // Only an upper cap is applied: 150 is stored as 100, while negative values pass
            // through unchanged.
            set
            {
                var v = value > 100 ? 100 : value;
                SetParam(ProgramParam.BRIGHTNESS, v);
            }
        }

        [Column("aux")]
        [XmlAttribute("aux")]
        public int Aux
        {
            get { return GetParam(ProgramParam.EXT_AUX); }
            set { SetParam(ProgramParam.EXT_AUX, value); }
        }

        /// <summary>
        /// Not backed by a param and not stored in the database. It only round-trips through XML.
        /// </summary>
        [Ignore]
        [XmlAttribute("blower_speed")]
        public int __BlowerSpeed { get; set; }

        [Column("random_chaser_fade")]
        [XmlAttribute("random_chaser_fade")]
        public int RandomChaserFade
        {
            get { return GetParam(ProgramParam.RANDOM_CHASER_FADE); }
            set { SetParam(ProgramParam.RANDOM_CHASER_FADE, value); }
        }

        [Column("random_chaser_config")]
        [XmlAttribute("random_chaser_config")]
        public int RandomChaserConfig
        {
            get { return GetParam(ProgramParam.RANDOM_CHASER_CONFIG); }
            set { SetParam(ProgramParam.RANDOM_CHASER_CONFIG, value); }
        }

        /// <summary>
        /// Integer form of RandomChaserEnabled for XML. Any positive value means enabled; zero or a
        /// negative value means disabled.
        /// </summary>
        [Ignore]
        [XmlAttribute("random_chaser_enabled")]
        public int __RandomChaserEnabledInt
        {
            get { return RandomChaserEnabled ? 1 : 0; }
            set { RandomChaserEnabled = value > 0; }
        }

        /// <summary>
        /// Derived from RANDOM_CHASER_MAX_SPEED rather than stored separately. Enabling writes 0,
        /// disabling writes 0xFFFF, so enabling overwrites any other stored max speed. An absent
        /// param reads 0 and therefore reports enabled.
        /// </summary>
        [Column("random_chaser_enabled"), XmlIgnore]
        public bool RandomChaserEnabled
        {
            get { return GetParam(ProgramParam.RANDOM_CHASER_MAX_SPEED) != RANDOM_CHASER_MAX_SPEED_VALUE; }
            set { SetParam(ProgramParam.RANDOM_CHASER_MAX_SPEED, (value) ? 0 : RANDOM_CHASER_MAX_SPEED_VALUE); }
        }

        [Column("crossfade_time")]
        [XmlAttribute("crossfade_time")]
        public int CrossfadeTime
        {
            get { return GetParam(ProgramParam.CROSSFADE_TIME); }
            set { SetParam(ProgramParam.CROSSFADE_TIME, value); }
        }

        /// <summary>
        /// colorN_* attributes read and write ColorData(N-1), never _colors directly: color1_* maps
        /// to ColorData0 and color4_* to ColorData3.
        /// </summary>
        [XmlAttribute]
        public float color1_r { get { return ColorData0.color_r; } set { ColorData0.color_r = value; } }
        [XmlAttribute]
        public float color1_g { get { return ColorData0.color_g; } set { ColorData0.color_g = value; } }
        [XmlAttribute]
        public float color1_b { get { return ColorData0.color_b; } set { ColorData0.color_b = value; } }
        [XmlAttribute]
        public bool color1_is_hsi { get { return ColorData0.color_is_hsi; } set { ColorData0.color_is_hsi = value; } }
        [XmlAttribute]
        public float color1_cct { get { return ColorData0.color_cct; } set { ColorData0.color_cct = value; } }
        [XmlAttribute]
        public float color1_green { get { return ColorData0.color_green; } set { ColorData0.color_green = value; } }
        [XmlAttribute]
        public int color1_hue { get { return ColorData0.color_hue; } set { ColorData0.color_hue = value; } }
        [XmlAttribute]
        public float color1_saturation { get { return ColorData0.color_saturation; } set { ColorData0.color_saturation = value; } }

        [XmlAttribute]
        public float color2_r { get { return ColorData1.color_r; } set { ColorData1.color_r = value; } }
        [XmlAttribute]
        public float color2_g { get { return ColorData1.color_g; } set { ColorData1.color_g = value; } }
        [XmlAttribute]
        public float color2_b { get { return ColorData1.color_b; } set { ColorData1.color_b = value; } }
        [XmlAttribute]
        public bool color2_is_hsi { get { return ColorData1.color_is_hsi; } set { ColorData1.color_is_hsi = value; } }
        [XmlAttribute]
        public float color2_cct { get { return ColorData1.color_cct; } set { ColorData1.color_cct = value; } }
        [XmlAttribute]
        public float color2_green { get { return ColorData1.color_green; } set { ColorData1.color_green = value; } }
        [XmlAttribute]
        public int color2_hue { get { return ColorData1.color_hue; } set { ColorData1.color_hue = value; } }
        [XmlAttribute]
        public float color2_saturation { get { return ColorData1.color_saturation; } set { ColorData1.color_saturation = value; } }

        [XmlAttribute]
        public float color3_r { get { return ColorData2.color_r; } set { ColorData2.color_r = value; } }
        [XmlAttribute]
        public float color3_g { get { return ColorData2.color_g; } set { ColorData2.color_g = value; } }
        [XmlAttribute]
        public float color3_b { get { return ColorData2.color_b; } set { ColorData2.color_b = value; } }
        [XmlAttribute]
        public bool color3_is_hsi { get { return ColorData2.color_is_hsi; } set { ColorData2.color_is_hsi = value; } }
        [XmlAttribute]
        public float color3_cct { get { return ColorData2.color_cct; } set { ColorData2.color_cct = value; } }
        [XmlAttribute]
        public float color3_green { get { return ColorData2.color_green; } set { ColorData2.color_green = value; } }
        [XmlAttribute]
        public int color3_hue { get { return ColorData2.color_hue; } set { ColorData2.color_hue = value; } }
        [XmlAttribute]
        public float color3_saturation { get { return ColorData2.color_saturation; } set { ColorData2.color_saturation = value; } }

        [XmlAttribute]
        public float color4_r { get { return ColorData3.color_r; } set { ColorData3.color_r = value; } }
        [XmlAttribute]
        public float color4_g { get { return ColorData3.color_g; } set { ColorData3.color_g = value; } }
        [XmlAttribute]
        public float color4_b { get { return ColorData3.color_b; } set { ColorData3.color_b = value; } }
        [XmlAttribute]
        public bool color4_is_hsi { get { return ColorData3.color_is_hsi; } set { ColorData3.color_is_hsi = value; } }
        [XmlAttribute]
        public float color4_cct { get { return ColorData3.color_cct; } set { ColorData3.color_cct = value; } }
        [XmlAttribute]
        public float color4_green { get { return ColorData3.color_green; } set { ColorData3.color_green = value; } }
        [XmlAttribute]
        public int color4_hue { get { return ColorData3.color_hue; } set { ColorData3.color_hue = value; } }
        [XmlAttribute]
        public float color4_saturation { get { return ColorData3.color_saturation; } set { ColorData3.color_saturation = value; } }

        /// <summary>
        /// Replaces all four ColorData objects with fresh ones built from _colors, so the XML
        /// attributes reflect the current colors.
        /// </summary>
        public void LoadColorToColorData()
        {
            var color0 = GetColor(0);
            var color1 = GetColor(1);
            var color2 = GetColor(2);
            var color3 = GetColor(3);

            ColorData0 = TrueColorFactory.ToColorData(color0);
            ColorData1 = TrueColorFactory.ToColorData(color1);
            ColorData2 = TrueColorFactory.ToColorData(color2);
            ColorData3 = TrueColorFactory.ToColorData(color3);
        }

        /// <summary>
        /// Converts the ColorData records back and applies them through SetColor, which also
        /// refreshes the COLOR channel params for any slot that changed.
        /// </summary>
        public void LoadColorDataToColor()
        {
            var color0 = TrueColorFactory.FromColorData(ColorData0);
            var color1 = TrueColorFactory.FromColorData(ColorData1);
            var color2 = TrueColorFactory.FromColorData(ColorData2);
            var color3 = TrueColorFactory.FromColorData(ColorData3);

            SetColor(color0, 0);
            SetColor(color1, 1);
            SetColor(color2, 2);
            SetColor(color3, 3);
        }

        /// <summary>
        /// Returns the stored instance for the slot.
        /// </summary>
        public TrueColor GetColor(int index)
        {
            return _colors[index];
        }

        /// <summary>
        /// An equal color is a no-op and leaves the params untouched. Otherwise a copy is stored
        /// and the slot's three channel params are rewritten.
        /// </summary>
        public void SetColor(TrueColor color, int index)
        {
            if (_colors[index].Equals(color))
            {
                return;
            }
            _colors[index] = new TrueColor(color);
            UpdateParamsFromColor(index);
        }

        /// <summary>
        /// Unpacks the packed RGB value into channels: 0xFF8000 gives r 255, g 128, b 0. Each
        /// channel is written as a separate param for slots 0-3. GetColor runs first, so any other
        /// index throws before the switch.
        /// </summary>
        public void UpdateParamsFromColor(int index)
        {
            var rgb = GetColor(index).GetRGBInt();
            var r = (rgb >> 0x10) & 0xFF;
            var g = (rgb >> 0x08) & 0xFF;
            var b = (rgb >> 0x00) & 0xFF;

            int rkey = 0,
                gkey = 0,
                bkey = 0;

            switch (index)
            {
                case 0:
                    rkey = ProgramParam.COLOR_1_R;
                    gkey = ProgramParam.COLOR_1_G;
                    bkey = ProgramParam.COLOR_1_B;
                    break;

                case 1:
                    rkey = ProgramParam.COLOR_2_R;
                    gkey = ProgramParam.COLOR_2_G;
                    bkey = ProgramParam.COLOR_2_B;
                    break;

                case 2:
                    rkey = ProgramParam.COLOR_3_R;
                    gkey = ProgramParam.COLOR_3_G;
                    bkey = ProgramParam.COLOR_3_B;
                    break;

                case 3:
                    rkey = ProgramParam.COLOR_4_R;
                    gkey = ProgramParam.COLOR_4_G;
                    bkey = ProgramParam.COLOR_4_B;
                    break;
            }
            SetParam(rkey, r);
            SetParam(gkey, g);
            SetParam(bkey, b);
        }

        /// <summary>
        /// Selecting StrobeFlash sets Flash to 1. Choosing another type later leaves Flash as it
        /// was.
        /// </summary>
        [Column("function_type"), XmlAttribute("function_type")]
        public ProgramFunction FunctionType
        {
            get { return _functionType; }
            set
            {
                _functionType = value;
                if (value == ProgramFunction.StrobeFlash)
                {
                    Flash = 1;
                }
            }
        }

        [Column("bpm_range")]
        [XmlAttribute("bpm_range")]
        public int BPMRange
        {
            get { return GetParam(ProgramParam.BPM_RANGE); }
            set { SetParam(ProgramParam.BPM_RANGE, value); }
        }

        [Column("flash_key")]
        [XmlAttribute("flash_key")]
        public int Flash { get; set; }

        /// <summary>
        /// Bits from ProgramSelectiveMask marking parameter groups to leave out of GetParamKeys.
        /// </summary>
        [Column("selective_mask")]
        [XmlAttribute("selective_mask")]
        public int SelectiveMask { get; set; }

        /// <summary>
        /// True when any bit of the argument is set in the mask. With a mask of 0x41
        /// (EFFECT|SPEED), SPEED 0x40 is masked out and FADE 0x20 is not.
        /// </summary>
        public bool IsMaskedOut(int parameter)
        {
            return (SelectiveMask & parameter) > 0;
        }

        /// <summary>
        /// Exposes the live dictionary, so writes through it skip the IsValid check that SetParam
        /// applies.
        /// </summary>
        [Ignore, XmlIgnore]
        public IDictionary<int, string> Params { get { return _params; } }

        /// <summary>
        /// Lists the keys of every unmasked group, whether or not they hold a value. The EFFECT bit
        /// gates EFFECT, CROSSFADE_TIME and RANDOM_CHASER_MAX_SPEED. The SPEED bit gates DIRECTION
        /// and SPEED, SOFTNESS gates RANDOM_CHASER_FADE, EMPHASIS gates RANDOM_CHASER_CONFIG,
        /// COLORn gates that slot's three channels, and AUTOBPM gates BPM_RANGE. A mask of 0 yields
        /// all 24 keys; a mask of 0x42 (SPEED|COLOR0) yields 19.
        /// </summary>
        public IEnumerable<int> GetParamKeys()
        {
            var list = new List<int>();
            if (!IsMaskedOut(ProgramSelectiveMask.EFFECT))
            {
                list.Add(ProgramParam.EFFECT);
                list.Add(ProgramParam.CROSSFADE_TIME); // not listed in ProgramSelectiveMask
            }
            if (!IsMaskedOut(ProgramSelectiveMask.SPEED))
            {
                list.Add(ProgramParam.DIRECTION);
                list.Add(ProgramParam.SPEED);
            }
            if (!IsMaskedOut(ProgramSelectiveMask.FADE))
            {
                list.Add(ProgramParam.FADE);
            }
            if (!IsMaskedOut(ProgramSelectiveMask.STROBE))
            {
                list.Add(ProgramParam.STROBE);
            }
            if (!IsMaskedOut(ProgramSelectiveMask.BRIGHTNESS))
            {
                list.Add(ProgramParam.BRIGHTNESS);
            }
            if (!IsMaskedOut(ProgramSelectiveMask.AUX))
            {
                list.Add(ProgramParam.EXT_AUX);
            }
            if (!IsMaskedOut(ProgramSelectiveMask.SOFTNESS))
            {
                list.Add(ProgramParam.RANDOM_CHASER_FADE);
            }
            if (!IsMaskedOut(ProgramSelectiveMask.EMPHASIS))
            {
                list.Add(ProgramParam.RANDOM_CHASER_CONFIG);
            }
            if (!IsMaskedOut(ProgramSelectiveMask.EFFECT))
            {
                list.Add(ProgramParam.RANDOM_CHASER_MAX_SPEED);
            }
            if (!IsMaskedOut(ProgramSelectiveMask.COLOR0))
            {
                list.Add(ProgramParam.COLOR_1_R);
                list.Add(ProgramParam.COLOR_1_G);
                list.Add(ProgramParam.COLOR_1_B);
            }
            if (!IsMaskedOut(ProgramSelectiveMask.COLOR1))
            {
                list.Add(ProgramParam.COLOR_2_R);
                list.Add(ProgramParam.COLOR_2_G);
                list.Add(ProgramParam.COLOR_2_B);
            }
            if (!IsMaskedOut(ProgramSelectiveMask.COLOR2))
            {
                list.Add(ProgramParam.COLOR_3_R);
                list.Add(ProgramParam.COLOR_3_G);
                list.Add(ProgramParam.COLOR_3_B);
            }
            if (!IsMaskedOut(ProgramSelectiveMask.COLOR3))
            {
                list.Add(ProgramParam.COLOR_4_R);
                list.Add(ProgramParam.COLOR_4_G);
                list.Add(ProgramParam.COLOR_4_B);
            }
            if (!IsMaskedOut(ProgramSelectiveMask.AUTOBPM))
            {
                list.Add(ProgramParam.BPM_RANGE);
            }
            return list;
        }

        /// <summary>
        /// Returns null when the key is absent.
        /// </summary>
        public string GetParamStr(int key)
        {
            _params.TryGetValue(key, out string value);
            return value;
        }

        /// <summary>
        /// An absent key (null string) or a non-numeric string falls into the catch and yields 0. A
        /// 0 result therefore cannot tell missing from zero; use ContainsParam for that.
        /// </summary>
        public int GetParam(int key)
        {
            var value = 0;
            try
            {
                value = int.Parse(GetParamStr(key));
            }
            catch (Exception)
            {
                // ignored
            }
            return value;
        }

        public bool ContainsParam(int key)
        {
            return _params.ContainsKey(key);
        }

        /// <summary>
        /// Keys not in ProgramParam.KEYS are dropped without error. Valid keys are inserted or
        /// overwritten as decimal strings.
        /// </summary>
        public void SetParam(int key, int value)
        {
            if (!ProgramParam.IsValid(key))
            {
                return;
            }
            if (_params.ContainsKey(key))
            {
                _params[key] = value.ToString();
            }
            else
            {
                _params.Add(key, value.ToString());
            }
        }

        /// <summary>
        /// Stores the string as given, with no numeric check. An unparseable value later reads back
        /// as 0 through GetParam.
        /// </summary>
        public void SetParam(KeyValuePair<int, string> e)
        {
            if (ProgramParam.IsValid(e.Key))
            {
                _params[e.Key] = e.Value;
            }
        }

        /// <summary>
        /// Allocates the list on first use. The same target can be added more than once.
        /// </summary>
        public void AddTarget(ITarget target)
        {
            if (_targetList == null)
            {
                _targetList = new List<ITarget>();
            }
            _targetList.Add(target);
        }

        /// <summary>
        /// Null until AddTarget has been called, unlike TargetCount, which reports 0 in that case.
        /// </summary>
        [Ignore, XmlIgnore]
        public List<ITarget> TargetList
        {
            get { return _targetList; }
        }

        [Ignore, XmlIgnore]
        public int TargetCount
        {
            get { return _targetList?.Count ?? 0; }
        }

        [Ignore, XmlIgnore]
        public bool IsOpenedFromTEM { get; set; }

        /// <summary>
        /// Compares in this order: EffectId, the four colors, params (keys and exact strings, so
        /// "07" differs from "7"), Position, FunctionType, Flash, SelectiveMask, then Layers in
        /// sequence. Name, Id, UniqueId, IsTile, targets and ColorData are not compared. A null
        /// argument throws NullReferenceException.
        /// </summary>
        public static bool AreEqual(IProgram p1, IProgram p2)
        {
            if (!p1.EffectId.Equals(p2.EffectId))
            {
                return false;
            }
            if (!p1.GetColor(0).Equals(p2.GetColor(0)))
            {
                return false;
            }
            if (!p1.GetColor(1).Equals(p2.GetColor(1)))
            {
                return false;
            }
            if (!p1.GetColor(2).Equals(p2.GetColor(2)))
            {
                return false;
            }
            if (!p1.GetColor(3).Equals(p2.GetColor(3)))
            {
                return false;
            }
            if (!AreParamsEqual(p1.Params, p2.Params))
            {
                return false;
            }
            if (!p1.Position.Equals(p2.Position))
            {
                return false;
            }
            if (!p1.FunctionType.Equals(p2.FunctionType))
            {
                return false;
            }
            if (!p1.Flash.Equals(p2.Flash))
            {
                return false;
            }
            if (!p1.SelectiveMask.Equals(p2.SelectiveMask))
            {
                return false;
            }
            if (!p1.Layers.Count.Equals(p2.Layers.Count))
            {
                return false;
            }
            if (!p1.Layers.SequenceEqual(p2.Layers))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks count, then that each side's keys exist in the other, then that every value
        /// matches as a string.
        /// </summary>
        private static bool AreParamsEqual(IDictionary<int, string> params1, IDictionary<int, string> params2)
        {
            int count = params1.Count;
            if (!count.Equals(params2.Count))
            {
                return false;
            }
            foreach (var key in params1.Keys)
            {
                if (!params2.ContainsKey(key))
                {
                    return false;
                }
            }
            foreach (var key in params2.Keys)
            {
                if (!params1.ContainsKey(key))
                {
                    return false;
                }
            }
            foreach (var key in params1.Keys)
            {
                var value1 = params1[key];
                var value2 = params2[key];
                if (!value1.Equals(value2))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Splits TilePosition using the program grid's cell count: with a count of 12,
        /// TilePosition 27 gives Page 2 and PagePosition 3.
        /// </summary>
        [Ignore, XmlIgnore]
        public int PagePosition
        {
            get
            {
                return TilePosition % GridConfiguration.Programs.CellsCount;
            }
        }

        [Ignore, XmlIgnore]
        public int Page
        {
            get
            {
                return TilePosition / GridConfiguration.Programs.CellsCount;
            }
        }

        /// <summary>
        /// Only subclasses such as ProgramEntity and SceneProgram can be instantiated.
        /// </summary>
        protected Program() { }
    }

    /// <summary>
    /// Concrete program row in the "programs" table. Create is the path that assigns a fresh
    /// UniqueId.
    /// </summary>
    [Table("programs")]
    public class ProgramEntity : Program { public static ProgramEntity Create() => new ProgramEntity { UniqueId = Guid.NewGuid() }; }
}
