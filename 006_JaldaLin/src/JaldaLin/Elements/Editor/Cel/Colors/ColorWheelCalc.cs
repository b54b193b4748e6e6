/*
 * Maps an angle on the color wheel to one of eight named hue swatches using fixed sector
 * boundaries in radians. Sector i runs from _angles[i] to _angles[i + 1], and the last sector
 * wraps to the first.
 */
using System;

namespace JaldaLin
{
  public static class ColorWheelCalc
  {
    static readonly double[] _angles =
    {
      (360-15) / 180.0 * Math.PI,
      15 / 180.0 * Math.PI,
      45 / 180.0 * Math.PI,
      75 / 180.0 * Math.PI,
      150 / 180.0 * Math.PI,
      210 / 180.0 * Math.PI,
      255 / 180.0 * Math.PI,
      285 / 180.0 * Math.PI,
    };

    static readonly TrueColor[] _values =
    {
      TrueColorFactory.RED,
      TrueColorFactory.ORANGE,
      TrueColorFactory.YELLOW,
      TrueColorFactory.GREEN,
      TrueColorFactory.CYAN,
      TrueColorFactory.BLUE,
      TrueColorFactory.VIOLET,
      TrueColorFactory.PINK,
    };

    public static TrueColor GetColorByAngle(double angle)
    {
      // Mirrors the angle, for example 30 becomes 330, which lies in the 285–345 sector and gives
      // PINK.
      angle = 360 - angle;
      if (angle < 0)
        angle += 360;
      int index = GetColorIndexByAngle(angle/180*Math.PI);
      return _values[index];
    }

    static int GetColorIndexByAngle(double angle)
    {
      for (var i = 0; i < _angles.Length; i++)
      {
        int next = i + 1;
        if (next >= _angles.Length)
          next = 0;

        // The red sector crosses zero (345 to 15), so it matches when the angle is above its start
        // or below its end.
        if(_angles[i]<_angles[next])
        {
          if (angle > _angles[i] && angle < _angles[next])
            return i;
        }
        else if (angle > _angles[i] || angle < _angles[next])
          return i;
      }
      // An angle lying exactly on a boundary matches no strict comparison and ends here, for
      // example 15 gives PINK.
      return _angles.Length-1;
    }
  }
}
