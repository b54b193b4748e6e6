/*
 * Paints a lighting layer as a coloured bar on a SkiaSharp canvas, with an optional icon for the
 * layer's effect. DrawLayerBar is the entry point: it stores the target rectangle, canvas, icon
 * effect, brightness and colour list in static fields, picks a fill style from the layer's effect,
 * and then calls the fill and icon routines, which read those fields rather than taking
 * parameters. Because that state is shared, DrawChaser and DrawFluorescent draw on the canvas and
 * read the colours left by the most recent DrawLayerBar call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public static partial class LayerBarDrawHelper
    {
        /// <summary>
        /// When true, the icon colour is chosen from the average lightness of the bar's colours;
        /// when false it is always white.
        /// </summary>
        private static bool _dynamicIconColor = true;
        /// <summary>
        /// A new array is built on each read, so callers can change the list they get without
        /// affecting later calls. The seven stops end on the same red they start with, so a
        /// gradient across them comes back to red at both ends.
        /// </summary>
        public static Color[] RainbowColors =>
            new Color[]
            {
                Color.FromRgb(255, 0, 0),
                Color.FromRgb(255, 128, 0),
                Color.FromRgb(0, 255, 0),
                Color.FromRgb(0, 191, 255),
                Color.FromRgb(0, 0, 255),
                Color.FromRgb(90, 0, 157),
                Color.FromRgb(255, 0, 0)
            };

        /// <summary>
        /// Per-call drawing state: DrawLayerBar assigns all five before any fill or icon method
        /// runs, and those methods read them instead of taking arguments.
        /// </summary>
        private static SKRect _rect;
        private static SKCanvas _canvas;
        private static LayerFx _icon;
        private static byte _brightness;
        private static List<Color> _colors = new List<Color>();

        /// <summary>
        /// Callers pass brightness 0 or below to keep the layer's own brightness. fx chooses the
        /// icon shape and can differ from layer.Fx, which still picks the fill style. withGeometry
        /// narrows the drawing to the layer's Start/Length share of rect, while withoutIcon skips
        /// the icon.
        /// </summary>
        public static void DrawLayerBar(SKRect rect,
            SKCanvas canvas,
            ILayer layer,
            int brightness = -1,
            LayerFx fx = LayerFx.Static,
            bool withoutIcon = false,
            bool withGeometry = false)
        {
            _icon = fx;
            _rect = rect;
            var fullRect = _rect;
            if (withGeometry)
            {
                // Start and Length are byte values mapped onto the full width. For a rect with
                // Left 0 and Width 200, Start 64 and Length 128 give a bar from about 50.2 to
                // about 150.6.
                float layerStart = rect.Left + rect.Width * layer.Start / 255f;
                float layerLength = rect.Width * layer.Length / 255f;
                _rect = new SKRect(layerStart, rect.Top, layerStart + layerLength, rect.Bottom);
            }
            _canvas = canvas;

            // Paired with the Restore at the end, so the clip set below does not stay on the
            // caller's canvas.
            _canvas.Save();

            _colors = GetColorsFromLayer(layer);


            // The brightness byte is used later as the alpha of every fill colour, so a brightness
            // of 0 paints fully transparent colours.
            _brightness = layer.Brightness;
            if (brightness > 0)
            {
                _brightness = (byte)brightness;
            }

            if (withGeometry)
            {
                // Keeps fills, and shadows that spread outside the narrowed bar, within the full
                // bar area.
                _canvas.ClipRect(fullRect);
            }
            DrawColors(GetColorsDrawTypeFromLayer(layer));

            if (!withoutIcon)
            {
                DrawIcon(layer);
            }
            _canvas.Restore();
        }

        /// <summary>
        /// A Gradient effect with FxParam2 0 is drawn as a smooth gradient (over the rainbow
        /// colours, see GetColorsFromLayer). A Gradient effect with any other FxParam2 falls
        /// through to the default and is drawn as vertical bands. The SkewGradient style is not
        /// returned here.
        /// </summary>
        private static ColorsDrawType GetColorsDrawTypeFromLayer(ILayer layer)
        {
            if(layer.Fx == LayerFx.Gradient && layer.FxParam2 == 0)
                return ColorsDrawType.Gradient;
            
            return layer.Fx switch
            {
                LayerFx.Chaser => ColorsDrawType.Skew,
                LayerFx.Rainbow => ColorsDrawType.Gradient,
                LayerFx.Random => ColorsDrawType.RandomGradient,
                _ => ColorsDrawType.Vertical
            };
        }


        /// <summary>
        /// Returns the rainbow stops in two cases: a Random effect with UsePallet 0, or a Gradient
        /// effect with FxParam2 0. In every other case it returns the layer's own colours in index
        /// order, and an empty list when ColorCount is 0.
        /// </summary>
        public static List<Color> GetColorsFromLayer(ILayer layer)
        {
            // && binds tighter than ||, so this reads as (Random and UsePallet 0) or (FxParam2 0
            // and Gradient).
            if (layer.Fx == LayerFx.Random && layer.UsePallet == 0 ||
                layer.FxParam2 == 0 && layer.Fx == LayerFx.Gradient)
            {
                return RainbowColors.ToList();
            }
            var colors = new List<Color>();
            for (int i = 0; i < layer.ColorCount; i++)
            {
                Color color = layer.GetColor(i).ToColor();
                colors.Add(color);
            }

            return colors;
        }

        /// <summary>
        /// Gradient and RandomGradient share the same horizontal gradient fill; any style not
        /// listed gets vertical bands.
        /// </summary>
        private static void DrawColors(ColorsDrawType colorsDrawType)
        {
            
            switch (colorsDrawType)
            {
                case ColorsDrawType.Gradient:
                case ColorsDrawType.RandomGradient:
                    DrawGradientsColors();
                    break;
                case ColorsDrawType.Skew:
                    DrawSkewColors();
                    break;
                case ColorsDrawType.SkewGradient:
                    DrawSkewGraidentColors();
                    break;
                default:
                    DrawVerticalColors();
                    break;
            }
        }
        
        /// <summary>
        /// Picks black only when the colours are very light on average (mean HSL luminosity above
        /// 0.9, for example all white), and white otherwise. The rainbow stops average well below
        /// 0.9, so they get white.
        /// </summary>
        private static Color GetIconColor()
        {
            // With an empty colour list this is 0 divided by 0 in double arithmetic, which gives
            // NaN. The comparison with 0.9 is then false, so white is returned.
            double colorsAvgReverseLuminosity = _colors.Sum(x =>(x).Luminosity) / _colors.Count();
            return colorsAvgReverseLuminosity > 0.9 ? Color.Black : Color.White;
        }

        /// <summary>
        /// Chaser and Fluorescent effects get shapes drawn in code. Every other effect uses a
        /// Bézier path looked up from _icon, which is scaled to the bar height, centred in _rect,
        /// and skipped when it would not fit horizontally.
        /// </summary>
        private static void DrawIcon(ILayer layer)
        {
            var iconColor = _dynamicIconColor ? GetIconColor() : Color.White;
            var paint = new SKPaint()
            {
                Color = iconColor.ToSKColor(),
                IsAntialias = true,
                FilterQuality = SKFilterQuality.High
            };
            if (layer.Fx == LayerFx.Chaser)
            {
                DrawChaser(_rect, paint);
                return;
            }

            if (layer.Fx == LayerFx.Fluorescent)
            {
                DrawFluorescent(_rect, paint);
                return;
            }

            // The lookup uses the fx passed to DrawLayerBar, not layer.Fx. An effect with no path
            // draws no icon.
            var path = LayerIconHelper.GetBezierIconPath(_icon);
            if (path == null)
            {
                return;
            }

            // Scales the path so its height is three quarters of the bar height. For a 40-unit bar
            // and a path 10 units tall, the factor is 3 and the icon becomes 30 units tall.
            float scaleFactor = (_rect.Height - _rect.Height/4f) / path.Bounds.Height;
            path.Transform(SKMatrix.CreateScale(scaleFactor, scaleFactor));
            float height = path.Bounds.Height;
            float width = path.Bounds.Width;
            var point = new SKPoint(_rect.MidX - width /2f, _rect.MidY - height /2f);
            path.Offset(point);
            // The icon is dropped when the bar is narrower than 1.1 times the icon width, which
            // leaves a small margin on each side.
            if (_rect.Width < path.Bounds.Width * 1.1F)
            {
                return;
            }

            // The shadow is offset to the left by 15% of the bar height and blurred by 20% of it,
            // so it scales with the bar.
            float shadowXOffset = -_rect.Height * 0.15f;
            float shadowSigma = _rect.Height * 0.20f;
            paint.ImageFilter = SKImageFilter.CreateDropShadow(shadowXOffset,
                0,
                shadowSigma, // blur
                shadowSigma, // blur
                SKColors.Black);
            _canvas.DrawPath(path, paint);
        }

        /// <summary>
        /// Draws up to four overlapping right-pointing arrow shapes, one per colour, all filled
        /// with paint's single colour; the colour count only sets how many arrows there are. The
        /// caller's paint is changed: its ImageFilter is replaced for each arrow, and its colour
        /// alpha is changed when withAlphaEffect is set.
        /// </summary>
        public static void DrawChaser(SKRect rect,
            SKPaint paint,
            bool withAlphaEffect = false,
            float yOffsetFactor = 0.1f)
        {
            // With a single colour there is nothing to chase, so no icon is drawn.
            if (_colors.Count() == 1)
            {
                return;
            }

            // Trace for a 40-unit-high rect with three colours: yOffset 4, c 36, segmentInterval
            // 8.4, arrow length 16.2, minWidth 16.2 + 2 × 8.4 = 33. The group is centred, so it
            // starts 16.5 left of MidX.
            int segmentsCount = _colors.Count() < 4 ? _colors.Count() : 4;
            float yOffset = yOffsetFactor * rect.Height;
            float c = rect.Height - yOffset;
            float segmentInterval = (c * 0.7f) / segmentsCount;
            float arrowMinLenth = c * 0.45f;
            float minWidth = arrowMinLenth + segmentInterval * (segmentsCount-1);
            var startPointX = rect.MidX - minWidth / 2f;
            
            // The first arrow starts at 255 − 30 per extra arrow (195 for three arrows, 165 for
            // four) and gains 30 per arrow, so the last arrow is fully opaque and the byte never
            // wraps.
            byte alpha = (byte)(255 - (segmentsCount-1) * 30);
            if (minWidth > rect.Width)
            {
                return;
            }

            float xOffset = 0;
            for (int i = 0; i < segmentsCount; i++)
            {
                // Each arrow is a trapezoid. The left edge runs from yOffset down to c, and the
                // right edge, one arrow length further on, is cut in by 0.16c at top and bottom,
                // so the shape narrows to the right.
                var path = new SKPath();
                
                //1Qp
                path.MoveTo(startPointX + xOffset, yOffset + rect.Top);
                //2Ppp
                path.LineTo(startPointX + arrowMinLenth + xOffset, yOffset + c * (0.16f) + rect.Top);
                //3Ppp
                path.LineTo(startPointX + arrowMinLenth + xOffset, c - c * (0.16f) + rect.Top);
                //4Ppp
                path.LineTo(startPointX + xOffset, c + rect.Top);
                //5Ppp
                path.LineTo(startPointX + xOffset, yOffset + rect.Top);
                path.Close();

                // Later arrows get a small shadow of c/30. The first arrow, at the back, gets a
                // larger and softer shadow that is also shifted up.
                float shadowDx = -c / (30);
                float shadowDy = 0;
                float shadowSigmaX = c / (30);
                float shadowSigmaY = c / (30);
                // check for 1st arrow
                if (i == 0)
                {
                    shadowDx = -c / (12);
                    shadowDy = -c / (30);
                    shadowSigmaX = c / 6;
                    shadowSigmaY = c / 10;
                }

                paint.ImageFilter = SKImageFilter.CreateDropShadow(shadowDx,
                    shadowDy,
                    shadowSigmaX, // blur
                    shadowSigmaY, // blur
                    SKColors.Black);
                
                // The alpha is written into the shared paint, so the colour stays on the caller's
                // paint after this method returns.
                if (withAlphaEffect)
                {
                    paint.Color = paint.Color.WithAlpha(alpha);
                    alpha += 30;
                }

                _canvas.DrawPath(path, paint);
                xOffset += segmentInterval;
                // The top inset shrinks by 20% per arrow while the bottom stays at c, so each
                // later arrow reaches a little higher.
                yOffset -= yOffset * 0.2f;
            }
        }

        /// <summary>
        /// Draws a tube-lamp shape centred horizontally in rect: a long body, a holder block at
        /// each end, and two small pins beyond each holder. All parts are collected in one path,
        /// drawn with one shadowed fill.
        /// </summary>
        public static void DrawFluorescent(SKRect rect, SKPaint paint)
        {
            // Every size comes from the rect height. At height 40 the body is 46 wide and 7.2
            // tall, xOffset is about 1.03, each holder is about 2.06 wide and 5.14 tall, and each
            // pin is 0.5·xOffset tall.
            float height = rect.Height * 0.18f;
            float width = rect.Height * 1.15f;

            float startPointX = rect.MidX - width / 2f;
            float startPointY = (rect.Height - height) / 2f;
            float xOffset = height / 7f;
            
            float holderWidth = xOffset * 2;
            float holderHeight = height - xOffset * 2;
            // The first closed subpath is the body. The holders sit one xOffset outside each end
            // and one xOffset inside the body's top and bottom. The pins start 0.5·xOffset further
            // out, one near the top and one near the bottom of each holder.
            var path = new SKPath();

            //1Q
            path.MoveTo(startPointX, startPointY + rect.Top);
            //2P
            path.LineTo(startPointX + width, startPointY + rect.Top);
            //3P
            path.LineTo(startPointX + width, startPointY + height + rect.Top);
            //4P
            path.LineTo(startPointX, startPointY + height + rect.Top);
            //5P
            path.LineTo(startPointX, startPointY + rect.Top);
            path.Close();

            //1Q
            path.MoveTo(startPointX - xOffset, startPointY + rect.Top + xOffset);
            //2P
            path.LineTo(startPointX - xOffset, startPointY + rect.Top + xOffset + holderHeight);
            //3P
            path.LineTo(startPointX - xOffset - holderWidth, startPointY + rect.Top + xOffset + holderHeight);
            //4P
            path.LineTo(startPointX - xOffset - holderWidth, startPointY + rect.Top + xOffset);
            //5P
            path.LineTo(startPointX - xOffset, startPointY + rect.Top + xOffset);
            path.Close();
            
            //1Q
            path.MoveTo(startPointX - holderWidth - 1.5f * xOffset, startPointY + rect.Top + 2 * xOffset);
            //2P
            path.LineTo(startPointX - holderWidth - 1.5f * xOffset, startPointY + rect.Top + 2.5f * xOffset);
            //3P
            path.LineTo(startPointX - holderWidth - 1.5f * xOffset - holderWidth, startPointY + rect.Top + 2.5f * xOffset);
            //4P
            path.LineTo(startPointX - holderWidth - 1.5f * xOffset - holderWidth, startPointY + rect.Top + 2 * xOffset);
            //5P
            path.LineTo(startPointX - holderWidth - 1.5f * xOffset, startPointY + rect.Top + 2 * xOffset);
            path.Close();
            
            //1Q
            path.MoveTo(startPointX - holderWidth - 1.5f * xOffset, startPointY + rect.Top + holderHeight - 0.5f * xOffset);
            //2P
            path.LineTo(startPointX - holderWidth - 1.5f * xOffset, startPointY + rect.Top + holderHeight);
            //3P
            path.LineTo(startPointX - holderWidth - 1.5f * xOffset - holderWidth, startPointY + rect.Top + holderHeight);
            //4P
            path.LineTo(startPointX - holderWidth - 1.5f * xOffset - holderWidth, startPointY + rect.Top + holderHeight - 0.5f * xOffset);
            //5P
            path.LineTo(startPointX - holderWidth - 1.5f * xOffset, startPointY + rect.Top + holderHeight - 0.5f * xOffset);
            path.Close();
            
            //1Q
            path.MoveTo(startPointX + xOffset + width, startPointY + rect.Top + xOffset);
            //2P
            path.LineTo(startPointX + xOffset + width, startPointY + rect.Top + xOffset + holderHeight);
            //3P
            path.LineTo(startPointX + xOffset + width + holderWidth, startPointY + rect.Top + xOffset + holderHeight);
            //4P
            path.LineTo(startPointX + xOffset + width + holderWidth, startPointY + rect.Top + xOffset);
            //5P
            path.LineTo(startPointX + xOffset + width, startPointY + rect.Top + xOffset);
            path.Close();
            
            //1Q
            path.MoveTo(startPointX + width + holderWidth + 1.5f * xOffset, startPointY + rect.Top + 2 * xOffset);
            //2P
            path.LineTo(startPointX + width + holderWidth + 1.5f * xOffset, startPointY + rect.Top + 2.5f * xOffset);
            //3P
            path.LineTo(startPointX + width + holderWidth + 1.5f * xOffset + holderWidth, startPointY + rect.Top + 2.5f * xOffset);
            //4P
            path.LineTo(startPointX + width + holderWidth + 1.5f * xOffset + holderWidth, startPointY + rect.Top + 2 * xOffset);
            //5P
            path.LineTo(startPointX + width + holderWidth + 1.5f * xOffset, startPointY + rect.Top + 2 * xOffset);
            path.Close();
            
            //1Q
            path.MoveTo(startPointX + width + holderWidth + 1.5f * xOffset, startPointY + rect.Top + holderHeight - 0.5f * xOffset);
            //2P
            path.LineTo(startPointX + width + holderWidth + 1.5f * xOffset, startPointY + rect.Top + holderHeight);
            //3P
            path.LineTo(startPointX + width + holderWidth + 1.5f * xOffset + holderWidth, startPointY + rect.Top + holderHeight);
            //4P
            path.LineTo(startPointX + width + holderWidth + 1.5f * xOffset + holderWidth, startPointY + rect.Top + holderHeight - 0.5f * xOffset);
            //5P
            path.LineTo(startPointX + width + holderWidth + 1.5f * xOffset, startPointY + rect.Top + holderHeight - 0.5f * xOffset);
            path.Close();

            // The shadow size comes from the shared _rect rather than the rect argument, so it
            // follows the bar drawn by the last DrawLayerBar call.
            float shadowXOffset = -_rect.Height * 0.2f;
            float shadowDy = 0;
            float shadowSigmaX = _rect.Height * 0.2f;
            float shadowSigmaY = _rect.Height * 0.2f;
            
            paint.ImageFilter = SKImageFilter.CreateDropShadow(shadowXOffset,
                shadowDy,
                shadowSigmaX, // blur
                shadowSigmaY, // blur
                SKColors.Black);
            
            _canvas.DrawPath(path, paint);
        }

        /// <summary>
        /// Each colour is repeated three times, and with null positions the stops are spaced
        /// evenly. Each colour therefore holds a flat band with short blends between bands. The
        /// gradient line runs diagonally from a quarter width left and 0.75 width above the origin
        /// to the same distances beyond the far corner.
        /// </summary>
        private static void DrawSkewGraidentColors()
        {
            var colorPaint = new SKPaint();
            var p1 = new SKPoint(-_rect.Width * 0.25f, -_rect.Width * 0.75f);
            var p2 = new SKPoint(_rect.Width + _rect.Width * 0.25f, _rect.Height + _rect.Width * 0.75f);
            colorPaint.Shader = SKShader.CreateLinearGradient(p1, p2,
                _colors.SelectMany(x => new[] { x.ToSKColor().WithAlpha(_brightness), x.ToSKColor().WithAlpha(_brightness), x.ToSKColor().WithAlpha(_brightness) }).ToArray(), null,
                SKShaderTileMode.Clamp);
            _canvas.DrawRect(_rect, colorPaint);
        }

        /// <summary>
        /// Splits _rect into equal-width solid bands in list order; for example, width 300 with
        /// three colours gives bands 100 wide. An empty list draws nothing.
        /// </summary>
        private static void DrawVerticalColors()
        {
            for (int i = 0; i < _colors.Count(); i++)
            {
                float segmentWidth = _rect.Width / _colors.Count();

                var colorPaint = new SKPaint()
                {
                    IsAntialias = true,
                    FilterQuality = SKFilterQuality.High,
                    Color = _colors.ElementAt(i).ToSKColor().WithAlpha(_brightness)
                };
                var rect = new SKRect(_rect.Left + i * segmentWidth,
                    _rect.Top,
                    _rect.Left + (i + 1) * segmentWidth,
                    _rect.Top + _rect.Height);
                _canvas.DrawRect(rect, colorPaint);
            }
        }

        /// <summary>
        /// A horizontal gradient across _rect: both end points have y 0, so the colour changes only
        /// along x. With null positions the stops are evenly spaced.
        /// </summary>
        private static void DrawGradientsColors()
        {
            var colorPaint = new SKPaint();

            List<SKColor> sKColors = _colors.Select(x => x.ToSKColor().WithAlpha(_brightness)).ToList();
            // A single colour is doubled so the gradient has two stops and paints the bar in that
            // one colour.
            if (sKColors.Count == 1)
            {
                sKColors.Add(sKColors[0]);
            }
            
            colorPaint.Shader = SKShader.CreateLinearGradient(new SKPoint(_rect.Left, 0),
                new SKPoint(_rect.Left + _rect.Width, 0),
                sKColors.ToArray(), null, SKShaderTileMode.Clamp);
            _canvas.DrawRect(_rect, colorPaint);
        }

        /// <summary>
        /// Fills the bar with slanted bands, one per colour. The width is divided into count + 1
        /// intervals. Top-edge points come from leftPoints and bottom-edge points from rightPoints,
        /// each with count + 1 entries, so band i uses points i and i + 1 of both lists.
        /// </summary>
        private static void DrawSkewColors()
        {
            var leftPoints = new List<SKPoint>();
            var rightPoints = new List<SKPoint>();
            var widthSkewInterval = _rect.Width / (_colors.Count() + 1);

            for (int i = 0; i < _colors.Count(); i++)
            {
                rightPoints.Add(new SKPoint(_rect.Left + i * widthSkewInterval, _rect.Top + _rect.Height));
                leftPoints.Add(new SKPoint(_rect.Left + _rect.Width - i * widthSkewInterval, _rect.Top));
            }

            rightPoints.Add(new SKPoint(_rect.Left + _rect.Width, _rect.Height + _rect.Top));
            leftPoints.Add(new SKPoint(_rect.Left, _rect.Top));
            // Trace with two colours and width 300 (Left 0): the top points are built as 300, 200,
            // then 0 is added, and after Reverse they are 0, 200, 300. The bottom points are 0,
            // 100, 300, so the boundary between the two bands slants from 200 at the top to 100 at
            // the bottom.
            leftPoints.Reverse();
            
            for (int i = 0; i < _colors.Count(); i++)
            {
                var path = new SKPath();
                //1Qp
                path.MoveTo(leftPoints[i]);
                //2Ppp
                path.LineTo(leftPoints[i + 1]);
                //3Ppp
                path.LineTo(rightPoints[i + 1]);
                //4Ppp
                path.LineTo(rightPoints[i]);
                path.Close();

                var colorPaint = new SKPaint()
                {
                    Color = _colors.ElementAt(i).ToSKColor().WithAlpha(_brightness),
                    IsAntialias = true,
                    FilterQuality = SKFilterQuality.High,
                };

                _canvas.DrawPath(path, colorPaint);
            }
        }
    }
}
