/*
 * Holds the session state for configuring lights from an incoming blackout link, and drives that
 * flow. ProcessBlackoutUrl parses the link into Configurations, clears the selection and reloads
 * the views. Lights are then handed to BlackoutLightPage through Configure, and SendConfiguration
 * turns each package into box commands and records the light's uuid in _configuredLights. A
 * non-null Configurations is what marks the mode active, and both ExitToSelmerel and
 * ExitToBlackout clear it along with the record of configured lights. All members are static, so
 * this state is shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Selmerel.Core;
using JaldaLin.Messages;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class Blackout
    {
        /// <summary>
        /// Sample links in the comma-separated key-list format: each key holds one value per light,
        /// so TestUrl describes two lights and SingleLightTestUrl describes one.
        /// </summary>
        public static string TestUrl = "jaldalin://blackout?addr=1,2&pixels=0,2&strobe=2,1&table=10,11&failure=1,2&dimmer=1,2&acfailure=1,2&runtime=1,2&name=name1,name2";
        public static string SingleLightTestUrl = "jaldalin://blackout-light?addr=2&pixels=2&strobe=2&table=10&failure=1&dimmer=1&acfailure=1&runtime=1&name=name1";

        public static List<BlackoutConfiguration> Configurations;
        private static Dictionary<long, bool> _configuredLights; // Key: light uuid; Value: true -> light already configured;

        /// <summary>
        /// True when the number of uuids recorded by SendConfiguration equals the number of parsed
        /// configurations; when Configurations is null the nullable comparison is false.
        /// </summary>
        public static bool AllLightsAreConfigured => _configuredLights.Count(x => x.Value) == Configurations?.Count;

        /// <summary>
        /// Builds a link whose query is a URL-encoded JSON array instead of key lists.
        /// BlackoutConfiguration.Parse tries this JSON form before the key-list form, so both link
        /// styles lead to the same result.
        /// </summary>
        public static string GetTestJsonConfigurationUrl()
        {
            var data = JsonConvert.SerializeObject(new List<BlackoutConfiguration>()
            {
                new BlackoutConfiguration
                {
                    Name = "name1",
                    Address = 1,
                    Table = DmxTable.Table10,
                    Pixels = DmxPixels.Pixels0,
                    Strobe = DmxStrobe.Strobe0,
                    Failure = DmxFailure.Failure2,
                    AcFailure = DmxAcFailure.Failure1,
                    DimmerCurve = DmxDimmerCurve.Curve2,
                    Runtime = 11
                },
                new BlackoutConfiguration
                {
                    Name = "name2",
                    Address = 2,
                    Table = DmxTable.Table10,
                    Pixels = DmxPixels.Pixels0,
                    Strobe = DmxStrobe.Strobe0,
                    Failure = DmxFailure.Failure2,
                    AcFailure = DmxAcFailure.Failure1,
                    DimmerCurve = DmxDimmerCurve.Curve2,
                    Runtime = 12
                }
            });
            var encoded = System.Web.HttpUtility.UrlEncode(data);
            return "jaldalin://blackout?" + encoded;
        }

        /// <summary>
        /// Configurations is the only flag for the mode: a successful parse sets it, and a failed
        /// parse or an exit clears it.
        /// </summary>
        public static bool IsActive => Configurations != null;

        public static bool IsConfigureVisible
        {
            get
            {
                if (!IsActive)
                { return false; }

                // Counts the selected lights; the configure option is visible only when exactly as
                // many lights are selected as there are configurations, for example two selected
                // lights for the two entries of TestUrl.
                var configured = DataService.Instance.FindLights(x => x.IsSelected).Count();
                return configured == Configurations?.Count();
            }
        }

        private static void SetLightConfigured(long uuid)
        {
            // A repeated uuid is ignored, so configuring the same light twice counts it only once
            // toward AllLightsAreConfigured.
            if (_configuredLights.ContainsKey(uuid)) { return; }

            _configuredLights.Add(uuid, true);
        }

        /// <summary>
        /// This is async void, so callers cannot await it. The query is either URL-encoded JSON or
        /// key lists, and blackoutLight selects the path that opens the page for one light straight
        /// away.
        /// </summary>
        public static async void ProcessBlackoutUrl(string query, bool blackoutLight)
        {
            try
            {
                Configurations = BlackoutConfiguration.Parse(query);
                // A new parse starts with an empty record of configured lights and no selection,
                // so progress from an earlier link does not carry over.
                _configuredLights = new Dictionary<long, bool>();
                UnselectLights();
                ReloadData();
                SelmerelNavigation.Current.ShowTab(0);
            }
            catch (Exception)
            {

                // Clearing Configurations leaves the mode inactive; the code below still pops to
                // the root, and the single-light branch then finds no address and stops.
                Configurations = null;
                SelmerelNavigation.Current.DisplayAlert("We were unable to recognize incoming fixture settings, please contact Blackout support for further assistance.");
            }

            // Wait to be sure that content is loaded
            await Task.Delay(100);
            await SelmerelNavigation.Current.PopToRootAsync();
            await Task.Delay(100);

            if (!blackoutLight) { return; }

            // Only the first configuration that has an address is used; if no configuration has an
            // address, no page is opened.
            var lightAddress = Configurations?.FirstOrDefault(x => x.Address != null)?.Address;
            if (lightAddress != null)
            {
                // Finds the light by its DMX address; if several lights share that address, the
                // first one found is configured.
                var light = DataService.Instance.FindLights(x => x.DmxAddress == lightAddress).FirstOrDefault();
                if (light == null)
                {
                    await SelmerelNavigation.Current.DisplayAlert($"Lights with DMX address {lightAddress} not found.");
                    return;
                }

                Configure(new[] { light }, singleLight: true);
            }
        }

        private static void UnselectLights()
        {
            foreach (var light in DataService.Instance.GetLights()) { light.IsSelected = false; }
        }

        public static void Configure(IEnumerable<ILight> lights, bool singleLight = false)
        {
            // singleLight is passed straight to the page, and the push is not awaited.
            var page = new BlackoutLightPage(lights, singleLight);
            SelmerelNavigation.Current.PushAsync(page);
        }

        public static void ConfigureSelectedLights()
        {
            // Uses the filtered and sorted list, so the page receives only selected lights that
            // pass the current filter, in the displayed order.
            var lights = DataService.Instance.GetFilteredAndSortedLights().Where(l => l.IsSelected).ToList();
            Configure(lights);
        }
        
        private static void ReloadData()
        {
            SelmerelMessaging.Current.Send(new ReloadData());
        }

        private static async void ActivateBlackout()
        {
            try
            {
                await Launcher.OpenAsync("blackout://patch");
            }
            catch (Exception)
            {
                Debugger.Break();
            }

        }

        public static void ExitToBlackout()
        {
            // The state is reset before leaving, so the mode is already inactive if the user comes
            // back without a new link.
            ExitToSelmerel();
            ActivateBlackout();
        }

        public static void ExitToSelmerel()
        {
            Configurations = null;
            _configuredLights = null;
            UnselectLights();
            ReloadData();
            SelmerelNavigation.Current.PopToRootAsync();
        }

        /// <summary>
        /// Shows an alert and returns false when the package holds no DMX setting. Otherwise it
        /// sends all the settings in one command addressed to the light, then records the light's
        /// uuid as configured.
        /// </summary>
        public static async Task<bool> SendConfiguration(BlackoutConfigPackage package, ILight light)
        {
            if (package.IsEmpty())
            {
                await SelmerelNavigation.Current.DisplayAlert("Configuration is empty or already applied.");
                return false;
            }

            var boxCommands = new List<BoxCommand>();

            // Protocol change
            var protocolCommand = new BoxCommand();
            // $"{1:X2}" formats to the string "01".
            protocolCommand.AddParam(603, $"{1:X2}");
            // The address is sent only when it differs from the light's current address.
            if (package.Address != null && light.DmxAddress != package.Address)
            {
                protocolCommand.AddParam(1, package.Address.Value);
            }
            var target = TargetFactory.Create(light.Uuid);
            protocolCommand.AddTarget(target);
            // The command goes into the list before its remaining parameters are added. This works
            // because the list holds the same object, so the parameters added below are still
            // sent.
            boxCommands.Add(protocolCommand);

            // Name
            if (!string.IsNullOrEmpty(package.Name))
            {
                var nameIsLocked = light.NameIsLocked;
                LightNameHelper.SendChangeLightNameCommand(light.Uuid, package.Name, 0, false, nameIsLocked);
            }

            if (package.Table != null) { protocolCommand.AddParam(40, (int)package.Table); }
            if (package.Pixels != null) { protocolCommand.AddParam(41, (int)package.Pixels); }
            if (package.Strobe != null) { protocolCommand.AddParam(42, (int)package.Strobe); }
            if (package.Failure != null) { protocolCommand.AddParam(46, (int)package.Failure); }
            if (package.DimmerCurve != null) { protocolCommand.AddParam(24, (int)package.DimmerCurve); }
            if (package.AcFailure != null) { protocolCommand.AddParam(45, (int)package.AcFailure); }
            // Runtime is multiplied by 32768 before sending; for example, 11 becomes 360448.
            if (package.Runtime != null) { protocolCommand.AddParam(2061, (int)package.Runtime * 32768); }

            await MultiUuidSenderAsync.SendCommands(boxCommands);
            // The light is recorded only after SendCommands completes without throwing.
            SetLightConfigured(light.Uuid);

            return true;
        }
    }
}
