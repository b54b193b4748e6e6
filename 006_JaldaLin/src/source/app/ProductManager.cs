/*
 * Keeps each product's device state in step with the lights reported by the data service. Refresh
 * is throttled to once every five seconds. RefreshNow, which the auto-update query and the reboot
 * callback use, runs every time and restarts that five-second window. Light products are matched
 * to lights by product id and hardware revision, and all other products refresh their box state.
 * The last-refresh tick is the only state shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    public static class ProductManager
    {
        private const string TAG = "LightFirmwareUpdate/ProductManager";

        private static int _lastRefreshTime;

        public static void Refresh()
        {
            // Environment.TickCount counts milliseconds. For example, with the last refresh at
            // 10000, a call at 14000 gives a difference of 4000 and is skipped, while a call at
            // 15001 refreshes.
            if (Environment.TickCount - _lastRefreshTime > 5000)
            {
                RefreshNow();
            }
        }

        private static void RefreshNow()
        {
            var currentEsp32Uuid = BridgeData.Current.CurrentBridge?.Runtime.Esp32Uuid;
            Logger.Info(TAG, $"currentEsp32Uuid:{currentEsp32Uuid}");

            // The tick is stamped before the work, so a refresh that throws still holds off the
            // next throttled Refresh for five seconds.
            _lastRefreshTime = Environment.TickCount;

            var products = ProductRepository.GetProductsForRefresh().ToList();
            var allLights = DataService.Instance.GetLights();

            foreach (var product in products)
            {
                if (product.Type == ProductType.Light)
                {
                    // Lights whose Uuid equals the current bridge's ESP32 id are left out of every
                    // product.
                    var productLights = allLights
                        .Where(l => l.Uuid != currentEsp32Uuid)
                        .Where(l => l.ProdId == product.Id && l.HwRev == product.HwRev)
                        .ToList();

                    // A product with no matching lights has its device data reset instead of being
                    // refreshed with an empty list.
                    if (productLights.Count == 0)
                    {
                        product.Devices.Reset();
                    }
                    else
                    {
                        product.Devices.RefreshLightProduct(productLights);

                        LogProductAndLights(product, productLights);
                    }
                }
                else
                {
                    product.Devices.RefreshBoxProduct();
                }
            }
        }

        private static void LogProductAndLights(Product product, List<ILight> productLights)
        {
            var productDevicesData = product.Devices;
            var productLightsBroadcast = productDevicesData.LightsBroadcast;
            Logger.Info(TAG, $"********** product:{product} / total:{productDevicesData.CountTotal}, " +
                $"latest:{productDevicesData.CountLatest}, notlatest:{productDevicesData.CountNotLatest}, " +
                $"resetting:{productDevicesData.CountResetting}, toreset:{productDevicesData.CountToReset}, " +
                $"broadcastState:{productLightsBroadcast.State}, broadcastRebootedAt:{productLightsBroadcast.RebootedAt}");

            foreach (var light in productLights)
            {
                var lightVersion = FirmwareVersion.CreateFromVersionNumber(light.FirmwareVersionBuildNumber).VersionStringUser;
                Logger.Info(TAG, $"light: {light.Name}, version:{lightVersion}, " +
                    $"IsUpdateReceiving:{light.IsUpdateReceiving}, IsUpdateAvailable:{light.IsUpdateAvailable}, " +
                    $"RebootedAt:{light.RebootedAt}");
            }
        }

        public static Product GetNextLightToStartAutoUpdate()
        {
            try
            {
                // This bypasses the five-second throttle so the decision uses current light data.
                RefreshNow();

                var productsForAutoUpdate = ProductRepository.GetLightsProductsForTalkbackUpdate();

                // Returns the first talkback light product, in repository order, whose devices
                // allow an auto update to start, or null when none does.
                var result = productsForAutoUpdate.FirstOrDefault(p => p.Devices.CanStartAutoUpdate());

                Logger.Info(TAG, $"result:{result}");

                return result;
            }
            catch
            {
                //
                // GetNextLightToStartAutoUpdate is called in cyclic updating loop! We need to ensure,
                // that any exception does not raise to software stack as:
                // - some googly phones have problems with nano foundation and throw unknown exceptions
                //   to AppDomain.CurrentDomain.FirstChanceException !!!
                // - we do not need to crash on update for empty product
                // - some googly phones have problems with nano foundation and throw weird exceptions
                //
                // WE CAN AFFORD TO FAIL SILENTLY TO AVOID CRASHES !!!
                //
            }

            // This line is reached only after an exception, so callers get null both when nothing
            // needs updating and when the check failed.
            return null;
        }

        public static void OnLightsRebooted(Product product)
        {
            Logger.Info(TAG, $"product:{product}");
            // The order is: mark the broadcast as rebooted, store the rebooted flag for this id
            // and hardware revision, then refresh so the device counts reflect both.
            product.Devices.LightsBroadcast.OnLightsRebooted();

            var prodKey = new ProductKey(product.Id, product.HwRev);
            DataService.Instance.SetLightsRebooted(prodKey);

            RefreshNow();
        }

        public static void OnLightsReadyForReboot(ProductKey prodKey)
        {
            Logger.Info(TAG, $"prodKey:{prodKey}");

            // This only sets the stored update-available flag; device counts change at the next
            // refresh.
            DataService.Instance.SetLightsIsUpdateAvailable(prodKey, true);
        }
    }
}
