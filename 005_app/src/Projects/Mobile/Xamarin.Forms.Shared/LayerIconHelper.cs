/*
 * Builds outline icons for effect layers as SkiaSharp SKPath objects, one builder per effect.
 * GetBezierIconPath is the only public entry point: it picks a builder for a LayerFx value, and
 * that builder makes a new path, adds closed contours made of MoveTo, LineTo and cubic segments,
 * and returns it. No state is kept between calls. Six of the nine builders reached from the switch
 * add their curves through the CubicTo2 extension, which takes the end point first. The icons use
 * unrelated coordinate ranges, from about 300 to about 1000 units across, so fitting them to one
 * drawing size is left to the caller.
 */
using SkiaSharp;

namespace JaldaLin
{
    /// <summary>
    /// This class provides the icons for effect layers as SKPath objects.
    /// </summary>
    public static class LayerIconHelper
    {
        #region Methods
        /// <summary>
        /// Extension that appends a cubic Bézier segment. The curve starts at the path's current
        /// point, (x0, y0) is where it ends, and (x1, y1) and (x2, y2) are its first and second
        /// control points. For example, from (333.57, 285.05) the call CubicTo2(22.814, 285.052,
        /// 229.98, 285.05, 126.397, 285.051) becomes CubicTo(229.98, 285.05, 126.397, 285.051,
        /// 22.814, 285.052), a nearly flat run leftward to x 22.814. Arguments copied in Skia's
        /// usual order would place the end point at a control position and draw a different curve,
        /// and nothing would signal the mistake.
        /// </summary>
        public static void CubicTo2(this SKPath path, float x0, float y0, float x1, float y1, float x2, float y2)
        {
            // SKPath.CubicTo takes control 1, control 2 and then the end point, so only the first
            // pair moves to the last position. Every caller starts its contour with MoveTo, so
            // each segment begins where the contour currently ends.
            path.CubicTo(x1, y1, x2, y2, x0, y0);
        }

        /// <summary>
        /// Returns a newly built path for the given effect, or null for any value without a case.
        /// Each call constructs the geometry again, so repeated calls for the same effect allocate
        /// each time. SKPath wraps native memory and is IDisposable, so whoever receives the
        /// instance owns it. No fill type is set on any returned path, so Skia's default winding
        /// fill decides which nested contours show as holes.
        /// </summary>
        public static SKPath GetBezierIconPath(LayerFx icon)
        {
            switch (icon)
            {
                // Fire is served by FireIconPath2. Its coordinates run past x 700 and y 1100,
                // several times larger than most of the other icons.
                case LayerFx.Fire:
                    return FireIconPath2();
                case LayerFx.Chaser:
                    return ChaserIconPath();
                // Flicker is drawn with the path built by RandomColorIconPath.
                case LayerFx.Flicker:
                    return RandomColorIconPath();
                // Fluorescent's path spans about 0 to 1000 on both axes and uses straight edges
                // only.
                case LayerFx.Fluorescent:
                    return FluorescentIconPath();
                case LayerFx.Welding:
                    return WeldingIconPath();
                case LayerFx.Paparazzi:
                    return PaparazziIconPath();
                case LayerFx.Police:
                    return PoliceIconPath();
                case LayerFx.Firework:
                    return FireworkIconPath();
                case LayerFx.TV:
                    return TVIconPath();
                // Any other LayerFx value reaches this branch, including an integer cast to
                // LayerFx that matches no member, and falls through to the null return.
                default:
                    break;
            }

            // Callers get null here instead of an empty path, so they must check for null before
            // drawing the result or reading its bounds.
            return null;
        }

        private static SKPath FireIconPath()
        {
            SKPath path2 = new SKPath();
            path2.MoveTo(23.9f, 13.64f);
            path2.CubicTo(23.9f, 13.64f, 27.67f, 16.61f, 27.04f, 23.73f);
            path2.CubicTo(26.41f, 30.85f, 16.35f, 35f, 16.35f, 35f);
            path2.CubicTo(16.35f, 35f, 16.05f, 31.59f, 17.61f, 27.88f);
            path2.CubicTo(18.56f, 25.62f, 21.07f, 24.03f, 22.01f, 21.95f);
            path2.CubicTo(24.5f, 16.46f, 23.9f, 13.64f, 23.9f, 13.64f);
            path2.Close();

            SKPath path4 = new SKPath();
            path4.MoveTo(9.57f, 16.02f);
            path4.CubicTo(17.12f, 14.83f, 12.09f, 0f, 12.09f, 0f);
            path4.CubicTo(12.09f, 0f, 20.58f, 4.3f, 20.89f, 13.05f);
            path4.CubicTo(21f, 16f, 20.15f, 18.83f, 18.38f, 21.95f);
            path4.CubicTo(17.35f, 23.75f, 15.39f, 25.55f, 14.6f, 27.29f);
            path4.CubicTo(12.72f, 31.44f, 13.35f, 35f, 13.35f, 35f);
            path4.CubicTo(13.35f, 35f, 4.07f, 33.37f, 1.4f, 27.29f);
            path4.CubicTo(0.28f, 24.75f, -0.28f, 21.39f, 0.14f, 18.39f);
            path4.CubicTo(0.73f, 14.21f, 2.66f, 10.68f, 2.66f, 10.68f);
            path4.CubicTo(2.66f, 10.68f, 2.03f, 17.2f, 9.57f, 16.02f);
            path4.Close();

            SKPath path3 = new SKPath();
            path3.AddPath(path2);
            path3.AddPath(path4);

            return path3;
        }

        /// <summary>
        /// Builds the Fire icon as one closed contour of 29 cubic segments. They are passed to
        /// CubicTo in Skia's own order (control 1, control 2, end) rather than through CubicTo2.
        /// The segment end points span about x 8.4 to 734.4 and y 0 to 1141, but the control points
        /// reach x -14.2 and 798.4 and y 1146. SKPath.Bounds includes control points, so it comes
        /// out wider than TightBounds, which follows only the drawn curve.
        /// </summary>
        private static SKPath FireIconPath2()
        {
            SKPath fireIconPath = new SKPath();
            // The start point (331.4, 158) is also where the last segment ends, so the closing
            // call adds no extra edge.
            fireIconPath.MoveTo(331.4f, 158f);
            fireIconPath.CubicTo(335.4f, 143.25f, 339.4f, 143f, 347.4f, 99f);
            // Ends at (339.4, 0), the lowest y in the outline. The next segment's first control
            // point equals this point, so its starting direction comes from the second control
            // point (466.4, 124).
            fireIconPath.CubicTo(355.4f, 55f, 339.4f, 0f, 339.4f, 0f);
            fireIconPath.CubicTo(339.4f, 0f, 466.4f, 124f, 444.4f, 244f);
            fireIconPath.CubicTo(422.4f, 364f, 395.4f, 413f, 436.4f, 453f);
            fireIconPath.CubicTo(477.4f, 493f, 521.4f, 479f, 535.4f, 432f);
            fireIconPath.CubicTo(549.4f, 385f, 545.4f, 355f, 545.4f, 355f);
            // Its first control point again repeats the current point (545.4, 355), so the curve
            // leaves along the direction toward (670.4, 441) on its way to (734.4, 685), the
            // rightmost end point.
            fireIconPath.CubicTo(545.4f, 355f, 670.4f, 441f, 734.4f, 685f);
            // The control point (798.4, 929) is the largest x in the path, even though no end
            // point lies beyond x 734.4.
            fireIconPath.CubicTo(798.4f, 929f, 566.4f, 1084f, 566.4f, 1084f);
            // Starts with a control point equal to the current point (566.4, 1084), the same
            // pattern that gives several segments here a tangent set only by their second control
            // point.
            fireIconPath.CubicTo(566.4f, 1084f, 468.4f, 1146f, 476.4f, 1133f);
            fireIconPath.CubicTo(484.4f, 1120f, 571.4f, 1069f, 593.4f, 944f);
            fireIconPath.CubicTo(615.4f, 819f, 528.4f, 755f, 528.4f, 755f);
            fireIconPath.CubicTo(528.4f, 755f, 505.17f, 734.53f, 476.4f, 713f);
            fireIconPath.CubicTo(461.28f, 701.69f, 454.6f, 696.19f, 427.4f, 680f);
            fireIconPath.CubicTo(348.4f, 633f, 331.4f, 587f, 331.4f, 587f);
            fireIconPath.CubicTo(331.4f, 587f, 302.4f, 544f, 312.4f, 500f);
            // The first control point (317.91, 475.72) lies above the start (312.4, 500), while
            // the second swings out to (257, 618.82). The curve therefore rises briefly before
            // bending down and left to (280.4, 673).
            fireIconPath.CubicTo(317.91f, 475.72f, 257f, 618.82f, 280.4f, 673f);
            fireIconPath.CubicTo(299.4f, 717f, 352.4f, 746f, 353.4f, 794f);
            fireIconPath.CubicTo(354.4f, 842f, 331.4f, 856f, 312.4f, 870f);
            fireIconPath.CubicTo(293.4f, 884f, 224.4f, 903f, 223.4f, 765f);
            fireIconPath.CubicTo(223.37f, 761.36f, 192.51f, 796.39f, 170.4f, 829f);
            fireIconPath.CubicTo(155.93f, 850.33f, 149.91f, 865.44f, 142.4f, 886f);
            fireIconPath.CubicTo(118.18f, 952.27f, 137.4f, 996f, 158.4f, 1040f);
            fireIconPath.CubicTo(203.31f, 1134.1f, 241.4f, 1142f, 228.4f, 1141f);
            fireIconPath.CubicTo(215.4f, 1140f, 97.4f, 1070f, 54.4f, 996f);
            // The control point at x -14.2 is the only negative x in the path, yet the curve does
            // not cross x 0. From (54.4, 996) with controls (11.4, 922) and (-14.2, 854.39) toward
            // (8.4, 703), the x value at t = 0.745 is about 0.003 and rises on both sides. This is
            // one case where Bounds and TightBounds differ.
            fireIconPath.CubicTo(11.4f, 922f, -14.2f, 854.39f, 8.4f, 703f);
            fireIconPath.CubicTo(18.4f, 636f, 23.84f, 627.08f, 29.4f, 612f);
            fireIconPath.CubicTo(36.4f, 593f, 40.24f, 574.07f, 85.4f, 486f);
            fireIconPath.CubicTo(120.41f, 417.71f, 165.48f, 376.05f, 210.4f, 322f);
            // The final segment lands exactly on the starting point (331.4, 158), which makes the
            // outline continuous before Close.
            fireIconPath.CubicTo(269.4f, 251f, 272.4f, 271f, 331.4f, 158f);
            fireIconPath.Close();

            return fireIconPath;
        }

