using System;
using Selmerel;


namespace JaldaLin
{
    public static class ProductActions
    {
        /// <summary>
        /// action values: 1 is latest, 2 is last, 3 is custom. Any other value breaks into the
        /// debugger and then continues with type Latest and a null version.
        /// </summary>
        public static void DoStartAction(ProductInfo info, Int32 action)
        {
            if (!info.CanStartAction())
            {
                return;
            }

            FirmwareUpdateTypes type = FirmwareUpdateTypes.Latest;
            FirmwareVersion version = null;
            switch (action)
            {
                case 1:
                    type = FirmwareUpdateTypes.Latest;
                    version = info.Latest;
                    Tiamat.Track(Tiamat.Events.UpdateLatest);
                    break;

                case 2:
                    type = FirmwareUpdateTypes.Last;
                    version = info.Last;
                    Tiamat.Track(Tiamat.Events.UpdateLast);
                    break;

                case 3:
                    type = FirmwareUpdateTypes.Custom;
                    version = info.Custom;
                    Tiamat.Track(Tiamat.Events.UpdateCustom);
                    break;

                default:
                    System.Diagnostics.Debugger.Break();
                    break;
            }

            DoStartAction(info, version, type);
        }

        /// <summary>
        /// Bridges upload the version directly. Lights go through the broadcast scheduler.
        /// </summary>
        private static void DoStartAction(ProductInfo info, FirmwareVersion version, FirmwareUpdateTypes type)
        {
            if (info.IsBridge)
            {
                DoStartActionForBridge(version);
            }
            else
            {
                DoStartActionForLight(info, version, type);
            }
        }

        private static async void DoStartActionForBridge(FirmwareVersion version)
        {
            var message = Localization.Format(Localization.Current.todo_upload_consequences, version.VersionStringUser);
            if (!await SelmerelNavigation.Current.DisplayConfirmationAlert(message))
            {
                return;
            }

            // The app returns to the root page before the bridge upload starts.
            await SelmerelNavigation.Current.PopToRootAsync();
            await BridgeService.Current.UploadSpecificVersion(version);
        }

        /// <summary>
        /// overwrite decides whether lights already running a newer version get downgraded. It
        /// stays true for Last and Custom.
        /// </summary>
        private static async void DoStartActionForLight(ProductInfo info, FirmwareVersion version, FirmwareUpdateTypes type)
        {
            var overwrite = true;
            if (type == FirmwareUpdateTypes.Latest)
            {
                // The user is asked only when some light reports a build above the chosen latest
                // version. Otherwise overwrite becomes false and no light is downgraded.
                var maxVersion = FirmwareVersion.CreateFromVersionNumber(info.MaxBuildNumber);
                if (maxVersion.CompareTo(version) > 0)
                {
                    var result = await SelmerelNavigation.Current.CreateAlert()
                        .SetTitle("WARNING!")
                        .SetMessage(
                            "SOME LIGHTS HAVE NEWER VERSION.\n\n" +
                            "YOU CAN UPDATE ONLY OLDER VERSIONS OR ALSO DOWNGRADE NEWER VERSIONS\n\n" +
                            "Please only do this if lights previously worked with the old version.")
                        .AddAccept("Only update")
                        .AddDestruction("Downgrade")
                        .AddCancel()
                        .Display();

                    // -3 aborts. -2 keeps overwrite true, so newer lights are downgraded. Any
                    // other result updates only older lights.
                    if (result == -3)
                    {
                        return;
                    }

                    if (result != -2)
                    {
                        overwrite = false;
                    }
                }
                else
                {
                    overwrite = false;
                }
            }
            else if (type == FirmwareUpdateTypes.Last)
            {
                if (!await SelmerelNavigation.Current.CreateAlert()
                    .SetTitle("WARNING!")
                    .SetMessage(
                        "YOU ARE DOWNGRADING TO AN OLDER VERSION.\n\n" +
                        "Please only do this if lights previously worked with the old version.")
                    .DisplayConfirmationOkCancel())
                {
                    return;
                }
            }
            else if (type == FirmwareUpdateTypes.Custom)
            {
                if (!await SelmerelNavigation.Current.CreateAlert()
                    .SetTitle("WARNING!")
                    .SetMessage(
                        "YOU ARE CHANGING TO A CUSTOM VERSION.\n\n" +
                        "THIS MAY ALSO DOWNGRADE YOUR LIGHTS IF NEEDED.\n\n" +
                        "Please only do this if it was confirmed by the Selmerel support.")
                    .DisplayConfirmationOkCancel())
                {
                    return;
                }
            }

            var mode = UpdateTools.UpdateMode();
            // Schedulable mode is not handled here and stops after a debugger break.
            if (mode == FirmwareUpdateMode.Schedulable)
            {
                System.Diagnostics.Debugger.Break();
                return;
            }

            // In Simple mode only one broadcast runs, so a running one is stopped once the user
            // confirms.
            if (mode == FirmwareUpdateMode.Simple)
            {
                var text = FirmwareBroadcaster.Current.IsWorking ? "Stop running other update and start this one?" : "Start update?";
                if (!await SelmerelNavigation.Current.DisplayConfirmationAlert(text))
                {
                    return;
                }

                if (FirmwareBroadcaster.Current.IsWorking)
                {
                    FirmwareBroadcaster.Current.Stop();
                }
            }

            // Only Classic mode schedules the task as exclusive and leaves the page afterwards.
            var exclusive = mode == FirmwareUpdateMode.Classic;

            FirmwareBroadcastScheduler.Current.ScheduleNewTask(info.Key, version, overwrite, exclusive);
            if (mode == FirmwareUpdateMode.Classic)
            {
                await SelmerelNavigation.Current.PopAsync();
            }
        }

        public static async void DoStopAction()
        {
            if (!await SelmerelNavigation.Current.DisplayConfirmationAlert())
            {
                return;
            }

            // In Schedulable mode, stopping switches the mode back to Simple instead of stopping
            // the broadcaster.
            if (UpdateTools.UpdateMode() == FirmwareUpdateMode.Schedulable)
            {
                UpdateTools.UpdateMode(FirmwareUpdateMode.Simple);
            }
            else
            {
                FirmwareBroadcaster.Current.Stop();
            }
            Tiamat.Track(Tiamat.Events.UpdateStop);
        }

        public static async void DoRebootAction()
        {
            if (!await SelmerelNavigation.Current.DisplayConfirmationAlert())
            {
                return;
            }

            FirmwareBroadcaster.Current.RebootLights();
            Tiamat.Track(Tiamat.Events.RebootLights);
        }
    }

}
