namespace JaldaLin
{
    /// <summary>
    /// Product and firmware questions the light pages ask of a light.
    /// </summary>
    public static class ILightExtensions
    {
        public static bool CheckFirmwareVersion_5_14_0(this ILight light) => light.CheckFirmwareVersion(5, 14, 0);

        // The Leo Fresnel is the AX5 (the PWM dialog of the light pages treats ProdId 37 as Leo).
        public static bool IsLeoFresnel(this ILight light) => light.ProdId == ProductId.AX5_37;

        public static bool IsFresnel(this ILight light) => light.IsLeoFresnel();

        // A NYX bulb that reports an external battery (power station) behind it.
        public static bool IsNyxWithPowerStation(this ILight light)
            => light.ProdId == ProductId.NYX_46 && light.ExtBattStatus != intext_batt_type_e.INTEXT_BATT_TYPE_NONE;
    }
}