        /// <summary>
        /// Builds the Paparazzi icon from four contours drawn with CubicTo2, within about x -0.016
        /// to 356.793 and y -0.294 to 285.052. Under winding fill, a contour inside another cuts a
        /// hole only if it runs the opposite way. Traced with y growing downward, the outer outline
        /// runs clockwise as seen on screen. The round ring and the small top shape run
        /// counterclockwise, so they become holes. The innermost shape runs clockwise again, so it
        /// is filled inside the ring's hole. Reversing the point order of any inner contour would
        /// turn a hole into fill or the other way round.
        /// </summary>
        private static SKPath PaparazziIconPath()
        {
            SKPath frameIconPath = new SKPath();

            // The outer outline starts at the bottom right and goes left along the bottom, up the
            // left side, over a raised section at the top, down the right side and back to the
            // corner.
            frameIconPath.MoveTo(333.57f, 285.05f);
            frameIconPath.CubicTo2(22.814f, 285.052f, 229.98f, 285.05f, 126.397f, 285.051f);
            frameIconPath.CubicTo2(21.943f, 284.32f, 22.518f, 284.801f, 22.274f, 284.435f);
            frameIconPath.CubicTo2(18.209f, 283.131f, 20.701f, 283.887f, 19.381f, 283.667f);
            frameIconPath.CubicTo2(6.08f, 273.943f, 13.497f, 280.949f, 9.168f, 278.35f);
            frameIconPath.CubicTo2(1.284f, 265.114f, 4.116f, 271.15f, 2.321f, 268.358f);
            frameIconPath.CubicTo2(-0.016f, 261.859f, 0.931f, 264.002f, 0.417f, 262.939f);
            // All four points share x -0.016, so this cubic is a straight vertical edge from y
            // 261.859 up to 70.03. The path writes its straight runs this way, as cubics with
            // collinear control points.
            frameIconPath.CubicTo2(-0.016f, 70.03f, -0.016f, 197.921f, -0.016f, 133.974f);
            frameIconPath.CubicTo2(1.861f, 65.772f, 0.624f, 68.605f, 1.472f, 67.249f);
            frameIconPath.CubicTo2(8.229f, 55.842f, 2.932f, 61.754f, 5.457f, 58.598f);
            frameIconPath.CubicTo2(19.229f, 48.786f, 11.318f, 52.757f, 14.914f, 50.062f);
            frameIconPath.CubicTo2(26.238f, 47.351f, 21.524f, 48.123f, 23.9f, 47.351f);
            frameIconPath.CubicTo2(127.862f, 47.293f, 60.111f, 47.259f, 93.981f, 47.294f);
            frameIconPath.CubicTo2(129.507f, 47.262f, 128.409f, 47.293f, 128.978f, 47.382f);
            frameIconPath.CubicTo2(130.9f, 46.573f, 130.012f, 47.153f, 130.615f, 46.938f);
            // From about x 130 the outline climbs from the y 47 level toward y 0 and comes back
            // down near x 317, forming the raised top section that later holds the small cut-out
            // shape.
            frameIconPath.CubicTo2(136.912f, 38.882f, 132.942f, 44.029f, 134.860f, 41.403f);
            frameIconPath.CubicTo2(148.351f, 25.042f, 140.692f, 34.238f, 144.504f, 29.629f);
            frameIconPath.CubicTo2(156.199f, 15.956f, 150.92f, 21.984f, 153.596f, 18.993f);
            frameIconPath.CubicTo2(158.959f, 12.577f, 157.153f, 14.858f, 158.086f, 13.749f);
            frameIconPath.CubicTo2(173.541f, 1.376f, 162.743f, 7.43f, 167.426f, 3.478f);
            frameIconPath.CubicTo2(178.192f, -0.294f, 175.103f, 0.846f, 176.642f, 0.272f);
            // A nearly flat run at y -0.288, the top edge of the whole icon. The control points at
            // y -0.291 and -0.288 keep it within a few thousandths of a straight line.
            frameIconPath.CubicTo2(266.933f, -0.288f, 207.773f, -0.291f, 237.352f, -0.288f);
            frameIconPath.CubicTo2(267.632f, 0.198f, 267.157f, -0.122f, 267.372f, 0.14f);
            frameIconPath.CubicTo2(281.658f, 7.567f, 272.984f, 1.393f, 277.872f, 3.478f);
            frameIconPath.CubicTo2(289.951f, 16.999f, 284.496f, 10.637f, 287.195f, 13.851f);
            frameIconPath.CubicTo2(297.931f, 26.202f, 292.608f, 20.057f, 295.268f, 23.128f);
            frameIconPath.CubicTo2(301.321f, 30.233f, 299.07f, 27.53f, 300.212f, 28.871f);
            frameIconPath.CubicTo2(308.477f, 39.112f, 303.703f, 33.178f, 306.08f, 36.146f);
            frameIconPath.CubicTo2(313.617f, 45.41f, 310.179f, 41.22f, 311.891f, 43.333f);
            frameIconPath.CubicTo2(317.31f, 47.348f, 314.57f, 46.557f, 315.57f, 47.341f);
            frameIconPath.CubicTo2(334.269f, 48.006f, 322.973f, 47.385f, 328.643f, 47.457f);
            frameIconPath.CubicTo2(341.308f, 50.627f, 336.689f, 48.25f, 339.151f, 49.396f);
            frameIconPath.CubicTo2(350.687f, 58.695f, 344.924f, 52.681f, 348.09f, 55.398f);
            frameIconPath.CubicTo2(355.669f, 68.987f, 353.098f, 61.761f, 354.707f, 65.222f);
            frameIconPath.CubicTo2(356.793f, 73.364f, 356.042f, 70.454f, 356.414f, 71.899f);
            // A straight right edge at x 356.793 from y 73.364 down to 259.303, again a cubic with
            // collinear controls.
            frameIconPath.CubicTo2(356.793f, 259.303f, 356.793f, 135.34f, 356.793f, 197.32f);
            frameIconPath.CubicTo2(356.29f, 260.367f, 356.618f, 259.645f, 356.387f, 259.987f);
            frameIconPath.CubicTo2(354.422f, 267.043f, 355.668f, 262.601f, 355.363f, 264.96f);
            frameIconPath.CubicTo2(345.341f, 278.962f, 352.323f, 271.667f, 349.672f, 275.909f);
            frameIconPath.CubicTo2(336.518f, 283.761f, 342.565f, 280.917f, 339.753f, 282.68f);
            frameIconPath.CubicTo2(333.574f, 285.052f, 335.482f, 284.068f, 334.543f, 284.595f);
            // Close joins the final end point (333.574, 285.052) to the start (333.57, 285.05), an
            // edge of under 0.01 units. It also ends the contour, so the following MoveTo begins a
            // separate one.
            frameIconPath.Close();

            // Outer edge of the round centre, about x 86.6 to 263.4 and y 83.3 to 260.9. It goes
            // from its rightmost point over the top, down the left and back along the bottom,
            // which is counterclockwise on screen and opposite to the outer outline, so its area
            // is cut out of the fill.
            frameIconPath.MoveTo(263.446f, 171.84f);
            frameIconPath.CubicTo2(247.313f, 121.168f, 263.337f, 153.405f, 257.921f, 136.487f);
            frameIconPath.CubicTo2(217.862f, 94.524f, 239.56f, 109.985f, 229.604f, 101.182f);

            frameIconPath.CubicTo2(174.98f, 83.293f, 204.63f, 87.014f, 190.19f, 83.251f);
            frameIconPath.CubicTo2(117.001f, 104.751f, 153.11f, 83.337f, 133.393f, 90.221f);

            frameIconPath.CubicTo2(86.574f, 182.405f, 93.806f, 125.336f, 83.129f, 151.329f);
            frameIconPath.CubicTo2(117.077f, 239.511f, 89.108f, 205.356f, 99.534f, 224.43f);

            frameIconPath.CubicTo2(172.012f, 260.924f, 132.858f, 253.085f, 151.332f, 260.41f);
            frameIconPath.CubicTo2(239.375f, 232.781f, 198.464f, 261.583f, 221.213f, 252.06f);
            frameIconPath.CubicTo2(263.446f, 171.84f, 255.328f, 215.846f, 263.307f, 195.441f);


            // The last segment ends exactly at the start (263.446, 171.84), so Close adds no
            // joining edge here.
            frameIconPath.Close();

            // Small rounded shape inside the raised top section, about x 194 to 254 and y 6.7 to
            // 48.6. It runs along the top, left, bottom and then right side, counterclockwise like
            // the ring, so it is also cut out of the outer fill.
            frameIconPath.MoveTo(224.117f, 6.77f);
            frameIconPath.CubicTo2(211.053f, 6.804f, 219.765f, 6.772f, 215.407f, 6.718f);
            frameIconPath.CubicTo2(206.42f, 7.406f, 209.496f, 6.833f, 207.921f, 7.025f);
            frameIconPath.CubicTo2(197.436f, 14.78f, 202.31f, 8.467f, 199.425f, 11.22f);
            frameIconPath.CubicTo2(194.056f, 24.583f, 195.74f, 17.804f, 194.79f, 21.11f);
            frameIconPath.CubicTo2(194.582f, 33.289f, 193.4f, 27.707f, 194.055f, 30.54f);
            frameIconPath.CubicTo2(198.441f, 41.714f, 195.142f, 36.243f, 196.831f, 39.07f);
            frameIconPath.CubicTo2(209.66f, 48.381f, 200.952f, 45.828f, 204.903f, 48.25f);

            frameIconPath.CubicTo2(238.374f, 48.396f, 219.221f, 48.636f, 228.8f, 48.562f);
            frameIconPath.CubicTo2(247.046f, 44.811f, 241.595f, 48.35f, 244.629f, 47.113f);
            frameIconPath.CubicTo2(253.305f, 34.015f, 250.163f, 41.834f, 252.29f, 38.281f);
            frameIconPath.CubicTo2(253.928f, 23.931f, 254.11f, 30.67f, 254.756f, 27.472f);
            frameIconPath.CubicTo2(250.314f, 14.121f, 253.118f, 20.462f, 252.422f, 17.083f);
            frameIconPath.CubicTo2(237.738f, 6.77f, 247.22f, 9.776f, 243.373f, 6.77f);

            // Returns to (224.117, 6.77) with both controls on y 6.77, a straight closing run
            // along this shape's top.
            frameIconPath.CubicTo2(224.117f, 6.77f, 233.2f, 6.77f, 228.658f, 6.77f);
            frameIconPath.Close();


            // Innermost shape, about x 117 to 232 and y 115.8 to 230.6, lying within the ring's
            // hole. It runs right, bottom, left, then top, clockwise like the outer outline.
            // Winding counts +1 from the outline, -1 from the ring and +1 from this shape, so it
            // shows as a solid disc inside the cut-out ring.
            frameIconPath.MoveTo(231.827f, 173.23f);
            frameIconPath.CubicTo2(217.721f, 211.005f, 232.191f, 187.743f, 227.14f, 200.297f);
            frameIconPath.CubicTo2(173.253f, 230.584f, 206f, 224.343f, 190.914f, 230.842f);
            frameIconPath.CubicTo2(137.673f, 217.222f, 159.954f, 230.378f, 147.889f, 225.918f);
            frameIconPath.CubicTo2(116.962f, 171.541f, 123.63f, 205.271f, 116.642f, 189.849f);

            frameIconPath.CubicTo2(131.217f, 135.082f, 117.197f, 157.821f, 122.034f, 145.423f);
            frameIconPath.CubicTo2(179.972f, 115.82f, 144.179f, 120.525f, 160.694f, 114.241f);
            frameIconPath.CubicTo2(217.249f, 134.377f, 194.722f, 117.029f, 207.378f, 123.334f);

            // Ends at (231.827, 173.225), 0.005 below the start, so Close adds a very short
            // joining edge.
            frameIconPath.CubicTo2(231.827f, 173.225f, 227.042f, 145.351f, 232.187f, 158.331f);
            frameIconPath.Close();

            frameIconPath.Close();

            return frameIconPath;
        }

