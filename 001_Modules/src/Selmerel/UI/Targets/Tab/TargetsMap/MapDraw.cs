/*
 * Paints one target's tile on a Skia canvas: a dark background, a name strip under the icon row, a
 * border, then one icon-sized cell per module enabled in the context. Tile width grows with the
 * number of modules, and each module cell is placed at its index in context.Modules times the
 * scaled icon width. Every helper works relative to the tile's top-left corner and translates back
 * after drawing, so DrawTarget's final reverse translation returns the canvas to where it stood
 * after its Restore.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace JaldaLin
{
    public static class MapDraw
    {
        public static void DrawTarget(MapDrawContext context, ITarget target, SKPoint location, Color borderColor)
        {
            context.Canvas.Restore();
            context.Canvas.Translate(location.X, location.Y);
            DrawBackground(context);
            var name = Localization.Localize(target.Name);
            DrawName(context, name);
            DrawBorder(context, borderColor);

            // Drawing order here is fixed; the Program, Brightness and Identify helpers take their
            // horizontal position from the module's index in the list instead.
            if (context.Modules.Contains(TargetMapModuleType.Target))
            {
                DrawTargetModule(context, target);
            }

            if (context.Modules.Contains(TargetMapModuleType.Program))
            {
                DrawProgramModule(context, target);
            }

            if (context.Modules.Contains(TargetMapModuleType.Brightness))
            {
                DrawBrightnessModule(context, target.Brightness);
            }

            if (context.Modules.Contains(TargetMapModuleType.Identify))
            {
                DrawIdentifyModule(context, target.IsIdentifyActive);
            }

            context.Canvas.Translate(-location.X, -location.Y);
        }

        static void DrawBackground(MapDrawContext context)
        {
            // With IconSize 40, two modules and scales of 1, the background is 84 wide (80 of
            // cells plus 4) and 45 high.
            var width = context.IconSize * context.Modules.Count * context.ScaleX + 4;
            var height = context.IconSize * context.ScaleY + context.ScaleY + 4;
            var background = new SKRect(0, 0, width, height);
            context.Canvas.DrawRect(background, SkiaIconBase.GetPaint(Colors.Black, 0, SKPaintStyle.Fill));

            var paint = SkiaIconBase.GetPaint(Color.FromRgba(40, 40, 40, 255), 4, SKPaintStyle.Fill);
            paint.IsStroke = true;
            context.Canvas.DrawRect(background, paint);

        }

        static void DrawName(MapDrawContext context, string name)
        { 
            var paint = SkiaIconBase.GetPaint(Colors.White, 0, SKPaintStyle.Fill);
            // Text size is a quarter of the scaled icon height, and the strip holds 2.5 lines:
            // IconSize 40 and ScaleY 1 give 10 and a 25-high strip.
            paint.TextSize = context.IconSize * 0.25f * context.ScaleY;
            paint.TextAlign = SKTextAlign.Center;

            var width = context.IconSize * context.Modules.Count * context.ScaleX + 3 * context.ScaleX;
            var height = context.IconSize * context.ScaleY;
            var blockHeight = paint.TextSize * 2.5f;
            var area = new SKRect(0, 0, width, blockHeight);
            var backColor = Color.FromRgba(40, 40, 40, 255);

            // Moves the origin to just below the icon row and one scaled unit left; the strip is 3
            // scaled units wider than the cells, and the last line undoes this offset.
            context.Canvas.Translate(-1 * context.ScaleX, height);
            context.Canvas.DrawRect(area, SkiaIconBase.GetPaint(backColor, 0, SKPaintStyle.Fill));
            var words = name.Split(' ');
            var count = words.Count();
            for (int index = 1; index < count + 1; index++)
            {
                var s = words[index - 1];
                // A single word wider than the strip switches to drawing the whole name through
                // GetTailText on the first line and stops.
                if (paint.MeasureText(s) > area.Width)
                {
                    name = SkiaIconBase.GetTailText(name, area.Width, paint);
                    context.Canvas.DrawText(name, area.MidX, area.Top + paint.TextSize, paint);
                    break;
                }
                
                if (index == 1)
                {
                    context.Canvas.DrawText(s, area.MidX, area.Top + paint.TextSize * index, paint);
                }
                else
                {
                    // At most two lines are drawn: with more than two words, the second line holds
                    // the second word passed through GetTailText and the loop ends, so "Alpha Beta
                    // Gamma" shows "Alpha" then the processed "Beta".
                    if (paint.MeasureText(s) > area.Width || count > 2)
                    {
                        var str = SkiaIconBase.GetTailText(s, area.Width, paint);
                        context.Canvas.DrawText(str, area.MidX, area.Top + paint.TextSize * index, paint);
                        break;
                    }
                    
                    context.Canvas.DrawText(s, area.MidX, area.Top + paint.TextSize * index, paint);
                }
            }
            context.Canvas.Translate(1 * context.ScaleX, -height);

        }

        static void DrawBorder(MapDrawContext context, Color borderColor)
        {
            // Repeats DrawName's strip height formula so the border encloses the icon row and the
            // name strip: IconSize 40 and ScaleY 1 give a strip of 25 and a 65-high border.
            var blockHeight = context.IconSize * 0.25f * 2.5f * context.ScaleY;
            var drawingWidth = context.IconSize * context.Modules.Count * context.ScaleX;
            var drawingHeight = context.IconSize * context.ScaleY + blockHeight;

            var area = new SKRect(0,
                                  0,
                                  drawingWidth + 0,
                                  drawingHeight + 0);
            context.Canvas.DrawRect(area, new SKPaint()
            {
                StrokeWidth = 4 * context.ScaleX,
                Color = borderColor.ToSKColor(),
                IsStroke = true
            });
        }

        static void DrawProgramModule(MapDrawContext context, ITarget target)
        {
            var lastProgram = DataService.Instance.GetExistingLastProgram(target);
            // Nothing is drawn in the Program cell when the target has no last program.
            if (lastProgram == null)
            {
                return;
            }

            var index = context.Modules.IndexOf(TargetMapModuleType.Program);
            var width = context.IconSize * context.ScaleX;
            var height = context.IconSize * context.ScaleY;
            var area = new SKRect(0, 0, width, height);

            // Shifts to the module's cell: index 1 with a scaled icon width of 40 moves 40 right,
            // undone after drawing.
            context.Canvas.Translate(index * width, 0);
            SkiaEffectIcon.DrawProgram(context.Canvas, lastProgram, area);
            context.Canvas.Translate(index * -width, 0);
        }

        static void DrawTargetModule(MapDrawContext context, ITarget target)
        {
            var imageName = SkiaTargetIcon.GetTargetImageName(target);
            var width = context.IconSize * context.ScaleX;
            var height = context.IconSize * context.ScaleY;
            var area = new SKRect(0, 0, width, height);
            
            var paint = new SKPaint()
            {
                Color = target.IsSelected ? SelmerelColors.AccentColor.ToSKColor() : SKColors.Transparent
            };
            context.Canvas.DrawRect(area, paint);
            SkiaEffectIcon.DrawImage(context.Canvas, imageName, area, SkiaIconBase.GetPaint(null, 0, SKPaintStyle.Fill));
        }

        static void DrawBrightnessModule(MapDrawContext context, double value)
        {
            var index = context.Modules.IndexOf(TargetMapModuleType.Brightness);
            var width = context.IconSize * context.ScaleX;
            var height = context.IconSize * context.ScaleY;

            context.Canvas.Translate(width * index, 0);
            var area = new SKRect(0, 0, width, height);
            // The fill rises from the bottom in proportion to value: height 40 and value 0.25 give
            // a rectangle from 30 to 40.
            var background = new SKRect(area.Left, (float)(area.Height - value * area.Height), area.Right, area.Bottom);
            context.Canvas.DrawRect(background, new SKPaint
            {
                Color = SelmerelColors.AccentColor.ToSKColor()
            });
            SkiaEffectIcon.DrawImage(context.Canvas, "ic_action_brightness_high.png", area);
            context.Canvas.Translate(-width * index, 0);
        }

        static void DrawIdentifyModule(MapDrawContext context, bool value)
        {
            var index = context.Modules.IndexOf(TargetMapModuleType.Identify);
            var width = context.IconSize * context.ScaleX;
            var height = context.IconSize * context.ScaleY;

            context.Canvas.Translate(width * index, 0);
            var area = new SKRect(0, 0, width, height);
            context.Canvas.DrawRect(area, new SKPaint
            {
                Color = value ? SelmerelColors.AccentColor.ToSKColor() : SKColors.Transparent
            });
            SkiaEffectIcon.DrawImage(context.Canvas, "icon_identify.png", area);
            context.Canvas.Translate(-width * index, 0);
        }
    }
}
