namespace JaldaLin
{
    public static class MathHelpers
    {
        public static double DegreeToRadian(double degree) => degree * System.Math.PI / 180.0;
    }
}