        /// <summary>
        /// Builds the Police icon from seven contours drawn with CubicTo2, within about x 0 to
        /// 383.6 and y 0 to 277. The first is the large body outline, running clockwise on screen.
        /// The next four lie inside it and run counterclockwise, so under winding fill they come
        /// out as holes. The last two sit wholly above the body, between y 0 and about 30.1, and
        /// are filled as separate shapes.
        /// </summary>
        private static SKPath PoliceIconPath()
        {
            SKPath policeFramePath = new SKPath();
            // The body starts at an inner bottom corner, (97.443, 244.861). It drops down and
            // around the left foot, climbs the left side, crosses the top at y about 40.7 and
            // descends the right side to the right foot. It then returns along y about 244.86 to
            // the start.
            policeFramePath.MoveTo(97.443f, 244.861f);
            policeFramePath.CubicTo2(97.443f, 259.742f, 97.441f, 249.862f, 97.443f, 254.802f);
            policeFramePath.CubicTo2(97.408f, 268.73f, 97.441f, 262.739f, 97.533f, 265.739f);
            policeFramePath.CubicTo2(89.006f, 276.931f, 97.208f, 273.83f, 94.071f, 276.929f);
            policeFramePath.CubicTo2(31.388f, 276.919f, 69.795f, 276.956f, 50.601f, 276.956f);
            policeFramePath.CubicTo2(22.993f, 268.44f, 26.203f, 276.913f, 23.028f, 273.676f);
            policeFramePath.CubicTo2(22.984f, 247.081f, 22.926f, 261.32f, 22.939f, 254.2f);
            policeFramePath.CubicTo2(20.995f, 244.065f, 22.987f, 245.559f, 22.843f, 244.62f);
            policeFramePath.CubicTo2(14.943f, 234.707f, 16.86f, 242.82f, 14.943f, 239.597f);
            // A straight left side: x stays between 14.925 and 14.947 while y goes from 234.707 up
            // to 171.194.
            policeFramePath.CubicTo2(14.947f, 171.194f, 14.925f, 213.536f, 14.94f, 192.365f);
            policeFramePath.CubicTo2(15.014f, 149.833f, 14.953f, 164.071f, 14.878f, 156.948f);
            policeFramePath.CubicTo2(16.151f, 144.37f, 15.05f, 148f, 15.757f, 146.187f);
            policeFramePath.CubicTo2(17.432f, 143.818f, 16.573f, 144.189f, 17.004f, 144.002f);
            policeFramePath.CubicTo2(15.43f, 142.8f, 16.761f, 143.492f, 16.024f, 143.252f);
            policeFramePath.CubicTo2(8.854f, 137.533f, 13.21f, 141.078f, 11.032f, 139.313f);
            // Its first control point lies at x -0.517, slightly outside the end points, so Bounds
            // on this path reaches a little below x 0.
            policeFramePath.CubicTo2(0.936f, 119.864f, -0.517f, 129.903f, 0.929f, 132.733f);
            policeFramePath.CubicTo2(7.553f, 113.352f, 0.927f, 115.965f, 3.604f, 113.381f);
            policeFramePath.CubicTo2(41.004f, 113.34f, 18.696f, 113.276f, 29.847f, 113.309f);
            policeFramePath.CubicTo2(44.473f, 113.797f, 42.104f, 113.345f, 43.189f, 113.62f);
            policeFramePath.CubicTo2(56.661f, 92.369f, 48.532f, 106.663f, 52.603f, 99.525f);
            policeFramePath.CubicTo2(72.064f, 65.274f, 61.788f, 83.339f, 66.835f, 74.249f);
            policeFramePath.CubicTo2(114.282f, 40.703f, 81.456f, 49.118f, 95.531f, 40.729f);
            // Top edge from (114.282, 40.703) to (268.296, 40.664), with both controls near y
            // 40.6, so it is in effect a straight line.
            policeFramePath.CubicTo2(268.296f, 40.664f, 165.612f, 40.616f, 216.964f, 40.66f);
            policeFramePath.CubicTo2(311.146f, 65.598f, 287.413f, 40.66f, 301.643f, 49.114f);
            policeFramePath.CubicTo2(337.416f, 111.387f, 319.935f, 80.854f, 328.656f, 96.123f);
            policeFramePath.CubicTo2(338.603f, 113.323f, 337.884f, 112.186f, 338.377f, 112.968f);
            policeFramePath.CubicTo2(355.22f, 113.323f, 344.401f, 113.321f, 349.808f, 113.323f);
            policeFramePath.CubicTo2(375.18f, 113.326f, 361.872f, 113.324f, 368.523f, 113.287f);
            policeFramePath.CubicTo2(382.229f, 120.264f, 379.661f, 113.36f, 382.256f, 115.834f);
            // The control point (383.588, 129.961) is the largest x in the icon, while the segment
            // ends back inside at x 374.175.
            policeFramePath.CubicTo2(374.175f, 137.61f, 382.138f, 132.668f, 383.588f, 129.961f);
            policeFramePath.CubicTo2(367.011f, 143.404f, 371.561f, 139.72f, 368.942f, 141.843f);
            policeFramePath.CubicTo2(368.154f, 151.918f, 367.461f, 146.653f, 368.144f, 149.287f);
            policeFramePath.CubicTo2(368.172f, 233.987f, 368.216f, 179.275f, 368.177f, 206.634f);
            policeFramePath.CubicTo2(360.159f, 244.744f, 368.165f, 240.304f, 366.387f, 242.74f);
            policeFramePath.CubicTo2(360.162f, 256.08f, 360.162f, 248.461f, 360.162f, 252.274f);
            policeFramePath.CubicTo2(360.152f, 268.725f, 360.162f, 260.298f, 360.232f, 264.512f);
            policeFramePath.CubicTo2(352.024f, 276.909f, 360.056f, 273.581f, 356.859f, 276.91f);

            policeFramePath.CubicTo2(293.841f, 276.92f, 332.633f, 276.976f, 313.235f, 276.965f);
            policeFramePath.CubicTo2(285.686f, 268.729f, 289.019f, 276.9f, 285.778f, 273.673f);
            policeFramePath.CubicTo2(285.656f, 244.854f, 285.556f, 260.856f, 285.658f, 253.002f);

            // Ends exactly at the start, closing the body with a run along y about 244.86 from x
            // 285.656 back to 97.443.
            policeFramePath.CubicTo2(97.443f, 244.861f, 223.181f, 244.858f, 160.578f, 244.859f);
            policeFramePath.Close();

            // Upper inner opening, about x 59 to 325 and y 56.5 to 122.9. It runs leftward along
            // its top and rightward along its bottom, the reverse of the body, so it is cut out.
            policeFramePath.MoveTo(324.962f, 122.057f);
            policeFramePath.CubicTo2(323.134f, 118.705f, 324.107f, 120.498f, 323.637f, 119.59f);
            policeFramePath.CubicTo2(299.693f, 77.78f, 315.301f, 105.069f, 307.284f, 91.536f);
            policeFramePath.CubicTo2(262.935f, 56.658f, 291.65f, 63.19f, 279.54f, 56.521f);
            policeFramePath.CubicTo2(168.51f, 56.775f, 231.455f, 56.935f, 199.99f, 56.769f);
            policeFramePath.CubicTo2(117.079f, 56.832f, 151.367f, 56.788f, 134.219f, 56.734f);
            policeFramePath.CubicTo2(85.146f, 74.853f, 103.134f, 56.908f, 92.227f, 62.85f);
            policeFramePath.CubicTo2(59.657f, 119.785f, 76.401f, 89.684f, 68.113f, 104.78f);
            policeFramePath.CubicTo2(59.312f, 122.19f, 59.266f, 120.478f, 58.961f, 121.785f);
            policeFramePath.CubicTo2(61.78f, 122.69f, 59.758f, 122.702f, 61f, 122.87f);
            policeFramePath.CubicTo2(139.235f, 114.022f, 87.264f, 116.718f, 113.192f, 114.422f);
            policeFramePath.CubicTo2(240.96f, 113.931f, 173.136f, 113.501f, 207.061f, 113.48f);
            policeFramePath.CubicTo2(321.238f, 122.653f, 267.953f, 114.28f, 294.822f, 116.531f);
            policeFramePath.CubicTo2(324.96f, 122.057f, 322.267f, 122.868f, 323.484f, 122.309f);
            policeFramePath.Close();

            // Lower centre shape, about x 140.3 to 242.9 and y 174.9 to 205, also counterclockwise
            // and so a hole. Its last segment ends at (191.859, 174.874), 0.004 from the start,
            // and Close bridges that gap.
            policeFramePath.MoveTo(191.857f, 174.87f);
            policeFramePath.CubicTo2(146.647f, 174.876f, 176.794f, 174.871f, 161.723f, 174.859f);
            policeFramePath.CubicTo2(140.926f, 178.645f, 143.257f, 174.879f, 141.226f, 176.09f);
            policeFramePath.CubicTo2(143.803f, 187.725f, 140.327f, 183.854f, 140.481f, 186.42f);
            policeFramePath.CubicTo2(182.194f, 202.58f, 156.564f, 192.77f, 169.32f, 197.827f);
            policeFramePath.CubicTo2(201.738f, 202.363f, 188.613f, 204.949f, 195.339f, 204.752f);
            policeFramePath.CubicTo2(238.555f, 188.12f, 214.07f, 197.763f, 226.291f, 192.87f);
            policeFramePath.CubicTo2(242.233f, 178.69f, 242.449f, 186.617f, 242.925f, 184.264f);
            policeFramePath.CubicTo2(235.689f, 174.877f, 241.877f, 175.908f, 239.824f, 174.883f);
            policeFramePath.CubicTo2(191.859f, 174.874f, 221.068f, 174.878f, 206.473f, 174.874f);
            policeFramePath.Close();

            // Left round shape, about x 28.6 to 99.6 and y 173.6 to 204.5. It runs rightward along
            // its bottom and leftward along its top, so it is cut out like the two shapes before
            // it.
            policeFramePath.MoveTo(63.658f, 203.84f);
            policeFramePath.CubicTo2(63.658f, 204.49f, 63.656f, 204.061f, 63.658f, 204.274f);
            policeFramePath.CubicTo2(93.733f, 204.482f, 73.682f, 204.492f, 83.712f, 204.505f);
            policeFramePath.CubicTo2(97.97f, 198.153f, 97.782f, 204.465f, 99.562f, 201.843f);
            policeFramePath.CubicTo2(94.297f, 190.57f, 96.86f, 195.565f, 95.492f, 193.112f);
            policeFramePath.CubicTo2(78.57f, 177.702f, 91.114f, 183.753f, 85.78f, 179.667f);
            policeFramePath.CubicTo2(32.831f, 174.251f, 63.532f, 173.576f, 48.204f, 173.624f);
            policeFramePath.CubicTo2(28.943f, 178.833f, 30.158f, 174.36f, 28.967f, 176.169f);
            policeFramePath.CubicTo2(28.653f, 198.216f, 28.872f, 185.288f, 28.718f, 191.76f);
            policeFramePath.CubicTo2(34.146f, 203.831f, 28.6f, 202.413f, 29.97f, 203.826f);
            policeFramePath.CubicTo2(63.658f, 203.841f, 43.992f, 203.85f, 53.824f, 203.84f);
            policeFramePath.Close();

            // Right counterpart, about x 283.4 to 354.5 and y 173.6 to 204.5. It also runs
            // counterclockwise, so the two side shapes show the same way.
            policeFramePath.MoveTo(319.327f, 204.479f);
            policeFramePath.CubicTo2(319.328f, 203.831f, 319.331f, 204.262f, 319.327f, 204.047f);
            policeFramePath.CubicTo2(349.118f, 203.825f, 329.256f, 203.827f, 339.185f, 203.852f);
            policeFramePath.CubicTo2(354.466f, 198.353f, 353.116f, 203.805f, 354.518f, 202.368f);
            policeFramePath.CubicTo2(354.156f, 178.96f, 354.398f, 191.89f, 354.29f, 185.422f);
            policeFramePath.CubicTo2(349.581f, 174.155f, 354.089f, 175.728f, 352.82f, 174.29f);
            policeFramePath.CubicTo2(310.373f, 176.167f, 336.446f, 173.653f, 323.378f, 173.908f);
            policeFramePath.CubicTo2(286.848f, 194.453f, 299.193f, 178.121f, 290.892f, 183.459f);
            policeFramePath.CubicTo2(285.515f, 197.229f, 286.502f, 195.405f, 285.94f, 196.301f);
            policeFramePath.CubicTo2(290.104f, 204.47f, 283.389f, 201.924f, 285.007f, 204.47f);
            policeFramePath.CubicTo2(319.33f, 204.475f, 299.84f, 204.476f, 309.592f, 204.48f);
            policeFramePath.Close();
            // Left top piece, about x 102 to 172.8 and y 0 to 30.1. It lies entirely above the
            // body's top edge at y about 40.7 and overlaps nothing, so it fills as its own shape
            // whatever its direction.
            policeFramePath.MoveTo(101.987f, 30.127f);
            policeFramePath.CubicTo2(129.664f, 0.37f, 102.072f, 14.421f, 114.387f, 0.962f);
            policeFramePath.CubicTo2(169.265f, 0.191f, 142.852f, -0.138f, 156.065f, 0.219f);
            policeFramePath.CubicTo2(172.748f, 3.673f, 171.605f, 0.185f, 172.739f, 1.446f);
            policeFramePath.CubicTo2(172.785f, 26.987f, 172.801f, 11.437f, 172.825f, 19.224f);
            policeFramePath.CubicTo2(169.574f, 30.129f, 172.771f, 28.961f, 171.604f, 30.081f);
            policeFramePath.CubicTo2(165.918f, 30.135f, 168.354f, 30.159f, 167.137f, 30.143f);
            policeFramePath.CubicTo2(105.23f, 30.142f, 145.688f, 30.143f, 125.46f, 30.143f);
            policeFramePath.CubicTo2(101.985f, 30.133f, 104.221f, 30.131f, 103.205f, 30.127f);
            policeFramePath.Close();

            // Right top piece, about x 216.2 to 284.2 and y 0.04 to 30.1, also apart from the
            // body. Its last segment ends at (283.516, 30.126), 0.003 from the start.
            policeFramePath.MoveTo(283.516f, 30.129f);
            policeFramePath.CubicTo2(280.57f, 30.13f, 282.41f, 30.128f, 281.492f, 30.129f);
            policeFramePath.CubicTo2(220.711f, 30.129f, 260.62f, 30.135f, 240.663f, 30.126f);
            policeFramePath.CubicTo2(216.231f, 25.683f, 217.081f, 30.128f, 216.248f, 29.344f);
            policeFramePath.CubicTo2(216.234f, 4.596f, 216.196f, 18.654f, 216.206f, 11.633f);
            policeFramePath.CubicTo2(220.515f, 0.192f, 216.24f, 1.158f, 217.162f, 0.192f);
            policeFramePath.CubicTo2(254.237f, 0.221f, 231.761f, 0.174f, 243.004f, 0.041f);
            policeFramePath.CubicTo2(283.516f, 30.126f, 270.403f, 0.504f, 284.232f, 14.533f);
            policeFramePath.Close();
            return policeFramePath;
        }

