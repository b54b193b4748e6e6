/*
 * Holds one colour as CIE XYZ plus a separate lightness, and derives every other view from those
 * two values. The setters for RGB, sRGB, CIE chromaticity, CCT with Duv, HSV and lightness change
 * _XYZ, _lightness or both, then end in Invalidate. Invalidate recomputes and caches RGB, scaled
 * sRGB, the packed integers, chromaticity, CCT, Duv and HSV, and the getters just return those
 * caches. When HSI values are valid, SetHSI drives the colour through SetCIE. TrueColorFactory
 * supplies preset colours and converts to and from ColorData.
 */
using System;
using System.Linq;

namespace JaldaLin
{
    public class TrueColor
    {
        /// <summary>
        /// These are plain properties: assigning them directly leaves the colour unchanged, and
        /// only SetHSI turns them into XYZ.
        /// </summary>
        public float HSI_CCT { get; set; }
        public float HSI_Green { get; set; }
        public int HSI_HUE { get; set; }
        public float HSI_Saturation { get; set; }
        public float HSI_Brightness { get; set; }
        public bool HSI_IsValid { get; set; }

        /// <summary>
        /// Resets only the HSI inputs and does not recompute the colour.
        /// </summary>
        public void ResetHSI()
        {
            HSI_CCT = 5500;
            HSI_Green = 0;
            HSI_HUE = 0;
            HSI_Saturation = 0;
            HSI_Brightness = 1;
            HSI_IsValid = false;
        }

        public bool IsBlack
        {
            get
            {
                return _rgbint == 0;
            }
        }

        public void SetHSI(float cct, float green, int hue, float saturation, float brightness, bool isValid)
        {
            HSI_CCT = cct;
            HSI_Green = green;
            HSI_HUE = hue;
            HSI_Saturation = saturation;
            HSI_Brightness = brightness;
            HSI_IsValid = isValid;
            // A valid set converts cct, green, hue and saturation to a CIE x,y point and uses
            // brightness as the lightness. Otherwise the caches are rebuilt from the XYZ and
            // lightness already held.
            if (HSI_IsValid)
            {
                float[] cie = TrueColorTools.ConvertColor(HSI_CCT, HSI_Green, HSI_HUE, HSI_Saturation);
                SetCIE(cie[0], cie[1], HSI_Brightness);
            }
            else
            {
                Invalidate();
            }

        }

        /// <summary>
        /// The stored colour. Every cache below is derived from these two values, and Equals
        /// compares only them.
        /// </summary>
        private float[] _XYZ = new float[3];
        private float _lightness = 1;

        public TrueColor()
        {
            // XYZ of zeros with lightness 1; Invalidate fills every cache so the getters have
            // values.
            Invalidate();
        }

        public TrueColor(int color)
        {
            SetRGB(color);
        }

        public TrueColor(float[] color, bool srgb = false)
        {
            if (srgb)
                SetSRGB(color);
            else
                SetRGB(color);
        }

        /// <summary>
        /// Copies XYZ and lightness first, so an invalid HSI rebuilds from the copied colour; a
        /// valid HSI replaces both through SetCIE.
        /// </summary>
        public TrueColor(TrueColor t)
        {
            _XYZ[0] = t._XYZ[0];
            _XYZ[1] = t._XYZ[1];
            _XYZ[2] = t._XYZ[2];
            _lightness = t._lightness;
            SetHSI(t.HSI_CCT,t.HSI_Green,t.HSI_HUE,t.HSI_Saturation,t.HSI_Brightness,t.HSI_IsValid);
        }

        public void SetFromTrueColor(TrueColor t)
        {
            _XYZ[0] = t._XYZ[0];
            _XYZ[1] = t._XYZ[1];
            _XYZ[2] = t._XYZ[2];
            _lightness = t._lightness;
            SetHSI(t.HSI_CCT, t.HSI_Green, t.HSI_HUE, t.HSI_Saturation, t.HSI_Brightness, t.HSI_IsValid);
        }

        public void SetLightness(float lightness)
        {
            _lightness = lightness;
            Invalidate();
        }

