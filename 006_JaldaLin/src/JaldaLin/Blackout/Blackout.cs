using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;

namespace JaldaLin
{
	public static class Blackout
	{
		/// <summary>
		/// Derived only from Configurations, so a failed parse or ExitToSelmerel, which both null
		/// it, turns the mode off.
		/// </summary>
		public static bool IsActive { get { return Configurations != null; } }

        public static List<BlackoutConfiguration> Configurations;
        /// <summary>
        /// Keyed by light UUID; SetLightConfigured adds only true values. It is recreated for each
        /// processed link and set to null on exit.
        /// </summary>
        static Dictionary<long,bool> _configuredLights;

        public static bool AllLightsAreConfigured
        {
            get
            {
                // Only true entries are counted; with the current code every entry is true.
                var isConfiguredCount = _configuredLights.Count(x => x.Value == true);
                // This is an int? so, when Configurations is null, the comparison below is int ==
                // null and yields false. With two configurations and two distinct lights sent, it
                // yields true.
                var configurationsCount = Configurations?.Count();
                return isConfiguredCount == configurationsCount;
            }
        }

		public static bool IsConfigureVisible
		{
			get
			{
				if (!IsActive) { return false; }
				// Configure is offered only when the selected-light count equals the configuration
				// count. With two configurations, exactly two lights must be selected.
				var selectedLights = DataService.Instance.FindLights(x => x.IsSelected).Count();
				var configurationsCount = Configurations?.Count();
				return selectedLights == configurationsCount;
			}
		}

		public static string TestUrl = "jaldalin://blackout?addr=1,2&pixels=0,2&strobe=2,1&table=10,11&failure=1,2&dimmer=1,2&acfailure=1,2&runtime=1,2&name=name1,name2";
		public static string SingleLightTestUrl = "jaldalin://blackout-light?addr=2&pixels=2&strobe=2&table=10&failure=1&dimmer=1&acfailure=1&runtime=1&name=name1";

		/// <summary>
		/// Unlike TestUrl's key=value query, this builds a link whose query is the URL-encoded JSON
		/// array of two sample configurations.
		/// </summary>
		public static string GetTestJsonConfigurationUrl()
		{
			var configurations = new List<BlackoutConfiguration>
			{
				new BlackoutConfiguration
				{
					Name = "name1",
					Address = 1,
					Table = DmxTable.BLACK_OUT_MODE,
					Pixels = DmxPixels.P_RGBW,
					Strobe = DmxStrobe.DEFAULT_SETTING,
					Failure = DmxFailure.OFF,
					AcFailure = DmxAcFailure.ON,
					DimmerCurve = DmxDimmerCurve.MID,
					Runtime = 11
				},
				new BlackoutConfiguration
				{
					Name = "name2",
					Address = 2,
					Table = DmxTable.BLACK_OUT_MODE,
					Pixels = DmxPixels.P_RGBW,
					Strobe = DmxStrobe.DEFAULT_SETTING,
					Failure = DmxFailure.OFF,
					AcFailure = DmxAcFailure.ON,
					DimmerCurve = DmxDimmerCurve.MID,
					Runtime = 12
				}
			};
			var jsonString = JsonConvert.SerializeObject(configurations);

			var encodedUrl = HttpUtility.UrlEncode(jsonString);

			return "jaldalin://blackout?" + encodedUrl;
		}

		public static bool TryEnterBlackoutMode(string url)
		{
			var canEnter = url.StartsWith("jaldalin://blackout");
			if (canEnter)
			{
				// The return value reports only the prefix match. Parse failures surface as an
				// alert inside ProcessBlackoutUrl.
				ProcessBlackoutUrl(url);
			}
			return canEnter;
		}

        private static void SetLightConfigured(long uuid)
        {
            // Duplicates are ignored, so sending twice to one light counts once toward
            // AllLightsAreConfigured.
            if (_configuredLights.ContainsKey(uuid))
                return;
            _configuredLights.Add(uuid, true);
        }

