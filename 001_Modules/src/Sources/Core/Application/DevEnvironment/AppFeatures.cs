/*
 * Keeps two sets of on/off switches, developer options and logging categories, and persists each
 * set in SelmerelPref as an ampersand-joined list of enabled names. The user can edit either set
 * in a modal popup. Init builds both sets, registers the string-named logging categories, restores
 * the saved values, and pushes them to Logger.ActiveCategories and SystemInfo.DeveloperMode. A set
 * holds two kinds of switch: bool properties marked with FeatureAttribute, read and written
 * through reflection, and Feature entries added at runtime with RegisterFeature. FeaturesPopup
 * copies the current values into switch controls and writes them back only when OK is pressed; the
 * Configure methods then save and apply them.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Selmerel.Utils;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class AppFeatures
    {
        /// <summary>
        /// Both properties stay null until Init runs, so the Configure methods must be called after
        /// Init.
        /// </summary>
        public static DevFeatures Dev { get; private set; }
        public static ReportingFeatures Reporting { get; private set; }

        public static void Init()
        {
            Dev = new DevFeatures();
            Reporting = new ReportingFeatures();
            // Registration has to come before LoadFeatures below, because loading restores only
            // entries that are already registered; each name starts disabled.
            Reporting
                .RegisterFeature("ArtNet")
                .RegisterFeature("Simulation")
                .RegisterFeature("Connection")
                .RegisterFeature("CoreService")
                .RegisterFeature("Wifi")
                .RegisterFeature("RemoteControl")
                .RegisterFeature("Tiamat")
                .RegisterFeature("FirmwareBroadcast")
                .RegisterFeature("FirmwareBroadcastScheduler")
                .RegisterFeature("KeypadLogging")
                .RegisterFeature("Wheel")
                ;

            LoadFeatures(Dev, SelmerelPref.dev_features);
            LoadFeatures(Reporting, SelmerelPref.reporting_features);
            // The logger categories are derived by re-serialising the loaded Reporting set, so
            // they hold the names of its enabled switches.
            UpdateLoggerActiveCategories();
            SystemInfo.Current.DeveloperMode = Dev.DeveloperMode;
        }

        private static void UpdateLoggerActiveCategories()
        {
            // Reuses the persisted format: with the Downloads property and the registered Wifi
            // entry enabled, SaveFeatures gives "Downloads&Wifi", which splits into the categories
            // Downloads and Wifi.
            Logger.ActiveCategories = SaveFeatures(Reporting)
                .Split('&')
                .Where(x => !string.IsNullOrEmpty(x))
                .ToList();
        }

        public static async void ConfigureDevFeatures()
        {
            var popup = new FeaturesPopup(Dev)
            {
                Title = "Dev Features",
            };
            // Any result other than Ok leaves both the Dev object and the stored preference
            // unchanged, because the popup writes values back only in its OK handler.
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            if (result != PopupResult.Ok)
                return;
            SelmerelPref.dev_features = SaveFeatures(Dev);
            SystemInfo.Current.DeveloperMode = Dev.DeveloperMode;
            // After the new values are saved and applied, navigation restarts from the splash
            // screen.
            AppNavigation.Current.StartSplash();
        }

        public static async void ConfigureLoggingFeatures()
        {
            var popup = new FeaturesPopup(Reporting)
            {
                Title = "Logging Features",
            };
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            if (result != PopupResult.Ok)
                return;
            SelmerelPref.reporting_features = SaveFeatures(Reporting);
            // Logging changes take effect at once by refreshing Logger.ActiveCategories, with no
            // restart.
            UpdateLoggerActiveCategories();
        }

        private static void LoadFeatures(Features features, string data)
        {
            // Empty segments are dropped, so stray or doubled ampersands in the stored value are
            // ignored.
            var list = data
                .Split('&')
                .Where(x => !string.IsNullOrEmpty(x))
                .ToList();
            // Every public property of the runtime type is assigned, whether or not it carries
            // FeatureAttribute; SetValue with a bool throws for a property of another type or one
            // without a setter.
            foreach (var property in features.GetType().GetProperties())
            {
                var value = list.Contains(property.Name);
                property.SetValue(features, value);
            }
            // Property names and registered names are matched against the same list, so a
            // registered entry sharing a property's name follows the same saved value.
            var registeredFeatures = features.GetRegisteredFeatures();
            if (registeredFeatures != null)
            {
                foreach (var feature in registeredFeatures)
                {
                    var value = list.Contains(feature.Name);
                    feature.Value = value;
                }
            }
        }

        private static string SaveFeatures(Features features)
        {
            var list = new System.Collections.Generic.List<string>();
            foreach (var property in features.GetType().GetProperties())
            {
                // Only the first custom attribute is checked, so a property is saved only when
                // FeatureAttribute comes first among its attributes and its value is true.
                var attr = property.GetCustomAttributes(true).FirstOrDefault() as FeatureAttribute;
                if (attr != null && (bool)property.GetValue(features))
                    list.Add(property.Name);
            }
            var registeredFeatures = features.GetRegisteredFeatures();
            if (registeredFeatures != null)
            {
                foreach (var feature in registeredFeatures)
                {
                    if (feature.Value)
                        list.Add(feature.Name);
                }
            }
            // For example, DeveloperMode and Geo enabled on a set with no registered entries give
            // "DeveloperMode&Geo"; properties come first, then registered names in registration
            // order.
            return string.Join("&", list);
        }
    }

    public class DevFeatures : Features
    {
        [Feature("1 Developer mode")]
        public bool DeveloperMode { get; set; }

        [Feature("2 Developer pin 9999")]
        public bool DeveloperPin9999 { get; set; }

        [Feature("5 BT: Disable bin mode")]
        public bool BinModeDisable { get; set; }

        [Feature("8 COMMAND DEBUGGER")]
        public bool BleDebug { get; set; }

        [Feature("10 Geo")]
        public bool Geo { get; set; }

        [Feature("11 Map")]
        public bool Map { get; set; }

        [Feature("12 Ignore Wifi reminder")]
        public bool IgnoreWifiReminder { get; set; }

        [Feature("13 Firmware broadcast upload progress")]
        public bool FirmwareBroadcastUploadProgress { get; set; }

        [Feature("14 Debug colors")]
        public bool ShowDebugColors { get; set; }

        [Feature("15 SimulateBridge")]
        public bool SimulateBridge { get; set; }
    }

    /// <summary>
    /// Marks a bool property as a switch the user can see. Title is the label shown in
    /// FeaturesPopup, while the property name, not the title, is what gets persisted.
    /// </summary>
    public class FeatureAttribute : Attribute
    {
        public string Title { get; }

        public FeatureAttribute(string title)
        {
            Title = title;
        }
    }

    public abstract class Features
    {
        /// <summary>
        /// A switch added at runtime by name; Name is what gets persisted and matched on load, and
        /// Value holds the current state.
        /// </summary>
        public class Feature
        {
            public string Name;
            public bool Value;
        }

        /// <summary>
        /// Created by the first RegisterFeature call, so it stays null for a set that never
        /// registers anything, such as Dev after Init; every caller of GetRegisteredFeatures here
        /// checks for null.
        /// </summary>
        private System.Collections.Generic.List<Feature> _registeredFeatures;

        public System.Collections.Generic.List<Feature> GetRegisteredFeatures()
        {
            return _registeredFeatures;
        }

        /// <summary>
        /// Returns this so registrations can be chained as in Init. Names are not checked for
        /// duplicates, so registering a name twice adds two entries.
        /// </summary>
        public Features RegisterFeature(string name)
        {
            if (_registeredFeatures == null)
            {
                _registeredFeatures = new System.Collections.Generic.List<Feature>();
            }

            var f = new Feature
            {
                Name = name,
                Value = false,
            };
            _registeredFeatures.Add(f);
            return this;
        }

        /// <summary>
        /// Updates the first entry whose name matches exactly; with no entries at all it does
        /// nothing, and an unknown name breaks into the debugger and is ignored.
        /// </summary>
        public Features SetFeature(string name, bool value)
        {
            if (_registeredFeatures == null)
            {
                return this;
            }

            var feature = _registeredFeatures.FirstOrDefault(f => f.Name.Equals(name));
            if (feature == null)
            {
                Debugger.Break();
                return this;
            }
            feature.Value = value;
            return this;
        }
    }

    public class FeaturesPopup : SelmerelPopup
    {
        private readonly Features _features;
        private readonly System.Collections.Generic.List<FeatureSwitch> _controls;

        /// <summary>
        /// Builds one switch per FeatureAttribute property, then one per registered entry, seeding
        /// each with the current value; the Features object is not changed until OK.
        /// </summary>
        public FeaturesPopup(Features features)
        {
            _features = features;
            _controls = new System.Collections.Generic.List<FeatureSwitch>();

            IsModal = true;

            var stack = new StackLayout
            {
                Spacing = SelmerelSizes.Spacing,
            };

            foreach (var property in features.GetType().GetProperties())
            {
                var attr = property.GetCustomAttributes(true).FirstOrDefault() as FeatureAttribute;
                if (attr == null)
                    continue;
                var value = (bool)property.GetValue(features);
                var control = new PropertyFeatureSwitch(property, attr.Title, value);
                _controls.Add(control);
            }

            var registeredFeatures = features.GetRegisteredFeatures();
            if (registeredFeatures != null)
            {
                foreach (var feature in registeredFeatures)
                {
                    // Registered entries are labelled with their name plus an asterisk, which sets
                    // them apart from the attribute-titled properties.
                    var control = new RegisteredFeatureSwitch(feature, feature.Name, feature.Value);
                    _controls.Add(control);
                }
            }

            foreach (var control in _controls)
            {
                stack.Children.Add(control);
            }

            // The switches scroll inside a view capped at half the screen height.
            var scroll = new ScrollView
            {
                HeightRequest = SelmerelSizes.ScreenHeight * 0.5,
                Content = stack,
            };

            Content = scroll;

            AddButton(Localization.Current.general_ok, OkHandler);
            AddButton(Localization.Current.general_cancel, CancelHandler);
        }

        private void OkHandler(object sender, EventArgs e)
        {
            // Each switch writes its own toggle state back, either through reflection or into its
            // Feature entry; PopupResult is set to Ok only here, and the Configure methods test
            // for that.
            foreach (var control in _controls)
            {
                control.Save(_features);
            }
            PopupResult = PopupResult.Ok;
            Close();
        }

        private void CancelHandler(object sender, EventArgs e)
        {
            // Closes without writing any switch back, so toggles made in the popup are discarded.
            Close();
        }

        private abstract class FeatureSwitch : SwitchWithLabel
        {
            protected FeatureSwitch(string title, bool value) : base(title, value)
            {
                Label.TextColor = Colors.White;
                Label.FontAttributes = FontAttributes.Bold;
            }

            public virtual void Save(Features features)
            {
            }
        }
        private class PropertyFeatureSwitch : FeatureSwitch
        {
            private readonly PropertyInfo _property;

            public PropertyFeatureSwitch(PropertyInfo property, string title, bool value) : base(title, value)
            {
                _property = property;
            }

            public override void Save(Features features)
            {
                // Writes to the Features instance passed in, using the PropertyInfo captured at
                // construction.
                _property.SetValue(features, Switch.IsToggled);
            }
        }

        private class RegisteredFeatureSwitch : FeatureSwitch
        {
            private readonly Features.Feature _feature;

            public RegisteredFeatureSwitch(Features.Feature feature, string title, bool value) : base(title + "*", value)
            {
                _feature = feature;
            }

            public override void Save(Features features)
            {
                // Ignores the argument and updates the Feature object captured at construction,
                // which is the same object held in the registered list.
                _feature.Value = Switch.IsToggled;
            }
        }
    }

    public class ReportingFeatures : Features
    {
        [Feature("Light change name")]
        public bool LightChangeName { get; set; }

        [Feature("Downloads")]
        public bool Downloads { get; set; }

        [Feature("BT Host (Bridge) Update")]
        public bool BridgeUpdate { get; set; }

        [Feature("App lifecycle")]
        public bool App { get; set; }

        [Feature("File Transfer")]
        public bool FileTransfer { get; set; }

        [Feature("Remote Control")]
        public bool RemoteControl { get; set; }

        [Feature("CRMX")]
        public bool Crmx { get; set; }

        [Feature("Acks")]
        public bool Acks { get; set; }

        [Feature("Layers")]
        public bool Layers { get; set; }
    }
}
