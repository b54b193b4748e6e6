/*
 * Draws a square, Skia-rendered icon for one lighting program: an effect picture, a function
 * image, a grid of scene members or layer bars, with an optional title strip below.
 * RenderFromProgram is the entry point. It stores the program and sets EffectId, Layers, EColors
 * or _source, and each of those setters asks for a repaint through ReDraw. OnPaintSurface then
 * draws from that stored state. The effect id picks one Draw* routine, and every Draw* routine
 * uses the geometry that SetSize derives from the current size and padding. DrawScene reuses the
 * same state for each member of a scene, so it sets _sceneRendring to stop the repaint requests
 * its setters would trigger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
	public class SkiaEffectIcon : SkiaIconBase
	{
		private float _radius;
		private float _gap;
		private float _smallRadius;
		private float _perspective;
		/// <summary>
		/// Only read by DrawLayerIconWithOneLayer, where it switches the bottom icon from plain
		/// white to a gradient fill.
		/// </summary>
		private bool gradientLayersIcon;
		/// <summary>
		/// While true, ReDraw does nothing, so DrawScene can change EffectId, Layers and EColors
		/// for each cell without queuing a new paint in the middle of the current one.
		/// </summary>
		protected bool _sceneRendring;
		/// <summary>
		/// Offsets from the circle centre to a point 30 degrees from vertical on the ring of radius
		/// _radius - _smallRadius; DrawRunning puts its flag ends there.
		/// </summary>
		private float _xFlag;
		private float _yFlag;
		/// <summary>
		/// Beam geometry for DrawChaserColorBeams, already shifted by padding. Beams run vertically
		/// from _startY to _stopY and are then rotated about _centerX/_centerY.
		/// </summary>
		private float _startX;
		private float _startY;
		private float _stopX;
		private float _stopY;
		private float _delta;
		private float _centerX;
		private float _centerY;
		/// <summary>
		/// Set by SetSize but not read anywhere in this class.
		/// </summary>
		private float _stopYFlash;

		private IProgram _program;
		private int _effectId;
		private EffectColors _eColors;
		private string _subTitleText;
		private int _randomChaserConfig;
		private bool _strobeEnabled;
		private bool _flashEnabled;
		private string _source;
		private List<int> _layers;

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
		/// The control paints when any one of these holds. With EffectId -1, no _source and no
		/// program, it still paints in AddMode.
		/// </summary>
		protected override bool RenderingEnabled => EffectId >= 0 || _source != null || _program != null || AddMode;

		/// <summary>
		/// Clears every input that OnPaintSurface and DrawTitle read. The EffectId and text setters
		/// each call ReDraw along the way, and the last ReDraw covers the fields assigned directly.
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
		/// Diameter-sized box for the black disc in DrawSpiral2. Example: size 80 gives radius 40
		/// and small radius 10, so the box is 40 - 20 = 20 on each side.
		/// </summary>
		private SKSize _ballSize => new SKSize(_radius - _smallRadius * 2, _radius - _smallRadius * 2);
		private SKSize _smallRadiusSize => new SKSize(_smallRadius, _smallRadius);

		public List<int> Layers
		{
			get => _layers;
			set
			{
				_layers = value;
				ReDraw();
			}
		}

		public SkiaEffectIcon()
		{
			// -1 means "no effect": OnPaintSurface only calls Draw for ids above -1.
			EffectId = -1;
			_colors = new[] { Color.Red, Color.Green, Color.Yellow, Color.Navy };
			_randomChaserConfig = 0;
			_strobeEnabled = false;
			_flashEnabled = false;

			HorizontalOptions = LayoutOptions.Center;
			VerticalOptions = LayoutOptions.Center;
		}


		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			// Asks for a square whose side is the smaller constraint, limited by the largest of
			// the size requests when one is positive. Example: constraints 200 x infinity with no
			// positive requests give desired 0, then 200, so the result is 200x200. A 80
			// HeightRequest gives 80x80. When both constraints are infinite, size becomes 0 and
			// the result is 0x0 whatever was requested.
			var size = Math.Min(widthConstraint, heightConstraint);
			size = double.IsInfinity(size) ? 0 : size;
			double desired = 0;
			desired = Math.Max(HeightRequest, desired);
			desired = Math.Max(WidthRequest, desired);
			desired = Math.Max(MinimumHeightRequest, desired);
			desired = Math.Max(MinimumWidthRequest, desired);
			desired = desired == 0d ? size : desired;

			var w = Math.Min(size, desired);
			var h = Math.Min(size, desired);
			var s = new Size(w, h);

			return new SizeRequest(s);
		}

		/// <summary>
		/// A null program leaves the icon as it was. isSelectedFromProgram false keeps the
		/// control's own IsSelected.
		/// </summary>
		public void RenderFromProgram(IProgram program, bool isSelectedFromProgram = true)
		{
			if (program == null)
				return;
			_program = program;

			if (isSelectedFromProgram)
			{
				IsSelected = program.IsSelected;
			}

			// Non-program functions clear the effect and only pick a static image. PROGRAM copies
			// the effect, layers and colours.
			if (program.FunctionType != ProgramFunction.PROGRAM)
			{
				EffectId = -1;
				DrawFunction(program);
			}
			else
			{
				ApplyProgram(program);
			}

			_strobeEnabled = program.Strobe != 0;
			// The title turns light only when flash is set on a function other than FLASH itself.
			// A FLASH function with Flash 3 gives false, and a PROGRAM with Flash 3 gives true.
			_flashEnabled = program.Flash != 0 && program.FunctionType != ProgramFunction.FLASH;

			ReDraw();
		}

		/// <summary>
		/// fromScene is true only when DrawScene draws a member, so scene cells never look
		/// selected.
		/// </summary>
		private void ApplyProgram(IProgram program, bool fromScene = false)
		{
			EffectId = program.EffectId;
			Layers = program.Layers;

			EColors = EffectColors.FromProgram(program);

			// Clears any function image so a program icon is not covered by a bitmap from an
			// earlier function.
			_source = null;

			if (fromScene)
			{
				IsSelected = false;
			}
		}

		public override void ReDraw()
		{
			// Suppressed during DrawScene; see _sceneRendring.
			if (_sceneRendring)
			{
				return;
			}

			InvalidateSurface();
		}

		/// <summary>
		/// Builds the four-colour palette and a flags word that is passed on to the chaser
		/// routines. Bit 0 is forced on when the effect has no chaser. Bits 6-7 are cleared, then
		/// bit 7 is set for strobe override. Bits 2-3 are cleared, then bit 3 is set for
		/// background. Example: 68 with no chaser, strobe override and no background becomes 69,
		/// then 5, then 133, then 129.
		/// </summary>
		private void UpdateColors()
		{
			// Reads the effect for the current EffectId, which is why callers set EffectId before
			// EColors.
			var effect = EffectsRepository.GetEffect(EffectId);
			var randomChaserConfig = EColors.RandomChaserConfig;

			_colors = new[] { EColors.Color0.ToColor(), EColors.Color1.ToColor(), EColors.Color2.ToColor(), EColors.Color3.ToColor() };


			if (!effect.ChaserEnabled)
			{
				randomChaserConfig |= 1;
			}

			if (effect.StrobeOverride)
			{
				randomChaserConfig &= ~((1 << 6) | (1 << 7));
				randomChaserConfig |= (1 << 7);
			}
			else
			{
				randomChaserConfig &= ~((1 << 6) | (1 << 7));
			}

			if (effect.HasBackground)
			{
				randomChaserConfig &= ~((1 << 2) | (1 << 3));
				randomChaserConfig |= (1 << 3);
			}
			else
			{
				randomChaserConfig &= ~((1 << 2) | (1 << 3));
			}

			_randomChaserConfig = randomChaserConfig;

			ReDraw();
		}

		/// <summary>
		/// Derives all drawing geometry from _size and the padding, so it must run again whenever
		/// either changes; DrawScene calls it after changing IsIconStretched. Example: size 80
		/// gives radius 40 and gap, small radius and perspective 10. _xFlag is 30·sin30 = 15,
		/// _yFlag is about 25.98, _delta is 3.52, and _stopX is _startX + 28.16.
		/// </summary>
		protected override void SetSize(double width, double height)
		{
			base.SetSize(width, height);
			_radius = _size / 2;
			_gap = _smallRadius = _perspective = _size / 8;
			_xFlag = (float)((_size / 2 - _smallRadius) * Math.Sin(Math.PI / 180 * 30));
			_yFlag = (float)((_size / 2 - _smallRadius) * Math.Cos(Math.PI / 180 * 30));

			_startX = 0.318f * _size;
			_startY = 0.005f * _size;
			_stopY = 0.243f * _size;
			_delta = 0.044f * _size;

			_startX += _paddingLeft;
			_startY += _paddingTop;
			_stopY += _paddingTop;
			_stopX = _startX + 8 * _delta;

			_centerX = _paddingLeft + _size / 2;
			_centerY = _paddingTop + _size / 2;

			_stopYFlash = 0.45f * _size;

			_oldSize = _size;
		}

		/// <summary>
		/// Only chooses _source. A SCENE with members leaves _source null, because OnPaintSurface
		/// draws its grid through DrawScene instead.
		/// </summary>
		private void DrawFunction(IProgram program)
		{
			switch (program.FunctionType)
			{
				case ProgramFunction.BLACKOUT:
					_source = ImageNames.ic_tile_brightness_high;
					break;
				case ProgramFunction.PROGRAM:
					break;
				case ProgramFunction.DIRECT:
					_source = ImageNames.direct_control_function_icon2;
					break;
				case ProgramFunction.TAP:
					_source = ImageNames.tap_icon_big;
					break;
				case ProgramFunction.FLASH:
					_source = ImageNames.flash;
					break;
				case ProgramFunction.SCENE:
					// An empty or missing member list falls back to a placeholder image.
					var scenePrograms = DataService.Instance.GetScenePrograms(program);
					if (scenePrograms == null || !scenePrograms.Any())
					{
						_source = ImageNames.target_set_size_1;
					}
					break;

			}
		}

		/// <summary>
		/// Draws up to countForSide² scene members as a grid of miniature effect icons. Each member
		/// is drawn through ApplyProgram and Draw, which overwrite EffectId, Layers, colours and
		/// IsSelected. The caller's selection, stretch flag, padding and size are saved first and
		/// put back at the end.
		/// </summary>
		private void DrawScene(IProgram sceneProgram)
		{
			var isSelected = IsSelected;
			var isIconStretched = IsIconStretched;
			_sceneRendring = true;

			var items = DataService.Instance.GetScenePrograms(sceneProgram) ?? Enumerable.Empty<ISceneProgram>();
			var center = (float)_fullRect.Width * 0.5f;
			int saveCount = _canvas.Save();

			// Grid side by member count: 1 gives 1, 2–4 give 2, 5–9 give 3, 10 or more give 4.
			// Members past the 16th are never drawn.
			var countForSide = items.Count() > 4 ? 3 : 2;
			if (items.Count() > 9)
			{
				countForSide = 4;
			}

			var scale = 0.95f;
			var textSize = 0.30f * TitleBoxSize * countForSide;

			if (items.Count() == 1)
			{
				countForSide = 1;
				scale = 1;
				textSize = FontSize;
			}

			if (countForSide == 4)
			{
				textSize *= 0.65f;
			}

			// In a non-stretched icon the grid shrinks and moves up by half the title box so it
			// stays clear of the title strip.
			if (!IsIconStretched)
			{
				scale = (float)((_fullRect.Height - TitleBoxSize) / _fullRect.Height) * 0.9f;
				_canvas.Translate(0, -TitleBoxSize / 2);
				textSize *= 1.2f;
			}

			// Lays out the cells against the stretched geometry. The original stretch state is
			// restored after the loop.
			IsIconStretched = true;
			UpdatePadding();
			SetSize(Width, Height);
			_canvas.Scale(scale, scale, center, center);

			var elementWidth = 1f / countForSide;

			// Pivot spacing for cell scaling. With one member it is set to 0, because countForSide
			// - 1 would be 0 as a divisor.
			var marginLeft = items.Count() == 1 ? 0 : (float)_fullRect.Width / (countForSide - 1);

			for (int i = 0; i < countForSide * countForSide; i++)
			{
				_canvas.Save();
				var element = items.ElementAtOrDefault(i);

				// Scaling the full rect by 1/n about (marginLeft·col, marginLeft·row) tiles it.
				// Example: width 90 with n 3 gives a margin of 45. Column 0 maps to 0–30, column 1
				// (pivot 45) maps to 30–60, and column 2 (pivot 90) maps to 60–90.
				var left = i % countForSide;
				var top = i / countForSide;
				_canvas.Scale(elementWidth, elementWidth, marginLeft * left, marginLeft * top);

				// Empty cells still get an outline, so the grid shape is visible, except for a
				// single member in a non-stretched icon.
				if (items.Count() > 1 || isIconStretched)
				{
					_canvas.DrawRect(_fullRect.ToSKRect(), GetPaint(Color.White.MultiplyAlpha(0.6f), 1, SKPaintStyle.Stroke));
				}

				if (element != null)
				{
					ApplyProgram(element, true);
					Draw(EffectId, _colors, _randomChaserConfig);
					// Clips to the cell, so the target name text drawn next cannot spill into
					// neighbouring cells.
					_canvas.ClipRect(_fullRect.ToSKRect(), SKClipOperation.Intersect);

					var title = DataService.Instance.GetTarget(element.SetId)?.Name ?? "";

					var textPaint = GetPaint(Color.White);
					textPaint.TextSize = textSize;
					textPaint.TextAlign = SKTextAlign.Center;
					var center1 = _fullRect.Center.ToSKPoint();
					center1.Y += 0.30f * (textSize);
						
					textPaint.ImageFilter = SKImageFilter.CreateCompose(SKImageFilter.CreateDropShadow(-2, -2, 8, 8, SKColors.Black, SKDropShadowImageFilterShadowMode.DrawShadowAndForeground), 
						SKImageFilter.CreateDropShadow(2, 2, 8, 8, SKColors.Black, SKDropShadowImageFilterShadowMode.DrawShadowAndForeground));

					var textWidth = String.IsNullOrEmpty(title) ? 0 : textPaint.MeasureText(title);


					// Names wider than the cell are shortened with GetTailText before drawing.
					if (textWidth > _fullRect.Width)
					{
						title = GetTailText(title, _rect.Width, textPaint);
					}

					_canvas.DrawText(title, center1, textPaint);
				}

				_canvas.Restore();
			}

			// Undoes the translate and scale above and every per-cell save in a single step.
			_canvas.RestoreToCount(saveCount);

			// Resets EffectId so this paint's later checks and the next paint do not draw the last
			// member's effect over the whole icon.
			EffectId = -1;
			IsSelected = isSelected;
			IsIconStretched = isIconStretched;
			UpdatePadding();
			SetSize(Width, Height);
			_sceneRendring = false;
		}

		/// <summary>
		/// Routes an effect id to its drawing routine. Ids with no case of their own go to default
		/// and draw the fire icon.
		/// </summary>
		private void Draw(int effectId, Color[] colors, int randomChaserConfig)
		{
			switch (effectId)
			{
				case Effect.EFFECT_STATIC_COLOR_1:
				case Effect.EFFECT_STATIC_COLOR_2:
				case Effect.EFFECT_STATIC_COLOR_3:
				case Effect.EFFECT_STATIC_COLOR_4:
					{
						// Maps the numbered variants to 1–4 colour bands.
						int spotCount = effectId == Effect.EFFECT_STATIC_COLOR_4 ? 4 : effectId == Effect.EFFECT_STATIC_COLOR_3 ? 3 : effectId == Effect.EFFECT_STATIC_COLOR_2 ? 2 : 1;
						DrawStatic(colors, spotCount);
						break;
					}
				case Effect.EFFECT_FADE_1:
				case Effect.EFFECT_FADE_2:
				case Effect.EFFECT_FADE_3:
				case Effect.EFFECT_FADE_4:
					{
						var segmentsCount = effectId == Effect.EFFECT_FADE_4 ? 4 : effectId == Effect.EFFECT_FADE_3 ? 3 : effectId == Effect.EFFECT_FADE_2 ? 2 : 1;
						DrawFade(colors, segmentsCount);
						break;
					}
				case Effect.EFFECT_RUNNING_1_DEFAULT:
					{
						DrawRunning(colors, 0, false, false);
						break;
					}
				case Effect.EFFECT_RUNNING_4_SWEEP:
					{
						DrawRunning(colors, 0, true, true);
						break;
					}
				case Effect.EFFECT_RUNNING_2_STATIC:
					{
						DrawRunning(colors, 1, false, false);
						break;
					}
				case Effect.EFFECT_RUNNING_3_SWEEP:
					{
						DrawRunning(colors, 0, true, false);
						break;
					}
				case Effect.EFFECT_RUNNING_4_STATIC:
					{
						DrawRunning(colors, 2, false, false);
						break;
					}
				case Effect.EFFECT_RUNNING_7_REFLECT:
					{
						DrawSpiral2(colors);
						break;
					}
				case Effect.EFFECT_RUNNING_5_REFLECT:
					{
						DrawSpiral4(colors);
						break;
					}
				default:
				case Effect.EFFECT_RUNNING_11_FIRE_L:
				case Effect.EFFECT_RUNNING_11_FIRE_M:
				case Effect.EFFECT_RUNNING_11_FIRE_S:
					{
						DrawFire(colors);
						break;
					}
				case Effect.EFFECT_RUNNING_8_RAINBOW:
					{
						DrawRainbow();
						break;
					}
				case Effect.EFFECT_CHASER_1:
				case Effect.EFFECT_CHASER_2:
				case Effect.EFFECT_CHASER_4:
					{
						var spotCount = effectId == Effect.EFFECT_CHASER_4 ? 4 : effectId == Effect.EFFECT_CHASER_2 ? 2 : 1;
						DrawChaser(colors, spotCount, false, randomChaserConfig);
						break;
					}
				case Effect.EFFECT_CHASER_4_MOVE:
				case Effect.EFFECT_CHASER_2_MOVE:
				case Effect.EFFECT_CHASER_1_MOVE:
					{
						DrawChaser(colors, 4, true, randomChaserConfig);
						break;
					}
				case Effect.EFFECT_RND_SINGLE:
				case Effect.EFFECT_RND_CHASER:
					{
						DrawRndMovingWithBG(colors, randomChaserConfig);
						break;
					}
				case Effect.EFFECT_LAYERS:
					{
						DrawLayerIcon();
						break;
					}
			}
		}

		/// <summary>
		/// Draws one bar per non-blackout layer, stacked top to bottom. One or zero such layers use
		/// the single-layer layout instead. Fewer than four layers keep a quarter-height bar and
		/// are centred. Example: 2 layers in a 100-high rect give bars of height 25 and an offset
		/// of 25, so the bars cover 25–50 and 50–75.
		/// </summary>
		private void DrawLayerIcon()
		{
			var layers = Layers?.Select(x => DataService.Instance.GetLayer(x)).Where(x => !x.Blackout);

			if (layers == null || layers.Count() <= 1)
			{
				var layer = layers?.FirstOrDefault();
				DrawLayerIconWithOneLayer(layer);
				return;
			}

			int i = 1;
			float height = _rect.Height / layers.Count();

			if (layers.Count() < 4)
			{
				height = _rect.Height / 4;
			}
			
			float heightOffset = 0;
			if (layers.Count() < 4)
			{
				heightOffset = (_rect.Height - height * layers.Count()) / 2;
			}
			
			
			foreach (var layer in layers)
			{
				LayerBarDrawHelper.DrawLayerBar(new SKRect(_rect.Left, height * (i - 1) + _rect.Top + heightOffset,
					_rect.Left + _rect.Width, _rect.Top + height * i + heightOffset), _canvas, layer, layer.Brightness,
					layer.Fx, false, true);

				++i;
			}


			// Borders are drawn in a second pass, after all bars, so no bar paints over an
			// outline.
			i = 1;
			for (var index = 0; index < layers.Count(); index++)
			{
				SKRect border = new SKRect(_rect.Left, height * (i - 1) + _rect.Top + heightOffset,
					_rect.Left + _rect.Width, _rect.Top + height * i + heightOffset);
				_canvas.DrawRect(border, GetPaint(Color.White, 1, SKPaintStyle.Stroke));
				++i;
			}
		}

		/// <summary>
		/// Shows one layer as a quarter-height bar with an effect glyph below it. A null layer is
		/// replaced by a reset default Layer. Solid or single-colour effects centre the bar
		/// vertically.
		/// </summary>
		private void DrawLayerIconWithOneLayer(ILayer layer)
		{
			var height = _rect.Height * 0.25f;

			if (layer == null)
			{
				layer = new Layer();
				layer.Reset();
			}

			float offset = 0;
			if (layer.Fx == LayerFx.HSV || layer.Fx == LayerFx.Color1 ||
			    (layer.Fx == LayerFx.Chaser && layer.ColorCount == 1))
			{
				offset = (_rect.Height - height) / 2;
			}
			
			var border = new SKRect(_rect.Left, _rect.Top + offset, _rect.Left + _rect.Width,
				_rect.Top + height + offset);

			// The glyph area starts 20% below the bar's height. It is measured from the top, not
			// from the bar's position after the offset.
			var bottomRect = new SKRect(_rect.Left, _rect.Top + height * 1.20f, _rect.Right, _rect.Bottom);

			LayerBarDrawHelper.DrawLayerBar(border, _canvas, layer, 255, layer.Fx, true, true);
			_canvas.DrawRect(border, GetPaint(Color.White, 1, SKPaintStyle.Stroke));

			var paint = new SKPaint
			{
				Color = SKColors.White,
				IsAntialias = true,
				FilterQuality = SKFilterQuality.High,
			};

			if (layer.Fx == LayerFx.Chaser)
			{
				LayerBarDrawHelper.DrawChaser(bottomRect, paint, true, 0.05f);
				return;
			}

			if (layer.Fx == LayerFx.Fluorescent)
			{
				LayerBarDrawHelper.DrawFluorescent(bottomRect, paint);
				return;
			}

			var iconPath = LayerIconHelper.GetBezierIconPath(layer.Fx);

			if (iconPath == null)
				return;

			// Scales the glyph to 95% of the bottom area's height and centres it there.
			var scaleIcon = (float)(bottomRect.Height - bottomRect.Height * 0.05f) / iconPath.Bounds.Height;
			iconPath.Transform(SKMatrix.MakeScale(scaleIcon, scaleIcon));
			var height1 = iconPath.Bounds.Height;
			var width = iconPath.Bounds.Width;

			var translation = new SKPoint(bottomRect.MidX - width / 2, bottomRect.MidY - height1 / 2);
			iconPath.Offset(translation);

			if (gradientLayersIcon)
			{
				var colors = (layer.Fx == LayerFx.Rainbow &&
				              layer.UsePallet == Layer.USE_PALLET_FALSE ? LayerBarDrawHelper.RainbowColors.ToList() :
					LayerBarDrawHelper.GetColorsFromLayer(layer));

				var startPoint = new SKPoint(iconPath.Bounds.Left * 1.1f, iconPath.Bounds.Top * 1.1f);
				var endPoint = new SKPoint(iconPath.Bounds.Right * 0.9f, iconPath.Bounds.Bottom * 0.9f);



				// These effects have their gradient run bottom-left to top-right instead of
				// top-left to bottom-right.
				if (layer.Fx == LayerFx.Fire ||
				    layer.Fx == LayerFx.Fluorescent || layer.Fx == LayerFx.Strobe)
				{
					startPoint = new SKPoint(iconPath.Bounds.Left * 1.1f, iconPath.Bounds.Bottom * 1.1f);
					endPoint = new SKPoint(iconPath.Bounds.Right * 0.9f, iconPath.Bounds.Top * 0.9f);
				}

				paint.Shader = SKShader.CreateLinearGradient(startPoint, endPoint,
					colors.Select(x => x.ToSKColor()).ToArray(), null, SKShaderTileMode.Clamp);
			}

			_canvas.DrawPath(iconPath, paint);
		}

		
		
		/// <summary>
		/// Layers are painted in order: effect, then scene grid, then function image, then title
		/// strip. Each later layer draws over the earlier ones.
		/// </summary>
		protected override void OnPaintSurface()
		{
			if (EffectId > -1)
			{
				Draw(EffectId, _colors, _randomChaserConfig);
			}

			if (_program?.FunctionType == ProgramFunction.SCENE)
			{
				DrawScene(_program);
			}

			if (_source != null)
			{
				DrawImage(_source, _rect, GetPaint());
			}

			DrawTitle();
			_canvas.Restore();
		}

		/// <summary>
		/// Builds a chaser picture from stacked bitmaps: beams, then dancer, then spot or moving
		/// overlay. cc's timeline value hides some beams. With 4 spots, a value of 2 hides beams 1
		/// and 3, and a value of 3 hides beam 3. A colour table of 0 uses the beam bitmap. Any
		/// other value draws beams in the palette colours.
		/// </summary>
		private void DrawChaser(Color[] colors, int spotCount, bool moving, int randomChaserConfig)
		{
			var cc = new ChaserConfig(randomChaserConfig);
			var showBeam = new[] { true, true, true, true };

			string source = null;
			if (spotCount == 1)
			{
				source = ImageNames.chaser_one_random_beam;
			}
			else if (spotCount == 2)
			{
				if (cc.GetTimelineParams() >= 2)
				{
					showBeam[1] = false;
					source = ImageNames.chaser_one_random_beam;
				}
				else
				{
					source = ImageNames.chaser_two_random_beams;
				}
			}
			else if (spotCount == 4)
			{
				if (cc.GetTimelineParams() == 2)
				{
					showBeam[1] = false;
					showBeam[3] = false;
					source = ImageNames.chaser_random_beams_02;
				}
				else if (cc.GetTimelineParams() == 3)
				{
					showBeam[3] = false;
					source = ImageNames.chaser_random_beams_012;
				}
				else
				{
					source = ImageNames.chaser_four_random_beams;
				}
			}

			if (cc.GetColorTable() == 0)
			{
				if (source != null)
				{
					DrawImage(source, _rect, GetPaint());
				}

				// The flash bitmap is drawn at -45° and again after turning 180°, giving two
				// opposite marks. Save/Restore keep the rotation from reaching the dancer and spot
				// images.
				_canvas.Save();
				_canvas.RotateDegrees(-45f, _centerX, _centerY);
				if (cc.GetStrobeOverride() != 0)
				{
					source = ImageNames.flash_mini;
					DrawImage(source, _rect, GetPaint());
					_canvas.RotateDegrees(180f, _centerX, _centerY);
					DrawImage(source, _rect, GetPaint());
				}
				_canvas.Restore();
			}
			else
			{
				DrawChaserColorBeams(_canvas, colors, spotCount, moving, cc, showBeam);
			}

			source = ImageNames.chaser_dancer;
			DrawImage(source, _rect, GetPaint());

			if (moving)
			{
				source = ImageNames.chaser_moving;
			}
			else if (spotCount == 1)
			{
				source = ImageNames.chaser_one_spot;
			}
			else if (spotCount == 2)
			{
				source = ImageNames.chaser_two_spots;
			}
			else
			{
				source = ImageNames.chaser_four_spots;
			}

			DrawImage(source, _rect, GetPaint());
		}

		/// <summary>
		/// Draws 4 depth layers with segmentsCount bands each. Colours are taken from the end of
		/// the palette, shifted by depth and band. With 4 colours, i0/j0 gives colors[3], i1/j0
		/// gives colors[2], and i0/j1 gives colors[0].
		/// </summary>
		private void DrawFade(Color[] colors, int segmentsCount)
		{
			for (var i = 0; i < 4; i++)
			{
				for (var j = 0; j < segmentsCount; j++)
				{
					var color = colors[colors.Length - (i + j * 3) % 4 - 1];
					DrawFadeSegment(color, i, segmentsCount, j);
				}
			}
		}

		/// <summary>
		/// Draws a trapezoid, with deeper zIndex moved right by one _gap and made more opaque (0.25
		/// per level, up to 1.0). Band segmentIndex starts lower on the left edge and at a
		/// perspective-shifted height on the right edge.
		/// </summary>
		private void DrawFadeSegment(Color color, int zIndex, int segmentCount, int segmentIndex)
		{
			var topGap = _size / segmentCount * segmentIndex;
			var bottomGap = _perspective + (_size - _perspective * 2) / segmentCount * segmentIndex;

			var opacity = 0.25f * (zIndex + 1);

			color = color.MultiplyAlpha(opacity);

			var path = new SKPath
			{
				FillType = SKPathFillType.EvenOdd
			};

			path.MoveTo(zIndex * _gap + _paddingLeft, topGap + _paddingTop);
			path.LineTo(_size - _gap * (3 - zIndex) + _paddingRight, bottomGap + _paddingTop);
			path.LineTo(_size - _gap * (3 - zIndex) + _paddingRight, _size - _perspective + _paddingTop);
			path.LineTo(zIndex * _gap + _paddingLeft, _size + _paddingTop);
			path.Close();

			_canvas.DrawPath(path, GetPaint(color));
		}

		private void DrawRainbow()
		{
			DrawImage(@"program_effect_rainbow.png", _rect, GetPaint());
		}

		private void DrawRndMovingWithBG(Color[] colors, int randomChaserConfig)
		{
			_canvas.DrawRect(_rect, GetPaint(colors[0].MultiplyAlpha(0.5)));
			DrawChaser(colors, 4, true, randomChaserConfig);
		}

		/// <summary>
		/// Draws a coloured ring. flagCount 1 adds an upper arc with end dots at ±30°, and 2 also
		/// adds a lower arc. The top dot is colors[1]. A bottom dot is added for two-colour modes,
		/// using colors[2] when isDifferentColors is set.
		/// </summary>
		private void DrawRunning(Color[] colors, int flagCount, bool isTwoColors, bool isDifferentColors)
		{
			var defaultPaint = GetPaint(colors[0], 2 * _smallRadius, SKPaintStyle.Stroke);

			var defaultPath = new SKPath();
			defaultPath.MoveTo(_radius + _paddingLeft, _size + _paddingTop - _smallRadius);
			defaultPath.ArcTo(new SKPoint(_radius - _smallRadius, _radius - _smallRadius), 0, SKPathArcSize.Small,
				SKPathDirection.Clockwise, new SKPoint(_radius + _paddingLeft, _paddingTop + _smallRadius));
			defaultPath.MoveTo(_radius + _paddingLeft, _size + _paddingTop - _smallRadius);
			defaultPath.MoveTo(_radius + _paddingLeft, _paddingTop + _smallRadius);
			defaultPath.ArcTo(new SKPoint(_radius - _smallRadius, _radius - _smallRadius), 0, SKPathArcSize.Small,
				SKPathDirection.Clockwise, new SKPoint(_radius + _paddingLeft, _size - _smallRadius + _paddingTop));
			defaultPath.MoveTo(_radius + _paddingLeft, _paddingTop + _smallRadius);
			defaultPath.Close();
			_canvas.DrawPath(defaultPath, defaultPaint);

			if (flagCount > 0)
			{
				var flagPaint = GetPaint(colors[2], 2 * _smallRadius, SKPaintStyle.Stroke);

				var path = new SKPath();
				path.MoveTo(_radius - _xFlag + _paddingLeft, _radius - _yFlag + _paddingTop);
				path.ArcTo(new SKPoint(_radius - _smallRadius, _radius - _smallRadius), 0, SKPathArcSize.Small,
					SKPathDirection.Clockwise, new SKPoint(_radius + _xFlag + _paddingLeft, _radius - _yFlag + _paddingTop));
				path.MoveTo(_radius - _xFlag + _paddingLeft, _radius - _yFlag + _paddingTop);
				path.Close();
				_canvas.DrawPath(path, flagPaint);

				_canvas.DrawOval(new SKPoint(_radius - _xFlag + _paddingLeft, _radius - _yFlag + _paddingTop),
					_smallRadiusSize,
					GetPaint(colors[2]));

				_canvas.DrawOval(new SKPoint(_radius + _xFlag + _paddingLeft, _radius - _yFlag + _paddingTop),
					_smallRadiusSize,
					GetPaint(colors[2]));

				if (flagCount > 1)
				{
					var flag2Paint = GetPaint(colors[2], 2 * _smallRadius, SKPaintStyle.Stroke);

					var path2 = new SKPath();
					path2.MoveTo(_radius - _xFlag + _paddingLeft, _radius + _yFlag + _paddingTop);
					path2.ArcTo(new SKPoint(_radius - _smallRadius, _radius - _smallRadius), 0, SKPathArcSize.Small,
						SKPathDirection.CounterClockwise, new SKPoint(_radius + _xFlag + _paddingLeft, _radius + _yFlag + _paddingTop));
					path2.MoveTo(_radius - _xFlag + _paddingLeft, _radius + _yFlag + _paddingTop);
					path2.Close();
					_canvas.DrawPath(path2, flag2Paint);

					_canvas.DrawOval(new SKPoint(_radius - _xFlag + _paddingLeft, _radius + _yFlag + _paddingTop),
						_smallRadiusSize, GetPaint(colors[2]));

					_canvas.DrawOval(new SKPoint(_radius + _xFlag + _paddingLeft, _radius + _yFlag + _paddingTop),
						_smallRadiusSize, GetPaint(colors[2]));
				}
			}

			if (isTwoColors || flagCount > 1)
			{
				_canvas.DrawOval(new SKPoint(_radius + _paddingLeft, _size - _smallRadius + _paddingTop),
					_smallRadiusSize,
					GetPaint(isDifferentColors ? colors[2] : colors[1]));
			}

			_canvas.DrawOval(new SKPoint(_radius + _paddingLeft, _paddingTop + _smallRadius),
				_smallRadiusSize, GetPaint(colors[1]));
		}

		/// <summary>
		/// Draws a filled colors[0] disc, an upper half-ring and side dots in colors[1], then a
		/// black centre disc.
		/// </summary>
		private void DrawSpiral2(Color[] colors)
		{
			_canvas.DrawOval(_rect, GetPaint(colors[0]));

			var colorPaint = GetPaint(colors[1], 2 * _smallRadius, SKPaintStyle.Stroke);
			var colorPath = new SKPath();
			colorPath.MoveTo(_smallRadius + _paddingLeft, _radius + _paddingTop);
			colorPath.ArcTo(new SKPoint(_radius - _smallRadius, _radius - _smallRadius), 0, SKPathArcSize.Small,
				SKPathDirection.Clockwise, new SKPoint(_radius + _paddingLeft, _paddingTop + _smallRadius));
			colorPath.ArcTo(new SKPoint(_radius - _smallRadius, _radius - _smallRadius), 0, SKPathArcSize.Small,
				SKPathDirection.Clockwise, new SKPoint(_size - _smallRadius + _paddingLeft, _radius + _paddingTop));
			colorPath.MoveTo(_radius + _paddingLeft, _paddingTop + _smallRadius);
			colorPath.Close();
			_canvas.DrawPath(colorPath, colorPaint);

			_canvas.DrawOval(new SKPoint(_paddingLeft + _smallRadius,
				_radius + _paddingTop), _smallRadiusSize, GetPaint(colors[1]));
			_canvas.DrawOval(new SKPoint(_size + _paddingLeft - _smallRadius,
				_radius + _paddingTop), _smallRadiusSize, GetPaint(colors[1]));

			_canvas.DrawOval(new SKPoint(_radius + _paddingLeft, _radius + _paddingTop), _ballSize,
				GetPaint(Color.Black));
		}

		/// <summary>
		/// Draws four quarter arcs with dots at their starting points, each in its own palette
		/// colour; the colours rotate between arcs and dots.
		/// </summary>
		private void DrawSpiral4(Color[] colors)
		{
			var topPath = new SKPath();
			topPath.MoveTo(_radius + _paddingLeft, _size + _paddingTop - _smallRadius);
			topPath.ArcTo(new SKPoint(_radius - _smallRadius, _radius - _smallRadius), 0, SKPathArcSize.Small,
				SKPathDirection.Clockwise, new SKPoint(_smallRadius + _paddingLeft, _radius + _paddingTop));
			topPath.MoveTo(_radius + _paddingLeft, _size + _paddingTop - _smallRadius);
			topPath.Close();

			var leftPath = new SKPath();
			leftPath.MoveTo(_smallRadius + _paddingLeft, _radius + _paddingTop);
			leftPath.ArcTo(new SKPoint(_radius - _smallRadius, _radius - _smallRadius), 0, SKPathArcSize.Small,
				SKPathDirection.Clockwise, new SKPoint(_radius + _paddingLeft, _paddingTop + _smallRadius));
			leftPath.MoveTo(_smallRadius + _paddingLeft, _radius + _paddingTop);
			leftPath.Close();

			var topRightPath = new SKPath();
			topRightPath.MoveTo(_radius + _paddingLeft, _paddingTop + _smallRadius);

			topRightPath.ArcTo(new SKPoint(_radius - _smallRadius, _radius - _smallRadius), 0, SKPathArcSize.Small,
				SKPathDirection.Clockwise, new SKPoint(_size - _smallRadius + _paddingLeft, _radius + _paddingTop));
			topRightPath.MoveTo(_radius + _paddingLeft, _paddingTop + _smallRadius);

			topRightPath.Close();
			var rightPath = new SKPath();
			rightPath.MoveTo(_size + _paddingLeft - _smallRadius, _paddingTop + _radius);
			rightPath.ArcTo(new SKPoint(_radius - _smallRadius, _radius - _smallRadius), 0, SKPathArcSize.Small,
				SKPathDirection.Clockwise, new SKPoint(_radius + _paddingLeft, _size - _smallRadius + _paddingTop));
			rightPath.MoveTo(_size + _paddingLeft - _smallRadius, _paddingTop + _radius);
			rightPath.Close();

			_canvas.DrawPath(topPath, GetPaint(colors[1], 2 * _smallRadius, SKPaintStyle.Stroke));
			_canvas.DrawPath(leftPath, GetPaint(colors[2], 2 * _smallRadius, SKPaintStyle.Stroke));
			_canvas.DrawPath(topRightPath, GetPaint(colors[3], 2 * _smallRadius, SKPaintStyle.Stroke));
			_canvas.DrawPath(rightPath, GetPaint(colors[0], 2 * _smallRadius, SKPaintStyle.Stroke));

			_canvas.DrawOval(new SKPoint(_radius + _paddingLeft, _size + _paddingTop - _smallRadius),
				_smallRadiusSize,
				GetPaint(colors[0]));
			_canvas.DrawOval(new SKPoint(_paddingLeft + _smallRadius,
				_radius + _paddingTop), _smallRadiusSize, GetPaint(colors[1]));
			_canvas.DrawOval(new SKPoint(_radius + _paddingLeft, _paddingTop + _smallRadius),
				_smallRadiusSize, GetPaint(colors[2]));
			_canvas.DrawOval(new SKPoint(_size - _smallRadius +
			                             _paddingLeft, _radius + _paddingTop), _smallRadiusSize, GetPaint(colors[3]));
		}

		/// <summary>
		/// Splits the icon into count bands starting at i·size/count; each band's rectangle starts
		/// at that offset and is painted over the previous one.
		/// </summary>
		private void DrawStatic(Color[] colors, int count)
		{
			var gap = _size / count;
			for (var i = 0; i < count; i++)
			{
				DrawStaticRect(colors[i], gap * i);
			}
		}
		private void DrawStaticRect(Color color, float gap)
		{
			_canvas.DrawRect(_paddingLeft, gap + _paddingTop, _size, _size - gap, GetPaint(color));
		}

		/// <summary>
		/// Draws a filled colors[0] disc, then a flame outline from fixed coordinates. The outline
		/// is scaled to height/2.4 and centred in colors[1].
		/// </summary>
		private void DrawFire(Color[] colors)
		{
			_canvas.DrawOval(_rect, GetPaint(colors[0]));

			var iconSize = _rect.Height / 2.4f;

			var paath = new SKPath();
			paath.MoveTo(23.9f, 13.64f);
			paath.CubicTo(23.9f, 13.64f, 27.67f, 16.61f, 27.04f, 23.73f);
			paath.CubicTo(26.41f, 30.85f, 16.35f, 35, 16.35f, 35);
			paath.CubicTo(16.35f, 35, 16.05f, 31.59f, 17.61f, 27.88f);
			paath.CubicTo(18.56f, 25.62f, 21.07f, 24.03f, 22.01f, 21.95f);
			paath.CubicTo(24.5f, 16.46f, 23.9f, 13.64f, 23.9f, 13.64f);
			paath.Close();

			var pathh = new SKPath();
			pathh.MoveTo(9.57f, 16.02f);
			pathh.CubicTo(17.12f, 14.83f, 12.09f, 0, 12.09f, 0f);
			pathh.CubicTo(12.09f, 0, 20.58f, 4.3f, 20.89f, 13.05f);
			pathh.CubicTo(21, 16, 20.15f, 18.83f, 18.38f, 21.95f);
			pathh.CubicTo(17.35f, 23.75f, 15.39f, 25.55f, 14.6f, 27.29f);
			pathh.CubicTo(12.72f, 31.44f, 13.35f, 35, 13.35f, 35);
			pathh.CubicTo(13.35f, 35, 4.07f, 33.37f, 1.4f, 27.29f);
			pathh.CubicTo(0.28f, 24.75f, -0.28f, 21.39f, 0.14f, 18.39f);
			pathh.CubicTo(0.73f, 14.21f, 2.66f, 10.68f, 2.66f, 10.68f);
			pathh.CubicTo(2.66f, 10.68f, 2.03f, 17.2f, 9.57f, 16.02f);
			pathh.Close();



			var path = new SKPath();
			path.AddPath(paath);
			path.AddPath(pathh);

			var scaleIcon = (float)iconSize / path.Bounds.Height;
			path.Transform(SKMatrix.MakeScale(scaleIcon, scaleIcon));
			var height = path.Bounds.Height;
			var width = path.Bounds.Width;

			var translation = new SKPoint(_rect.MidX - width / 2, _rect.MidY - height / 2);
			path.Offset(translation);

			_canvas.DrawPath(path, GetPaint(colors[1]));
		}
		
		/// <summary>
		/// Moving chasers always use the 4-beam layout. count 1 draws four thin stripes in one
		/// beam. count 2 draws two beams rotated 90° apart with two colours each. count 4 draws one
		/// wide beam per quadrant, rotating 90° after each one, whether or not it is shown, so beam
		/// positions stay fixed.
		/// </summary>
		private void DrawChaserColorBeams(SKCanvas canvas, Color[] colors, int count, bool moving, ChaserConfig chaserConfig, bool[] showBeam)
		{
			if (moving)
			{
				count = 4;
			}

			canvas.Save();

			if (count == 1)
			{
				if (showBeam[0])
				{
					canvas.RotateDegrees(-45f, _centerX, _centerY);
					var x = _startX + _delta + BorderSize / 2;
					var size = 2f * _delta;
					for (var i = 0; i < 4; i++)
					{
						canvas.DrawLine(x, _startY, x, _stopY, GetPaint(colors[i], size));
						x += _delta * 2;
					}
				}
			}
			else if (count == 2)
			{
				canvas.RotateDegrees(-45f, _centerX, _centerY);
				var x = _startX + 2 * _delta + BorderSize / 2;
				var size = 4f * _delta;

				if (showBeam[0])
				{
					for (var i = 0; i < 2; i++)
					{
						canvas.DrawLine(x, _startY, x, _stopY, GetPaint(colors[i], size));
						x += _delta * 4;
					}

					if (chaserConfig.GetStrobeOverride() != 0)
					{
						var source = ImageNames.flash_mini;
						DrawImage(source, _rect);
					}
				}

				canvas.RotateDegrees(90f, _centerX, _centerY);
				x = _startX + 2 * _delta + BorderSize / 2;

				if (showBeam[1])
				{
					for (var i = 2; i < 4; i++)
					{
						canvas.DrawLine(x, _startY, x, _stopY, GetPaint(colors[i], size));
						x += _delta * 4;
					}
				}
			}
			else if (count == 4)
			{
				var size = 8f * _delta;
				var x = _startX + 4 * _delta + BorderSize / 2;
				canvas.RotateDegrees(-45f, _centerX, _centerY);

				for (var i = 0; i < 4; i++)
				{
					if (showBeam[i])
					{
						canvas.DrawLine(x, _startY, x, _stopY, GetPaint(colors[i], size));

						// With strobe override set, the flash mark is drawn only on even-indexed
						// beams, 0 and 2.
						if (chaserConfig.GetStrobeOverride() != 0 && (i % 2) == 0)
						{
							var source = ImageNames.flash_mini;
							DrawImage(source, _rect);
						}
					}

					canvas.RotateDegrees(90f, _centerX, _centerY);
				}
			}

			canvas.Restore();
		}

		private void DrawTitle()
		{
			if (!WithTitle)
			{
				return;
			}
			// The title colour follows the flash state; scenes always use their own blue tint.
			var titleColor = _flashEnabled ? Color.FromUint(0xe0cdcdcd) : Color.FromUint(0xc0404040);
			var isScene = _program?.FunctionType == ProgramFunction.SCENE;

			if (isScene)
			{
				titleColor = Color.FromRgb(95, 118, 156).MultiplyAlpha(0.8f);
			}

			if (_program != null)
			{
				// The title strip is TitleBoxSize tall across the bottom edge and is drawn only
				// when a program is present.
				_canvas.DrawRect(new SKRect(0, (float)_fullRect.Height - TitleBoxSize, (float)_fullRect.Width, (float)_fullRect.Height), GetPaint(titleColor));
			}

			if (_strobeEnabled)
			{
				// The strobe mark fills the strip's bottom-right square, inset by BorderSize.
				DrawImage("flash.png",
					new SKRect((float)_fullRect.Width - TitleBoxSize + BorderSize,
						(float)_fullRect.Height - TitleBoxSize + BorderSize, (float)_fullRect.Width - BorderSize,
						(float)_fullRect.Height - BorderSize), GetPaint());
			}

			if (isScene)
			{
				DrawSceneTitleIcon();
			}
			
			var textPaint = GetPaint(_flashEnabled ? Color.Black : Color.White);
			var haveIcon = _strobeEnabled | isScene;

			DrawText(TitleText, textPaint, 1, haveIcon);
			DrawText(SubTitleText, textPaint, 0, haveIcon);
			DrawBorder();
		}

		/// <summary>
		/// Draws a 2×2 grid of squares in the title strip's bottom-right corner. The scene
		/// currently being edited gets thicker lines and the accent colour. Example: TitleBoxSize
		/// 40 gives an inner width of 18 and a cube thickness of 4.5, or 3.24 when not edited. The
		/// square size is then (18 - 3.24)/2 = 7.38, with padding 11.
		/// </summary>
		private void DrawSceneTitleIcon()
		{
			var isScene = _program == DataService.Instance.EditedScene;

			SKRect bottomRect = _fullRect.ToSKRect();

			float innerWidth = TitleBoxSize * 0.45F;
			float cubeThickness = innerWidth * (isScene ? 0.25F : 0.18F);
			float innerPatternThickness = (innerWidth - cubeThickness) / 2;
			var titlePadding = (TitleBoxSize - innerWidth) / 2;
			float strokeWidth = cubeThickness / 2;

			var strokeColor = isScene ? App.Colors.AccentColor : Color.White;

			var titlePaint = GetPaint(strokeColor, strokeWidth, SKPaintStyle.Stroke);



			_canvas.DrawRect(new SKRect(bottomRect.Width - titlePadding - innerPatternThickness,
				bottomRect.Height - titlePadding - innerPatternThickness,
				bottomRect.Width - titlePadding,
				bottomRect.Height - titlePadding), titlePaint);

			_canvas.DrawRect(new SKRect(
				bottomRect.Width - titlePadding - innerPatternThickness,
				bottomRect.Height - titlePadding - innerPatternThickness * 2 - cubeThickness,
				bottomRect.Width - titlePadding,
				bottomRect.Height - titlePadding - innerPatternThickness - cubeThickness), titlePaint);

			_canvas.DrawRect(new SKRect(
					bottomRect.Width - titlePadding - innerPatternThickness * 2 - cubeThickness,
					bottomRect.Height - titlePadding - innerPatternThickness * 2 - cubeThickness,
					bottomRect.Width - titlePadding - innerPatternThickness - cubeThickness,
					bottomRect.Height - titlePadding - innerPatternThickness - cubeThickness),
				titlePaint);

			_canvas.DrawRect(new SKRect(
				bottomRect.Width - titlePadding - innerPatternThickness * 2 - cubeThickness,
				bottomRect.Height - titlePadding - innerPatternThickness,
				bottomRect.Width - titlePadding - innerPatternThickness - cubeThickness,
				bottomRect.Height - titlePadding), titlePaint);
		}



		/// <summary>
		/// The bitmap is disposed as soon as it is drawn. A name that gives no bitmap draws
		/// nothing.
		/// </summary>
		private void DrawImage(string image, SKRect rect, SKPaint paint = null)
		{
			using (var bmp = GetBitmap(image))
			{
				if (bmp != null) _canvas.DrawBitmap(bmp, rect, paint);
			}
		}
	}
}
