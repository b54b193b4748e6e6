using System;

namespace JaldaLin
{
    /// <summary>
    /// The app's analytics calls: events and caught errors, written to the log.
    /// </summary>
    public static class Tiamat
    {
        private const String TAG = "Tiamat";

        public static class Events
        {
            public const string ButtonBlackout = "ButtonBlackout";
            public const string DeselectAll = "DeselectAll";
            public const string FixtureNumberAssistant = "FixtureNumberAssistant";
            public const string LightDetailPageAppear = "LightDetailPageAppear";
            public const string LightDetail_AntiFlickerPopupChanged = "LightDetail_AntiFlickerPopupChanged";
            public const string LightDetail_Bluetooth_Unbond = "LightDetail_Bluetooth_Unbond";
            public const string LightDetail_Crmx_Unpair = "LightDetail_Crmx_Unpair";
            public const string LightDetail_FanDMXChanged = "LightDetail_FanDMXChanged";
            public const string LightDetail_Fps = "LightDetail_Fps";
            public const string LightDetail_FresnelBatteryPriority = "LightDetail_FresnelBatteryPriority";
            public const string LightDetail_FresnelFanMode = "LightDetail_FresnelFanMode";
            public const string LightDetail_HideServiceInfoButton = "LightDetail_HideServiceInfoButton";
            public const string LightDetail_ImageSelect = "LightDetail_ImageSelect";
            public const string LightDetail_MasterPin = "LightDetail_MasterPin";
            public const string LightDetail_NameChanged = "LightDetail_NameChanged";
            public const string LightDetail_PowerButtonHit = "LightDetail_PowerButtonHit";
            public const string LightDetail_ResetButton_Msp430 = "LightDetail_ResetButton_Msp430";
            public const string LightDetail_RuntimePopupValueChanged = "LightDetail_RuntimePopupValueChanged";
            public const string LightDetail_ServiceInfoButton_Download = "LightDetail_ServiceInfoButton_Download";
            public const string LightDetail_ServiceInfoButton_Share = "LightDetail_ServiceInfoButton_Share";
            public const string LightDetail_ShowServiceInfoButton = "LightDetail_ShowServiceInfoButton";
            public const string LightDetail_StandbyChanged = "LightDetail_StandbyChanged";
            public const string LightDetail_TheftAlarmChanged = "LightDetail_TheftAlarmChanged";
            public const string LightDetail_TurnBy180 = "LightDetail_TurnBy180";
            public const string LightDetails_NextButton = "LightDetails_NextButton";
            public const string LightDetails_PrevButton = "LightDetails_PrevButton";
            public const string LightIdentifyActiveChanged = "LightIdentifyActiveChanged";
            public const string MagicWand = "MagicWand";
            public const string PageLights = "PageLights";
            public const string PageOpen_UpdateLights = "PageOpen_UpdateLights";
            public const string RebootLights = "RebootLights";
            public const string SearchforNewLights = "SearchforNewLights";
            public const string SelectAll = "SelectAll";
            public const string SideBarLights = "SideBarLights";
            public const string SidebarOpen = "SidebarOpen";
            public const string TabTargets = "TabTargets";
            public const string TurnOffHighlightingLights = "TurnOffHighlightingLights";
            public const string UpdateCustom = "UpdateCustom";
            public const string UpdateLast = "UpdateLast";
            public const string UpdateLatest = "UpdateLatest";
            public const string UpdateStop = "UpdateStop";
            public const string Utility_UpdateLightsSearch = "Utility_UpdateLightsSearch";
        }

        public static void Track(string eventName)
        {
            Logger.Info(TAG, eventName);
        }

        public static void ShitHappens(Exception exception, object details = null)
        {
            Logger.Error(TAG, exception, details?.ToString() ?? "");
        }
    }
}