        /// <summary>
        /// Coefficients for TrueColorTools.ColorSpaceConversion between this class's RGB space and
        /// XYZ. The sRGB pair further down serves only SetSRGB and the sRGB caches.
        /// </summary>
        private static readonly float[] RGBtoXYZ = {
                0.221f, 0.09149f, 0.17924f,
                0.09116f, 0.37641f, 0.02026f ,
                3e-05f, 0.05489f, 0.94508f
        };

        private static readonly float[] XYZtoRGB = {
            4.967716f, -1.0733877f, -0.9191539f,
            -1.2068806f, 2.9258018f, 0.16617513f,
            0.069934993f, -0.16990352f, 1.0484943f
        };

        public void SetRGB(float[] rgb, bool invalidate = true)
        {
            // Lightness comes from GetMax of the input, capped at 1. The input is then normalised
            // and gamma-mapped into _XYZ, so lightness and chromaticity are kept apart.
            _lightness = TrueColorTools.GetMax(rgb);
            if (_lightness > 1) _lightness = 1;
            rgb = TrueColorTools.Normalize(rgb);
            float[] xyz = TrueColorTools.ForwardGamma(rgb);
            _XYZ = TrueColorTools.ColorSpaceConversion(xyz, RGBtoXYZ);

            Invalidate();
        }

        private void SetRGB(int color)
        {
            SetRGB(TrueColorTools.ConvertToFloat(color));
        }

        private static readonly float[] SRGBtoXYZ = {
            0.4124564f, 0.3575761f, 0.1804375f,
            0.2126729f, 0.7151522f, 0.0721750f,
            0.0193339f, 0.1191920f, 0.9503041f
        };

        private static readonly float[] XYZtoSRGB = {
            3.2404542F, -1.5371385F, -0.4985314F,
            -0.9692660F, 1.8760108F, 0.0415560F,
            0.0556434F, -0.2040259F, 1.0572252F
        };

        public void SetSRGB(float[] srgb)
        {
            // sRGB goes to XYZ at lightness 1. InvalidateRGB renders it in this class's RGB space,
            // and SetRGB then re-derives lightness and XYZ from that RGB, matching colours set
            // through SetRGB.
            _lightness = 1;

            float[] xyz = TrueColorTools.ForwardGamma(srgb);
            _XYZ = TrueColorTools.ColorSpaceConversion(xyz, SRGBtoXYZ);

            InvalidateRGB();
            SetRGB(GetRGB());
        }

        // the editor's views: the colour as Xamarin.Forms shows it, and back; a CIE point at the present lightness
        public Xamarin.Forms.Color ToColor() => Xamarin.Forms.Color.FromUint(0xFF000000u | (uint)(GetRGBInt() & 0xFFFFFF));
        /// <summary>
        /// A null TrueColor converts to Color.Default. Otherwise the cached RGB int is used,
        /// keeping only its low 24 bits and forcing alpha to opaque.
        /// </summary>
        public static implicit operator Xamarin.Forms.Color(TrueColor color) => color?.ToColor() ?? Xamarin.Forms.Color.Default;
        /// <summary>
        /// A null Color gives null. Otherwise each 0..1 component is scaled to 0..255 and rounded,
        /// e.g. R 1, G 0.5, B 0 packs to 0xFFFF8000 before going through SetRGB.
        /// </summary>
        public static implicit operator TrueColor(Xamarin.Forms.Color? color) => color.HasValue
            ? new TrueColor(unchecked((int)0xFF000000) | ((int)Math.Round(color.Value.R * 255) << 16) | ((int)Math.Round(color.Value.G * 255) << 8) | (int)Math.Round(color.Value.B * 255)) : null;
        public void SetCIE(float x, float y) => SetCIE(x, y, _lightness);

        public void SetCIE(float x, float y, float L)
        {
            // Y is fixed at 1. For example, x 0.3127 and y 0.329 give X about 0.950 and Z about
            // 1.089; with y 0, an infinite X or Z is stored as 0.
            float Y = 1f;
            float X = x * Y / y;
            float Z = (1f - x - y) * Y / y;

            _XYZ[0] = float.IsInfinity(X) ? 0 : X;
            _XYZ[1] = Y;
            _XYZ[2] = float.IsInfinity(Z) ? 0 : Z;
            // Re-expresses the point through RGB, which also resets _lightness via SetRGB. L is
            // assigned only afterwards, so it takes effect.
            InvalidateRGB();
            SetRGB(GetRGB(), false);

            _lightness = L;

            Invalidate();
        }