        /// <summary>
        /// Builds the TV icon from eight contours drawn with CubicTo2, within about x 0 to 297 and
        /// y 0 to 327. The outer body with two feet runs clockwise on screen. The screen opening
        /// and three round shapes on the right run counterclockwise and are cut out. Two slanted
        /// strips above the body stand apart and fill. A short bar inside the lowest round hole
        /// runs clockwise again, so it is filled within that hole.
        /// </summary>
        private static SKPath TVIconPath()
        {
            SKPath TVFramePath = new SKPath();
            // The body starts low on the left edge and goes up the left side, across the top at y
            // about 86.5 and down the right side at x about 296.56. It then follows the bottom
            // with two feet reaching down to y about 326 and closes back at (0.013, 239.707).
            TVFramePath.MoveTo(0.012f, 239.707f);
            // A straight left edge at x about 0.012 from y 239.707 up to 130.955.
            TVFramePath.CubicTo2(0.012f, 130.955f, 0.009f, 203.461f, 0.014f, 167.208f);
            TVFramePath.CubicTo2(0.303f, 129.841f, 0.115f, 130.588f, 0.252f, 130.222f);
            TVFramePath.CubicTo2(5.948f, 112.811f, 1.108f, 123.814f, 2.903f, 118.066f);
            TVFramePath.CubicTo2(50.929f, 86.573f, 15.961f, 95.566f, 31.007f, 86.595f);
            TVFramePath.CubicTo2(245.314f, 86.522f, 115.72f, 86.449f, 180.518f, 86.525f);
            TVFramePath.CubicTo2(266.964f, 91.08f, 252.863f, 86.517f, 260.142f, 87.825f);
            TVFramePath.CubicTo2(295.315f, 126.051f, 281.937f, 98.22f, 291.433f, 109.879f);
            TVFramePath.CubicTo2(296.563f, 131.259f, 295.731f, 127.791f, 296.139f, 129.522f);
            TVFramePath.CubicTo2(296.558f, 239.715f, 296.558f, 167.413f, 296.558f, 203.564f);
            TVFramePath.CubicTo2(296.034f, 241.038f, 296.377f, 240.163f, 296.093f, 240.584f);
            TVFramePath.CubicTo2(285.249f, 265.739f, 294.773f, 250.3f, 291.163f, 258.56f);
            TVFramePath.CubicTo2(253.172f, 283.769f, 276.912f, 275.871f, 266.229f, 282.098f);
            TVFramePath.CubicTo2(239.105f, 284.377f, 248.534f, 284.361f, 243.798f, 284.196f);
            TVFramePath.CubicTo2(237.297f, 284.473f, 238.541f, 284.396f, 237.982f, 284.437f);
            TVFramePath.CubicTo2(237.492f, 285.349f, 237.389f, 284.9f, 237.396f, 285.139f);
            // Right foot: the outline leaves the bottom edge near (237.5, 285.3), drops to
            // (250.694, 316.719), rounds off near (244.271, 326.052) and climbs back to the bottom
            // edge at (199.052, 285.447).
            TVFramePath.CubicTo2(250.694f, 316.719f, 241.885f, 295.81f, 246.303f, 306.257f);
            TVFramePath.CubicTo2(244.271f, 326.052f, 252.613f, 321.296f, 249.24f, 326.193f);
            TVFramePath.CubicTo2(238.975f, 323.209f, 242.018f, 325.985f, 240.49f, 324.644f);
            TVFramePath.CubicTo2(199.052f, 285.447f, 225.668f, 310.634f, 212.345f, 298.049f);
            TVFramePath.CubicTo2(196.329f, 284.342f, 198.254f, 284.693f, 197.451f, 284.342f);
            TVFramePath.CubicTo2(99.939f, 284.339f, 164.201f, 284.368f, 132.071f, 284.369f);
            TVFramePath.CubicTo2(97.342f, 285.369f, 98.884f, 284.339f, 98.11f, 284.63f);
            // Left foot, mirroring the right: from (97.342, 285.369) down to a tip near (47.875,
            // 324.763) and back up to (59.122, 284.453).
            TVFramePath.CubicTo2(77.268f, 304.35f, 90.672f, 291.718f, 83.969f, 298.029f);
            TVFramePath.CubicTo2(56.32f, 324.106f, 70.294f, 310.94f, 63.34f, 317.561f);
            TVFramePath.CubicTo2(47.875f, 324.763f, 53.729f, 326.542f, 50.609f, 326.698f);
            TVFramePath.CubicTo2(45.721f, 316.537f, 45.189f, 322.871f, 44.373f, 319.772f);
            TVFramePath.CubicTo2(56.836f, 290.028f, 49.418f, 307.695f, 53.14f, 298.874f);
            TVFramePath.CubicTo2(59.122f, 284.453f, 57.577f, 288.254f, 58.296f, 286.464f);
            TVFramePath.CubicTo2(57.291f, 284.362f, 58.333f, 284.412f, 57.81f, 284.369f);
            TVFramePath.CubicTo2(49.805f, 284.348f, 54.785f, 284.354f, 52.293f, 284.369f);
            TVFramePath.CubicTo2(25.532f, 277.904f, 41.162f, 284.263f, 33.032f, 282.2f);
            TVFramePath.CubicTo2(1.562f, 247.127f, 13.359f, 270.922f, 5.312f, 260.674f);
            // Ends at (0.013, 239.707), 0.001 from the start, so Close adds almost no length.
            TVFramePath.CubicTo2(0.013f, 239.707f, 0.914f, 244.707f, 0.535f, 242.186f);
            TVFramePath.Close();

            // Screen opening, about x 31.2 to 211.2 and y 112.5 to 258.5. It runs rightward along
            // its bottom and leftward along its top, opposite to the body, so it is cut out.
            TVFramePath.MoveTo(121.291f, 258.33f);
            TVFramePath.LineTo(121.291f, 258.33f);
            TVFramePath.CubicTo2(170.222f, 258.322f, 137.597f, 258.32f, 153.909f, 258.327f);
            TVFramePath.CubicTo2(184.688f, 255.483f, 175.219f, 258.319f, 180.072f, 257.373f);
            TVFramePath.CubicTo2(211.109f, 216.487f, 201.035f, 248.803f, 211.043f, 234.083f);
            TVFramePath.CubicTo2(211.117f, 154.338f, 211.176f, 195.77f, 211.145f, 175.052f);
            TVFramePath.CubicTo2(208.526f, 139.671f, 211.123f, 149.309f, 210.299f, 144.385f);
            TVFramePath.CubicTo2(169.707f, 112.58f, 202.414f, 123.372f, 187.148f, 112.63f);
            TVFramePath.CubicTo2(73.471f, 112.562f, 137.632f, 112.5f, 105.553f, 112.548f);
            TVFramePath.CubicTo2(55.556f, 116.51f, 67.223f, 112.563f, 61.174f, 113.695f);
            TVFramePath.CubicTo2(31.766f, 152.529f, 40.725f, 123.927f, 32.19f, 135.94f);
            TVFramePath.CubicTo2(31.657f, 218.938f, 31.217f, 174.645f, 31.551f, 196.802f);
            TVFramePath.CubicTo2(36.587f, 236.579f, 31.691f, 225.204f, 33.469f, 231.151f);
            TVFramePath.CubicTo2(73.25f, 258.293f, 44.705f, 250.678f, 56.961f, 258.086f);
            TVFramePath.CubicTo2(121.291f, 258.33f, 89.25f, 258.484f, 105.27f, 258.325f);
            TVFramePath.Close();

            // Lowest round hole, four segments around a centre near (253.6, 229.2) with a radius
            // of about 16. It runs counterclockwise and so is removed from the body's fill.
            TVFramePath.MoveTo(253.832f, 213.248f);
            TVFramePath.CubicTo2(237.564f, 229.084f, 244.893f, 213.154f, 237.641f, 220.224f);
            TVFramePath.CubicTo2(253.375f, 245.269f, 237.471f, 237.845f, 244.664f, 245.196f);
            TVFramePath.CubicTo2(269.629f, 229.394f, 262.266f, 245.337f, 269.539f, 238.241f);
            TVFramePath.CubicTo2(253.833f, 213.247f, 269.719f, 220.573f, 262.652f, 213.344f);
            TVFramePath.Close();

            // Middle round hole, centred near (253.6, 182.8) with a radius of about 9.3, also
            // counterclockwise.
            TVFramePath.MoveTo(262.861f, 183.013f);
            TVFramePath.CubicTo2(253.873f, 173.546f, 262.949f, 177.819f, 259.016f, 173.665f);
            TVFramePath.CubicTo2(244.332f, 182.613f, 248.621f, 173.418f, 244.438f, 177.386f);
            TVFramePath.CubicTo2(253.48f, 192.079f, 244.219f, 187.834f, 248.262f, 192.013f);
            TVFramePath.CubicTo2(262.861f, 183.01f, 258.649f, 192.146f, 262.757f, 188.169f);
            TVFramePath.Close();

            // Upper round hole, centred near (253.6, 150.8) with a radius of about 9.3. It ends at
            // (262.861, 150.755), 0.005 from where it began.
            TVFramePath.MoveTo(262.861f, 150.76f);
            TVFramePath.CubicTo2(253.649f, 141.502f, 262.848f, 145.596f, 258.801f, 141.523f);
            TVFramePath.CubicTo2(244.328f, 150.822f, 248.452f, 141.48f, 244.324f, 145.613f);
            TVFramePath.CubicTo2(253.703f, 160.065f, 244.348f, 156.014f, 248.49f, 160.1f);
            TVFramePath.CubicTo2(262.861f, 150.755f, 258.813f, 160.043f, 262.867f, 155.915f);
            TVFramePath.Close();

            // Right slanted strip from a base near (165.8, 77.1) up to a top near (205.9, 0.8). It
            // lies wholly above the body's top edge at y about 86.5, so it fills on its own.
            TVFramePath.MoveTo(165.762f, 77.137f);
            TVFramePath.CubicTo2(171.923f, 64.5f, 167.864f, 72.828f, 169.9f, 68.654f);
            TVFramePath.CubicTo2(201.58f, 3.568f, 181.812f, 44.192f, 191.688f, 23.878f);
            TVFramePath.CubicTo2(202.245f, 2.26f, 201.797f, 3.13f, 202f, 2.679f);
            TVFramePath.CubicTo2(205.943f, 0.761f, 203.09f, 0.752f, 204.52f, 0.175f);
            TVFramePath.CubicTo2(207.646f, 4.597f, 207.534f, 1.42f, 208.236f, 2.927f);
            TVFramePath.CubicTo2(199.891f, 26.428f, 205.081f, 11.879f, 202.48f, 19.161f);
            TVFramePath.CubicTo2(189.107f, 56.678f, 196.298f, 36.51f, 192.711f, 46.597f);
            TVFramePath.CubicTo2(182.047f, 76.273f, 186.781f, 63.221f, 184.441f, 69.752f);
            TVFramePath.CubicTo2(180.774f, 77.318f, 181.879f, 76.734f, 181.223f, 77.31f);
            TVFramePath.CubicTo2(166.533f, 77.357f, 176.024f, 77.387f, 171.281f, 77.367f);
            TVFramePath.CubicTo2(165.758f, 77.141f, 166.37f, 77.349f, 166.184f, 77.26f);
            TVFramePath.Close();

            // Left slanted strip from a base near (130.5, 77.2) up to a top near (88.4, 0.7), also
            // apart from the body and filled on its own.
            TVFramePath.MoveTo(130.529f, 77.234f);
            TVFramePath.CubicTo2(129.027f, 77.355f, 129.949f, 77.28f, 129.488f, 77.355f);
            TVFramePath.CubicTo2(116.098f, 77.384f, 124.721f, 77.363f, 120.41f, 77.344f);
            TVFramePath.CubicTo2(114.109f, 75.957f, 115.012f, 77.39f, 114.5f, 77.066f);
            TVFramePath.CubicTo2(100.516f, 37.84f, 109.617f, 63.242f, 105.059f, 50.539f);
            TVFramePath.CubicTo2(88.734f, 4.828f, 96.59f, 26.84f, 92.652f, 15.84f);
            TVFramePath.CubicTo2(90.383f, 0.729f, 88.047f, 2.93f, 88.711f, 1.402f);
            TVFramePath.CubicTo2(94.172f, 2.554f, 91.898f, 0.113f, 93.297f, 0.743f);
            TVFramePath.CubicTo2(111.57f, 38.133f, 99.98f, 14.398f, 105.781f, 26.274f);
            TVFramePath.CubicTo2(130.22f, 76.364f, 117.793f, 50.868f, 124f, 63.62f);
            TVFramePath.CubicTo2(130.531f, 77.224f, 130.32f, 76.585f, 130.379f, 76.817f);
            TVFramePath.Close();

            // Short slanted bar, about x 245 to 261 and y 217 to 242, inside the lowest round
            // hole. Its corner points (260.6, 219.5), (252.9, 239.9), (246.5, 239.4) and (255.6,
            // 218.4) give a positive shoelace sum, about 249, the same sign as the body's. Winding
            // is +1 from the body, -1 from the hole and +1 from the bar, so the bar shows filled
            // inside the hole.
            TVFramePath.MoveTo(260.641f, 219.542f);
            TVFramePath.CubicTo2(258.543f, 225.091f, 259.891f, 221.516f, 259.223f, 223.311f);
            TVFramePath.CubicTo2(252.906f, 239.9f, 256.66f, 230.029f, 254.781f, 234.962f);
            TVFramePath.CubicTo2(250.313f, 240.962f, 252.211f, 241.737f, 252.172f, 241.775f);
            TVFramePath.CubicTo2(246.535f, 239.35f, 249.059f, 240.406f, 247.797f, 239.88f);
            TVFramePath.CubicTo2(245.832f, 237.46f, 245.598f, 238.969f, 245.285f, 238.499f);
            TVFramePath.CubicTo2(255.59f, 218.392f, 249.125f, 231.123f, 252.367f, 224.765f);
            TVFramePath.CubicTo2(257.543f, 217.779f, 256.066f, 217.436f, 256.566f, 217.182f);
            TVFramePath.CubicTo2(259.816f, 218.789f, 258.234f, 218.211f, 259.078f, 218.407f);
            TVFramePath.CubicTo2(260.641f, 219.536f, 260.152f, 218.959f, 260.398f, 219.326f);

            // The last segment ends at (260.641, 219.536), 0.006 short of the start, and Close
            // joins the gap.
            TVFramePath.Close();
            return TVFramePath;
        }

        /// <summary>
        /// Builds the Chaser icon from four congruent quadrilaterals with straight edges only. Each
        /// has a 284-unit left edge, a 186-unit right edge and a width of 159. The first, for
        /// example, runs from (0, 1) to (0, 285) on the left and from (159, 52) to (159, 238) on
        /// the right. The copies overlap and all run the same way, so under winding fill the
        /// overlaps count 2 or more and stay filled, giving one union with bounds of 0 to 318 by 0
        /// to 285.
        /// </summary>
        private static SKPath ChaserIconPath()
        {
            SKPath ChaserIconPath = new SKPath();
            // Traced from the bottom right corner leftward, up the left edge, across to the top
            // right and down, the same order used for all four copies. The last LineTo returns to
            // the start, so Close adds no edge.
            ChaserIconPath.MoveTo(159f, 238f);
            ChaserIconPath.LineTo(0f, 285f);
            ChaserIconPath.LineTo(0f, 1f);
            ChaserIconPath.LineTo(159f, 52f);
            ChaserIconPath.LineTo(159f, 238f);
            ChaserIconPath.Close();

            // Second copy: the first shifted by +35.5 in x and -1 in y.
            ChaserIconPath.MoveTo(194.5f, 237f);
            ChaserIconPath.LineTo(35.5f, 284f);
            ChaserIconPath.LineTo(35.5f, 0f);
            ChaserIconPath.LineTo(194.5f, 51f);
            ChaserIconPath.LineTo(194.5f, 237f);
            ChaserIconPath.Close();

            // Third copy: shifted by +92.5 in x, with the first copy's y values.
            ChaserIconPath.MoveTo(251.5f, 238f);
            ChaserIconPath.LineTo(92.5f, 285f);
            ChaserIconPath.LineTo(92.5f, 1f);
            ChaserIconPath.LineTo(251.5f, 52f);
            ChaserIconPath.LineTo(251.5f, 238f);
            ChaserIconPath.Close();

            // Fourth copy: shifted by +159 in x and -1 in y. Its left edge at x 159 lines up with
            // the first copy's right edge, which sets the overall width to 318.
            ChaserIconPath.MoveTo(318f, 237f);
            ChaserIconPath.LineTo(159f, 284f);
            ChaserIconPath.LineTo(159f, 0f);
            ChaserIconPath.LineTo(318f, 51f);
            ChaserIconPath.LineTo(318f, 237f);
            ChaserIconPath.Close();
            return ChaserIconPath;
        }

        private static SKPath RectIconPath()
        {
            var path = new SKPath();
            path.AddRoundRect(new SKRect(60, 30, 1331, 1386), 70, 70);
            path.Close();
            return path;
        }

