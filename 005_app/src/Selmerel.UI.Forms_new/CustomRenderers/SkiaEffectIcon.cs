/*
 * Paints a square icon for a lighting program on a SkiaSharp surface: a drawing chosen by a
 * numeric effect id, a function image, or a grid of the programs in a preset scene, with a title
 * bar, strobe mark and border on top. RenderFromProgram stores the program and then either copies
 * its effect id, layers and colours through ApplyProgram or picks a function image, and afterwards
 * sets the strobe and flash flags. Every property setter in the class ends in ReDraw, which
 * invalidates the surface. OnPaintSurface then draws the effect, the scene, the image and the
 * title in that order, using the geometry SetSize derives from _size and the paddings. The static
 * DrawProgram repeats the effect mapping for any canvas and rectangle, and DrawScene calls it once
 * for each scene member.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Icon control whose instance state (effect id, colours, image name, program) picks what
    /// OnPaintSurface draws; the static Draw* helpers take everything as arguments so they also
    /// work on canvases outside the control.
    /// </summary>
    public class SkiaEffectIcon : SkiaIconBase
    {
        /// <summary>
        /// Ring geometry filled in by SetSize: half the icon size, and one eighth of it for the
        /// gap, small radius and perspective.
        /// </summary>
        private float _radius;
        private float _gap;
        private float _smallRadius;
        private float _perspective;

        /// <summary>
        /// Passed to DrawLayerIcon for effect 999; when true, the single-layer icon fills its
        /// effect glyph with a linear gradient instead of plain white.
        /// </summary>
        private bool gradientLayersIcon;

        /// <summary>
        /// While true, ReDraw returns without invalidating, so a batch of property changes causes
        /// no repaint.
        /// </summary>
        protected bool _sceneRendring = false;

        /// <summary>
        /// Horizontal and vertical offsets from the centre to the point 30 degrees off vertical on
        /// the ring of radius _size/2 - _smallRadius.
        /// </summary>
        private float _xFlag;
        private float _yFlag;

        /// <summary>
        /// Beam geometry as fixed fractions of the size, shifted by the top and left padding in
        /// SetSize; DrawChaserColorBeams computes the same values locally.
        /// </summary>
        private float _startX;
        private float _startY;
        private float _stopY;
        private float _delta;

        /// <summary>
        /// Centre of the padded drawing square, used as the rotation pivot.
        /// </summary>
        private float _centerX;
        private float _centerY;

        /// <summary>
        /// Last program given to RenderFromProgram; while set it keeps RenderingEnabled true and
        /// lets OnPaintSurface and DrawTitle detect a preset scene.
        /// </summary>
        private IProgram _program;

        /// <summary>
        /// Four colours indexed 0 to 3 by the drawing helpers; these defaults apply until EColors
        /// is assigned and UpdateColors replaces them.
        /// </summary>
        private Color[] _colors = new[] { Colors.Red, Colors.Green, Colors.Yellow, Colors.Navy };
        /// <summary>
        /// A value of -1 means no effect: OnPaintSurface draws an effect only when this is greater
        /// than -1.
        /// </summary>
        private int _effectId;
        private EffectColors _eColors;
        private string _subTitleText;

        /// <summary>
        /// Bit field produced by GetChaserConfig and decoded by ChaserConfig when a chaser effect
        /// is drawn.
        /// </summary>
        private int _randomChaserConfig;
        /// <summary>
        /// Set by RenderFromProgram and read by DrawTitle for the title colours and the strobe
        /// mark.
        /// </summary>
        private bool _strobeEnabled;
        private bool _flashEnabled;
        /// <summary>
        /// Image name drawn over the effect; cleared when a program with an effect is applied or a
        /// scene is painted.
        /// </summary>
        private string _source;
        /// <summary>
        /// Layer ids used only by effect 999.
        /// </summary>
        private List<int> _layers;
        /// <summary>
        /// The setter redraws even when the value does not change.
        /// </summary>
        public int EffectId
        {
            get => _effectId;
            set
            {
                _effectId = value;
                ReDraw();
            }
        }
        /// <summary>
        /// Painting is wanted when any one of an effect, an image, a program or add mode is
        /// present.
        /// </summary>
        protected override bool RenderingEnabled => EffectId >= 0 ||
            _source != null ||
            _program != null ||
            AddMode;

        /// <summary>
        /// Assigning -1 through the property already requests a redraw, before the layout options
        /// are set.
        /// </summary>
        public SkiaEffectIcon()
        {
            EffectId = -1;
            _randomChaserConfig = 0;
            _strobeEnabled = false;
            _flashEnabled = false;

            HorizontalOptions = LayoutOptions.Fill;
            VerticalOptions = LayoutOptions.Fill;
        }

        /// <summary>
        /// Returns the control to its empty state; with no effect, image or program left,
        /// RenderingEnabled depends only on AddMode.
        /// </summary>
        public void ResetProgram()
        {
            _program = null;
            EffectId = -1;
            _randomChaserConfig = 0;
            _strobeEnabled = false;
            _flashEnabled = false;
            TitleText = string.Empty;
            SubTitleText = string.Empty;
            _source = null;
            ReDraw();
        }

        /// <summary>
        /// The setter rebuilds _colors and the chaser bits from the current EffectId, so EffectId
        /// has to be set before EColors for the chaser bits to match the effect.
        /// </summary>
        public EffectColors EColors
        {
            get => _eColors;
            set
            {
                _eColors = value;
                UpdateColors();
            }
        }

        public string SubTitleText
        {
            get => _subTitleText;
            set
            {
                _subTitleText = value;
                ReDraw();
            }
        }
        /// <summary>
        /// Size of a ball whose radius is _radius minus two small radii; for a size of 80 that is
        /// 40 - 20 = 20 on each axis.
        /// </summary>
        private SKSize _ballSize => new SKSize(_radius - _smallRadius * 2, _radius - _smallRadius * 2);
        private SKSize _smallRadiusSize => new SKSize(_smallRadius, _smallRadius);
        /// <summary>
        /// Replacing the list redraws; changing items inside the same list does not.
        /// </summary>
        public List<int> Layers
        {
            get
            {
                return _layers;
            }
            set
            {
                _layers = value;
                ReDraw();
            }
        }
        /// <summary>
        /// Measures the control based on given size constraints.
        /// </summary>
        /// <param name="widthConstraint">The width constraint.</param>
        /// <param name="heightConstraint">The height constraint.</param>
        /// <returns>The preferred size for the control.</returns>
        protected override SizeRequest OnMeasure(
            double widthConstraint,
            double heightConstraint)
        {
            // The icon is square: both sides get the same value, no larger than the smaller
            // constraint.
            double minSide = System.Math.Min(
                widthConstraint, heightConstraint);
            // An unbounded constraint counts as 0, so if both constraints are infinite the result
            // is 0 x 0 whatever size is requested.
            minSide = double.IsInfinity(minSide) ? 0 : minSide;
            double size = 0;

            // Requests left at the Xamarin.Forms default of -1 lose to 0 here, so only positive
            // requests count and the largest of them wins.
            size = System.Math.Max(HeightRequest, size);
            size = System.Math.Max(WidthRequest, size);

            size = System.Math.Max(MinimumHeightRequest, size);
            size = System.Math.Max(MinimumWidthRequest, size);

            // With no positive request the icon fills the available square. Example: constraints
            // 200 x infinity give minSide 200; no requests give 200 x 200, and WidthRequest 50
            // gives 50 x 50.
            size = size == 0 ? minSide : size;

            double width = System.Math.Min(minSide, size);
            double height = System.Math.Min(minSide, size);

            Size s = new Size(width, height);
            return new SizeRequest(s);
        }

        /// <summary>
        /// A null program is ignored and leaves the current drawing unchanged.
        /// </summary>
        public void RenderFromProgram(IProgram program, bool isSelectedFromProgram = true)
        {
            if (program == null)
            {
                return;
            }
            _program = program;

            // Selection is copied from the program only when asked; ApplyProgram can clear it
            // separately for scene use.
            if (isSelectedFromProgram)
            {
                IsSelected = program.IsSelected;
            }

            // Plain programs draw their effect; programs with a function show that function's
            // image and no effect.
            if (program.FunctionType == ProgramFunction.None)
            {
                ApplyProgram(program);
            }
            else
            {
                // Goes through the setter, which already requests one redraw before the final one
                // below.
                EffectId = -1;

                var image = GetFunctionIcon(program);
                // When the function has no image (a preset scene that has members), _source keeps
                // whatever value it had before this call.
                if (!string.IsNullOrEmpty(image))
                {
                    _source = image;
                }
            }
            // Strobe and flash are read for every program, with or without a function.
            _strobeEnabled = program.Strobe != SyncMode.None;
            // For a Flash function the flag stays false, so the title keeps the default colours.
            _flashEnabled = program.Flash != SyncMode.None && program.FunctionType != ProgramFunction.Flash;
            ReDraw();
        }

        /// <summary>
        /// Setter order matters: EffectId is set before EColors because the colour setter computes
        /// the chaser bits from the current EffectId. Each setter redraws, so one call can request
        /// up to three repaints.
        /// </summary>
        private void ApplyProgram(IProgram program, bool fromScene = false)
        {
            EffectId = program.EffectId;
            Layers = program.Layers;
            EColors = EffectColors.FromProgram(program);
            _source = null;

            // When applied for a scene, the icon is shown unselected whatever the program says.
            if (fromScene)
			{
                IsSelected = false;
			}
        }

        /// <summary>
        /// Public repaint entry; all setters in this class funnel through it.
        /// </summary>
        public override void ReDraw()
        {
            if (_sceneRendring)
            {
                return;
            }
            base.InvalidateSurface();
        }

        /// <summary>
        /// Each of the four colour channels of EColors becomes one entry, in order 0 to 3.
        /// </summary>
        private void UpdateColors()
        {
            _colors = new[]
            {
                EColors.Color0.ToColor(),
                EColors.Color1.ToColor(),
                EColors.Color2.ToColor(),
                EColors.Color3.ToColor(),
            };
            // Must follow any EffectId change, since the chaser bits depend on the effect's
            // repository flags.
            _randomChaserConfig = GetChaserConfig(EColors, EffectId);

            ReDraw();
        }

        /// <summary>
        /// Starts from the colour set's own config bits and overrides three groups from the effect
        /// definition, leaving every other bit as it came in. Example: 0xFF for an effect with
        /// chaser enabled, no strobe override and a background gives 0xFF &amp; ~0xC0 = 0x3F, then
        /// &amp; ~0x0C = 0x33, then | 0x08 = 0x3B.
        /// </summary>
        private static int GetChaserConfig(EffectColors ecolors, int effectId)
        {
            var effect = EffectsRepository.GetEffect(effectId);
            // Bits not touched below pass through from the colour set unchanged.
            var config = ecolors.RandomChaserConfig;
            // Bit 0x01 is only ever set here, never cleared, so a value already carrying it keeps
            // it.
            if (!effect.ChaserEnabled)
            {
                config |= 0x01;
            }
            // Both branches clear bits 0xC0; only a strobe-override effect then sets 0x80.
            if (effect.StrobeOverride)
            {
                config &= ~0xC0;
                config |= 0x80;
            }
            else
            {
                config &= ~0xC0;
            }
            // Both branches clear bits 0x0C; only an effect with a background then sets 0x08.
            if (effect.HasBackground)
            {
                config &= ~0x0C;
                config |= 0x08;
            }
            else
            {
                config &= ~0x0C;
            }
            // The result is handed to ChaserConfig by DrawChaser and its helpers.
            return config;
        }

        /// <summary>
        /// Runs base.SetSize first so _size and the paddings are current before the derived
        /// geometry is computed from them.
        /// </summary>
        protected override void SetSize(double width, double height)
        {
            base.SetSize(width, height);

            // Example for _size 80: _radius 40 and _gap, _smallRadius and _perspective all 10.
            _radius = _size / 2f;
            _gap = _smallRadius = _perspective = _size / 8f;

            // The chained assignment must come first because both offsets use _smallRadius. For
            // _size 80 the radius is 30, giving _xFlag 15 and _yFlag about 25.98.
            _xFlag = (float)((_size / 2f - _smallRadius) * System.Math.Sin(MathHelpers.DegreeToRadian(30)));
            _yFlag = (float)((_size / 2f - _smallRadius) * System.Math.Cos(MathHelpers.DegreeToRadian(30)));

            // For _size 80: _startX 25.44, _startY 0.4, _stopY 19.44 and _delta 3.52, before
            // padding.
            _startX = 0.318f * _size;
            _startY = 0.005f * _size;
            _stopY = 0.243f * _size;
            _delta = 0.044f* _size;

            // Only positions get the padding; _delta is a length and stays unshifted.
            _startX += _paddingLeft;
            _startY += _paddingTop;
            _stopY += _paddingTop;

            _centerX = _paddingLeft + _size / 2f;
            _centerY = _paddingTop + _size / 2f;
            // Records the size these values were derived from.
            _oldSize = _size;
        }

        /// <summary>
        /// Maps a function type to an overlay image name, or null when the program has no function
        /// or the function has no image.
        /// </summary>
        private static string GetFunctionIcon(IProgram program)
        {
            string image = null;
            switch (program.FunctionType)
            {
                case ProgramFunction.Tempo:
                    image = ImageNames.ic_tile_brightness_high;
                    break;
                case ProgramFunction.Crossfader:
                    image = ImageNames.direct_control_function_icon2;
                    break;
                case ProgramFunction.TapSync:
                    image = ImageNames.tap_icon_big;
                    break;
                case ProgramFunction.Flash:
                    image = ImageNames.flash;
                    break;
                // A preset scene gets a placeholder image only when it has no member programs;
                // otherwise the scene grid is drawn instead and no image is returned.
                case ProgramFunction.PresetScene:
                    var scenePrograms = DataService.Instance.GetScenePrograms(program);
                    // A null member list is treated the same as an empty one.
                    if (scenePrograms == null || !scenePrograms.Any())
                    {
                        image = ImageNames.target_set_size_1;
                        break;
                    }
                    break;
            }
            return image;
        }

        /// <summary>
        /// Instance counterpart of the switch in DrawProgram, adding the paddings and border size;
        /// OnPaintSurface calls it only with ids above -1, so the default case never receives -1
        /// from there.
        /// </summary>
        private void Draw(int effectId, Color[] colors, int randomChaserConfig)
        {
            // Cases in this switch: 0-3 static bands, 4-7 fades, 8-12 running rings, 13-14
            // spirals, 15 rainbow, 101/102/104 and 121-123 chasers, 141/143 chaser with
            // background, 999 layers; any other id draws fire, wherever the default label sits.
            switch (effectId)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    // The id's position within the group is the band count: 0 gives 1 and 3 gives
                    // 4.
                    var segmentCount0 = effectId == 3 ? 4
                        : effectId == 2 ? 3
                        : effectId == 1 ? 2
                        : 1;
                    DrawStatic(_canvas, colors, segmentCount0, new SKRect(_paddingLeft, _paddingTop, _size, _size));
                    break;
                case 4:
                case 5:
                case 6:
                case 7:
                    // Same mapping as above, offset by 4: 4 gives 1 segment and 7 gives 4.
                    var segmentCount = effectId == 7 ? 4
                        : effectId == 6 ? 3
                        : effectId == 5 ? 2
                        : 1;
                    DrawFade(_canvas, _size, colors, segmentCount, _paddingLeft, _paddingTop, _paddingRight, _paddingBottom);
                    break;
                case 8:
                    // DrawRunning arguments are the flag count, whether a second ball is drawn,
                    // and whether that ball uses colors[2] instead of colors[1]: 8 has neither, 9
                    // adds the ball, 10 adds it in the other colour, 11 and 12 add one and two
                    // flag arcs.
                    DrawRunning(_canvas, _size, colors, 0, false, false, _paddingLeft, _paddingTop);
                    break;
                case 10:
                    DrawRunning(_canvas, _size, colors, 0, true, true, _paddingLeft, _paddingTop);
                    break;
                case 11:
                    DrawRunning(_canvas, _size, colors, 1, false, false, _paddingLeft, _paddingTop);
                    break;
                case 9:
                    DrawRunning(_canvas, _size, colors, 0, true, false, _paddingLeft, _paddingTop);
                    break;
                case 12:
                    DrawRunning(_canvas, _size, colors, 2, false, false, _paddingLeft, _paddingTop);
                    break;
                case 14:
                    DrawSpiral2(_canvas, _rect, _size, colors, _paddingLeft, _paddingTop);
                    break;
                case 13:
                    DrawSpiral4(_canvas, _size, colors, _paddingLeft, _paddingTop);
                    break;
                // The default label is placed mid-switch, but C# still uses it only for ids
                // matched by no other case.
                default:
                    DrawFire(_canvas, _rect, colors);
                    break;
                case 15:
                    DrawRainbow(_canvas, _rect);
                    break;
                case 101:
                case 102:
                case 104:
                    // 104 gives four spots, 102 two and 101 one.
                    var spotCount0 = effectId == 104 ? 4
                        : effectId == 102 ? 2
                        : 1;
                    DrawChaser(_canvas, _rect, _size, colors, spotCount0, false, randomChaserConfig, _paddingLeft, _paddingTop, BorderSize);
                    break;
                case 121:
                case 122:
                case 123:
                    // Moving chasers always pass four spots; DrawChaserColorBeams forces four
                    // again when moving is set.
                    DrawChaser(_canvas, _rect, _size, colors, 4, true, randomChaserConfig, _paddingLeft, _paddingTop, BorderSize);
                    break;
                case 141:
                case 143:
                    // Chaser with a half-transparent colors[0] background behind four moving
                    // beams.
                    DrawRndMovingWithBG(_canvas, _rect, _size, colors, randomChaserConfig, _paddingLeft, _paddingTop, BorderSize);
                    break;
                case 999:
                    // The only case that reads Layers and the gradient flag.
                    DrawLayerIcon(_canvas, _rect, Layers, gradientLayersIcon);
                    break;
            }
        }

        /// <summary>
        /// Resolves layer ids through DataService and drops blackout layers. Zero or one active
        /// layer uses the single-layer drawing; more layers are drawn as stacked bars.
        /// </summary>
        private static void DrawLayerIcon(SKCanvas canvas, SKRect rect, IEnumerable<int> layers, bool gradientLayersIcon = false)
        {
            // The result is a deferred query: every Count() call and the foreach below enumerate
            // it again and call GetLayer again.
            var activeLayers = layers?.Select(x => DataService.Instance.GetLayer(x)).Where(x => !x.Blackout);
            if (activeLayers == null || activeLayers.Count() <= 1)
            {
                var layer = activeLayers?.FirstOrDefault();
                DrawLayerIconWithOneLayer(canvas, rect, layer, gradientLayersIcon);
                return;
            }

            // f is the 1-based bar index; bar f spans rectHeight * (f - 1) to rectHeight * f below
            // the top and margin.
            var f = 1;
            var rectHeight = rect.Height / activeLayers.Count();
            if (activeLayers.Count() < 4)
            {
                rectHeight = rect.Height / 4;
            }
            // With fewer than four layers the bars keep a quarter of the height and are centred.
            // Example: height 100 and two layers give bars 25 high and a margin of 25, so they
            // cover 25-50 and 50-75; six layers give bars about 16.7 high and no margin.
            var margin = 0f;
            if (activeLayers.Count() < 4)
            {
                margin = (rect.Height - (rectHeight * activeLayers.Count())) / 2;
            }
            // Active layers are typed as ILayer here, matching what GetLayer returns.
            foreach (ILayer layer in activeLayers)
            {
                SkiaLayerBarHelper.DrawLayerBar(new SKRect(
                            rect.Left,
                            rectHeight * (f - 1) + rect.Top + margin,
                            rect.Left + rect.Width,
                            rect.Top + rectHeight * f + margin),
                            canvas,
                            layer,
                            layer.Brightness, layer.Fx, false, true);
                f++;
            }

            // Outlines are drawn in a second pass after every bar, so a later bar cannot cover the
            // outline of the bar above it.
            f = 1;
            for (var i = 0; i < activeLayers.Count(); i++)
            {
                var rectangle = new SKRect(
                                  rect.Left,
                                  rectHeight * (f - 1) + rect.Top + margin,
                                  rect.Left + rect.Width,
                                  rect.Top + rectHeight * f + margin);

                canvas.DrawRect(rectangle, GetPaint(Xamarin.Forms.Colors.White, 1, SKPaintStyle.Stroke));
                f++;
            }
        }

        /// <summary>
        /// Draws one bar a quarter of the height, outlined in white, with a white effect glyph in
        /// the space below it; a missing layer is replaced by a freshly reset Layer.
        /// </summary>
        private static void DrawLayerIconWithOneLayer(SKCanvas canvas, SKRect rect, ILayer layer, bool gradientLayersIcon = false)
        {
            // The bar is one quarter of the rectangle's height.
            var layerHeight = rect.Height * 0.25f;
            // A null layer comes from zero active layers, so the icon still shows a default bar.
            if (layer == null)
            {
                layer = new Layer();
                layer.Reset();
            }

            // Spark effects and plain single-colour layers have their bar centred vertically;
            // every other layer keeps it at the top.
            var margin = 0f;
            if (layer.Fx == LayerFx.SPARK_1 ||
                layer.Fx == LayerFx.SPARK_AND_SHINE_1 ||
                (layer.Fx == LayerFx.NONE && layer.ColorCount == 1))
            {
                margin = (rect.Height - layerHeight) / 2;
            }
            var rectangle = new SKRect(
                rect.Left,
                rect.Top + margin,
                rect.Left + rect.Width,
                rect.Top + layerHeight + margin);
            SkiaLayerBarHelper.DrawLayerBar(rectangle, canvas, layer, 255, layer.Fx, true, true);
            canvas.DrawRect(rectangle, GetPaint(Xamarin.Forms.Colors.White, 1, SKPaintStyle.Stroke));
            // The glyph area starts 1.2 bar heights down and reaches the bottom of the rectangle.
            var layerFxbounds = new SKRect(rect.Left, rect.Top + layerHeight * 1.2f, rect.Right, rect.Bottom);
            var paint = new SKPaint
            {
                Color = SKColors.White,
                IsAntialias = true,
                FilterQuality = SKFilterQuality.High
            };
            // These two effects have their own drawing helpers and return here, so the gradient
            // code below never applies to them.
            if (layer.Fx == LayerFx.NONE)
            {
                SkiaLayerBarHelper.DrawChaser(layerFxbounds, paint, true, 0.05f);
                return;
            }
            else if (layer.Fx == LayerFx.FLUORESCENT)
            {
                SkiaLayerBarHelper.DrawFluorescent(layerFxbounds, paint);
                return;
            }
            // Any other effect uses a stored bezier outline; without one nothing more is drawn.
            var bezier = LayerIconHelper.GetBezierIconPath(layer.Fx);
            if(bezier == null)
            {
                return;
            }

            // Scales the outline to 95% of the glyph area's height, keeping proportions. Example:
            // area height 60 and path height 30 give (60 - 3) / 30 = 1.9, so the path becomes 57
            // high.
            var ratio = (float)layerFxbounds.Height - (layerFxbounds.Height * 0.05f);
            ratio /= bezier.Bounds.Height;
            bezier.Transform(SKMatrix.CreateScale(ratio, ratio));
            var height = bezier.Bounds.Height;
            var width = bezier.Bounds.Width;
            // Offsets the path so its bounds are centred in the glyph area.
            var location = new SKPoint(layerFxbounds.MidX - width / 2, layerFxbounds.MidY - height / 2);
            bezier.Offset(location);
            // With the gradient flag the white paint gets a shader spanning the path diagonally;
            // without it the glyph stays white.
            if (gradientLayersIcon)
            {
                // WAVE_1 without a palette uses the fixed rainbow list; every other effect uses
                // the layer's own colours.
                var colors = layer.Fx == LayerFx.WAVE_1 && layer.UsePallet == 0
                    ? SkiaLayerBarHelper.RainbowColors.ToList() : SkiaLayerBarHelper.GetColorsFromLayer(layer);

                // The 1.1 and 0.9 factors scale absolute canvas coordinates, so the gradient ends
                // move with the path's position as well as its size.
                var start = new SKPoint(bezier.Bounds.Left * 1.1f, bezier.Bounds.Top * 1.1f);
                var end = new SKPoint(bezier.Bounds.Right * 0.9f, bezier.Bounds.Bottom * 0.9f);
                // For these effects the gradient runs from bottom-left to top-right instead of
                // top-left to bottom-right.
                if(layer.Fx == LayerFx.THEATER_1 || layer.Fx == LayerFx.FLUORESCENT || layer.Fx == LayerFx.FLICKER)
				{
                    start = new SKPoint(bezier.Bounds.Left * 1.1f, bezier.Bounds.Bottom * 1.1f);
                    end = new SKPoint(bezier.Bounds.Right * 0.9f, bezier.Bounds.Top * 0.9f);
				}

                // Null colour positions spread the colours evenly; Clamp extends the end colours
                // past the end points.
                paint.Shader = SKShader.CreateLinearGradient(start, end, colors.Select(x => x.ToSKColor()).ToArray(), null, SKShaderTileMode.Clamp);

            }
            canvas.DrawPath(bezier, paint);
        }

        /// <summary>
        /// Drawing order: effect, then scene, then image, then title, border and the final Restore.
        /// </summary>
        protected override void OnPaintSurface()
        {
            // -1 disables the effect drawing.
            if (EffectId > -1)
            {
                Draw(EffectId, _colors, _randomChaserConfig);
            }

            // DrawScene clears the canvas to black, so an effect drawn above is erased for scene
            // programs.
            if (_program != null && _program.FunctionType == ProgramFunction.PresetScene)
            {
                // Padding and size are refreshed before the scene is drawn and again afterwards,
                // so the title and border use current geometry.
                UpdatePadding();
                SetSize(Width, Height);
                DrawScene(_canvas, _program, new SKRect(0, 0, (float)Width, (float)Height), TitleBoxSize, IsIconStretched);
                UpdatePadding();
                SetSize(Width, Height);
                // Clearing the effect and image stops the steps around this block from drawing
                // over the scene; the EffectId setter also requests another repaint.
                EffectId = -1;
                _source = null;
            }
            // The image is stretched over _rect with a default paint.
            if (_source != null)
            {
                DrawImage(_canvas, _source, _rect, GetPaint());
            }

            // DrawTitle returns at once when WithTitle is false, and in that case no border is
            // drawn either.
            DrawTitle();

            // Pops the most recently saved canvas state, ending this paint.
            _canvas.Restore();
        }

        /// <summary>
        /// Draws a chaser from stacked images. The spot count and the chaser config pick the base
        /// beam image and which beams show; colour table 0 uses images only, any other value paints
        /// coloured beams; the dancer and the spot image always go on top.
        /// </summary>
        private static void DrawChaser(SKCanvas canvas, SKRect rect, float size, Color[] colors, int spotCount, bool moving, int randomChaserConfig, float paddingLeft = 0f, float paddingTop = 0f, float borderSize = 0f)
        {
            var centerX = paddingLeft + size / 2f;
            var centerY = paddingTop + size / 2f;

            // Decodes the bit field that GetChaserConfig produced.
            var chaserConfig = new ChaserConfig(randomChaserConfig);
            var showSpot = new[] { true, true, true, true };

            string image = null;

            // Spot counts other than 1, 2 and 4 get no base image and show every beam.
            if (spotCount == 1)
            {
                image = ImageNames.chaser_one_random_beam;
            }
            else if (spotCount == 2)
            {
                // Timeline values of 2 and above reduce two spots to one beam.
                if (chaserConfig.GetTimelineParams() >= 2)
                {
                    showSpot[1] = false;
                    image = ImageNames.chaser_one_random_beam;
                }
                else
                {
                    image = ImageNames.chaser_two_random_beams;
                }
            }
            else if (spotCount == 4)
            {
                // With four spots, timeline 2 hides beams 1 and 3 (keeping 0 and 2) and timeline 3
                // hides beam 3 only; other values show all four.
                if (chaserConfig.GetTimelineParams() == 2)
                {
                    showSpot[1] = false;
                    showSpot[3] = false;
                    image = ImageNames.chaser_random_beams_02;
                }
                else if (chaserConfig.GetTimelineParams() == 3)
                {
                    showSpot[3] = false;
                    image = ImageNames.chaser_random_beams_012;
                }
                else
                {
                    image = ImageNames.chaser_four_random_beams;
                }
            }

            // Colour table 0 draws the base image as it is; otherwise coloured beams are painted
            // from the colours and the hidden-beam flags.
            if (chaserConfig.GetColorTable() == 0)
            {
                if (image != null)
                {
                    DrawImage(canvas, image, rect, GetPaint());
                }

                canvas.Save();
                // Rotates -45 degrees about the centre so the flash image sits on the diagonal;
                // Save and Restore undo both rotations.
                canvas.RotateDegrees(-45f, centerX, centerY);

                // The second rotation adds 180 degrees, putting the second flash image opposite
                // the first.
                if (chaserConfig.GetStrobeOverride() != 0)
                {
                    image = $"{ImageNames.flash_mini}";
                    DrawImage(canvas, image, rect, GetPaint());

                    // Rotations add up, so this draw happens at 135 degrees.
                    canvas.RotateDegrees(180f, centerX, centerY);
                    DrawImage(canvas, image, rect, GetPaint());
                }

                canvas.Restore();
            }
            else
            {
                // Takes the same showSpot array, so hidden beams stay hidden in the coloured
                // drawing as well.
                DrawChaserColorBeams(canvas, rect, size, colors, spotCount, moving, chaserConfig, showSpot, paddingLeft, paddingTop, borderSize);
            }

            // The dancer and spot images go on last so they cover the beams.
            image = ImageNames.chaser_dancer;
            DrawImage(canvas, image, rect, GetPaint());

            // A moving chaser shows the moving image whatever the spot count; a count other than 1
            // or 2 falls to the four-spot image.
            if (moving)
            {
                image = ImageNames.chaser_moving;
            }
            else if (spotCount == 1)
            {
                image = ImageNames.chaser_one_spot;
            }
            else if (spotCount == 2)
            {
                image = ImageNames.chaser_two_spots;
            }
            else
            {
                image = ImageNames.chaser_four_spots;
            }

            DrawImage(canvas, image, rect, GetPaint());
        }

        /// <summary>
        /// Draws four depth layers, back (zIndex 0) to front, each split into segments. colors
        /// needs at least four entries, since the index goes down to Length - 4.
        /// </summary>
        public static void DrawFade(SKCanvas canvas, float size, Color[] colors, int segmentsCount, float leftOffset = 0f, float topOffset = 0f, float rightOffset = 0f, float bottomOffset = 0f)
        {
            // Later layers are painted over earlier ones, and each layer is more opaque than the
            // last.
            for (var zIndex = 0; zIndex < 4; zIndex++)
            {
                for (var segmentIndex = 0; segmentIndex < segmentsCount; segmentIndex++)
                {
                    // Rotates through the colours. With four colours: layer 0 segment 0 uses
                    // colors[3], layer 1 segment 0 uses colors[2], and layer 0 segment 1 uses (0 +
                    // 3) % 4 = 3, so colors[0].
                    var color = colors[colors.Length - ((zIndex + 3 * segmentIndex) % 4) - 1];
                    DrawFadeSegment(canvas, size, color, zIndex, segmentsCount, segmentIndex, leftOffset, topOffset, rightOffset, bottomOffset);
                }
            }
        }

        /// <summary>
        /// Draws one segment as a quadrilateral whose right edge is shorter than its left, which
        /// gives a perspective slant; higher zIndex moves it right and makes it more opaque.
        /// </summary>
        public static void DrawFadeSegment(SKCanvas canvas, float size, Color color, int zIndex, int segmentCount, int segmentIndex, float leftOffset = 0f, float topOffset = 0f, float rightOffset = 0f, float bottomOffset = 0f)
        {
            // The perspective step is one eighth of the size, as in SetSize.
            var perspective = size / 8;

            // Example: size 80, two segments, segment 1: perspective 10, startY 40 and endY 10 +
            // 60 / 2 = 40.
            var startY = size / segmentCount * segmentIndex;
            var endY = perspective + (size - perspective * 2) / segmentCount * segmentIndex;

            // Alpha runs 0.25, 0.5, 0.75 and 1 for zIndex 0 to 3.
            var alpha = 0.25f * (zIndex + 1);
            color = color.MultiplyAlpha(alpha);

            var path = new SKPath
            {
                FillType = SKPathFillType.Winding
            };
            // The left edge runs from startY down to the full size at x = zIndex * perspective;
            // for zIndex 0 and size 80 that is x 0.
            path.MoveTo(zIndex * perspective + leftOffset, startY + topOffset);
            path.LineTo(size - perspective * (3 - zIndex) + rightOffset, endY + topOffset);

            // The right edge sits at size - perspective * (3 - zIndex), which is 50 for zIndex 0
            // and size 80, and ends one perspective step higher than the left edge.
            path.LineTo(size - perspective * (3 - zIndex) + rightOffset, size - perspective + topOffset);
            path.LineTo(zIndex * perspective + leftOffset, size + topOffset);
            path.Close();

            canvas.DrawPath(path, GetPaint(color));
        }

        /// <summary>
        /// Draws five greyed layers from the back (index 5) forward using the instance geometry;
        /// the loop stops above 0, so the first colour is never drawn.
        /// </summary>
        private void DrawLayer()
        {
            var colors = new[]
            {
                new Color(255f, 255f, 255f),
                new Color(153f, 153f, 153f),
                new Color(123f, 123f, 123f),
                new Color(118f, 118f, 118f),
                new Color(102f, 102f, 102f),
                new Color(85f, 85f, 85f)
            };
            // zIndex never reaches 0, which keeps the 1 / zIndex alpha in DrawLayerSegment finite.
            for (var zIndex = 5; zIndex > 0; zIndex--)
            {
                var color = colors[zIndex];
                DrawLayerSegment(color, zIndex, 1, 0);
            }
        }

        /// <summary>
        /// Uses _gap, _perspective and _size, so SetSize must have run first; vertical positions
        /// get no top padding.
        /// </summary>
        private void DrawLayerSegment(Color color, int zIndex, int segmentCount, int segmentIndex)
        {
            var startY = _gap * zIndex;
            var endY = _gap * (5 - zIndex);

            var startX = _size / segmentCount * segmentIndex;
            var endX = _perspective + (_size - _perspective * 2) / segmentCount * segmentIndex;

            // Alpha falls as zIndex grows: 1 at zIndex 1 and 0.2 at zIndex 5.
            var alpha = 1f / zIndex;

            color = color.MultiplyAlpha(alpha);

            var path = new SKPath
            {
                FillType = SKPathFillType.Winding
            };
            path.MoveTo(endX + _paddingLeft, startY);
            path.LineTo(startX + _paddingLeft, _size - endY);

            path.LineTo(_size + _paddingLeft, _size - endY);
            path.LineTo(_size - _perspective + _paddingLeft, startY);
            path.Close();

            _canvas.DrawPath(path, GetPaint(color));
        }

        /// <summary>
        /// Draws a fixed rainbow image over the whole rectangle; the colours are not used.
        /// </summary>
        private static void DrawRainbow(SKCanvas canvas, SKRect rect)
        {
            DrawImage(canvas, "program_effect_rainbow.png", rect, GetPaint());
        }

        /// <summary>
        /// Fills the rectangle with colors[0] at half alpha first, so the chaser beams are painted
        /// on top of it.
        /// </summary>
        private static void DrawRndMovingWithBG(SKCanvas canvas, SKRect rect, float size, Color[] colors, int randomChaserConfig, float paddingLeft = 0f, float paddingTop = 0f, float borderSize = 0f)
        {
            // colors must have at least one entry.
            canvas.DrawRect(rect, GetPaint(colors[0].MultiplyAlpha(0.5f)));
            DrawChaser(canvas, rect, size, colors, 4, true, randomChaserConfig, paddingLeft, paddingTop, borderSize);
        }

        /// <summary>
        /// Draws a ring in colors[0] with a ball at its top in colors[1]; flagCount 1 adds an upper
        /// arc with two balls in colors[2], flagCount 2 adds a lower one, and a bottom ball appears
        /// for two colours or two flags.
        /// </summary>
        private static void DrawRunning(SKCanvas canvas, float size, Color[] colors, int flagCount, bool isTwoColors, bool isDifferentColors, float paddingLeft = 0f, float paddingTop = 0f)
        {
            // Balls and stroke share one radius; for size 80 it is 10, and the ring's centre line
            // has radius 30.
            var ballRadius = size / 8f;
            float centerX = size / 2f;
            float centerY = size / 2f;
            // For size 80: xFlag 15 and yFlag about 25.98, and these points lie on the ring since
            // 15² + 25.98² ≈ 30².
            var xFlag = (float)((size / 2f - ballRadius) * System.Math.Sin(MathHelpers.DegreeToRadian(30)));
            var yFlag = (float)((size / 2f - ballRadius) * System.Math.Cos(MathHelpers.DegreeToRadian(30)));

            var ballSize = new SKSize(ballRadius, ballRadius);

            // The ring is two half arcs between the bottom and top points, stroked as wide as a
            // ball's diameter.
            var arcPaint = GetPaint(colors[0], strokeWidth: 2 * ballRadius, style: SKPaintStyle.Stroke);
            var bottomHalfArc = new SKPath();
            bottomHalfArc.MoveTo(centerX + paddingLeft, size + paddingTop - ballRadius);
            bottomHalfArc.ArcTo(new SKPoint(centerX - ballRadius, centerX - ballRadius), 0, SKPathArcSize.Small, SKPathDirection.Clockwise,
                new SKPoint(centerX + paddingLeft, paddingTop + ballRadius));
            bottomHalfArc.MoveTo(centerX + paddingLeft, size + paddingTop - ballRadius);

            bottomHalfArc.MoveTo(centerX + paddingLeft, paddingTop + ballRadius);
            bottomHalfArc.ArcTo(new SKPoint(centerX - ballRadius, centerX - ballRadius), 0, SKPathArcSize.Small, SKPathDirection.Clockwise,
                new SKPoint(centerX + paddingLeft, size - ballRadius + paddingTop));
            bottomHalfArc.MoveTo(centerX + paddingLeft, paddingTop + ballRadius);
            bottomHalfArc.Close();
            canvas.DrawPath(bottomHalfArc, arcPaint);

            // The arc at centerY - yFlag is the upper one in canvas coordinates; it spans 30
            // degrees on each side of the top, 60 degrees in all.
            if (flagCount > 0)
            {
                var bottomArcPaint = GetPaint(colors[2], strokeWidth: 2 * ballRadius, style: SKPaintStyle.Stroke);
                var bottomQuarterArc = new SKPath();
                // Both ends of this arc get a ball in the same colour.
                bottomQuarterArc.MoveTo(centerX - xFlag + paddingLeft, centerY - yFlag + paddingTop);
                bottomQuarterArc.ArcTo(new SKPoint(centerX - ballRadius, centerX - ballRadius), 0, SKPathArcSize.Small, SKPathDirection.Clockwise,
                    new SKPoint(centerX + xFlag + paddingLeft, centerY - yFlag + paddingTop));
                bottomQuarterArc.MoveTo(centerX - xFlag + paddingLeft, centerY - yFlag + paddingTop);
                bottomQuarterArc.Close();
                canvas.DrawPath(bottomQuarterArc, bottomArcPaint);

                // DrawOval with an SKSize takes radii, so each ball is 2 * ballRadius across, the
                // same as the stroke width.
                canvas.DrawOval(new SKPoint(centerX - xFlag + paddingLeft, centerY - yFlag + paddingTop), ballSize, GetPaint(colors[2]));
                canvas.DrawOval(new SKPoint(centerX + xFlag + paddingLeft, centerY - yFlag + paddingTop), ballSize, GetPaint(colors[2]));

                // The second flag mirrors the first below the centre, using a counter-clockwise
                // arc.
                if (flagCount > 1)
                {
                    var topArcPaint = GetPaint(colors[2], strokeWidth: 2 * ballRadius, style: SKPaintStyle.Stroke);
                    var topQuarterArc = new SKPath();
                    topQuarterArc.MoveTo(centerX - xFlag + paddingLeft, centerY + yFlag + paddingTop);
                    topQuarterArc.ArcTo(new SKPoint(centerX - ballRadius, centerX - ballRadius), 0, SKPathArcSize.Small, SKPathDirection.CounterClockwise,
                        new SKPoint(centerX + xFlag + paddingLeft, centerY + yFlag + paddingTop));
                    topQuarterArc.MoveTo(centerX - xFlag + paddingLeft, centerY + yFlag + paddingTop);
                    topQuarterArc.Close();
                    canvas.DrawPath(topQuarterArc, topArcPaint);

                    canvas.DrawOval(new SKPoint(centerX - xFlag + paddingLeft, centerY + yFlag + paddingTop), ballSize, GetPaint(colors[2]));
                    canvas.DrawOval(new SKPoint(centerX + xFlag + paddingLeft, centerY + yFlag + paddingTop), ballSize, GetPaint(colors[2]));
                }
            }

            // The bottom ball uses colors[2] only when isDifferentColors is set; otherwise it uses
            // colors[1].
            if (isTwoColors || flagCount > 1)
            {
                canvas.DrawOval(new SKPoint(centerX + paddingLeft, size - ballRadius + paddingTop), ballSize, GetPaint(isDifferentColors ? colors[2] : colors[1]));
            }

            // The top ball is drawn last so it covers the ends of the ring.
            canvas.DrawOval(new SKPoint(centerX + paddingLeft, paddingTop + ballRadius), ballSize, GetPaint(colors[1]));
        }

        /// <summary>
        /// Fills a disc in colors[0], strokes the upper half ring in colors[1] with balls at both
        /// ends, then covers the middle with a black disc.
        /// </summary>
        private static void DrawSpiral2(SKCanvas canvas, SKRect rect, float size, Color[] colors, float paddingLeft = 0f, float paddingTop = 0f)
        {
            var lineWidth = size / 8f;
            var radius = size / 2f;
            SKSize ballRadius = new SKSize(lineWidth, lineWidth);
            SKSize smallRadius = new SKSize(radius - lineWidth * 2, radius - lineWidth * 2);

            // colors needs at least two entries.
            canvas.DrawOval(rect, GetPaint(colors[0]));

            var arcPaint = GetPaint(colors[1], strokeWidth: 2 * lineWidth, style: SKPaintStyle.Stroke);

            var halfarc = new SKPath();
            // The half ring runs from the left point over the top to the right point. For size 80
            // it has radius 30 and a stroke of 20, so it covers 20 to 40 from the centre.
            halfarc.MoveTo(lineWidth + paddingLeft, radius + paddingTop);
            halfarc.ArcTo(new SKPoint(radius - lineWidth, radius - lineWidth), 0, SKPathArcSize.Small, SKPathDirection.Clockwise,
                new SKPoint(radius + paddingLeft, paddingTop + lineWidth));

            halfarc.ArcTo(new SKPoint(radius - lineWidth, radius - lineWidth), 0, SKPathArcSize.Small, SKPathDirection.Clockwise,
                new SKPoint(size - lineWidth + paddingLeft, radius + paddingTop));

            halfarc.MoveTo(radius + paddingLeft, paddingTop + lineWidth);
            halfarc.Close();
            canvas.DrawPath(halfarc, arcPaint);
            canvas.DrawOval(new SKPoint(paddingLeft + lineWidth, radius + paddingTop), ballRadius, GetPaint(colors[1]));
            canvas.DrawOval(new SKPoint(size + paddingLeft - lineWidth, radius + paddingTop), ballRadius, GetPaint(colors[1]));

            // The black disc has radius radius - 2 * lineWidth, 20 for size 80, leaving only the
            // outer band coloured.
            canvas.DrawOval(new SKPoint(radius + paddingLeft, radius + paddingTop), smallRadius, GetPaint(Colors.Black));
        }

        /// <summary>
        /// Four quarter arcs join the bottom, left, top and right points, each in the colour of the
        /// ball at its end: bottom to left colors[1], left to top colors[2], top to right
        /// colors[3], right to bottom colors[0].
        /// </summary>
        private static void DrawSpiral4(SKCanvas canvas, float size, Color[] colors, float paddingLeft = 0f, float paddingTop = 0f)
        {
            var lineWidth = size / 8f;
            var radius = size / 2f;
            SKSize ballRadius = new SKSize(lineWidth, lineWidth);

            // Each path is closed after a move back to its start, so only the arc itself is
            // stroked.
            var halfTopArc = new SKPath();
            halfTopArc.MoveTo(radius + paddingLeft, size + paddingTop - lineWidth);
            halfTopArc.ArcTo(new SKPoint(radius - lineWidth, radius - lineWidth), 0, SKPathArcSize.Small, SKPathDirection.Clockwise,
                new SKPoint(lineWidth + paddingLeft, radius + paddingTop));
            halfTopArc.MoveTo(radius + paddingLeft, size + paddingTop - lineWidth);
            halfTopArc.Close();

            var halfLeftArc = new SKPath();
            halfLeftArc.MoveTo(lineWidth + paddingLeft, radius + paddingTop);
            halfLeftArc.ArcTo(new SKPoint(radius - lineWidth, radius - lineWidth), 0, SKPathArcSize.Small, SKPathDirection.Clockwise,
                new SKPoint(radius + paddingLeft, paddingTop + lineWidth));
            halfLeftArc.MoveTo(lineWidth + paddingLeft, radius + paddingTop);
            halfLeftArc.Close();

            var halfBottomArc = new SKPath();
            halfBottomArc.MoveTo(radius + paddingLeft, paddingTop + lineWidth);
            halfBottomArc.ArcTo(new SKPoint(radius - lineWidth, radius - lineWidth), 0, SKPathArcSize.Small, SKPathDirection.Clockwise,
                new SKPoint(size - lineWidth + paddingLeft, radius + paddingTop));
            halfBottomArc.MoveTo(radius + paddingLeft, paddingTop + lineWidth);
            halfBottomArc.Close();

            var halfRightArc = new SKPath();
            halfRightArc.MoveTo(size + paddingLeft - lineWidth, paddingTop + radius);
            halfRightArc.ArcTo(new SKPoint(radius - lineWidth, radius - lineWidth), 0, SKPathArcSize.Small, SKPathDirection.Clockwise,
                new SKPoint(radius + paddingLeft, size - lineWidth + paddingTop));
            halfRightArc.MoveTo(size + paddingLeft - lineWidth, paddingTop + radius);
            halfRightArc.Close();

            // Arcs go on first so the balls drawn after them cover their ends.
            canvas.DrawPath(halfTopArc, GetPaint(colors[1], strokeWidth: 2 * lineWidth, style: SKPaintStyle.Stroke));
            canvas.DrawPath(halfLeftArc, GetPaint(colors[2], strokeWidth: 2 * lineWidth, style: SKPaintStyle.Stroke));
            canvas.DrawPath(halfBottomArc, GetPaint(colors[3], strokeWidth: 2 * lineWidth, style: SKPaintStyle.Stroke));
            canvas.DrawPath(halfRightArc, GetPaint(colors[0], strokeWidth: 2 * lineWidth, style: SKPaintStyle.Stroke));

            // Ball colours 0 to 3 go bottom, left, top, right, in the same order as the arc ends.
            canvas.DrawOval(new SKPoint(radius + paddingLeft, size + paddingTop - lineWidth), ballRadius, GetPaint(colors[0]));
            canvas.DrawOval(new SKPoint(paddingLeft + lineWidth, radius + paddingTop), ballRadius, GetPaint(colors[1]));
            canvas.DrawOval(new SKPoint(radius + paddingLeft, paddingTop + lineWidth), ballRadius, GetPaint(colors[2]));
            canvas.DrawOval(new SKPoint(size - lineWidth + paddingLeft, radius + paddingTop), ballRadius, GetPaint(colors[3]));
        }

        /// <summary>
        /// Draws count rectangles, each inset more from top and bottom and painted over the
        /// previous one; colors needs at least count entries.
        /// </summary>
        public static void DrawStatic(SKCanvas canvas, Color[] colors, int count, SKRect rect)
        {
            // Rectangle i spans from Top + i * h / count to Bottom - i * h / count, where h is the
            // height.
            for (var i = 0; i < count; i++)
            {
                canvas.DrawRect(
                    rect.Left,
                    rect.Top + (rect.Height / count) * i,
                    rect.Right,
                    rect.Bottom - (rect.Height / count) * i,
                    GetPaint(colors[i]));
            }
        }

        /// <summary>
        /// Paints coloured beams as thick lines inside a rotated canvas: one beam of four stripes,
        /// two beams of two stripes, or four single-colour beams at right angles; showBeam hides
        /// beams by index.
        /// </summary>
        private static void DrawChaserColorBeams(SKCanvas canvas, SKRect rect, float size, Color[] colors, int count, bool moving, ChaserConfig chaserConfig, bool[] showBeam, float paddingLeft = 0f, float paddingTop = 0f, float borderSize = 0f)
        {
            var startX = 0.318f * size + paddingLeft;
            var startY = 0.005f * size + paddingTop;
            var stopY = 0.243f * size + paddingTop;
            var delta = 0.044f * size;

            var centerX = paddingLeft + size / 2f;
            var centerY = paddingTop + size / 2f;

            // Moving chasers always use the four-beam layout.
            if (moving)
            {
                count = 4;
            }

            // Save and the Restore at the end undo every rotation made here.
            canvas.Save();

            // Counts other than 1, 2 and 4 draw nothing.
            if (count == 1)
            {
                if (showBeam[0])
                {
                    canvas.RotateDegrees(-45, centerX, centerY);
                    // Four stripes 2 * delta wide side by side in colours 0 to 3. Example: size 80
                    // without padding or border gives delta 3.52 and stripes at x 28.96, 36.00,
                    // 43.04 and 50.08.
                    var x = startX + delta + borderSize / 2;
                    var strokeWidth = 2 * delta;
                    for (var i = 0; i < 4; i++)
                    {
                        canvas.DrawLine(x, startY, x, stopY, GetPaint(colors[i], strokeWidth));
                        x += delta * 2;
                    }
                }
            }
            else if (count == 2)
            {
                // The first beam sits at -45 degrees; the 90-degree turn below moves the second to
                // 45 degrees.
                canvas.RotateDegrees(-45, centerX, centerY);

                var x = startX + 2 * delta + borderSize / 2;
                var strokeWidth = 4 * delta;
                if (showBeam[0])
                {
                    for (var i = 0; i < 2; i++)
                    {
                        canvas.DrawLine(x, startY, x, stopY, GetPaint(colors[i], strokeWidth));
                        x += delta * 4;
                    }
                    if (chaserConfig.GetStrobeOverride() != 0)
                    {
                        var image = $"{ImageNames.flash_mini}";
                        DrawImage(canvas, image, rect, null);
                    }
                }

                // The second beam uses colours 2 and 3 and starts at the same x as the first.
                canvas.RotateDegrees(90, centerX, centerY);
                x = startX + 2 * delta + borderSize / 2;
                if (showBeam[1])
                {
                    for (var i = 2; i < 4; i++)
                    {
                        canvas.DrawLine(x, startY, x, stopY, GetPaint(colors[i], strokeWidth));
                        x += delta * 4;
                    }
                }
            }
            else if (count == 4)
            {
                // Each of the four beams is one stripe 8 * delta wide.
                var strokeWidth = 8 * delta;

                var x = startX + 4 * delta + borderSize / 2;
                // Each loop pass turns the canvas 90 degrees, giving beams at -45, 45, 135 and 225
                // degrees.
                canvas.RotateDegrees(-45, centerX, centerY);
                for (var i = 0; i < 4; i++)
                {
                    if (showBeam[i])
                    {
                        canvas.DrawLine(x, startY, x, stopY, GetPaint(colors[i], strokeWidth));
                        // With strobe override, beams 0 and 2 also get a flash image, drawn in the
                        // current rotation.
                        if (chaserConfig.GetStrobeOverride() != 0 && i % 2 == 0)
                        {
                            var image = $"{ImageNames.flash_mini}";
                            DrawImage(canvas, image, rect, null);
                        }
                    }
                    // The turn happens even for hidden beams so the later ones keep their angles.
                    canvas.RotateDegrees(90, centerX, centerY);
                }
            }

            // Matches the Save above.
            canvas.Restore();
        }

        /// <summary>
        /// Draws the title row, subtitle row, scene marker, strobe mark and border; nothing at all
        /// when WithTitle is false.
        /// </summary>
        private void DrawTitle()
        {
            // Returning here also skips DrawBorder.
            if (!WithTitle)
            {
                return;
            }
            // The title background is one of two fixed packed colour values, picked by the flash
            // flag.
            var titleBackgroundColor = _flashEnabled ? Color.FromUint(3771583949) : Color.FromUint(3225436224);

            // A scene overrides the background with a blue-grey at 80% alpha and gets its own
            // marker.
            var isScene = _program != null && _program.FunctionType == ProgramFunction.PresetScene;
            if (isScene)
            {
                titleBackgroundColor = Color.FromRgb(95, 118, 156).MultiplyAlpha(0.8f);
            }

            if (isScene)
            {
                DrawSceneTitleIcon();
            }

            // Flash programs use black text; all others use white.
            var color = _flashEnabled ? Colors.Black : Colors.White;
            var paint = GetPaint(color);

            // A scene is treated like a strobed program when the text rows are laid out.
            var isTitleStrobed = _strobeEnabled || isScene;
            DrawText(TitleText, paint, 1, isTitleStrobed, titleBackgroundColor);
            DrawText(SubTitleText, paint, 0, isTitleStrobed);

            // The strobe mark is a square of side TitleBoxSize in the bottom-right corner, inset
            // by the border width on every side.
            if (_strobeEnabled)
            {
                var strobeImageRect = new SKRect(
                    (float)Width - TitleBoxSize + BorderSize,
                    (float)Height - TitleBoxSize + BorderSize,
                    (float)Width - BorderSize,
                    (float)Height - BorderSize);
                DrawImage(_canvas, "flash.png", strobeImageRect, GetPaint());
            }
            // The border is drawn last so it sits above the title and the marks.
            DrawBorder();
        }

        /// <summary>
        /// Draws four small stroked squares in a 2 x 2 pattern in the bottom-right title box; the
        /// scene being edited gets larger squares in the accent colour.
        /// </summary>
        private void DrawSceneTitleIcon()
        {
            // Reference comparison: true only when this exact program object is the edited scene.
            var isEditedProgram = _program == DataService.Instance.EditedScene;

            var bounds = new SKRect(0f, 0f, (float)Width, (float)Height);
            // Example for TitleBoxSize 40, not edited: size 18, boxSize 3.24, margin 7.38,
            // innerMargin 11 and strokeWidth 1.62.
            var size = 0.45f * TitleBoxSize;
            var boxSize = size * (isEditedProgram ? 0.25f : 0.18f);
            var margin = (size - boxSize) / 2;
            var innerMargin = (TitleBoxSize - size) / 2;
            var strokeWidth = boxSize / 2;
            // The stroke is half the box size, so the outline thickens the squares around their
            // edges.
            var selPaint = GetPaint(
                isEditedProgram ? SelmerelColors.AccentColor : Colors.White,
                strokeWidth, SKPaintStyle.Stroke);
            _canvas.DrawRect(new SKRect(bounds.Width - innerMargin - margin, bounds.Height - innerMargin - margin,
                bounds.Width - innerMargin, bounds.Height - innerMargin), selPaint);
            _canvas.DrawRect(new SKRect(bounds.Width - innerMargin - margin, bounds.Height - innerMargin - margin * 2 - boxSize,
                bounds.Width - innerMargin, bounds.Height - innerMargin - margin - boxSize), selPaint);
            _canvas.DrawRect(new SKRect(bounds.Width - innerMargin - margin * 2 - boxSize, bounds.Height - innerMargin - margin * 2 - boxSize,
                bounds.Width - innerMargin - margin - boxSize, bounds.Height - innerMargin - margin - boxSize), selPaint);
            _canvas.DrawRect(new SKRect(bounds.Width - innerMargin - margin * 2 - boxSize, bounds.Height - innerMargin - margin,
                bounds.Width - innerMargin - margin - boxSize, bounds.Height - innerMargin), selPaint);
        }

        /// <summary>
        /// Loads the named bitmap, stretches it over rect and disposes it afterwards; when
        /// GetBitmap returns null nothing is drawn.
        /// </summary>
        public static void DrawImage(SKCanvas canvas, string image, SKRect rect, SKPaint paint = null)
        {
            // The bitmap is disposed when this block ends, so it is loaded again on every call.
            using (var bitmap = GetBitmap(image))
            {
                if (bitmap != null)
                {
                    canvas.DrawBitmap(bitmap, rect, paint);
                }
            }
        }

        /// <summary>
        /// Fills a disc in colors[0] and draws a two-part flame in colors[1], scaled and centred in
        /// rect.
        /// </summary>
        public static void DrawFire(SKCanvas canvas, SKRect rect, Color[] colors)
        {
            canvas.DrawOval(rect, GetPaint(colors[0]));

            // The flame is scaled to 1 / 2.4 of the rectangle height: 40 for a 96-high rectangle.
            var height = rect.Height / 2.4f;

            var bg = new SKPath();
            // Coordinates are in a design space whose points span y 0 to 35; they are scaled
            // below, so only their proportions matter.
            bg.MoveTo(23.9f, 13.64f);
            bg.CubicTo(23.9f, 13.64f, 27.67f, 16.61f, 27.04f, 23.73f);
            bg.CubicTo(26.41f, 30.85f, 16.35f, 35f, 16.35f, 35f);
            bg.CubicTo(16.35f, 35f, 16.05f, 31.59f, 17.61f, 27.88f);
            bg.CubicTo(18.56f, 25.62f, 21.07f, 24.03f, 22.01f, 21.95f);
            bg.CubicTo(24.5f, 16.46f, 23.9f, 13.64f, 23.9f, 13.64f);
            bg.Close();

            var fg = new SKPath();
            fg.MoveTo(9.57f, 16.02f);
            fg.CubicTo(17.12f, 14.83f, 12.09f, 0f, 12.09f, 0f);
            fg.CubicTo(12.09f, 0f, 20.58f, 4.3f, 20.89f, 13.05f);
            fg.CubicTo(21f, 16f, 20.15f, 18.83f, 18.38f, 21.95f);
            fg.CubicTo(17.35f, 23.75f, 15.39f, 25.55f, 14.6f, 27.29f);
            fg.CubicTo(12.72f, 31.44f, 13.35f, 35f, 13.35f, 35f);
            fg.CubicTo(13.35f, 35f, 4.07f, 33.37f, 1.4f, 27.29f);
            fg.CubicTo(0.28f, 24.75f, -0.28f, 21.39f, 0.14f, 18.39f);
            fg.CubicTo(0.73f, 14.21f, 2.66f, 10.68f, 2.66f, 10.68f);
            fg.CubicTo(2.66f, 10.68f, 2.03f, 17.2f, 9.57f, 16.02f);
            fg.Close();

            var path = new SKPath();
            path.AddPath(bg, SKPathAddMode.Append);
            path.AddPath(fg, SKPathAddMode.Append);

            // Uniform scale, so the flame keeps its shape; with points spanning 35 and a target of
            // 40 the ratio is about 1.14.
            var ratio = height / path.Bounds.Height;
            path.Transform(SKMatrix.CreateScale(ratio, ratio));

            var pathHeight = path.Bounds.Height;
            var pathWidth = path.Bounds.Width;
            // Moves the scaled bounds so they are centred on the rectangle.
            var transform = new SKPoint(rect.MidX - pathWidth / 2, rect.MidY - pathHeight / 2);
            path.Offset(transform);

            canvas.DrawPath(path, GetPaint(colors[1]));
        }

        /// <summary>
        /// Looks up the program by id and draws it into a size x size square at the origin.
        /// </summary>
        public static void DrawProgram(SKCanvas canvas, System.Guid uuid, float size)
        {
            var program = DataService.Instance.GetProgram(uuid);
            var rect = new SKRect(0f, 0f, size, size);

            DrawProgram(canvas, program, rect);
        }

        /// <summary>
        /// Static counterpart of Draw for any canvas, with no padding or border: a preset scene is
        /// drawn as a grid, any other program as its effect with the function image on top.
        /// </summary>
        public static void DrawProgram(SKCanvas canvas, IProgram program, SKRect rect)
        {
            // The size is taken from rect.Right, so the rectangle is expected to start at x 0, as
            // both callers in this class build it.
            var size = rect.Right;

            var effectId = program.EffectId;
            var ecolors = EffectColors.FromProgram(program);
            var colors = new[]
            {
                ecolors.Color0.ToColor(),
                ecolors.Color1.ToColor(),
                ecolors.Color2.ToColor(),
                ecolors.Color3.ToColor()
            };
            // Looked up before the scene check but used only for programs that are not scenes.
            var functionOverlayImage = GetFunctionIcon(program);

            var layers = program.Layers;
            // Computed from this program's colours and effect id, the same way UpdateColors does
            // it.
            var randomChaserConfig = GetChaserConfig(ecolors, effectId);
            // A scene returns straight after its grid, without an effect or overlay image.
            if (program.FunctionType == ProgramFunction.PresetScene)
            {
                DrawScene(canvas, program, rect);
                return;
            }

            // Same id mapping as Draw, except the default case sits after case 15.
            switch (effectId)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    var segmentCount0 = effectId == 3 ? 4
                        : effectId == 2 ? 3
                        : effectId == 1 ? 2
                        : 1;
                    DrawStatic(canvas, colors, segmentCount0, rect);
                    break;
                case 4:
                case 5:
                case 6:
                case 7:
                    var segmentCount = effectId == 7 ? 4
                        : effectId == 6 ? 3
                        : effectId == 5 ? 2
                        : 1;
                    DrawFade(canvas, size, colors, segmentCount);
                    break;
                case 8:
                    DrawRunning(canvas, size, colors, 0, false, false);
                    break;
                case 10:
                    DrawRunning(canvas, size, colors, 0, true, true);
                    break;
                case 11:
                    DrawRunning(canvas, size, colors, 1, false, false);
                    break;
                case 9:
                    DrawRunning(canvas, size, colors, 0, true, false);
                    break;
                case 12:
                    DrawRunning(canvas, size, colors, 2, false, false);
                    break;
                case 14:
                    DrawSpiral2(canvas, rect, size, colors);
                    break;
                case 13:
                    DrawSpiral4(canvas, size, colors);
                    break;
                case 15:
                    DrawRainbow(canvas, rect);
                    break;
                default:
                    DrawFire(canvas, rect, colors);
                    break;
                case 101:
                case 102:
                case 104:
                    var spotCount0 = effectId == 104 ? 4
                        : effectId == 102 ? 2
                        : 1;
                    DrawChaser(canvas, rect, size, colors, spotCount0, false, randomChaserConfig);
                    break;
                case 121:
                case 122:
                case 123:
                    DrawChaser(canvas, rect, size, colors, 4, true, randomChaserConfig);
                    break;
                case 141:
                case 143:
                    DrawRndMovingWithBG(canvas, rect, size, colors, randomChaserConfig);
                    break;
                case 999:
                    // Layer icons drawn here never use the gradient glyph.
                    DrawLayerIcon(canvas, rect, layers);
                    break;
            }

            // The function image goes over the effect; an empty name draws nothing.
            if (!string.IsNullOrEmpty(functionOverlayImage))
            {
                DrawImage(canvas, functionOverlayImage, rect, GetPaint());
            }
        }

        /// <summary>
        /// Clears to black and draws each member program into a square grid cell, scaling the whole
        /// rect into the cell and writing the target name over it; the canvas state is restored at
        /// the end.
        /// </summary>
        private static void DrawScene(SKCanvas canvas, IProgram sceneProgram, SKRect rect, float titleBoxSize = 0f, bool isStretched = true)
        {
            // Clearing discards whatever was drawn on this canvas before.
            canvas.Clear(Colors.Black.ToSKColor());
            var scenePrograms = DataService.Instance.GetScenePrograms(sceneProgram);
            var programCount = scenePrograms?.Count() ?? 0;
            var saveCount = canvas.Save();

            // Up to 4 programs use 2 x 2, 5 to 9 use 3 x 3, and more use 4 x 4; with more than 16,
            // only the first 16 are drawn.
            var gridSize = programCount > 9 ? 4 : programCount > 4 ? 3 : 2;
            var cellSize = rect.Width / gridSize;
            // A title box size of 0 or less is replaced by 65% of a cell.
            titleBoxSize = titleBoxSize > 0f ? titleBoxSize : cellSize * 0.65f;
            var scale = 1f;
            // Example: width 90 and five programs give gridSize 3, cellSize 30, title box 19.5 and
            // text size 0.25 x 19.5 x 3 = 14.625.
            var textSize = 0.25f * titleBoxSize * gridSize;
            // A single program fills the whole rect as a 1 x 1 grid.
            if (programCount == 1)
            {
                gridSize = 1;
                scale = 1f;
            }
            if (gridSize == 4)
            {
                textSize *= 0.65f;
            }

            // When not stretched, the grid is shrunk so it leaves room for the title box below,
            // shifted up, and the text is enlarged by 20%.
            if (!isStretched)
            {
                scale = (rect.Height - titleBoxSize) / rect.Height;
                var offset = -(titleBoxSize / (programCount == 1 ? 2 : gridSize));
                canvas.Translate(gridSize == 4 ? -offset : 0f, offset);
                textSize *= 1.2f;
            }
            // With a scale of 1 this call changes nothing.
            canvas.Scale(scale, scale, cellSize, cellSize);

            // Each cell draws the full rect scaled by 1 / gridSize about a pivot at step * column,
            // step * row. Example: width 90 and grid 3 give step 45; cell (1, 1) maps 0..90 to
            // 30..60 and cell (2, 0) maps x 0..90 to 60..90.
            var cellScale = 1f / gridSize;
            var step = programCount == 1 ? 0f : rect.Width / (gridSize - 1);
            // With no programs the grid is 2 x 2 but no cell has an item or a border, leaving only
            // the black fill.
            for (var i = 0; i < gridSize * gridSize; i++)
            {
                canvas.Save();
                var item = scenePrograms?.ElementAtOrDefault(i);
                var column = i % gridSize;
                var row = i / gridSize;
                // The per-cell Save and Restore keep each cell's scale and clip from affecting the
                // next cell.
                canvas.Scale(cellScale, cellScale, step * column, step * row);
                // Cell borders appear only when more than one program is shown.
                if (programCount > 1)
                {
                    canvas.DrawRect(rect, GetPaint(Colors.White.MultiplyAlpha(0.6f), 1, SKPaintStyle.Stroke));
                }

                if (item != null)
                {
                    // Both branches make the program square as wide as rect before the cell scale
                    // shrinks it.
                    var programSize = programCount == 1 ? rect.Width : cellSize * gridSize;
                    var programRect = new SKRect(0f, 0f, programSize, programSize);
                    DrawProgram(canvas, (IProgram)item, programRect);
                    // The clip applies only after the program is drawn, so it limits the name text
                    // to the cell.
                    canvas.ClipRect(rect, SKClipOperation.Intersect, false);

                    // A missing target or name gives an empty label.
                    var name = ((ITileItem)DataService.Instance.GetTarget(item.SetId))?.Name ?? "";
                    var textPaint = GetPaint(Colors.White);
                    textPaint.TextSize = textSize;
                    textPaint.TextAlign = SKTextAlign.Center;
                    // The text is centred horizontally; moving the baseline down by 0.3 x textSize
                    // puts the glyphs near the vertical middle.
                    var textPoint = new SKPoint(rect.MidX, rect.MidY);
                    textPoint.Y += 0.3f * textSize;
                    // Two black drop shadows, up-left and down-right, keep the white text readable
                    // over any colour.
                    textPaint.ImageFilter = SKImageFilter.CreateCompose(
                        SKImageFilter.CreateDropShadow(-2f, -2f, 8f, 8f, SKColors.Black),
                        SKImageFilter.CreateDropShadow(2f, 2f, 8f, 8f, SKColors.Black));
                    // Names wider than the cell are shortened by GetTailText; empty names are
                    // never measured.
                    if ((string.IsNullOrEmpty(name) ? 0f : textPaint.MeasureText(name)) > rect.Width)
                    {
                        name = GetTailText(name, rect.Width, textPaint);
                    }
                    canvas.DrawText(name, textPoint, textPaint);
                }
                // Removes this cell's scale and clip.
                canvas.Restore();
            }
            // Undoes the translate and scale applied before the loop, leaving the canvas as it was
            // before the Save above.
            canvas.RestoreToCount(saveCount);
        }
    }
}
