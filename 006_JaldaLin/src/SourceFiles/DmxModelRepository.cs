/*
 * Holds the fixed table of device models with their labels, pixel counts and feature flags, and
 * returns them as a map by id, optionally keeping only models with talkback.
 */
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    public static class DmxModelRepository
    {
        /// <summary>
        /// Filters on the global TalkbackStatus: when it is enabled, only models with HasTalkback
        /// remain; otherwise every model is returned.
        /// </summary>
        public static Dictionary<int, DmxModel> GetModelData()
        {
            return GetModels()
                .FindAll(m => m.HasTalkback || !TalkbackStatus.IsEnabled)
                .ToDictionary(v => v.Id, v => v);
        }

        public static Dictionary<int, DmxModel> GetModelData(bool talkback)
        {
            // Applies the same filter using the flag passed in; ToDictionary throws on a repeated
            // id, so each id in GetModels must be unique.
            return GetModels().FindAll(m => m.HasTalkback || !talkback).ToDictionary(v => v.Id, v => v);
        }

        /// <summary>
        /// Builds new DmxModel instances on each call, so callers can change the returned objects
        /// without affecting later calls.
        /// </summary>
        private static List<DmxModel> GetModels()
        {
            var models = new List<DmxModel>();
            {
                // Labels alternate code and name; ten labels give five codes and five names, which
                // are joined with spaced slashes.
                models.Add(new DmxModel(7, new[] {
                    "AX10", "SpotMax", "AX7", "SpotLite", "AX5", "AX5", "AX3", "Lightdrop",
                    "NYX", "NYX Bulb" }) { PixelCountAll = 1, HasTalkback = true, HasXLR = true });
                // A zero count means that mode is not offered: the pixel control shows a quarter
                // button only above 1, and a half button only above the quarter count, so 4, 8 and
                // 16 show all four buttons.
                models.Add(new DmxModel(8, new[] {
                    "AX1", "Wireless Pixel Tube", "FP1", "Titan Tube", "AX2-100", "AX2-100 Pixelbar" }) { PixelCountQuarter = 4, PixelCountHalf = 8, PixelCountAll = 16, HasTalkback = true, HasXLR = true });
                // A count-all of 1 makes the controller force one-pixel mode and hide the pixel
                // selector.
                models.Add(new DmxModel(10, new[] {
                    ProductName.AL3_S, "Mini Lightdrop" }) { PixelCountAll = 1 });
                // With quarter 3, half 0 and all 6, the pixel buttons read 1, 3 and 6.
                models.Add(new DmxModel(11, new[] {
                    ProductName.AL3_M, "Lightdrop2" }) { PixelCountQuarter = 3, PixelCountAll = 6 });
                models.Add(new DmxModel(12, new[] {
                    ProductName.AL7_XL_XXL, "Wireless Water-Resistant Spotlight" }) { PixelCountAll = 1, HasXLR = true });
                models.Add(new DmxModel(13, new[] {
                    ProductName.AL1, "Wireless Pixel Tube" }) { PixelCountQuarter = 4, PixelCountAll = 16 });
                models.Add(new DmxModel(14, new[] {
                    ProductName.AL6_S, "Wireless Wallwasher Small" }) { PixelCountAll = 6, HasXLR = true });
                models.Add(new DmxModel(15, new[] {
                    ProductName.AL6_M, "Wireless Wallwasher Medium" }) { PixelCountQuarter = 3, PixelCountAll = 12, HasXLR = true });
                models.Add(new DmxModel(16, new[] {
                    ProductName.AL6_L, "Wireless Wallwasher Large" }) { PixelCountQuarter = 6, PixelCountAll = 24, HasXLR = true });
                models.Add(new DmxModel(17, new[] {
                    ProductName.AL7_L, "Wireless Spotlight" }) { PixelCountQuarter = 3, PixelCountAll = 12 });
                models.Add(new DmxModel(18, new[] {
                    ProductName.FLIGHT, "" }) { PixelCountQuarter = 2, PixelCountAll = 16 });
                models.Add(new DmxModel(19, new[] {
                    "HELIOS", "Helios Tube", "AX2-50", "AX2-50 Pixelbar" }) { PixelCountQuarter = 2, PixelCountHalf = 4, PixelCountAll = 8, HasTalkback = true, HasXLR = true });
                models.Add(new DmxModel(20, new[] {
                    ProductName.HYPERION, "Hyperion Tube" }) { PixelCountQuarter = 8, PixelCountHalf = 16, PixelCountAll = 32, HasTalkback = true, HasXLR = true });
            }
            return models;
        }
    }
}
