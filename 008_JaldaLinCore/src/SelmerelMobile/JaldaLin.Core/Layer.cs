using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using SQLite;

namespace JaldaLin
{
    /// <summary>
    /// One of the bridge's effect layers, as the editor changes it and the "layers" table keeps it.
    /// </summary>
    [Table("layers")]
    public class Layer : ILayer
    {
        public const byte USE_PALLET_FALSE = 0;
        public const int MAX_COLORS = 8;

        private readonly byte[] _values = new byte[(int)LayerParam.ColorCount + 1];
        private readonly TrueColor[] _colors = Enumerable.Range(0, MAX_COLORS).Select(i => new TrueColor()).ToArray();

        public Layer()
        {
            Reset();
        }

        [PrimaryKey, Column("_id"), XmlAttribute("_id")]
        public int Id { get; set; }

        [XmlAttribute("state")]
        public LayerState State { get; set; }

        [XmlAttribute("blackout")]
        public bool Blackout { get; set; }

        [XmlAttribute("brightness")]
        public byte Brightness { get => Get(LayerParam.Brightness); set => Set(LayerParam.Brightness, value); }

        [Ignore, XmlIgnore]
        public byte BrightnessIO => Brightness; // the editor's slider keeps it 0..255 (shown as percent)

        [XmlAttribute("sync_segments")]
        public byte SyncSegments { get; set; }

        [XmlAttribute("use_pallet")]
        public byte UsePallet { get; set; } = USE_PALLET_FALSE;

        [XmlAttribute("start")]
        public byte Start { get => Get(LayerParam.Start); set => Set(LayerParam.Start, value); }

        [XmlAttribute("length")]
        public byte Length { get => Get(LayerParam.Length); set => Set(LayerParam.Length, value); }

        [XmlAttribute("speed")]
        public byte Speed { get => Get(LayerParam.Speed); set => Set(LayerParam.Speed, value); }

        [XmlAttribute("speed16")]
        public short Speed16Bit { get; set; }

        [XmlAttribute("direction")]
        public byte Direction { get => Get(LayerParam.Direction); set => Set(LayerParam.Direction, value); }

        [XmlAttribute("loop")]
        public byte Loop { get => Get(LayerParam.Loop); set => Set(LayerParam.Loop, value); }

        [XmlAttribute("edge")]
        public LayerEdge Edge { get => (LayerEdge)Get(LayerParam.Edge); set => Set(LayerParam.Edge, (byte)value); }

        [XmlAttribute("edge_fade")]
        public byte EdgeFade { get => Get(LayerParam.EdgeFade); set => Set(LayerParam.EdgeFade, value); }

        [XmlAttribute("repeat")]
        public byte Repeat { get => Get(LayerParam.Repeat); set => Set(LayerParam.Repeat, value); }

        [XmlAttribute("pre_delay")]
        public byte PreDelay { get => Get(LayerParam.PreDelay); set => Set(LayerParam.PreDelay, value); }

        [XmlAttribute("post_delay")]
        public byte PostDelay { get => Get(LayerParam.PostDelay); set => Set(LayerParam.PostDelay, value); }

        [XmlAttribute("fx")]
        public LayerFx Fx { get => (LayerFx)Get(LayerParam.Fx); set => Set(LayerParam.Fx, (byte)value); }

        [XmlAttribute("fx0")]
        public byte FxParam0 { get => Get(LayerParam.FxParam0); set => Set(LayerParam.FxParam0, value); }

        [XmlAttribute("fx1")]
        public byte FxParam1 { get => Get(LayerParam.FxParam1); set => Set(LayerParam.FxParam1, value); }

        [XmlAttribute("fx2")]
        public byte FxParam2 { get => Get(LayerParam.FxParam2); set => Set(LayerParam.FxParam2, value); }

        [XmlAttribute("fx3")]
        public byte FxParam3 { get => Get(LayerParam.FxParam3); set => Set(LayerParam.FxParam3, value); }

        [Ignore, XmlIgnore]
        public int MinimumColorCount => 1;

        [Ignore, XmlIgnore]
        public int MaximumColorCount => MAX_COLORS;

        [XmlAttribute("color_count")]
        public byte ColorCount { get => Get(LayerParam.ColorCount); set => Set(LayerParam.ColorCount, value); }

