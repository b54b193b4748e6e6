namespace JaldaLin
{
    public static class SelmerelScale
    {
        public static double ButtonsCornerRadius => 4;
    }
}
