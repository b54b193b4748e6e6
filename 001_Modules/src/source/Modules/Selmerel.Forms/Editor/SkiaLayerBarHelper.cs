using System.Collections.Generic;
using SkiaSharp;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Draws a layer bar (colours, effect icon, geometry) into a Skia canvas; the drawing is LayerBarDrawHelper's.
    /// </summary>
    public static class SkiaLayerBarHelper
    {
        public static Color[] RainbowColors => LayerBarDrawHelper.RainbowColors;

        public static void DrawLayerBar(SKRect rect, SKCanvas canvas, ILayer layer, int brightness, LayerFx fx, bool withoutIcon, bool withGeometry)
        {
            LayerBarDrawHelper.DrawLayerBar(rect, canvas, layer, brightness, fx, withoutIcon, withGeometry);
        }

        public static void DrawChaser(SKRect rect, SKPaint paint, bool withAlphaEffect, float yOffsetFactor)
        {
            LayerBarDrawHelper.DrawChaser(rect, paint, withAlphaEffect, yOffsetFactor);
        }

        public static void DrawFluorescent(SKRect rect, SKPaint paint)
        {
            LayerBarDrawHelper.DrawFluorescent(rect, paint);
        }

        public static List<Color> GetColorsFromLayer(ILayer layer)
        {
            return LayerBarDrawHelper.GetColorsFromLayer(layer);
        }
    }
}