        /// <summary>
        /// Builds the path used for Flicker from three contours drawn with CubicTo2, within about x
        /// -0.3 to 268.7 and y -0.3 to 239.7. The first and largest runs from a bar along the left,
        /// curves up and right, and ends in a triangular section between x about 220 and 268.7 with
        /// its tip near (268.7, 51). The other two are separate pieces below and to the upper left.
        /// Corners are rounded with very short cubic segments rather than sharp LineTo corners.
        /// </summary>
        private static SKPath RandomColorIconPath()
        {
            SKPath flickerIconPath = new SKPath();

            // Starts at the left end of the lower bar, (-0.315, 161.529). It runs right along y
            // about 161.5 to x 77, then curves up and right to y 32.5 near x 192.5.
            flickerIconPath.MoveTo(-0.315f, 161.529f);
            flickerIconPath.CubicTo2(37.843f, 161.637f, 12.414f, 161.565f, 25.121f, 161.618f);
            flickerIconPath.CubicTo2(77.036f, 161.718f, 50.911f, 161.656f, 63.979f, 161.481f);
            flickerIconPath.CubicTo2(89.625f, 156.599f, 81.917f, 161.815f, 85.934f, 159.913f);
            flickerIconPath.CubicTo2(107.508f, 132.141f, 97.074f, 149.929f, 102.552f, 141.235f);
            flickerIconPath.CubicTo2(132.828f, 84.26f, 116.128f, 116.313f, 124.27f, 100.13f);
            flickerIconPath.CubicTo2(157.965f, 47.684f, 139.99f, 70.954f, 147.712f, 58.112f);
            flickerIconPath.CubicTo2(192.52f, 32.521f, 167.897f, 37.598f, 179.284f, 32.273f);
            flickerIconPath.CubicTo2(217.261f, 32.548f, 200.765f, 32.684f, 209.01f, 32.548f);
            flickerIconPath.CubicTo2(220.317f, 32.548f, 218.12f, 32.548f, 218.976f, 32.548f);
            // A straight run at x 220.317 from y 32.548 up to -0.025, the upper side of the
            // triangular section.
            flickerIconPath.CubicTo2(220.317f, -0.025f, 220.317f, 21.534f, 220.317f, 10.749f);
            flickerIconPath.CubicTo2(221.026f, -0.327f, 220.556f, -0.128f, 220.798f, -0.215f);
            flickerIconPath.CubicTo2(226.622f, 5.473f, 222.897f, 1.606f, 224.785f, 3.5f);
            // Diagonal edge down to (266.054, 48.059). The next three short segments round the tip
            // between y 49.85 and 54.
            flickerIconPath.CubicTo2(266.054f, 48.059f, 239.761f, 19.672f, 252.89f, 33.888f);
            flickerIconPath.CubicTo2(268.7f, 49.85f, 266.778f, 48.851f, 267.809f, 49.264f);
            flickerIconPath.CubicTo2(268.7f, 52.314f, 268.7f, 50.666f, 268.7f, 51.49f);
            flickerIconPath.CubicTo2(266.258f, 54.004f, 267.877f, 52.874f, 266.939f, 53.256f);
            // Diagonal back down-left toward (220.598, 103.205). A short vertical run up x about
            // 220.3 to y 72.2 then forms the lower side of the triangular section.
            flickerIconPath.CubicTo2(231.094f, 91.996f, 254.517f, 66.638f, 242.821f, 79.328f);
            flickerIconPath.CubicTo2(220.598f, 103.205f, 227.792f, 95.592f, 224.433f, 99.119f);
            flickerIconPath.CubicTo2(220.264f, 99.331f, 220.435f, 101.422f, 220.264f, 100.376f);
            flickerIconPath.CubicTo2(220.276f, 72.195f, 220.238f, 90.286f, 220.212f, 81.248f);
            flickerIconPath.CubicTo2(217.752f, 69.453f, 220.301f, 69.951f, 219.881f, 69.38f);
            flickerIconPath.CubicTo2(192.238f, 69.488f, 209.254f, 69.716f, 200.728f, 69.88f);
            flickerIconPath.CubicTo2(176.987f, 76.915f, 186.002f, 69.195f, 181.279f, 72.141f);
            flickerIconPath.CubicTo2(158.091f, 106.014f, 169.365f, 85.442f, 163.633f, 95.638f);
            flickerIconPath.CubicTo2(131.685f, 155.625f, 149.26f, 122.534f, 140.78f, 139.327f);
            flickerIconPath.CubicTo2(102.537f, 190.588f, 123.975f, 169.448f, 114.925f, 182.015f);
            flickerIconPath.CubicTo2(78.856f, 198.328f, 95.25f, 195.637f, 87.42f, 198.36f);

            // A straight run along y about 198.3 back to x 3.6. A short rounded corner and the
            // straight left edge at x -0.315 then lead back to the start.
            flickerIconPath.CubicTo2(3.625f, 198.314f, 53.77f, 198.245f, 28.696f, 198.29f);
            flickerIconPath.CubicTo2(-0.303f, 198.527f, 2.308f, 198.31f, 1f, 198.459f);
            flickerIconPath.CubicTo2(-0.315f, 161.529f, -0.315f, 186.224f, -0.315f, 173.873f);
            flickerIconPath.Close();

            // Second piece, about x 144.6 to 268.7 and y 136.3 to 239.7, with its own triangular
            // section on the right. It starts and ends exactly at (268.7, 189.302).
            flickerIconPath.MoveTo(268.7f, 189.302f);
            flickerIconPath.CubicTo2(261.43f, 196.134f, 266.27f, 191.562f, 263.722f, 193.685f);
            flickerIconPath.CubicTo2(222.129f, 238.438f, 248.307f, 210.205f, 235.231f, 224.325f);
            flickerIconPath.CubicTo2(220.413f, 239.678f, 221.782f, 238.824f, 221.313f, 239.038f);
            flickerIconPath.CubicTo2(220.413f, 206.624f, 220.413f, 228.49f, 220.413f, 217.791f);
            flickerIconPath.CubicTo2(217.263f, 206.624f, 219.1f, 206.624f, 218.183f, 206.624f);
            flickerIconPath.CubicTo2(193.843f, 206.646f, 209.452f, 206.624f, 201.642f, 206.443f);
            flickerIconPath.CubicTo2(145.454f, 177.008f, 173.021f, 207.217f, 157.542f, 195.888f);
            flickerIconPath.CubicTo2(145.08f, 173.253f, 144.875f, 176.106f, 144.63f, 174.1f);
            flickerIconPath.CubicTo2(161.68f, 143.307f, 150.506f, 163.203f, 156.1f, 153.257f);
            flickerIconPath.CubicTo2(162.92f, 142.038f, 161.9f, 142.908f, 162.3f, 142.656f);
            flickerIconPath.CubicTo2(165.329f, 146.448f, 163.784f, 143.622f, 164.556f, 145.032f);
            flickerIconPath.CubicTo2(179.315f, 165.455f, 169.195f, 153.573f, 173.332f, 160.442f);
            flickerIconPath.CubicTo2(190.098f, 169.598f, 182.55f, 168.164f, 186.06f, 169.622f);
            flickerIconPath.CubicTo2(218.5f, 169.834f, 199.569f, 169.552f, 209.026f, 169.657f);
            flickerIconPath.CubicTo2(220.264f, 166.988f, 220.551f, 169.857f, 220.264f, 168.368f);
            flickerIconPath.CubicTo2(220.264f, 140.155f, 220.276f, 158.042f, 220.264f, 149.1f);
            flickerIconPath.CubicTo2(220.264f, 136.308f, 220.264f, 139.082f, 220.264f, 137.991f);
            flickerIconPath.CubicTo2(222.233f, 137.527f, 221.268f, 136.941f, 221.853f, 137.107f);
            flickerIconPath.CubicTo2(265.904f, 184.732f, 236.808f, 153.256f, 251.331f, 169.022f);
            flickerIconPath.CubicTo2(268.724f, 186.852f, 266.71f, 185.611f, 267.77f, 186.137f);
            flickerIconPath.CubicTo2(268.7f, 189.302f, 268.7f, 187.658f, 268.7f, 188.48f);
            flickerIconPath.Close();

            // Third piece, about x -0.3 to 119.2 and y 40.6 to 96.3. It is a bar along y about
            // 40.8 that curves down to the right and comes back along y about 77.5, closing
            // exactly at its start.
            flickerIconPath.MoveTo(-0.315f, 40.612f);
            flickerIconPath.CubicTo2(3.882f, 40.829f, 1.087f, 40.678f, 2.484f, 40.829f);
            flickerIconPath.CubicTo2(78.824f, 40.834f, 28.86f, 40.842f, 53.842f, 40.855f);
            flickerIconPath.CubicTo2(113.107f, 56.179f, 91.94f, 40.822f, 103.219f, 46.497f);
            flickerIconPath.CubicTo2(114.973f, 70.122f, 119.168f, 62.097f, 119.051f, 62.283f);
            flickerIconPath.CubicTo2(102.813f, 93.487f, 110.928f, 77.92f, 106.868f, 85.709f);
            flickerIconPath.CubicTo2(101.18f, 96.303f, 102.31f, 94.444f, 101.74f, 95.334f);
            flickerIconPath.CubicTo2(94.09f, 86.668f, 98.736f, 92.952f, 96.58f, 89.617f);
            flickerIconPath.CubicTo2(75.42f, 77.374f, 88.979f, 80.629f, 83.09f, 77.255f);
            flickerIconPath.CubicTo2(2.588f, 77.51f, 51.142f, 77.742f, 26.86f, 77.506f);
            flickerIconPath.CubicTo2(-0.315f, 77.615f, 1.619f, 77.511f, 0.655f, 77.578f);
            flickerIconPath.CubicTo2(-0.315f, 40.612f, -0.315f, 65.281f, -0.315f, 52.942f);
            flickerIconPath.Close();


            return flickerIconPath;
        }

