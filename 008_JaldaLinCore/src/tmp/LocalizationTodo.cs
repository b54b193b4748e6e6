/*
 * Supplies pass-through helpers and fixed English strings kept outside Language. Localize reflects
 * only on the Current language object, so it never reaches them.
 */
using System;

namespace JaldaLin
{
    public static class LocalizationTodo
    {
        /// <summary>
        /// Returns the receiver unchanged, including null, so a call on a literal displays that
        /// literal as written.
        /// </summary>
        public static string TODO(this String me) { return me; }
        public static string DevTODO(string text) { return text; }

        /// <summary>
        /// Public, static and mutable; the text stays the same whichever language Init picked.
        /// </summary>
        public static string feature_not_supported = "This feature is not supported by you device. Please contact us for help.";
        public static string enabling_bluetooth_interface = "Enabling Bluetooth interface...";
        public static string failed_to_enable_bluetooth_interface = "Failed to enable Bluetooth interface.";
        public static string bluetooth_interface_is_disabled_or_permission_to_it_not_granted = "Bluetooth interface is disabled or permission to it not granted.";
        public static string location_switched_off_on_this_device = "Location is switched off on this device. JaldaLin may not find any BT peripherals in this state. Open device settings to fix it?";
        public static string target_edit_remove_flow_set_position_confirmation = "Remove this position from flow set?";
    }
}
