/*
 * Colour arithmetic on three-element float arrays and on 0xRRGGBB integers: power-2.2 gamma and
 * its inverse, 3x3 matrix products, clamping and scaling, 8-bit packing, and HSV conversion.
 * ConvertColor chains these steps. It places a white point from cct and a green offset, builds and
 * inverts a primaries matrix with Reduction, and runs hue and saturation through HSVToRGB and the
 * 2.2 power to return a chromaticity pair. CalculateCIE and CalculateCCT convert between
 * cct/offset pairs and chromaticity. ColorEntity persists through SQLite and XML, and its eight
 * colour properties all read and write its ColorData object.
 */
using System;
using System.Collections.Generic;

namespace JaldaLin
{
	public static class TrueColorTools
	{
		/// <summary>
		/// Raises each of the first three components to the power 2.2; for example 0.5 becomes
		/// about 0.218. Math.Pow returns NaN for a negative component, and any elements past index
		/// 2 are ignored.
		/// </summary>
		public static float[] ForwardGamma(float[] source)
		{
			var result = new float[3];

			for (int i = 0; i < 3; i++)
			{
				result[i] = (float)Math.Pow(source[i], 2.2);
			}
			return result;
		}

		/// <summary>
		/// M is a row-major 3x3 matrix flattened to nine elements, so result[i] is the dot product
		/// of row i with source. The identity {1,0,0, 0,1,0, 0,0,1} returns a copy of source.
		/// </summary>
		public static float[] ColorSpaceConversion(float[] source, float[] M)
		{
			// A new float array starts at zero, which is what lets the inner loop accumulate with
			// +=.
			var result = new float[3];

			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					result[i] += M[j + 3 * i] * source[j];
				}
			}
			return result;
		}

		public static float[] CutNegative(float[] source)
		{
			var result = new float[3];

			for (int i = 0; i < 3; i++)
			{
				// Zero and NaN both fail the > 0 test, so each of them becomes 0.
				if (source[i] > 0)
					result[i] = source[i];
				else
					result[i] = 0;
			}
			return result;
		}

		public static float[] Multiply(float[] val, float mul)
		{
			var result = new float[] { val[0], val[1], val[2] };

			// An infinite multiplier becomes 0, so dividing by a zero maximum in Normalize yields
			// {0,0,0} instead of infinities.
			if (float.IsInfinity(mul))
				mul = 0f;

			for (int i = 0; i < 3; i++)
				result[i] *= mul;
			return result;
		}

		/// <summary>
		/// Scales all three components by 1/max so the largest becomes 1; {2,1,0.5} becomes
		/// {1,0.5,0.25}. If the maximum is 0, 1/0 is infinite, and Multiply turns that into an
		/// all-zero result.
		/// </summary>
		public static float[] Normalize(float[] val)
		{
			var max = GetMax(val);
			val = Multiply(val, 1 / max);
			return val;
		}

		public static float GetMax(float[] source)
		{
			return Math.Max(Math.Max(source[0], source[1]), source[2]);
		}

		/// <summary>
		/// Raises each component to 1/2.2, which undoes ForwardGamma; about 0.218 comes back to
		/// about 0.5.
		/// </summary>
		public static float[] InverseGamma(float[] source)
		{
			var result = new float[3];

			for (int i = 0; i < 3; i++)
			{
				result[i] = (float)Math.Pow(source[i], 1 / 2.2);
			}
			return result;
		}

		public static int ConvertTo8Bit(float[] source)
		{
			// When any channel is above 1, the whole colour is scaled so its largest channel is
			// exactly 1. This keeps the channel ratios, which clipping each channel on its own
			// would not.
			if (GetMax(source) > 1.0)
				source = Normalize(source);
			// Math.Round uses round-half-to-even; {0.5,1,0.25} gives r=128 (127.5 rounds to the
			// even 128), g=255 and b=64, packed as 128*65536 + 255*256 + 64.
			int r = (int)Math.Round(source[0] * 255f);
			int g = (int)Math.Round(source[1] * 255f);
			int b = (int)Math.Round(source[2] * 255f);
			if (r > 255)
				r = 255;
			if (g > 255)
				g = 255;
			if (b > 255)
				b = 255;
			return (65536 * r) + (256 * g) + b;
		}

		/// <summary>
		/// Reads the low three bytes as red, green and blue and ignores any higher bits; 0x80FF40
		/// gives about {0.502, 1, 0.251}.
		/// </summary>
		public static float[] ConvertToFloat(int color)
		{
			int r = ((color >> 16) & 255);
			int g = ((color >> 8) & 255);
			int b = (color & 255);

			return new float[]{ Math.Min(1.0f, (float)r / 255f),
				Math.Min(1.0f, (float)g / 255f),
				Math.Min(1.0f, (float)b / 255f) };
		}

		/// <summary>
		/// Takes channels in 0..255 and fills hsv with hue in degrees, saturation as range/max and
		/// value as max/255. Ties go to red first and then green, so (255,255,0) takes the red
		/// branch and gives hue 60.
		/// </summary>
		static void NativeRGBToHSV(int red, int green, int blue, float[] hsv)
		{
			int min = Math.Min(red, Math.Min(green, blue));
			int v = Math.Max(red, Math.Max(green, blue));
			int range = v - min;

			hsv[2] = (float)v / 255;
			if (range == 0)
			{
				// black, grey or white
				hsv[0] = 0;
				hsv[1] = 0;
				return;
			}

			// A max of 0 means min is also 0 and range is 0, so the early return above keeps this
			// division from ever seeing zero.
			hsv[1] = (float)range / v;
			if (red == v)
			{
				// Each branch yields a sector position: red-dominant gives -1..1, green-dominant
				// 1..3, blue-dominant 3..5. Multiplying by 60 turns it into degrees, so (0,0,255)
				// gives 4*60 = 240.
				hsv[0] = (float)(green - blue) / range;
			}
			else if (green == v)
			{
				hsv[0] = (float)2 + (float)(blue - red) / range;
			}
			else
			{
				hsv[0] = (float)4 + (float)(red - green) / range;
			}

			hsv[0] *= 60;
			while (hsv[0] < 0)
			{
				hsv[0] += 360;
			}
		}

		/// <summary>
		/// Hue is in degrees and S and V are expected in 0..1; the output channels are truncated
		/// and clamped to 0..255. For h=90, S=1, V=1: hf=1.5, i=1, f=0.5, pv=0, qv=0.5, so R=0.5,
		/// G=1, B=0 and the result is (127,255,0).
		/// </summary>
		static void HSVToRGB(double h, double S, double V, out int r, out int g,
												out int b)
		{
			double H = h;
			// Wrapping into [0,360) keeps i in 0..5 for normal input, so -30 behaves as 330 and
			// 720 behaves as 0.
			while (H < 0)
			{
				H += 360;
			}

			while (H >= 360)
			{
				H -= 360;
			}

			double R, G, B;
			// Zero or negative V gives black whatever the hue, and zero or negative S gives a grey
			// at level V.
			if (V <= 0)
			{
				R = G = B = 0;
			}
			else if (S <= 0)
			{
				R = G = B = V;
			}
			else
			{
				double hf = H / 60.0;
				int i = (int)Math.Floor(hf);
				double f = hf - i;
				double pv = V * (1 - S);
				double qv = V * (1 - S * f);
				double tv = V * (1 - S * (1 - f));
				switch (i)
				{

					// Red is the dominant color

					case 0:
						R = V;
						G = tv;
						B = pv;
						break;

					// Green is the dominant color

					case 1:
						R = qv;
						G = V;
						B = pv;
						break;
					case 2:
						R = pv;
						G = V;
						B = tv;
						break;

					// Blue is the dominant color

					case 3:
						R = pv;
						G = qv;
						B = V;
						break;
					case 4:
						R = tv;
						G = pv;
						B = V;
						break;

					// Red is the dominant color

					case 5:
						R = V;
						G = pv;
						B = qv;
						break;

					// Just in case we overshoot on our math by a little, we put these here. Since its a switch it won't slow us down at all to put these here.

					case 6:
						R = V;
						G = tv;
						B = pv;
						break;
					case -1:
						R = V;
						G = pv;
						B = qv;
						break;

					// The color is not defined.

					default:
						R = G = B = V; // Just pretend its black/white
						break;
				}
			}
			// The cast truncates rather than rounds, and Clamp catches V above 1, which would
			// otherwise go past 255.
			r = Clamp((int)(R * 255.0));
			g = Clamp((int)(G * 255.0));
			b = Clamp((int)(B * 255.0));
		}

		static int Clamp(int i)
		{
			if (i < 0) return 0;
			if (i > 255) return 255;
			return i;
		}

		/// <summary>
		/// Packs the result as 0xRRGGBB, the same layout ConvertTo8Bit produces and ColorToHSV
		/// reads. 0xFF0000 read into {0,1,1} comes back here as 0xFF0000.
		/// </summary>
		public static int HSVToRGBInt(float[] hsv)
		{
			int r, g, b;
			HSVToRGB(hsv[0], hsv[1], hsv[2], out r, out g, out b);
			return (r * 256 * 256) + (g * 256) + b;
		}

		/// <summary>
		/// Checks that hsv can hold three values before NativeRGBToHSV writes indices 0..2.
		/// </summary>
		static void RGBToHSV(int red, int green, int blue, float[] hsv)
		{
			if (hsv.Length < 3)
			{
				throw new ArgumentException("3 components required for hsv");
			}

			NativeRGBToHSV(red, green, blue, hsv);
		}

		/// <summary>
		/// Splits 0xRRGGBB into bytes; hsv receives hue in degrees with saturation and value in
		/// 0..1, which is the shape HSVToRGBInt accepts.
		/// </summary>
		public static void ColorToHSV(int color, float[] hsv)
		{
			RGBToHSV((color >> 16) & 0xFF,
					 (color >> 8) & 0xFF,
					 color & 0xFF,
					 hsv);
		}

		#region acesXYZ

		/// <summary>
		/// Seven coefficients per array for sixth-degree polynomials in CalculateCCT, highest power
		/// first. k0 is evaluated at the angle to, k1 and k3 when to is below 2.54, and k2 and k4
		/// otherwise.
		/// </summary>
		private static readonly double[] k0
			= {-0.0037146,  0.0560614, -0.3307009, 0.9750013, -1.5008606 ,1.115559,   -0.177348 };
		private static readonly double[] k1
			= { -0.00003232550,  0.0003570016, -0.001589747,  0.0036196568, -0.0043534788,  0.0021595434,   0.0005308409 };
		private static readonly double[] k2
			= { -0.0026653835,  0.0417781315, -0.273172022,  0.9535708880, -1.87390758400,  1.964980251, -0.8583089270 };

		private static readonly double[] k3
			= { -23.52495, 271.83365, -1178.5121, 2511.70136, -2796.6888, 1492.84136, -232.75027 };
		private static readonly double[] k4
			= { -1731364.909, 27482732.9350, -181749963.50700, 640976356.945, -1271412909.56, 1344881606.14, -592685060.6 };
		/// <summary>
		/// k5 and k6 are evaluated at the base-10 logarithm of w in CalculateCCT; the sign of theta
		/// picks between them, and the k6 result is further multiplied by (theta/0.03)^2.
		/// </summary>
		private static readonly double[] k5
			= { -943.53083, 21046.8274, -195000.61, 960532.935, -2652991.38, 3895617.42, -2375815.8 };
		private static readonly double[] k6
			= { 508.57956, -13210.07, 141015.38, -793406.005, 2485269.54, -4114369.58, 2815177.1 };

		/// <summary>
		/// Returns a two-element chromaticity pair. cct is clamped to 1667..25000, and green
		/// offsets the white point away from the cct curve. Hue and saturation choose a colour at
		/// full value, which is linearised, mapped through a primaries matrix whose RGB white
		/// equals that white point, and divided by its component sum.
		/// </summary>
		public static float[] ConvertColor(float cct, float green, float hue, float saturation)
		{
			if (cct < 1667)
				cct = 1667;

			if (cct > 25000)
				cct = 25000;


			float u0, v0, u1, v1;

			// u0 is a cubic in 1/cct and v0 a cubic in u0, each split into temperature bands.
			// Evaluating the same curves again at cct+1 gives a nearby second point, and the step
			// between the two points approximates the curve's direction.
			if (cct < 4000)
				u0 = (float)((-2.6612390400e+08 / (Math.Pow(cct, 3))) - (234358 / (Math.Pow(cct, 2))) + 877.6956f / cct + 0.17991f);
			else
				u0 = (float)((-3.0258467840e+09 / (Math.Pow(cct, 3))) + 2107038.000000 / (Math.Pow(cct, 2)) + 222.634700 / cct + 0.24039);

			if (cct < 2222)
				v0 = (float)(-1.1063814 * Math.Pow(u0, 3) - 1.3481102 * Math.Pow(u0, 2) + 2.18555832 * u0 - 0.20219683);
			else if (cct < 4000)
				v0 = (float)(-0.9549476 * Math.Pow(u0, 3) - 1.3741859300 * Math.Pow(u0, 2) + 2.09137015 * u0 - 0.16748867);
			else
				v0 = (float)(3.0817580000 * Math.Pow(u0, 3) - 5.8733867000 * Math.Pow(u0, 2) + 3.75112997 * u0 - 0.37001483);

			// the index of color temperature
			cct += 1;

			// computation of CIE1976UCS coordinate
			if (cct < 4000)
				u1 = (float)((-2.6612390400e+08 / (Math.Pow(cct, 3))) - (234358 / (Math.Pow(cct, 2))) + 877.6956f / cct + 0.17991f);
			else
				u1 = (float)((-3.0258467840e+09 / (Math.Pow(cct, 3))) + 2107038.000000 / (Math.Pow(cct, 2)) + 222.634700 / cct + 0.24039);

			if (cct < 2222)
				v1 = (float)(-1.1063814 * Math.Pow(u1, 3) - 1.3481102 * Math.Pow(u1, 2) + 2.18555832 * u1 - 0.20219683);
			else if (cct < 4000)
				v1 = (float)(-0.9549476 * Math.Pow(u1, 3) - 1.3741859300 * Math.Pow(u1, 2) + 2.09137015 * u1 - 0.16748867);
			else
				v1 = (float)(3.0817580000 * Math.Pow(u1, 3) - 5.8733867000 * Math.Pow(u1, 2) + 3.75112997 * u1 - 0.37001483);

			cct -= 1;

			// UCS chromaticity coordinates
			float x0 = (4 * u0) / ((-2 * u0) + (12 * v0) + 3);
			float y0 = (6 * v0) / ((-2 * u0) + (12 * v0) + 3);

			float x1 = (4 * u1) / ((-2 * u1) + (12 * v1) + 3);
			float y1 = (6 * v1) / ((-2 * u1) + (12 * v1) + 3);

			float dux = x1 - x0;
			float dvy = y1 - y0;

			// (dvy, -dux) divided by its length is a unit normal to the curve, so green=1 moves
			// the point 0.03 across the curve and green=0 leaves it on the curve.
			float x = x0 + (green * 0.03f) * (dvy / (float)Math.Sqrt(dux * dux + dvy * dvy));
			float y = y0 - (green * 0.03f) * (dux / (float)Math.Sqrt(dux * dux + dvy * dvy));

			// These are the uv-to-xy back-mapping (3u/(2u-8v+4) scaled by 3/3), so u_aces and
			// v_aces are xy chromaticity used to build the XYZ white below.
			float u_aces = (9f * x) / (6f * x - 24f * y + 12f);
			float v_aces = 3f * y / (3f * x - 12f * y + 6f);


			float x_rea = 0.7079f;
			float y_rea = 0.2920f;
			float x_gre = 0.1750f;
			float y_gre = 0.7200f;
			float x_blu = 0.1566f;
			float y_blu = 0.0177f;

			// Columns 0..2 hold each primary's XYZ with Y=1 and columns 3..5 an identity block,
			// forming the augmented matrix that Reduction inverts.
			float[][] xyz_to_rgb = new float[3][];
			xyz_to_rgb[0] = new float[6];
			xyz_to_rgb[1] = new float[6];
			xyz_to_rgb[2] = new float[6];

			xyz_to_rgb[0][0] = (x_rea) / y_rea;
			xyz_to_rgb[1][0] = 1.0f;
			xyz_to_rgb[2][0] = (1.0f - x_rea - y_rea) / y_rea;

			xyz_to_rgb[0][1] = x_gre / y_gre;
			xyz_to_rgb[1][1] = 1.0f;
			xyz_to_rgb[2][1] = (1.0f - x_gre - y_gre) / y_gre;

			xyz_to_rgb[0][2] = x_blu / y_blu;
			xyz_to_rgb[1][2] = 1.0f;
			xyz_to_rgb[2][2] = (1.0f - x_blu - y_blu) / y_blu;

			xyz_to_rgb[0][3] = 1.0f;
			xyz_to_rgb[1][4] = 1.0f;
			xyz_to_rgb[2][5] = 1.0f;

			float[][] XYZToRGB = new float[3][];
			XYZToRGB[0] = new float[6];
			XYZToRGB[1] = new float[6];
			XYZToRGB[2] = new float[6];


			// Reduction overwrites its array, so the inversion runs on this copy and xyz_to_rgb
			// stays intact for the XYZ_ACES products below.
			for (int count = 0; count < 3; count++)
			{
				for (int i = 0; i < 6; i++)
				{
					XYZToRGB[count][i] = xyz_to_rgb[count][i];
				}
			}

			for (int count = 0; count < 3; count++)
			{
				XYZToRGB = Reduction(XYZToRGB, count, count);
			}

			// After reduction the right half holds the inverse; moving it into columns 0..2 lets
			// the products below read it as a plain 3x3.
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					XYZToRGB[i][j] = XYZToRGB[i][j + 3];
				}
			}

			float[] scale_ACES_XYZ = new float[3];
			float[] XYZ = new float[3];

			XYZ[0] = (u_aces) / v_aces;
			XYZ[1] = 1.0f;
			XYZ[2] = (1.0f - u_aces - v_aces) / v_aces;

			// The inverse applied to the white XYZ gives per-primary scales. Multiplying each
			// primary column by its scale makes RGB (1,1,1) land exactly on that white.
			scale_ACES_XYZ[0] = XYZToRGB[0][0] * XYZ[0] + XYZToRGB[0][1] * XYZ[1] + XYZToRGB[0][2] * XYZ[2];
			scale_ACES_XYZ[1] = XYZToRGB[1][0] * XYZ[0] + XYZToRGB[1][1] * XYZ[1] + XYZToRGB[1][2] * XYZ[2];
			scale_ACES_XYZ[2] = XYZToRGB[2][0] * XYZ[0] + XYZToRGB[2][1] * XYZ[1] + XYZToRGB[2][2] * XYZ[2];



			float[,] XYZ_ACES = new float[3, 3];

			XYZ_ACES[0, 0] = xyz_to_rgb[0][0] * scale_ACES_XYZ[0];
			XYZ_ACES[1, 0] = xyz_to_rgb[1][0] * scale_ACES_XYZ[0];
			XYZ_ACES[2, 0] = xyz_to_rgb[2][0] * scale_ACES_XYZ[0];

			XYZ_ACES[0, 1] = xyz_to_rgb[0][1] * scale_ACES_XYZ[1];
			XYZ_ACES[1, 1] = xyz_to_rgb[1][1] * scale_ACES_XYZ[1];
			XYZ_ACES[2, 1] = xyz_to_rgb[2][1] * scale_ACES_XYZ[1];

			XYZ_ACES[0, 2] = xyz_to_rgb[0][2] * scale_ACES_XYZ[2];
			XYZ_ACES[1, 2] = xyz_to_rgb[1][2] * scale_ACES_XYZ[2];
			XYZ_ACES[2, 2] = xyz_to_rgb[2][2] * scale_ACES_XYZ[2];


			// hue x saturation => ((R, G, B) => gamma corrected) => linear light
			int[] dst_pixel = new int[3];
			// V is fixed at 1. With saturation 0, HSVToRGB returns (255,255,255), the 2.2 power
			// leaves 1s, and the result is the white point's own xy.
			HSVToRGB(hue, saturation, 1.0, out dst_pixel[0], out dst_pixel[1], out dst_pixel[2]);

			float[] srgb = new[] { dst_pixel[0] / 255f, dst_pixel[1] / 255f, dst_pixel[2] / 255f };
			float[] yconstant = new float[3];

			for (int count = 0; count < 3; count++)
			{
				yconstant[count] = (float)Math.Pow(srgb[count], 2.2);
			}


			float[] xy_cie = new float[3];

			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
					xy_cie[i] += XYZ_ACES[i, j] * yconstant[j];
			}
			// Dividing by X+Y+Z gives x and y; only these two are returned.
			return new[] {
				xy_cie[0] / (xy_cie[0] + xy_cie[1] + xy_cie[2]),
				xy_cie[1] / (xy_cie[0] + xy_cie[1] + xy_cie[2])
			};
		}

		/// <summary>
		/// Gauss-Jordan step on a 3x6 augmented matrix: it divides the pivot row by its diagonal
		/// entry, then subtracts multiples of it to clear that column in the other rows. Rows are
		/// never swapped, so a zero diagonal entry gives float infinities or NaN instead of an
		/// exception. The array is changed in place and returned.
		/// </summary>
		private static float[][] Reduction(float[][] a, int pivot, int col)
		{
			int i, j;
			float Ratio;
			int N = 3;

			Ratio = a[pivot][col];
			for (j = 0; j < 2 * N; j++)
			{
				a[pivot][j] /= Ratio;
			}
			for (i = 0; i < N; i++)
			{
				if (i != pivot)
				{
					Ratio = a[i][col];
					for (j = 0; j < 2 * N; j++)
					{
						a[i][j] = a[i][j] - a[pivot][j] * Ratio;
					}
				}
			}
			return a;
		}

		#endregion acesXYZ

		/// <summary>
		/// Runs the same curve, normal-offset and back-mapping steps as ConvertColor, without
		/// clamping cct and without any matrix work. duv scales the 0.03 offset, and the returned
		/// pair is the xy that ConvertColor calls u_aces/v_aces; a cct of 0 divides by zero.
		/// </summary>
		public static (float u, float v) CalculateCIE(float cct, float duv)
		{
			float u0, v0, u1, v1;
			if (cct < 4000.0)
				u0 = (float)((-2.6612390400e+08 / (Math.Pow(cct, 3))) - (234358 / (Math.Pow(cct, 2))) + 877.6956f / cct + 0.17991f);
			else
				u0 = (float)((-3.0258467840e+09 / (Math.Pow(cct, 3))) + 2107038.000000 / (Math.Pow(cct, 2)) + 222.634700 / cct + 0.24039);

			if (cct < 2222.0)
				v0 = (float)(-1.1063814 * Math.Pow(u0, 3) - 1.3481102 * Math.Pow(u0, 2) + 2.18555832 * u0 - 0.20219683);
			else if (cct < 4000.0)
				v0 = (float)(-0.9549476 * Math.Pow(u0, 3) - 1.3741859300 * Math.Pow(u0, 2) + 2.09137015 * u0 - 0.16748867);
			else
				v0 = (float)(3.0817580000 * Math.Pow(u0, 3) - 5.8733867000 * Math.Pow(u0, 2) + 3.75112997 * u0 - 0.37001483);

			// the index of color temperature
			cct += 1;

			// computation of CIE1976UCS coordinate 1
			if (cct < 4000.0)
				u1 = (float)((-2.6612390400e+08 / (Math.Pow(cct, 3))) - (234358 / (Math.Pow(cct, 2))) + 877.6956f / cct + 0.17991f);
			else
				u1 = (float)((-3.0258467840e+09 / (Math.Pow(cct, 3))) + 2107038.000000 / (Math.Pow(cct, 2)) + 222.634700 / cct + 0.24039);

			if (cct < 2222.0)
				v1 = (float)(-1.1063814 * Math.Pow(u1, 3) - 1.3481102 * Math.Pow(u1, 2) + 2.18555832 * u1 - 0.20219683);
			else if (cct < 4000.0)
				v1 = (float)(-0.9549476 * Math.Pow(u1, 3) - 1.3741859300 * Math.Pow(u1, 2) + 2.09137015 * u1 - 0.16748867);
			else
				v1 = (float)(3.0817580000 * Math.Pow(u1, 3) - 5.8733867000 * Math.Pow(u1, 2) + 3.75112997 * u1 - 0.37001483);

			cct -= 1;

			// UCS chromaticity coordinates
			float x0 = (4.0f * u0) / ((-2.0f * u0) + (12.0f * v0) + 3.0f);
			float y0 = (6.0f * v0) / ((-2.0f * u0) + (12.0f * v0) + 3.0f);

			float x1 = (4.0f * u1) / ((-2.0f * u1) + (12.0f * v1) + 3.0f);
			float y1 = (6.0f * v1) / ((-2.0f * u1) + (12.0f * v1) + 3.0f);

			float dux = x1 - x0;
			float dvy = y1 - y0;

			float x = x0 + duv * 0.03f * (dvy / (float)Math.Sqrt(dux * dux + dvy * dvy));
			float y = y0 - duv * 0.03f * (dux / (float)Math.Sqrt(dux * dux + dvy * dvy));

			float u = (9.0f * x) / (6.0f * x - 24.0f * y + 12.0f);
			float v = 3.0f * y / (3.0f * x - 12.0f * y + 6.0f);

			return (u, v);

		}

		public static (float cct, float duv) CalculateCCT(float[] CIE)
		{
			// u'v' cie coordinate var : at CIE 1931 u'v' color coordinate system from xy coordinate

			float u = (4f * CIE[0]) / ((-2f * CIE[0]) + (12f * CIE[1]) + 3f);
			float v = (6f * CIE[1]) / ((-2f * CIE[0]) + (12f * CIE[1]) + 3f);

			// l1 is the distance of the point from (0.292, 0.24). The angle is shifted into [0,
			// π), because Math.Atan returns -π/2..π/2 and adding π moves negative angles into the
			// upper half.
			double l1 = Math.Sqrt(Math.Pow(u - 0.292, 2) + Math.Pow(v - 0.24, 2));

			double intake = Math.Atan((v - 0.24) / (u - 0.292));

			double to;
			if (intake >= 0)
				to = intake;
			else
				to = intake + Math.PI;

			// k0 calc parameter
			double l2 = k0[0] * Math.Pow(to, 6) + k0[1] * Math.Pow(to, 5) + k0[2] * Math.Pow(to, 4) + k0[3] * Math.Pow(to, 3) + k0[4] * Math.Pow(to, 2) + k0[5] * to + k0[6];

			// l1 - l2
			double theta = l1 - l2;
			// 33.333336 is about 1/0.03, which undoes the 0.03 scaling that CalculateCIE applies
			// to duv.
			float duv = (float)theta * 33.333336f;

			double am;
			double ap;

			if (to < 2.54)
			{
				am = 1.0 / (k1[0] * Math.Pow(to, 6) + k1[1] * Math.Pow(to, 5) + k1[2] * Math.Pow(to, 4)
				  + k1[3] * Math.Pow(to, 3) + k1[4] * Math.Pow(to, 2) + k1[5] * to + k1[6]);
				// In this branch the k3 polynomial multiplies directly, while the other branch
				// uses the reciprocal of the k4 polynomial.
				ap = (k3[0] * Math.Pow(to, 6) + k3[1] * Math.Pow(to, 5) + k3[2] * Math.Pow(to, 4) + k3[3] * Math.Pow(to, 3) + k3[4] * Math.Pow(to, 2) + k3[5] * to + k3[6])
			*(l2 + 0.01) / l1 * theta / 0.01;
			}
			else
			{
				am = 1.0 / (k2[0] * Math.Pow(to, 6) + k2[1] * Math.Pow(to, 5) + k2[2] * Math.Pow(to, 4)
				  + k2[3] * Math.Pow(to, 3) + k2[4] * Math.Pow(to, 2) + k2[5] * to + k2[6]);

				ap = 1.0 / (k4[0] * Math.Pow(to, 6) + k4[1] * Math.Pow(to, 5)
				  + k4[2] * Math.Pow(to, 4) + k4[3] * Math.Pow(to, 3)
				  + k4[4] * Math.Pow(to, 2) + k4[5] * to + k4[6])
			*(l2 + 0.01) / l1 * theta / 0.01;
			}

			double w = am - ap;

			// w must be positive; at zero Log10 gives negative infinity, and below zero it gives
			// NaN, which carries through to the returned cct.
			double nw = Math.Log10(w);
			double d;

			if (theta >= 0)
				d = k5[0] * Math.Pow(nw, 6) + k5[1] * Math.Pow(nw, 5)
				  + k5[2] * Math.Pow(nw, 4) + k5[3] * Math.Pow(nw, 3)
				  + k5[4] * Math.Pow(nw, 2) + k5[5] * nw + k5[6];
			else // if theta < 0
				d = (k6[0] * Math.Pow(nw, 6) + k6[1] * Math.Pow(nw, 5)
				  + k6[2] * Math.Pow(nw, 4) + k6[3] * Math.Pow(nw, 3)
				  + k6[4] * Math.Pow(nw, 2) + k6[5] * nw + k6[6]) * Math.Pow(theta / 0.03, 2);

			float result = (float)(w - d);

			return (result, duv);
		}

	}
	/// <summary>
	/// Indices 0..5 with INDEX_MIN and INDEX_MAX as bounds. ToBpmString is an extension on int that
	/// returns the localized off text for 0, a fixed range label for 1..5, and "--" for anything
	/// else.
	/// </summary>
	public static class BpmIndex
	{
		public const int INDEX_OFF = 0;
		public const int INDEX_30_65 = 1;
		public const int INDEX_55_95 = 2;
		public const int INDEX_85_180 = 3;
		public const int INDEX_38_100 = 4;
		public const int INDEX_55_150 = 5;
		public const int INDEX_MIN = 0;
		public const int INDEX_MAX = 5;

		public static string ToBpmString(this int bpm)
		{
			switch (bpm)
			{
				case INDEX_OFF:
					return Localization.Current.general_off;

				case INDEX_30_65:
					return "30-65 BPM";

				case INDEX_55_95:
					return "55-95 BPM";

				case INDEX_85_180:
					return "85-180 BPM";

				case INDEX_38_100:
					return "38-100 BPM";

				case INDEX_55_150:
					return "55-150 BPM";

				default:
					return "--";
			}
		}

	}

	/// <summary>
	/// Holds both an RGB triple and a cct, green offset, hue and saturation set, with color_is_hsi
	/// as a flag. color_cct starts at 5500, inside ConvertColor's clamp range.
	/// </summary>
	public class ColorData
	{
		public float color_r { get; set; }

		public float color_g { get; set; }

		public float color_b { get; set; }

		public bool color_is_hsi { get; set; }

		public float color_cct { get; set; } = 5500;

		public float color_green { get; set; }

		public int color_hue { get; set; }

		public float color_saturation { get; set; }

		/// <summary>
		/// Every member is a value type, so this member-by-member copy is fully independent of the
		/// original.
		/// </summary>
		public ColorData Clone()
		{
			return new ColorData
			{
				color_r = color_r,
				color_g = color_g,
				color_b = color_b,
				color_is_hsi = color_is_hsi,
				color_cct = color_cct,
				color_green = color_green,
				color_hue = color_hue,
				color_saturation = color_saturation,
			};
		}
	}

	/// <summary>
	/// Maps to the SQLite table index_colors with an auto-increment key. Name has no Column
	/// attribute, so it uses its property name. Number, IndexColor and ColorData are ignored by
	/// both SQLite and XML, so the eight forwarding color_* properties are what gets stored.
	/// </summary>
	[SQLite.Table("index_colors")]
	public class ColorEntity : IColor
	{
		[SQLite.Column("_id")]
		[SQLite.PrimaryKey]
		[SQLite.AutoIncrement]
		[System.Xml.Serialization.XmlAttribute("_id")]
		public int Id { get; set; }

		[SQLite.Column("is_index")]
		[System.Xml.Serialization.XmlAttribute("is_index")]
		public int IsIndex { get; set; }

		[SQLite.Column("index_num")]
		[System.Xml.Serialization.XmlAttribute("index_num")]
		public int IndexNum { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public string Name { get; set; }

		[SQLite.Ignore]
		[System.Xml.Serialization.XmlIgnore]
		public string Number { get; set; }

		/// <summary>
		/// The ColorData initializer runs in the constructor before SQLite or XmlSerializer assign
		/// properties, so these setters always find an object. Setting ColorData to null makes
		/// every one of them throw NullReferenceException.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute]
		public float color_r
		{
			get => ColorData.color_r;
			set => ColorData.color_r = value;
		}
		[System.Xml.Serialization.XmlAttribute]
		public float color_g
		{
			get => ColorData.color_g;
			set => ColorData.color_g = value;
		}
		[System.Xml.Serialization.XmlAttribute]
		public float color_b
		{
			get => ColorData.color_b;
			set => ColorData.color_b = value;
		}
		[System.Xml.Serialization.XmlAttribute]
		public bool color_is_hsi
		{
			get => ColorData.color_is_hsi;
			set => ColorData.color_is_hsi = value;
		}
		[System.Xml.Serialization.XmlAttribute]
		public float color_cct
		{
			get => ColorData.color_cct;
			set => ColorData.color_cct = value;
		}
		[System.Xml.Serialization.XmlAttribute]
		public float color_green
		{
			get => ColorData.color_green;
			set => ColorData.color_green = value;
		}
		[System.Xml.Serialization.XmlAttribute]
		public int color_hue
		{
			get => ColorData.color_hue;
			set => ColorData.color_hue = value;
		}
		[System.Xml.Serialization.XmlAttribute]
		public float color_saturation
		{
			get => ColorData.color_saturation;
			set => ColorData.color_saturation = value;
		}


		[SQLite.Ignore]
		[System.Xml.Serialization.XmlIgnore]
		public float IndexColor { get; set; } 

		/// <summary>
		/// Assigning another entity's ColorData shares one object between them; Clone gives a
		/// separate copy.
		/// </summary>
		[SQLite.Ignore]
		[System.Xml.Serialization.XmlIgnore]
		public ColorData ColorData { get; set; } = new ColorData();
		
	}

	/// <summary>
	/// Pairs a name with a list of entities; Colors has no initializer and stays null until
	/// assigned.
	/// </summary>
	public class IndexedColorList {

		public string Name { get; set; }

		public List<ColorEntity> Colors { get; set; }
	}
}