		private static async void ProcessBlackoutUrl(string url)
		{
			try
			{
				Configurations = BlackoutConfiguration.Parse(url);
                // A fresh dictionary is created for each link, so progress from an earlier link
                // does not carry over.
                _configuredLights = new Dictionary<long, bool>();
				UnselectLights();
				Blackout.RefreshSelmerelUI();
				App.Current.CorePage?.ShowLightsTab();
			}
			catch (Exception)
			{
				// Nulling the configurations leaves IsActive false after a link that cannot be
				// parsed.
				Configurations = null;
				App.CurrentPage.DisplayAlert("We were unable to recognize incoming fixture settings, please contact Blackout support for further assistance.");
			}
			// The pop to root runs whether parsing succeeded or failed.
			await Task.Delay(100);
			await SelmerelNavigation.PopToRootAsync();
			await Task.Delay(100);
			if (url.StartsWith("jaldalin://blackout-light"))
			{
				// The first configuration that carries an address picks the light. With a failed
				// parse, Configurations is null and nothing is opened.
				var lightAddress = Configurations?.FirstOrDefault(x => x.Address != null)?.Address;
				if (lightAddress != null)
				{
					var light = DataService.Instance.FindLights(x => x.DmxAddress == lightAddress).FirstOrDefault();
					if (light == null)
					{
						await App.CurrentPage.DisplayAlert($"Lights with DMX address {lightAddress} not found.");
						return;
					}
					Configure(new[] { light }, singleLight: true);
				}
			}
		}

		private static void UnselectLights()
		{
			var lights = DataService.Instance.GetLights();
			foreach (var light in lights)
			{
				light.IsSelected = false;
			}
		}

		public static void Configure(IEnumerable<ILight> lights, bool singleLight = false)
		{
			SelmerelNavigation.PushAsync(new BlackoutLightPage(lights, singleLight));
		}

		public static void ConfigureSelectedLights()
		{
			// ToList fixes the selected lights at the moment Configure is called.
			Configure(DataService.Instance.GetFilteredAndSortedLights().Where(l => l.IsSelected).ToList());
		}

		public static void RefreshSelmerelUI()
		{
			App.Current.CorePage?.RefreshBlackoutBar();
		}

		/// <summary>
		/// Because the method is async void, a failure to open the URL is caught here and never
		/// reaches ExitToBlackout.
		/// </summary>
		private async static void ActivateBlackout()
		{
			try
			{
				await Launcher.OpenAsync("blackout://patch");
			}
			catch (Exception)
			{
				System.Diagnostics.Debugger.Break();
				//no other app installed on device
			}
		}

		public static void ExitToBlackout()
		{
			// State is cleared and the app returns to root before the external URL is opened.
			ExitToSelmerel();
			ActivateBlackout();
		}

		public static void ExitToSelmerel()
		{
			Configurations = null;
            _configuredLights = null;
			UnselectLights();
			RefreshSelmerelUI();
			SelmerelNavigation.PopToRootAsync();
		}

		public static async Task<bool> SendConfiguration(BlackoutConfigPackage package, ILight light)
		{
			// When the package is empty, nothing is sent and the light is not marked configured.
			if (package.IsEmpty())
			{
				await App.CurrentPage.DisplayAlert("Configuration is empty or already applied.");
				return false;
			}
			var commands = new List<BoxCommand>();
			var boxCommand = new BoxCommand();
			// This parameter is always included, with the text "01" ({0:X2} of 1).
			boxCommand.AddParam(603, string.Format("{0:X2}", 0x01));
			// The address is sent only when it differs from the light's current one. For example,
			// a light at 5 with a package address of 5 gets no address parameter.
			if (package.Address != null && light.DmxAddress != package.Address.GetValueOrDefault())
			{
				boxCommand.AddParam(1, package.Address.Value);
			}
            
			var target = TargetFactory.Create(light.Uuid);
			boxCommand.AddTarget(target);
			commands.Add(boxCommand);

			if (!string.IsNullOrEmpty(package.Name))
			{
				bool isLocked = light.NameIsLocked;
				// The name change goes out as its own command, outside the batch built here.
				LightCommandHelper.SendChangeLightNameCommand(light.Uuid, package.Name, 0, false, isLocked); 
			}
			if (package.Table != null)
			{
				boxCommand.AddParam(40, (int)package.Table.Value);
			}
			if (package.Pixels != null)
			{
				boxCommand.AddParam(41, (int)package.Pixels.Value);
			}
			if (package.Strobe != null)
			{
				boxCommand.AddParam(42, (int)package.Strobe.Value);
			}
			if (package.Failure != null)
			{
				boxCommand.AddParam(46, (int)package.Failure.Value);
			}
			if (package.DimmerCurve != null)
			{
				boxCommand.AddParam(24, (int)package.DimmerCurve.Value);
			}
			if (package.AcFailure != null)
			{
				boxCommand.AddParam(45, (int)package.AcFailure.Value);
			}
			if (package.Runtime != null)
			{
				// Scaled before sending: a Runtime of 11 is sent as 11 * 32768 = 360448.
				boxCommand.AddParam(2061, package.Runtime.Value * 32768);
			}

			var progressListener = new MultiUuidProgressListener();
			App.Current.Service.SendBatchWithAck(commands, progressListener);
			// The light is recorded as configured right after the batch is handed off, without
			// waiting on the progress listener.
			SetLightConfigured(light.Uuid);
			return true;
		}
	}
}