        [Column("colors"), XmlIgnore]
        public string __Colors
        {
            get
            {
                LoadColorToColorData();
                return JsonConvert.SerializeObject(ColorDatas);
            }
            set
            {
                if (string.IsNullOrEmpty(value)) return;
                var datas = JsonConvert.DeserializeObject<ColorData[]>(value);
                for (int i = 0; i < MAX_COLORS && i < datas.Length; i++) SetColorData(i, datas[i]);
                LoadColorDataToColor();
            }
        }

        [Ignore] public ColorData ColorData0 { get; set; } = new ColorData();
        [Ignore] public ColorData ColorData1 { get; set; } = new ColorData();
        [Ignore] public ColorData ColorData2 { get; set; } = new ColorData();
        [Ignore] public ColorData ColorData3 { get; set; } = new ColorData();
        [Ignore] public ColorData ColorData4 { get; set; } = new ColorData();
        [Ignore] public ColorData ColorData5 { get; set; } = new ColorData();
        [Ignore] public ColorData ColorData6 { get; set; } = new ColorData();
        [Ignore] public ColorData ColorData7 { get; set; } = new ColorData();

        private ColorData[] ColorDatas => new[] { ColorData0, ColorData1, ColorData2, ColorData3, ColorData4, ColorData5, ColorData6, ColorData7 };

        private void SetColorData(int index, ColorData data)
        {
            switch (index)
            {
                case 0: ColorData0 = data; break;
                case 1: ColorData1 = data; break;
                case 2: ColorData2 = data; break;
                case 3: ColorData3 = data; break;
                case 4: ColorData4 = data; break;
                case 5: ColorData5 = data; break;
                case 6: ColorData6 = data; break;
                case 7: ColorData7 = data; break;
            }
        }

        private byte Get(LayerParam param)
        {
            return _values[(int)param];
        }

        private void Set(LayerParam param, byte value)
        {
            _values[(int)param] = value;
        }

        public TrueColor GetColor(int index)
        {
            return _colors[index];
        }

        public void SetColor(int index, TrueColor color)
        {
            _colors[index] = new TrueColor(color);
        }

        public void RemoveColor()
        {
            if (ColorCount > MinimumColorCount) ColorCount--;
        }

        public void AddColor()
        {
            if (ColorCount >= MaximumColorCount) return;
            _colors[ColorCount] = new TrueColor(_colors[Math.Max(0, ColorCount - 1)]);
            ColorCount++;
        }

        public LayerParam[] InvalidateColorCount()
        {
            var result = new List<LayerParam> { LayerParam.ColorCount };
            for (int i = 0; i < ColorCount; i++) result.Add(LayerParam.RGB0 + i);
            return result.ToArray();
        }

        public void ResetColors()
        {
            for (int i = 0; i < MAX_COLORS; i++) _colors[i] = new TrueColor();
            ColorCount = (byte)MinimumColorCount;
        }

        public void LoadColorDataToColor()
        {
            var datas = ColorDatas;
            for (int i = 0; i < MAX_COLORS; i++) _colors[i] = TrueColorFactory.FromColorData(datas[i]);
        }

        public void LoadColorToColorData()
        {
            for (int i = 0; i < MAX_COLORS; i++) SetColorData(i, TrueColorFactory.ToColorData(_colors[i]));
        }

        public void SetValue(LayerParam param, byte value)
        {
            if (param <= LayerParam.ColorCount) Set(param, value);
        }

        public byte GetValue(LayerParam param)
        {
            return param <= LayerParam.ColorCount ? Get(param) : (byte)0;
        }

        public void Reset()
        {
            Array.Clear(_values, 0, _values.Length);
            Brightness = 255;
            Length = 255;
            Blackout = false;
            Speed16Bit = 0;
            ResetColors();
        }

        public void ResetFxParameters()
        {
            FxParam0 = FxParam1 = FxParam2 = FxParam3 = 0;
        }

        public void CloneTo(ILayer layer)
        {
            foreach (LayerParam param in Enum.GetValues(typeof(LayerParam)))
            {
                if (param <= LayerParam.ColorCount) layer.SetValue(param, GetValue(param));
            }
            for (int i = 0; i < MAX_COLORS; i++) layer.SetColor(i, GetColor(i));
            layer.Blackout = Blackout;
            layer.State = State;
            layer.Speed16Bit = Speed16Bit;
        }
    }
}