        /// <summary>
        /// Builds the Welding icon from nine contours drawn with CubicTo2, within about x -0.7 to
        /// 420.7 and y -1.3 to 354.4. The second contour is the large main outline. The third lies
        /// inside it and runs the other way, so under winding fill it is cut out. The first is a
        /// long diagonal strip on the right, and the last six are smaller strips between about x
        /// 238 and 382 and y 2 and 160.
        /// </summary>
        private static SKPath WeldingIconPath()
        {
            SKPath weldingIconPath = new SKPath();

            // Long narrow diagonal strip from near (420.6, 13) down to about (291, 197). It goes
            // down one side, returns up the other, and closes exactly at its start.
            weldingIconPath.MoveTo(420.643f, 15.311f);
            weldingIconPath.CubicTo2(407.104f, 36.792f, 417.115f, 23.086f, 411.954f, 29.847f);
            weldingIconPath.CubicTo2(373.116f, 85.298f, 395.795f, 52.978f, 384.457f, 69.139f);
            weldingIconPath.CubicTo2(327.858f, 149.637f, 358.048f, 106.757f, 343.023f, 128.236f);
            weldingIconPath.CubicTo2(300.872f, 187.026f, 318.98f, 162.184f, 309.909f, 174.604f);
            weldingIconPath.CubicTo2(294.363f, 195.047f, 298.849f, 189.807f, 296.593f, 192.435f);
            weldingIconPath.CubicTo2(291.146f, 196.462f, 293.551f, 195.998f, 292.469f, 197.324f);
            weldingIconPath.CubicTo2(291.346f, 193.249f, 289.915f, 195.654f, 290.83f, 194.184f);
            weldingIconPath.CubicTo2(300.486f, 177.548f, 294.311f, 187.964f, 297.056f, 182.523f);
            weldingIconPath.CubicTo2(340.006f, 121.057f, 313.535f, 158.631f, 326.85f, 139.901f);
            weldingIconPath.CubicTo2(378.517f, 65.73f, 352.871f, 102.642f, 365.587f, 84.123f);
            weldingIconPath.CubicTo2(407.472f, 25.371f, 388.036f, 52.193f, 397.717f, 38.753f);
            weldingIconPath.CubicTo2(416.505f, 14.66f, 410.224f, 21.599f, 413.473f, 18.207f);
            weldingIconPath.CubicTo2(417.684f, 13.656f, 416.841f, 14.28f, 417.275f, 13.96f);
            weldingIconPath.CubicTo2(420.651f, 14.692f, 419.462f, 12.366f, 419.906f, 12.542f);
            weldingIconPath.CubicTo2(420.643f, 15.311f, 420.643f, 14.899f, 420.643f, 15.107f);
            weldingIconPath.Close();


            // Main outline, starting at its bottom tip (18.17, 354.431). It climbs the left side,
            // reaches the top near (242, 1.7) and comes back down along many short segments,
            // closing exactly where it began.
            weldingIconPath.MoveTo(18.17f, 354.431f);
            weldingIconPath.CubicTo2(7.825f, 347.59f, 14.408f, 351.941f, 11.1f, 349.778f);
            weldingIconPath.CubicTo2(2.368f, 343.813f, 5.983f, 346.357f, 4.115f, 345.162f);
            // Its second control point lies at x -0.724, the smallest x in the path, while the end
            // point stays at 0.793.
            weldingIconPath.CubicTo2(0.793f, 337.325f, -0.039f, 341.959f, -0.724f, 339.933f);
            weldingIconPath.CubicTo2(8.602f, 325.329f, 3.17f, 333.198f, 5.825f, 329.217f);
            weldingIconPath.CubicTo2(22.36f, 306.732f, 13.088f, 319.055f, 17.793f, 312.954f);
            weldingIconPath.CubicTo2(24.218f, 303.37f, 23.111f, 305.71f, 23.702f, 304.527f);
            weldingIconPath.CubicTo2(23.339f, 299.929f, 24.797f, 302.05f, 24.527f, 300.825f);
            weldingIconPath.CubicTo2(17.332f, 295.606f, 21.363f, 298.459f, 19.371f, 296.998f);
            weldingIconPath.CubicTo2(16.273f, 293.332f, 16.479f, 295.03f, 16.132f, 294.447f);
            weldingIconPath.CubicTo2(23.3f, 236.878f, 18.641f, 274.519f, 20.913f, 255.689f);
            weldingIconPath.CubicTo2(27.711f, 204.814f, 24.657f, 226.176f, 26.152f, 215.48f);
            weldingIconPath.CubicTo2(29.693f, 196.422f, 28.122f, 201.977f, 28.938f, 199.193f);
            weldingIconPath.CubicTo2(41.922f, 181.178f, 31.54f, 189.568f, 35.992f, 184.804f);
            weldingIconPath.CubicTo2(67.352f, 165.418f, 50.436f, 175.975f, 58.981f, 170.841f);
            weldingIconPath.CubicTo2(92.586f, 148.502f, 75.86f, 159.91f, 84.111f, 154.045f);
            weldingIconPath.CubicTo2(105.375f, 141.053f, 96.711f, 145.809f, 101.047f, 143.433f);
            // Near (108.4, 142.5) the outline turns back down into a narrow notch that reaches
            // about (75.6, 190.5), then returns up toward (134.4, 137).
            weldingIconPath.CubicTo2(108.431f, 142.533f, 107.383f, 139.952f, 107.883f, 140.264f);
            weldingIconPath.CubicTo2(108.44f, 154.489f, 109.39f, 146.502f, 108.992f, 150.5f);
            weldingIconPath.CubicTo2(108.089f, 156.458f, 108.348f, 155.146f, 108.193f, 155.802f);
            weldingIconPath.CubicTo2(100.848f, 168.969f, 107.27f, 161.558f, 104.888f, 165.742f);
            weldingIconPath.CubicTo2(82.106f, 184.04f, 94.59f, 173.98f, 88.317f, 178.98f);
            weldingIconPath.CubicTo2(76.617f, 189.002f, 80.188f, 185.589f, 78.409f, 187.309f);
            weldingIconPath.CubicTo2(75.58f, 190.527f, 76.202f, 189.392f, 75.957f, 189.954f);
            weldingIconPath.CubicTo2(85.311f, 192.238f, 78.967f, 191.14f, 82.129f, 191.812f);
            weldingIconPath.CubicTo2(90.677f, 189.66f, 87.561f, 192.55f, 89.281f, 191.158f);
            weldingIconPath.CubicTo2(98.468f, 180.724f, 93.396f, 186.783f, 96.153f, 183.901f);
            weldingIconPath.CubicTo2(124.376f, 144.639f, 107.204f, 168.759f, 115.788f, 156.699f);
            weldingIconPath.CubicTo2(128.875f, 137.815f, 125.963f, 142.417f, 127.272f, 140.015f);
            weldingIconPath.CubicTo2(134.367f, 136.988f, 130.743f, 135.258f, 131.852f, 135.17f);
            weldingIconPath.CubicTo2(140.424f, 136.445f, 136.53f, 138.546f, 138.324f, 138.578f);
            weldingIconPath.CubicTo2(147.722f, 127.901f, 143.049f, 133.774f, 145.563f, 130.953f);
            weldingIconPath.CubicTo2(169.099f, 97.106f, 154.941f, 117.705f, 161.952f, 107.359f);
            weldingIconPath.CubicTo2(201.01f, 51.473f, 179.72f, 81.891f, 190.46f, 66.741f);
            weldingIconPath.CubicTo2(210.368f, 36.423f, 204.364f, 46.621f, 207.332f, 41.492f);
            weldingIconPath.CubicTo2(211.365f, 31.093f, 211.329f, 34.825f, 211.64f, 33.064f);
            weldingIconPath.CubicTo2(212.151f, 27.247f, 211.18f, 29.869f, 211.64f, 28.443f);
            weldingIconPath.CubicTo2(220.951f, 13.34f, 214.306f, 22.142f, 217.563f, 17.679f);
            weldingIconPath.CubicTo2(229.334f, 3.468f, 223.618f, 9.945f, 226.364f, 6.605f);
            // Top of the main outline. The control point at y -1.262 is the smallest y in the
            // path, while the end point stays at y 1.699, so Bounds reaches above the drawn curve.
            weldingIconPath.CubicTo2(242.112f, 1.699f, 233.275f, -0.691f, 237.161f, -1.262f);
            weldingIconPath.CubicTo2(252.068f, 8.692f, 245.581f, 3.784f, 248.772f, 6.331f);
            weldingIconPath.CubicTo2(275.399f, 25.384f, 259.847f, 14.246f, 267.64f, 19.801f);
            weldingIconPath.CubicTo2(277.913f, 27.658f, 276.313f, 26.037f, 277.151f, 26.82f);
            weldingIconPath.CubicTo2(278.446f, 32.16f, 279.274f, 29.16f, 279.387f, 30.385f);
            weldingIconPath.CubicTo2(277.031f, 34.546f, 278.019f, 32.982f, 277.502f, 33.751f);
            weldingIconPath.CubicTo2(277.771f, 39.98f, 275.652f, 36.867f, 275.682f, 38.256f);
            weldingIconPath.CubicTo2(285.662f, 45.62f, 280.255f, 42.027f, 282.97f, 43.839f);
            weldingIconPath.CubicTo2(297.74f, 54.903f, 289.906f, 48.437f, 294.217f, 51.146f);
            weldingIconPath.CubicTo2(300.026f, 60.512f, 299.21f, 56.456f, 300.45f, 58.126f);
            weldingIconPath.CubicTo2(296.602f, 62.611f, 299.65f, 62.663f, 298.536f, 63.582f);
            weldingIconPath.CubicTo2(287.149f, 57.161f, 293.349f, 60.996f, 290.172f, 59.172f);
            weldingIconPath.CubicTo2(274.546f, 48.265f, 282.872f, 54.32f, 278.78f, 51.187f);
            weldingIconPath.CubicTo2(270.48f, 46.082f, 273.289f, 47.39f, 271.898f, 46.664f);
            weldingIconPath.CubicTo2(266.817f, 47.354f, 268.793f, 45.395f, 267.71f, 45.77f);
            weldingIconPath.CubicTo2(257.419f, 49.579f, 264.243f, 51.932f, 261.856f, 52.141f);
            weldingIconPath.CubicTo2(250.187f, 44.87f, 254.928f, 48.139f, 252.607f, 46.422f);
            weldingIconPath.CubicTo2(247.365f, 43.313f, 249.278f, 44.287f, 248.336f, 43.75f);
            weldingIconPath.CubicTo2(243.257f, 43.687f, 245.953f, 42.669f, 244.582f, 42.839f);
            weldingIconPath.CubicTo2(233.328f, 50.108f, 239.952f, 45.833f, 236.396f, 47.674f);
            weldingIconPath.CubicTo2(226.748f, 57.201f, 230.833f, 52.107f, 228.645f, 54.608f);
            weldingIconPath.CubicTo2(208.322f, 83.074f, 220.496f, 65.752f, 214.418f, 74.424f);
            weldingIconPath.CubicTo2(179.504f, 124.097f, 198.689f, 96.728f, 189.027f, 110.367f);
            weldingIconPath.CubicTo2(162.75f, 149.07f, 173.787f, 132.329f, 168.279f, 140.714f);
            weldingIconPath.CubicTo2(160.93f, 153.296f, 161.922f, 150.333f, 161.441f, 151.852f);
            weldingIconPath.CubicTo2(162.299f, 156.319f, 160.441f, 154.671f, 160.969f, 155.67f);
            weldingIconPath.CubicTo2(164.18f, 161.52f, 165.109f, 157.687f, 165.699f, 158.804f);
            weldingIconPath.CubicTo2(156.646f, 173.519f, 161.883f, 165.638f, 159.351f, 169.641f);
            weldingIconPath.CubicTo2(138.25f, 199.43f, 150.594f, 182.213f, 144.391f, 190.793f);
            weldingIconPath.CubicTo2(137.051f, 201.622f, 137.846f, 199.993f, 137.567f, 200.66f);
            weldingIconPath.CubicTo2(141.49f, 202.362f, 138.709f, 201.907f, 140.09f, 202.25f);
            weldingIconPath.CubicTo2(152.256f, 203.077f, 145.066f, 202.648f, 148.666f, 202.802f);

            weldingIconPath.CubicTo2(155.274f, 203.734f, 153.266f, 203.155f, 154.29f, 203.436f);
            weldingIconPath.CubicTo2(162.76f, 217.602f, 162.391f, 205.842f, 164.2f, 211.147f);
            weldingIconPath.CubicTo2(155.897f, 223.817f, 161.973f, 221.136f, 159.153f, 222.889f);
            weldingIconPath.CubicTo2(139.853f, 223.913f, 150.576f, 225.335f, 145.197f, 224.937f);
            weldingIconPath.CubicTo2(129.086f, 219.219f, 135.93f, 223.158f, 132.227f, 221.874f);
            weldingIconPath.CubicTo2(124.727f, 219.517f, 127.517f, 217.888f, 125.99f, 217.923f);
            weldingIconPath.CubicTo2(116.412f, 230.967f, 121.834f, 223.225f, 119.152f, 227.129f);
            weldingIconPath.CubicTo2(117.148f, 232.601f, 115.77f, 231.857f, 116.181f, 232.481f);
            weldingIconPath.CubicTo2(123.735f, 233.251f, 119.337f, 232.864f, 121.54f, 233.03f);
            weldingIconPath.CubicTo2(133.514f, 234.328f, 127.004f, 233.587f, 130.345f, 233.58f);
            weldingIconPath.CubicTo2(140.079f, 252.369f, 141.506f, 236.217f, 144.896f, 245.61f);
            weldingIconPath.CubicTo2(136.142f, 255.386f, 139.151f, 253.672f, 137.629f, 254.866f);
            weldingIconPath.CubicTo2(128.919f, 256.739f, 133.85f, 256.175f, 131.362f, 256.481f);
            weldingIconPath.CubicTo2(121.377f, 257.092f, 126.424f, 257.008f, 123.885f, 256.888f);
            weldingIconPath.CubicTo2(119.838f, 259.656f, 119.698f, 257.237f, 119.262f, 258.059f);
            weldingIconPath.CubicTo2(120.622f, 261.338f, 120.051f, 260.236f, 120.314f, 260.8f);
            weldingIconPath.CubicTo2(116.437f, 275.643f, 124.042f, 267.394f, 120.96f, 272.925f);
            weldingIconPath.CubicTo2(107.605f, 278.08f, 113.711f, 277.267f, 110.74f, 277.954f);
            weldingIconPath.CubicTo2(102.071f, 278.388f, 105.754f, 278.175f, 103.906f, 278.209f);
            weldingIconPath.CubicTo2(100.579f, 279.186f, 101.525f, 278.443f, 100.718f, 278.787f);
            weldingIconPath.CubicTo2(101.248f, 280.744f, 100.444f, 279.582f, 100.881f, 280.315f);
            weldingIconPath.CubicTo2(102.899f, 293.891f, 104.72f, 284.781f, 104.799f, 289.243f);
            weldingIconPath.CubicTo2(96.562f, 298.74f, 101.758f, 296.694f, 99.473f, 298.132f);
            weldingIconPath.CubicTo2(82.749f, 299.499f, 91.99f, 299.703f, 87.376f, 299.913f);
            weldingIconPath.CubicTo2(67.802f, 305.21f, 76.807f, 298.967f, 71.833f, 300.782f);
            weldingIconPath.CubicTo2(62.945f, 310.175f, 66.248f, 306.929f, 64.654f, 308.618f);
            weldingIconPath.CubicTo2(55.81f, 316.273f, 60.641f, 312.288f, 58.285f, 314.37f);
            weldingIconPath.CubicTo2(49.33f, 317.457f, 53.933f, 317.71f, 51.662f, 318.029f);
            weldingIconPath.CubicTo2(42.83f, 319.565f, 46.708f, 316.82f, 44.408f, 317.5f);
            weldingIconPath.CubicTo2(33.884f, 332.096f, 39.722f, 323.65f, 36.84f, 327.905f);
            weldingIconPath.CubicTo2(18.17f, 354.431f, 28.707f, 339.468f, 23.508f, 346.858f);
            weldingIconPath.Close();


            // Inner shape within the main outline, about x 37.4 to 152 and y 148 to 300. It rises
            // along its right side and descends along its left, counterclockwise on screen and
            // opposite to the main outline, so it is cut out of the fill. Its last segment ends at
            // (54.006, 300.287), 0.003 from the start.
            weldingIconPath.MoveTo(54.006f, 300.29f);
            weldingIconPath.CubicTo2(58.155f, 296.407f, 57.002f, 300.333f, 58.41f, 298.912f);
            weldingIconPath.CubicTo2(56.63f, 289.679f, 57.918f, 294.144f, 57.26f, 291.89f);
            weldingIconPath.CubicTo2(57.606f, 279.68f, 55.644f, 286.186f, 55.863f, 282.858f);
            weldingIconPath.CubicTo2(63.988f, 275.43f, 58.99f, 277.187f, 61.048f, 275.642f);
            weldingIconPath.CubicTo2(69.832f, 274.959f, 65.939f, 275.293f, 67.876f, 275.1f);
            weldingIconPath.CubicTo2(74.23f, 270.394f, 73.223f, 274.71f, 74.146f, 273.77f);
            weldingIconPath.CubicTo2(74.132f, 268.239f, 74.248f, 269.668f, 74.122f, 268.947f);
            weldingIconPath.CubicTo2(74.32f, 262.87f, 74.159f, 266.45f, 74.04f, 264.633f);
            weldingIconPath.CubicTo2(83.231f, 254.44f, 75.198f, 257.304f, 79.092f, 254.393f);
            weldingIconPath.CubicTo2(86.858f, 253.342f, 84.448f, 254.467f, 85.797f, 253.98f);
            weldingIconPath.CubicTo2(94.789f, 241.507f, 91.339f, 250.668f, 94.296f, 246.79f);
            weldingIconPath.CubicTo2(100.9f, 232.528f, 95.178f, 237.264f, 97.348f, 234.523f);
            weldingIconPath.CubicTo2(104.97f, 229.769f, 102.329f, 231.728f, 103.72f, 230.818f);
            weldingIconPath.CubicTo2(114.846f, 217.599f, 109.034f, 226.364f, 111.877f, 221.911f);
            weldingIconPath.CubicTo2(139.012f, 182.371f, 122.925f, 205.871f, 130.945f, 194.11f);
            weldingIconPath.CubicTo2(150.089f, 166.233f, 142.698f, 177.0f, 146.511f, 171.689f);
            weldingIconPath.CubicTo2(149.192f, 159.978f, 152.156f, 163.067f, 151.973f, 162.569f);
            weldingIconPath.CubicTo2(133.149f, 148.811f, 144.365f, 155.504f, 138.717f, 152.215f);
            weldingIconPath.CubicTo2(131.152f, 149.386f, 132.171f, 148.214f, 131.684f, 148.62f);
            weldingIconPath.CubicTo2(125.263f, 157.876f, 129.205f, 152.233f, 127.205f, 155.047f);
            weldingIconPath.CubicTo2(82.066f, 220.443f, 110.873f, 178.739f, 96.509f, 199.623f);
            weldingIconPath.CubicTo2(45.568f, 272.831f, 69.943f, 237.937f, 57.668f, 255.32f);
            weldingIconPath.CubicTo2(38.526f, 284.767f, 42.945f, 276.619f, 40.781f, 280.731f);
            weldingIconPath.CubicTo2(39.537f, 290.181f, 37.428f, 286.741f, 37.72f, 288.678f);
            weldingIconPath.CubicTo2(49.763f, 298.348f, 42.908f, 292.95f, 46.236f, 295.787f);
            weldingIconPath.CubicTo2(54.006f, 300.287f, 51.185f, 299.401f, 53.054f, 299.867f);
            weldingIconPath.Close();

            // Short strip, about x 271.9 to 335.6 and y 112.6 to 159.9, running from the upper
            // right to the lower left and back.
            weldingIconPath.MoveTo(335.531f, 116.408f);
            weldingIconPath.CubicTo2(334.053f, 118.475f, 335.214f, 116.86f, 334.807f, 117.873f);
            weldingIconPath.CubicTo2(322.19f, 127.802f, 330.149f, 121.648f, 326.296f, 124.905f);
            weldingIconPath.CubicTo2(290.941f, 149.319f, 311.84f, 135.077f, 301.362f, 142.144f);
            weldingIconPath.CubicTo2(277.361f, 158.692f, 286.415f, 152.442f, 281.898f, 155.578f);
            weldingIconPath.CubicTo2(275.168f, 159.76f, 276.694f, 159.153f, 275.929f, 159.679f);
            weldingIconPath.CubicTo2(272.367f, 159.264f, 274.243f, 159.857f, 273.032f, 159.785f);
            weldingIconPath.CubicTo2(272.218f, 156.76f, 271.928f, 158.894f, 271.934f, 157.496f);
            weldingIconPath.CubicTo2(277.46f, 150.623f, 273.25f, 154.156f, 275.242f, 152.207f);
            weldingIconPath.CubicTo2(292.3f, 140.35f, 282.352f, 147.112f, 287.308f, 143.72f);
            weldingIconPath.CubicTo2(328.628f, 115.877f, 304.401f, 132.173f, 316.522f, 124.032f);
            weldingIconPath.CubicTo2(332.062f, 113.807f, 329.744f, 115.129f, 330.895f, 114.458f);
            weldingIconPath.CubicTo2(335.531f, 116.408f, 334.29f, 112.559f, 335.559f, 113.334f);
            weldingIconPath.Close();

            // Nearly horizontal strip along y about 94 to 105.4, between x 265.6 and 345.1. It
            // ends at (331.305, 105.401), 0.001 from its start.
            weldingIconPath.MoveTo(331.304f, 105.4f);
            weldingIconPath.CubicTo2(277.667f, 101.134f, 313.424f, 103.979f, 295.535f, 102.585f);
            weldingIconPath.CubicTo2(268.2f, 99.896f, 274.497f, 100.873f, 271.35f, 100.346f);
            weldingIconPath.CubicTo2(265.676f, 97.903f, 267.029f, 99.724f, 265.8f, 99.475f);
            weldingIconPath.CubicTo2(267.951f, 94.796f, 265.571f, 96.566f, 266.469f, 95.131f);
            weldingIconPath.CubicTo2(272.52f, 94.323f, 269.44f, 94.471f, 271.01f, 94.238f);
            weldingIconPath.CubicTo2(292.979f, 95.675f, 279.342f, 94.693f, 286.166f, 95.04f);

            weldingIconPath.CubicTo2(329.789f, 99.415f, 305.261f, 96.8f, 317.527f, 98.06f);
            weldingIconPath.CubicTo2(341.777f, 101.466f, 333.811f, 99.862f, 337.789f, 100.741f);
            weldingIconPath.CubicTo2(343.919f, 102.287f, 342.531f, 101.614f, 343.311f, 101.871f);
            weldingIconPath.CubicTo2(344.919f, 103.753f, 344.399f, 102.623f, 345.05f, 103.446f);
            weldingIconPath.CubicTo2(343.351f, 105.16f, 344.661f, 104.35f, 343.983f, 104.929f);
            weldingIconPath.CubicTo2(341.062f, 105.269f, 342.657f, 105.41f, 341.828f, 105.27f);
            weldingIconPath.CubicTo2(331.349f, 105.269f, 337.821f, 105.278f, 334.594f, 105.27f);
            weldingIconPath.CubicTo2(331.305f, 105.401f, 331.314f, 105.311f, 331.308f, 105.361f);
            weldingIconPath.Close();

            // Near-vertical strip, about x 359 to 382.4 and y 2 to 79.8, narrowing toward its top
            // near (381.4, 2).
            weldingIconPath.MoveTo(358.992f, 76.31f);
            weldingIconPath.CubicTo2(364.171f, 53.658f, 360.702f, 68.762f, 362.2f, 61.147f);
            weldingIconPath.CubicTo2(376.258f, 9.691f, 368.033f, 38.962f, 372.12f, 24.324f);
            weldingIconPath.CubicTo2(379.495f, 3.111f, 376.92f, 7.366f, 378.294f, 5.24f);
            weldingIconPath.CubicTo2(381.368f, 2.019f, 379.813f, 2.567f, 380.725f, 2.364f);
            weldingIconPath.CubicTo2(382.311f, 4.1f, 381.702f, 2.717f, 382.376f, 3.462f);
            weldingIconPath.CubicTo2(380.825f, 13.348f, 381.93f, 7.201f, 381.421f, 10.288f);
            weldingIconPath.CubicTo2(364.783f, 74.411f, 376.754f, 34.045f, 371.154f, 54.331f);
            weldingIconPath.CubicTo2(363.488f, 78.04f, 364.387f, 75.63f, 363.904f, 76.827f);
            weldingIconPath.CubicTo2(361.194f, 79.533f, 363.109f, 79.159f, 362.466f, 79.774f);
            weldingIconPath.CubicTo2(359.379f, 77.174f, 359.853f, 79.282f, 359.221f, 78.553f);
            weldingIconPath.CubicTo2(359.429f, 76.402f, 359.41f, 76.925f, 359.417f, 76.661f);
            weldingIconPath.CubicTo2(358.992f, 76.31f, 359.292f, 76.374f, 359.146f, 76.344f);
            weldingIconPath.Close();

            // Diagonal strip from about (238.7, 54) down to (310.8, 89.8), closing 0.003 from its
            // start.
            weldingIconPath.MoveTo(310.749f, 89.533f);
            weldingIconPath.CubicTo2(307.075f, 89.664f, 309.529f, 89.587f, 308.28f, 89.83f);
            weldingIconPath.CubicTo2(290.62f, 84.12f, 301.249f, 88.872f, 295.917f, 86.49f);
            weldingIconPath.CubicTo2(244.776f, 60.7f, 274.93f, 77.124f, 259.566f, 69.485f);
            weldingIconPath.CubicTo2(240.67f, 57.956f, 243.372f, 59.857f, 242.028f, 58.9f);
            weldingIconPath.CubicTo2(239.454f, 54.712f, 239.536f, 57.17f, 238.702f, 56.143f);
            weldingIconPath.CubicTo2(242.461f, 54.301f, 240.175f, 53.324f, 241.462f, 53.893f);
            weldingIconPath.CubicTo2(258.339f, 61.074f, 247.779f, 56.5f, 253.13f, 58.643f);
            weldingIconPath.CubicTo2(306.084f, 85.513f, 274.553f, 68.636f, 290.58f, 76.579f);
            weldingIconPath.CubicTo2(310.332f, 88.32f, 307.559f, 86.349f, 308.928f, 87.36f);
            weldingIconPath.CubicTo2(310.795f, 88.893f, 310.535f, 88.452f, 310.648f, 88.698f);
            weldingIconPath.CubicTo2(310.75f, 89.53f, 310.781f, 89.112f, 310.77f, 89.322f);
            weldingIconPath.Close();

            // Strip from (321.41, 18.879) down to about (355, 90.7), closing exactly at its start.
            weldingIconPath.MoveTo(321.41f, 18.879f);
            weldingIconPath.CubicTo2(322.986f, 20.224f, 321.752f, 19.16f, 322.582f, 19.55f);
            weldingIconPath.CubicTo2(328.133f, 28.99f, 324.78f, 23.099f, 326.573f, 25.991f);
            weldingIconPath.CubicTo2(352.853f, 82.224f, 337.163f, 46.374f, 345.51f, 64.059f);
            weldingIconPath.CubicTo2(355.01f, 88.639f, 353.687f, 84.31f, 354.39f, 86.47f);
            weldingIconPath.CubicTo2(354.559f, 90.503f, 355.167f, 89.204f, 354.956f, 90.219f);
            weldingIconPath.CubicTo2(352.63f, 90.38f, 354.135f, 90.799f, 353.027f, 90.74f);
            weldingIconPath.CubicTo2(349.142f, 86.55f, 351.354f, 89.22f, 349.953f, 88.02f);
            weldingIconPath.CubicTo2(341.561f, 71.756f, 346.47f, 81.687f, 343.885f, 76.79f);
            weldingIconPath.CubicTo2(323.326f, 31.463f, 335.389f, 58.363f, 329.342f, 44.918f);
            weldingIconPath.CubicTo2(319.328f, 21.291f, 321.84f, 28.153f, 320.59f, 24.713f);
            weldingIconPath.CubicTo2(321.41f, 18.879f, 318.777f, 19.79f, 319.48f, 18.879f);
            weldingIconPath.Close();

            // Strip from about (272, 7) to (329.4, 63.7). The last segment ends at (328.906,
            // 63.712), 0.008 below the start, and Close joins it.
            weldingIconPath.MoveTo(328.906f, 63.704f);
            weldingIconPath.CubicTo2(325.762f, 61.697f, 327.863f, 63.046f, 326.691f, 62.514f);
            weldingIconPath.CubicTo2(304.66f, 43.2f, 318.684f, 55.584f, 311.523f, 49.551f);
            weldingIconPath.CubicTo2(275.24f, 13.544f, 294.43f, 33.744f, 284.449f, 24.019f);
            weldingIconPath.CubicTo2(272.39f, 9.72f, 274.19f, 12.354f, 273.15f, 11.1f);
            weldingIconPath.CubicTo2(272.31f, 7.156f, 272.02f, 9.059f, 272.32f, 8.026f);
            weldingIconPath.CubicTo2(274.57f, 7.32f, 273.07f, 7.204f, 274.039f, 6.956f);
            weldingIconPath.CubicTo2(283.031f, 13.721f, 277.46f, 9.36f, 280.43f, 11.34f);
            weldingIconPath.CubicTo2(323.607f, 54.667f, 297.195f, 26.735f, 310.891f, 40.233f);
            weldingIconPath.CubicTo2(328.293f, 60.79f, 325.301f, 56.59f, 326.785f, 58.703f);

            weldingIconPath.CubicTo2(329.423f, 63.212f, 328.797f, 61.497f, 329.047f, 62.396f);
            weldingIconPath.CubicTo2(328.906f, 63.712f, 329.244f, 63.378f, 329.078f, 63.554f);
            weldingIconPath.Close();
            return weldingIconPath;
        }

