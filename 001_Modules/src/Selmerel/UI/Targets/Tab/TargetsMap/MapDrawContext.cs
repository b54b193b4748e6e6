/*
 * Immutable bundle passed to every MapDraw helper: canvas, ordered enabled modules, icon size and
 * per-axis scales; copies of the struct share the same canvas and list.
 */
using System.Collections.Generic;
using SkiaSharp;

namespace JaldaLin
{
    public struct MapDrawContext
    {
        public SKCanvas Canvas { get; }
        public List<TargetMapModuleType> Modules { get; }
        public float IconSize { get; }
        public float ScaleX { get; }
        public float ScaleY { get; }

        public MapDrawContext(SKCanvas canvas, List<TargetMapModuleType> modules, float iconSize, float scaleX, float scaleY)
        {
            Canvas = canvas;
            Modules = modules;
            IconSize = iconSize;
            ScaleX = scaleX;
            ScaleY = scaleY;
        }
    }
}
