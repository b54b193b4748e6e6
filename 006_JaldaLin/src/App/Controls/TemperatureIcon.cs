/*
 * Draws a two-layer vector icon on a Skia canvas: a white outline shape, then an inner shape in
 * Color whose top edge moves with TemperatureHeightFactor. Changing either property schedules a
 * redraw through a throttle, and taps detected by a touch effect are raised as Clicked. Both
 * layers get the same scale and offset, so the inner shape stays aligned with the outline.
 */
using System;
using Xamarin.Forms;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using System.Threading;

namespace JaldaLin
{
	public partial class TemperatureIcon : SKCanvasView
	{
		public event Action Clicked;

		/// <summary>
		/// Both setters pass this by ref to Utils.Throttle, so changes to Color and to the height
		/// factor share one throttle state.
		/// </summary>
		CancellationTokenSource _cts;

		public Color Color
		{
			get => _color;
			set
			{
				// Equal values return early, so no redraw is scheduled.
				if (_color == value)
				{
					return;
				}
				_color = value;
				Utils.Throttle(100, ref _cts, InvalidateSurface);
			}
		}

		double _temperatureHeightFactor;

		public double TemperatureHeightFactor
		{
			get => _temperatureHeightFactor;
			set
			{
				if (_temperatureHeightFactor == value)
				{
					return;
				}
				_temperatureHeightFactor = value;
				Utils.Throttle(100, ref _cts, InvalidateSurface);
			}
		}

		public bool ShowValue { get; set; }
		public TemperatureIcon()
		{
			_cts = new CancellationTokenSource();
			Margin = new Thickness(0, SelmerelSizes.Spacing * 0.75);

			var effect = new TouchEffect();
			effect.Clicked += OnClicked;
			Effects.Add(effect);
		}

		void OnClicked()
		{
			Clicked?.Invoke();
		}

		protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
		{
			base.OnPaintSurface(e);

			var canvas = e.Surface.Canvas;
			var info = e.Info;
			var rect = info.Rect;

			// Clears the previous frame, since both layers are redrawn from scratch.
			canvas.Clear();

			var paint = new SKPaint()
			{
				IsAntialias = true,
				FilterQuality = SKFilterQuality.High,
				Style = SKPaintStyle.Fill,
				Color = SKColors.White
			};

			var path = new SKPath();

			path.MoveTo(153.84f, 147.25f);
			path.LineTo(153.84f, 34.74f);
			LayerIconHelper.CubicTo2(path, 119.09f, 0f, 153.84f, 15.59f, 138.25f, 0f);
			LayerIconHelper.CubicTo2(path, 84.35f, 34.74f, 99.93f, 0f, 84.35f, 15.59f);
			path.LineTo(84.35f, 147.25f);
			LayerIconHelper.CubicTo2(path, 61.73f, 192.82f, 70.11f, 158.09f, 61.73f, 174.84f);
			LayerIconHelper.CubicTo2(path, 119.09f, 250.19f, 61.73f, 224.46f, 87.46f, 250.19f);
			LayerIconHelper.CubicTo2(path, 176.46f, 192.82f, 150.73f, 250.19f, 176.46f, 224.46f);
			LayerIconHelper.CubicTo2(path, 153.84f, 147.25f, 176.46f, 174.84f, 168.08f, 158.09f);
			path.Close();            
			path.MoveTo(119.09f, 235.19f);
			LayerIconHelper.CubicTo2(path, 76.73f, 192.82f, 95.73f, 235.19f, 76.73f, 216.19f);
			LayerIconHelper.CubicTo2(path, 95.96f, 157.4f, 76.73f, 178.53f, 83.92f, 165.29f);
			LayerIconHelper.CubicTo2(path, 99.35f, 151.13f, 98.07f, 156.01f, 99.35f, 153.65f);
			path.LineTo(99.35f, 34.74f);
			LayerIconHelper.CubicTo2(path, 119.09f, 15f, 99.35f, 23.86f, 108.21f, 15f);
			LayerIconHelper.CubicTo2(path, 138.85f, 34.74f, 129.99f, 15f, 138.85f, 23.86f);
			path.LineTo(138.85f, 151.13f);
			LayerIconHelper.CubicTo2(path, 142.24f, 157.4f, 138.85f, 153.66f, 140.12f, 156.01f);
			LayerIconHelper.CubicTo2(path, 161.46f, 192.82f, 154.27f, 165.29f, 161.46f, 178.53f);
			LayerIconHelper.CubicTo2(path, 119.09f, 235.19f, 161.46f, 216.19f, 142.45f, 235.19f);
			path.Close();

			// Scales the outline so its height is 95% of the canvas height. For example, a 100 px
			// tall canvas and an outline 250.19 units tall give a scale of about 0.38.
			var scale = ((rect.Height - rect.Height * 0.05f) / path.Bounds.Height);
			path.Transform(SKMatrix.MakeScale((float)scale, (float)scale));
			var pathHeight = path.Bounds.Height;
			var pathWidth = path.Bounds.Width;

			// With ShowValue on, the icon shifts left by 1.2 of its widths instead of one, leaving
			// room on its right.
			var horMultiplier = ShowValue ? 1.2f : 1f;

			// Centers the scaled outline vertically; the horizontal offset is measured from the
			// canvas center.
			var temperaturePosition = new SKPoint(rect.MidX - pathWidth * horMultiplier, rect.MidY - pathHeight / 2);

			path.Offset(temperaturePosition);
			canvas.DrawPath(path, paint);

			path = new SKPath();

			var factor = TemperatureHeightFactor;
			// Maps the factor onto the inner shape's top edge in unscaled units. Factor 0 gives
			// 2.10 × 69.92 ≈ 146.8 and factor 1 gives 0.50 × 69.92 ≈ 35.0. Smaller y is higher, so
			// a larger factor draws a taller fill.
			var heightMultipler = 2.10f - 1.60f * factor;

			path.MoveTo(126.59f, 169.04f);
			path.LineTo(126.59f, (float)(69.92f * heightMultipler));
			path.LineTo(111.59f, (float)(69.92f * heightMultipler));
			path.LineTo(111.59f, 169.04f);
			LayerIconHelper.CubicTo2(path, 94.16f, 192.82f, 101.49f, 172.22f, 94.16f, 181.66f);
			LayerIconHelper.CubicTo2(path, 119.09f, 217.76f, 94.16f, 206.59f, 105.32f, 217.76f);
			LayerIconHelper.CubicTo2(path, 144.03f, 192.82f, 132.87f, 217.76f, 144.03f, 206.59f);
			LayerIconHelper.CubicTo2(path, 126.59f, 169.04f, 144.03f, 181.66f, 136.7f, 172.22f);
			path.Close();

			// Reuses the outline's scale and offset, since both shapes share one coordinate space.
			path.Transform(SKMatrix.MakeScale((float)scale, (float)scale));
			path.Offset(temperaturePosition);
			paint.Color = Color.ToSKColor();
			canvas.DrawPath(path, paint);
		}
	}
}