        public void SetCCT(float cct, float duv, float L)
        {
            // Clamped to 1667..25000 K before conversion; e.g. 1000 becomes 1667.
            if (cct < 1667) cct = 1667;
            if (cct > 25000) cct = 25000;
            (float u, float v) = TrueColorTools.CalculateCIE(cct, duv);
            SetCIE(u, v, L);
        }

        public void SetHSV(float[] hsv)
        {
            SetRGB(TrueColorTools.HSVToRGBInt(hsv));
        }

        /// <summary>
        /// Runs the same first steps as Invalidate but refreshes only _rgb, for setters that need
        /// RGB before the full recompute.
        /// </summary>
        void InvalidateRGB()
        {
            float[] rgb = TrueColorTools.ColorSpaceConversion(_XYZ, XYZtoRGB);
            rgb = TrueColorTools.CutNegative(rgb);
            rgb = TrueColorTools.InverseGamma(rgb);
            rgb = TrueColorTools.Multiply(rgb, _lightness);
            _rgb = rgb;
        }

        /// <summary>
        /// Extra factor applied only on the sRGB path, before the lightness.
        /// </summary>
        const float SRGB_GAIN = 1.5f;
        /// <summary>
        /// Every setter ends here. A new cached value must be assigned at the end of this method,
        /// or its getter will go stale.
        /// </summary>
        void Invalidate()
        {
            float[] rgb = TrueColorTools.ColorSpaceConversion(_XYZ, XYZtoRGB);
            rgb = TrueColorTools.CutNegative(rgb);
            rgb = TrueColorTools.InverseGamma(rgb);
            rgb = TrueColorTools.Multiply(rgb, _lightness);

            float[] srgb = TrueColorTools.ColorSpaceConversion(_XYZ, XYZtoSRGB);
            srgb = TrueColorTools.CutNegative(srgb);
            srgb = TrueColorTools.InverseGamma(srgb);
            srgb = TrueColorTools.Multiply(srgb, SRGB_GAIN);
            srgb = TrueColorTools.Multiply(srgb, _lightness);
            float[] srgbNormalized = TrueColorTools.Normalize(srgb);

            int rgbint = TrueColorTools.ConvertTo8Bit(rgb);
            int srgbint = TrueColorTools.ConvertTo8Bit(srgb);

            // Alpha is forced to FF.
            uint srgbuint = (uint)(0xFF000000 | srgbint);

            float lightness = TrueColorTools.GetMax(rgb);
            // x and y chromaticity from XYZ, plus a third element equal to 1 over GetMax of the
            // RGB, all handed to CalculateCCT.
            float[] cie =
            {
                _XYZ[0] / (_XYZ[0] + _XYZ[1] + _XYZ[2]),
                _XYZ[1] / (_XYZ[0] + _XYZ[1] + _XYZ[2]),
                1/lightness
            };
            (var cct, var duv) = TrueColorTools.CalculateCCT(cie);
            // Duv is kept within -1..1.
            if (duv < -1) duv = -1;
            if (duv > 1) duv = 1;
            float[] hsv = new float[3];
            TrueColorTools.ColorToHSV(rgbint, hsv);

            _rgb = rgb;
            _srgb = srgb;
            _srgb_normalized = srgbNormalized;
            _rgbint = rgbint;
            _srgbuint = srgbuint;
            _cie = cie;
            _cct = cct;
            _duv = duv;
            _hsv = hsv;
        }

        private float _cct;
        
        public float GetCCT()
        {
            return _cct;
        }

        public override bool Equals(object obj)
        {
            TrueColor color = obj as TrueColor;
            if (color == null) return false;
            if (_XYZ == null) System.Diagnostics.Debugger.Break();
            // HSI fields play no part, so colours with equal XYZ and lightness compare equal.
            return _XYZ[0] == color._XYZ[0] && _XYZ[1] == color._XYZ[1] && _XYZ[2] == color._XYZ[2] && _lightness == color._lightness;
        }

        private float _duv;
        public float GetDuv()
        {
            return _duv;
        }

        private float[] _cie;
        public float[] GetCIE()
        {
            if (_cie == null) System.Diagnostics.Debugger.Break();
            return _cie;
        }