        /// <summary>
        /// Builds the Fluorescent icon from seven quadrilaterals with straight LineTo edges, in a
        /// space of about 1000 by 1000. A wide band runs diagonally from the top right to the
        /// bottom left. Just beyond each end sits a larger block, and two small tabs sit beyond
        /// each block. Each contour's last LineTo returns to its MoveTo point, so Close adds no
        /// edge. The side tests traced for these shapes place each one outside the others, so their
        /// direction does not affect the fill.
        /// </summary>
        private static SKPath FluorescentIconPath()
        {
            SKPath fluorescentIconPath = new SKPath();

            // First bottom-left tab, a thin rotated rectangle of about 36 by 13 units.
            fluorescentIconPath.MoveTo(9.279f, 973.295f);
            fluorescentIconPath.LineTo(34.481f, 947.934f);
            fluorescentIconPath.LineTo(25.204f, 938.578f);
            fluorescentIconPath.LineTo(0f, 963.951f);
            fluorescentIconPath.LineTo(9.279f, 973.295f);
            fluorescentIconPath.Close();

            // Second bottom-left tab, reaching y 1000 at the bottom of the space.
            fluorescentIconPath.MoveTo(26.533f, 989.318f);
            fluorescentIconPath.LineTo(37.138f, 1000f);
            fluorescentIconPath.LineTo(62.339f, 973.295f);
            fluorescentIconPath.LineTo(51.735f, 963.951f);
            fluorescentIconPath.LineTo(26.533f, 989.318f);
            fluorescentIconPath.Close();

            // Bottom-left block with sides of about 61 and 125 units, between the tabs and the
            // band. Its corner (136.606, 953.273) lies on the outer side of the band's end edge,
            // so the two do not touch.
            fluorescentIconPath.MoveTo(5.311f, 906.545f);
            fluorescentIconPath.LineTo(49.072f, 863.818f);
            fluorescentIconPath.LineTo(136.606f, 953.273f);
            fluorescentIconPath.LineTo(94.162f, 995.999f);
            fluorescentIconPath.LineTo(5.311f, 906.545f);
            fluorescentIconPath.Close();

            // First top-right tab, the same size as the bottom-left ones.
            fluorescentIconPath.MoveTo(937.672f, 26.698f);
            fluorescentIconPath.LineTo(964.194f, 0.004f);
            fluorescentIconPath.LineTo(973.473f, 9.361f);
            fluorescentIconPath.LineTo(946.95f, 36.054f);
            fluorescentIconPath.LineTo(937.672f, 26.698f);
            fluorescentIconPath.Close();

            // Second top-right tab, reaching x 999.996.
            fluorescentIconPath.MoveTo(964.194f, 53.402f);
            fluorescentIconPath.LineTo(990.718f, 26.698f);
            fluorescentIconPath.LineTo(999.996f, 36.054f);
            fluorescentIconPath.LineTo(973.473f, 61.428f);
            fluorescentIconPath.LineTo(964.194f, 53.402f);
            fluorescentIconPath.Close();

            // Top-right block, about 61 by 125 units like its bottom-left twin. Its corners
            // (862.068, 46.73) and (950.927, 134.856) fall just outside the band's end edge.
            fluorescentIconPath.MoveTo(904.513f, 2.671f);
            fluorescentIconPath.LineTo(862.068f, 46.73f);
            fluorescentIconPath.LineTo(950.927f, 134.856f);
            fluorescentIconPath.LineTo(993.375f, 90.798f);
            fluorescentIconPath.LineTo(904.513f, 2.671f);
            fluorescentIconPath.Close();

            // Diagonal band, about 187 units across from (827.584, 36.054) to (961.535, 166.888).
            // Its two long sides run about 1120 to 1124 units, to (169.76, 963.951) and (37.138,
            // 830.445).
            fluorescentIconPath.MoveTo(827.584f, 36.054f);
            fluorescentIconPath.LineTo(961.535f, 166.888f);
            fluorescentIconPath.LineTo(169.76f, 963.951f);
            fluorescentIconPath.LineTo(37.138f, 830.445f);
            fluorescentIconPath.LineTo(827.584f, 36.054f);
            fluorescentIconPath.Close();

            return fluorescentIconPath;
        }

