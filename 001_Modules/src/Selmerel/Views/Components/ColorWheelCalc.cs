/*
 * Maps an angle in degrees on the color wheel to one of eight named colors. _angles holds the
 * sector boundaries in radians (345°, 15°, 45°, 75°, 150°, 210°, 255°, 285°), and _values holds
 * the color of the sector that starts at each boundary.
 */
using System;

namespace JaldaLin
{
    public static class ColorWheelCalc
    {
        private static readonly double[] _angles =
        {
            Math.PI * 23 / 12,
            Math.PI / 12,
            Math.PI / 4,
            Math.PI * 5 / 12,
            Math.PI * 5 / 6,
            Math.PI * 7 / 6,
            Math.PI * 17 / 12,
            Math.PI * 19 / 12
        };
        
        private static readonly TrueColor[] _values =
        {
            TrueColorFactory.RED,
            TrueColorFactory.ORANGE,
            TrueColorFactory.YELLOW,
            TrueColorFactory.GREEN,
            TrueColorFactory.CYAN,
            TrueColorFactory.BLUE,
            TrueColorFactory.VIOLET,
            TrueColorFactory.PINK
        };

        /// <summary>
        /// The angle is mirrored so it runs the other way round the wheel, then converted to
        /// radians. For example, 100° becomes 260°, which lies between 255° and 285° and gives
        /// VIOLET.
        /// </summary>
        public static TrueColor GetColorByAngle(double angle)
        {
            angle = 360 - angle;

            if (angle < 0)
            {
                angle += 360;
            }

            var index = GetColorIndexByAngle(angle / 180 * Math.PI);
            return _values[index];
        }
        
        /// <summary>
        /// Only the pair from 345° to 15° wraps past zero, so it matches angles above the first or
        /// below the second. A value exactly on a boundary matches no sector and falls through to
        /// the last color.
        /// </summary>
        private static int GetColorIndexByAngle(double angle)
        {
            for (var i = 0; i < _angles.Length; i++)
            {
                var j = i + 1;
                if (j >= _angles.Length)
                {
                    j = 0;
                }

                if (_angles[i] < _angles[j])
                {
                    if (angle > _angles[i] && angle < _angles[j])
                    {
                        return i;
                    }
                }
                else if(angle > _angles[i] || angle < _angles[j])
                {
                    return i;
                }
            }
            
            return _angles.Length - 1;
        }
    }
}