        private float[] _rgb;
        public float[] GetRGB()
        {
            if (_rgb == null) System.Diagnostics.Debugger.Break();
            return _rgb;
        }

        private int _rgbint;
        public int GetRGBInt()
        {
            return _rgbint;
        }

        private float[] _srgb;

        public float[] GetSRGB()
        {
            if (_srgb == null) System.Diagnostics.Debugger.Break();
            return _srgb;
        }

        private float[] _srgb_normalized;

        public float[] GetSRGBNormalized()
        {
            if (_srgb_normalized == null) System.Diagnostics.Debugger.Break();
            return _srgb_normalized;
        }

        private uint _srgbuint;

        public uint GetSRGBUInt()
        {
            return _srgbuint;
        }

        public float GetLightness()
        {
            return _lightness;
        }

        private float[] _hsv;
        public float[] GetHSV()
        {
            if (_hsv == null) System.Diagnostics.Debugger.Break();
            return _hsv;
        }
    }

    public static class TrueColorFactory
    {
        /// <summary>
        /// Each read builds a new instance from an ARGB int, so callers may change the result
        /// without affecting the preset.
        /// </summary>
        public static TrueColor RED { get { return new TrueColor(unchecked((int)0xFFFF0000)); } }
        public static TrueColor ORANGE { get { return new TrueColor(unchecked((int)0xFFFF6B00)); } }
        public static TrueColor YELLOW { get { return new TrueColor(unchecked((int)0xFFFFA012)); } }
        public static TrueColor GREEN { get { return new TrueColor(unchecked((int)0xFF00FF00)); } }
        public static TrueColor OLIVE { get { return new TrueColor(unchecked((int)0xFFFFFF00)); } }
        public static TrueColor CYAN { get { return new TrueColor(unchecked((int)0xFF00FFE0)); } }
        public static TrueColor BLUE { get { return new TrueColor(unchecked((int)0xFF0000FF)); } }
        public static TrueColor MAGENTA { get { return new TrueColor(unchecked((int)0xFFFF00FF)); } }
        public static TrueColor VIOLET { get { return new TrueColor(unchecked((int)0xFF7F54FF)); } }
        public static TrueColor PINK { get { return new TrueColor(unchecked((int)0xFFFF3577)); } }
        public static TrueColor BLACK { get { return new TrueColor(0); } }
        public static TrueColor COLOR2700K { get { return new TrueColor(unchecked((int)0xFFFFA646)); } }
        public static TrueColor COLOR3200K { get { return new TrueColor(unchecked((int)0xFFFFB259)); } }
        public static TrueColor COLOR4000K { get { return new TrueColor(unchecked((int)0xFFFFC173)); } }
        public static TrueColor COLOR5500K { get { return new TrueColor(unchecked((int)0xFFFFD396)); } }
        public static TrueColor COLOR6500K { get { return new TrueColor(unchecked((int)0xFFFFDBA7)); } }
        public static TrueColor WHITE { get { return new TrueColor(unchecked((int)0xFFFFFFFF)); } }

        public static TrueColor FromColorData(ColorData data)
        {
            // The RGB floats set the colour through SetRGB. The HSI fields are then assigned
            // directly, so they are stored without recomputing the colour, and brightness is the
            // largest of the three channels.
            return new TrueColor(new float[] { data.color_r, data.color_g, data.color_b })
            {
                HSI_CCT = data.color_cct,
                HSI_Green = data.color_green,
                HSI_HUE = data.color_hue,
                HSI_Saturation = data.color_saturation,
                HSI_Brightness = Math.Max(data.color_r, Math.Max(data.color_g, data.color_b)),
                HSI_IsValid = data.color_is_hsi
            };
        }

        /// <summary>
        /// Writes the cached RGB and the HSI fields except brightness, which FromColorData rebuilds
        /// from the RGB maximum.
        /// </summary>
        public static ColorData ToColorData(TrueColor color)
        {
            return new ColorData
            {
                color_r = color.GetRGB()[0],
                color_g = color.GetRGB()[1],
                color_b = color.GetRGB()[2],
                color_cct = color.HSI_CCT,
                color_green = color.HSI_Green,
                color_hue = color.HSI_HUE,
                color_saturation = color.HSI_Saturation,
                color_is_hsi = color.HSI_IsValid
        };

    }
}
}