        /// <summary>
        /// Builds the Firework icon from four contours drawn with CubicTo2, within about x -0.3 to
        /// 331 and y 0 to 327. Each contour ends at its own starting point, so every Close adds no
        /// edge. The traced extents and edges show the four pieces apart from one another, so under
        /// winding fill none cuts into another.
        /// </summary>
        private static SKPath FireworkIconPath()
        {
            SKPath fireworkIconPath = new SKPath();

            // First piece, about x 193 to 331 and y 0 to 137.7. It runs down the right between x
            // about 310 and 331, comes back diagonally up and left to (194, 32.8), and returns
            // along a top edge rising toward y 0.
            fireworkIconPath.MoveTo(330.896f, 12.878f);
            fireworkIconPath.CubicTo2(330.225f, 14.103f, 330.662f, 13.291f, 330.281f, 13.685f);
            fireworkIconPath.CubicTo2(322.915f, 56.249f, 327.746f, 28.148f, 325.325f, 42.2f);
            fireworkIconPath.CubicTo2(316.003f, 96.874f, 320.6f, 69.789f, 318.325f, 83.328f);
            fireworkIconPath.CubicTo2(310.653f, 127.939f, 314.234f, 107.232f, 312.451f, 117.584f);
            fireworkIconPath.CubicTo2(301.104f, 137.307f, 309.7f, 133.441f, 306.634f, 136.461f);
            fireworkIconPath.CubicTo2(294.374f, 135.405f, 298.585f, 137.692f, 296.366f, 136.853f);
            fireworkIconPath.CubicTo2(292.163f, 133.436f, 293.58f, 134.836f, 292.86f, 134.125f);
            // Diagonal from (292.163, 133.436) to (197.835, 39.133), a change of about 94.3 on
            // both axes, so it runs at 45 degrees. The third piece's upper edge is parallel to it
            // and sits about 21.7 units lower in y, which keeps the two pieces apart.
            fireworkIconPath.CubicTo2(197.835f, 39.133f, 260.727f, 102.012f, 229.278f, 70.571f);
            fireworkIconPath.CubicTo2(194.033f, 32.835f, 196.048f, 37.341f, 194.465f, 35.43f);
            fireworkIconPath.CubicTo2(202.041f, 20.828f, 193.035f, 27.044f, 196.288f, 22.045f);
            fireworkIconPath.CubicTo2(216.634f, 18.226f, 206.872f, 19.823f, 211.764f, 19.064f);
            fireworkIconPath.CubicTo2(238.015f, 14.572f, 223.762f, 16.988f, 230.893f, 15.79f);
            fireworkIconPath.CubicTo2(259.536f, 10.862f, 245.19f, 13.34f, 252.362f, 12.1f);
            fireworkIconPath.CubicTo2(284.92f, 6.49f, 268f, 9.4f, 276.46f, 7.94f);
            fireworkIconPath.CubicTo2(306.459f, 2.822f, 292.097f, 5.26f, 299.284f, 4.04f);
            fireworkIconPath.CubicTo2(318.46f, 0.798f, 310.46f, 2.136f, 314.438f, 1.34f);
            fireworkIconPath.CubicTo2(330.29f, 8.29f, 324.39f, 0f, 328.346f, 2.595f);
            fireworkIconPath.CubicTo2(330.896f, 9.125f, 330.4f, 8.603f, 330.687f, 8.85f);
            fireworkIconPath.CubicTo2(330.896f, 12.878f, 330.896f, 10.383f, 330.896f, 11.632f);
            fireworkIconPath.Close();

            // Second and largest piece, about x -0.3 to 188 and y 172 to 326.6. It starts and ends
            // at (-0.263, 201.904).
            fireworkIconPath.MoveTo(-0.263f, 201.904f);
            fireworkIconPath.CubicTo2(9.275f, 195.741f, 1.409f, 197.510f, 4.846f, 196.037f);
            fireworkIconPath.CubicTo2(41.784f, 200.423f, 20.456f, 194.977f, 31.243f, 196.716f);
            fireworkIconPath.CubicTo2(61.995f, 204.556f, 48.316f, 202.725f, 54.919f, 204.715f);
            fireworkIconPath.CubicTo2(83.235f, 199.145f, 69.512f, 204.404f, 76.61f, 202.761f);
            fireworkIconPath.CubicTo2(83.884f, 197.31f, 84.07f, 198.695f, 84.266f, 198.281f);
            fireworkIconPath.CubicTo2(86.535f, 180.88f, 81.451f, 191.315f, 82.227f, 185.743f);
            fireworkIconPath.CubicTo2(94.802f, 172.582f, 89.124f, 177.953f, 91.98f, 175.275f);
            fireworkIconPath.CubicTo2(96.732f, 172.245f, 95.202f, 172.191f, 96.19f, 172.043f);
            fireworkIconPath.CubicTo2(125.153f, 183.037f, 106.219f, 175.795f, 115.682f, 179.418f);
            fireworkIconPath.CubicTo2(161.125f, 196.776f, 137.141f, 187.621f, 149.131f, 192.198f);
            fireworkIconPath.CubicTo2(186.18f, 206.332f, 169.472f, 199.974f, 177.835f, 203.141f);
            fireworkIconPath.CubicTo2(187.789f, 207.083f, 186.662f, 206.505f, 187.106f, 206.765f);
            fireworkIconPath.CubicTo2(186.773f, 208.301f, 187.391f, 207.558f, 187.106f, 207.954f);
            fireworkIconPath.CubicTo2(151.654f, 243.416f, 175.068f, 220.012f, 163.372f, 231.73f);
            fireworkIconPath.CubicTo2(134.281f, 247.433f, 146.715f, 248.346f, 140.912f, 250.176f);
            fireworkIconPath.CubicTo2(128.343f, 243.264f, 132.086f, 246.521f, 130.09f, 244.912f);
            fireworkIconPath.CubicTo2(116.731f, 231.684f, 124.35f, 239.525f, 120.536f, 235.604f);
            fireworkIconPath.CubicTo2(113.998f, 231.617f, 115.717f, 230.642f, 115.113f, 230.513f);
            // A long diagonal from (113.998, 231.617) down to (23.347, 322.33), about 90.7 units
            // on each axis. It forms one side of a narrow arm reaching to the lower left.
            fireworkIconPath.CubicTo2(23.347f, 322.33f, 83.795f, 261.873f, 53.555f, 292.078f);
            fireworkIconPath.CubicTo2(14.07f, 326.178f, 20.753f, 324.943f, 17.868f, 326.591f);
            fireworkIconPath.CubicTo2(5.869f, 320.266f, 10.203f, 325.77f, 7.461f, 323.7f);
            fireworkIconPath.CubicTo2(6.84f, 310.203f, 4.26f, 316.793f, 4.649f, 313.359f);
            fireworkIconPath.CubicTo2(8.891f, 307.861f, 7.433f, 309.353f, 8.162f, 308.591f);
            // The arm's other side returns from (8.891, 307.861) up to (99.308, 217.368). Being
            // parallel to the previous diagonal, it makes the arm about 20.4 units wide: the
            // lines' x + y sums, about 345.6 and 316.75, differ by 28.9, and 28.9 divided by the
            // square root of 2 is about 20.4.
            fireworkIconPath.CubicTo2(99.308f, 217.368f, 39.02f, 277.692f, 69.172f, 247.528f);
            fireworkIconPath.CubicTo2(99.298f, 214.361f, 100.808f, 215.872f, 100.808f, 215.872f);
            fireworkIconPath.CubicTo2(96.004f, 211.034f, 98.201f, 213.259f, 97.043f, 212.193f);
            fireworkIconPath.CubicTo2(93.72f, 210.752f, 95.258f, 210.211f, 94.633f, 210.165f);
            fireworkIconPath.CubicTo2(80.318f, 216.962f, 89.528f, 213.425f, 85.064f, 215.474f);
            fireworkIconPath.CubicTo2(56.903f, 219.637f, 72.683f, 219.358f, 64.884f, 220.134f);
            fireworkIconPath.CubicTo2(35.742f, 214.52f, 49.532f, 219.189f, 42.649f, 216.786f);
            fireworkIconPath.CubicTo2(8.845f, 211.182f, 26.992f, 211.636f, 18.057f, 210.165f);
            fireworkIconPath.CubicTo2(0.722f, 206.961f, 5.121f, 211.586f, 2.498f, 210.138f);
            fireworkIconPath.CubicTo2(-0.251f, 204.705f, 0.322f, 206.248f, 0.074f, 205.463f);
            fireworkIconPath.CubicTo2(-0.263f, 201.904f, -0.263f, 203.771f, -0.263f, 202.838f);
            fireworkIconPath.Close();

            // Third piece, about x 152.6 to 266 and y 65.4 to 150. Its upper edge runs diagonally
            // from (203.437, 66.396) to (264.718, 127.73), and its lower edge comes back through y
            // about 113 to 149.
            fireworkIconPath.MoveTo(265.871f, 129.023f);
            fireworkIconPath.CubicTo2(265.119f, 129.96f, 265.556f, 129.415f, 265.371f, 129.71f);
            fireworkIconPath.CubicTo2(245.78f, 149.28f, 258.69f, 136.412f, 252.256f, 142.885f);
            fireworkIconPath.CubicTo2(243.916f, 149.659f, 245.386f, 149.659f, 244.431f, 149.85f);
            fireworkIconPath.CubicTo2(200.196f, 133.038f, 229.332f, 144.163f, 214.771f, 138.59f);
            fireworkIconPath.CubicTo2(159.1f, 117.411f, 186.502f, 127.818f, 172.801f, 122.619f);
            fireworkIconPath.CubicTo2(154.004f, 115.457f, 157.402f, 116.764f, 155.707f, 116.102f);
            fireworkIconPath.CubicTo2(153.679f, 113.58f, 152.604f, 114.93f, 152.562f, 114.705f);
            fireworkIconPath.CubicTo2(168.931f, 98.34f, 158.76f, 108.502f, 163.853f, 103.423f);
            fireworkIconPath.CubicTo2(200.831f, 66.396f, 179.572f, 87.698f, 190.233f, 77.08f);
            fireworkIconPath.CubicTo2(203.437f, 66.396f, 201.853f, 65.367f, 202.414f, 65.367f);
            fireworkIconPath.CubicTo2(264.718f, 127.73f, 223.838f, 86.858f, 244.289f, 107.287f);
            fireworkIconPath.CubicTo2(265.871f, 129.023f, 265.119f, 128.121f, 265.465f, 128.557f);
            fireworkIconPath.Close();

            // Fourth piece, about x 108.9 to 231.6 and y 128 to 194. It lies below the third piece
            // and above the second, with gaps to both.
            fireworkIconPath.MoveTo(108.902f, 158.478f);
            fireworkIconPath.CubicTo2(110.01f, 157.278f, 109.37f, 157.95f, 109.679f, 157.598f);
            fireworkIconPath.CubicTo2(138.039f, 129.232f, 119.362f, 147.933f, 128.717f, 138.597f);
            fireworkIconPath.CubicTo2(140.715f, 128.618f, 138.883f, 128.386f, 139.495f, 128.155f);
            fireworkIconPath.CubicTo2(207.108f, 153.959f, 162.828f, 137.11f, 184.965f, 145.532f);
            fireworkIconPath.CubicTo2(230.116f, 162.723f, 214.777f, 156.88f, 222.449f, 159.805f);
            fireworkIconPath.CubicTo2(230.537f, 164.583f, 231.557f, 163.27f, 231.616f, 163.492f);
            fireworkIconPath.CubicTo2(202.422f, 192.765f, 221.159f, 173.979f, 211.766f, 183.354f);
            fireworkIconPath.CubicTo2(199.794f, 193.301f, 201.58f, 193.6f, 200.828f, 193.7f);
            fireworkIconPath.CubicTo2(136.03f, 168.926f, 178.544f, 185.16f, 157.29f, 177.045f);
            fireworkIconPath.CubicTo2(110.685f, 159.3f, 127.593f, 165.707f, 119.125f, 162.51f);
            fireworkIconPath.CubicTo2(108.902f, 158.478f, 110.16f, 159.1f, 109.66f, 158.83f);
            fireworkIconPath.Close();

            return fireworkIconPath;
        }
        #endregion
    }
}
