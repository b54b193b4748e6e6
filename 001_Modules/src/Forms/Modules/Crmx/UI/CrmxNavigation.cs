/*
 * Static entry points for the CRMX screens. Main turns the power override on, reads the current
 * mode and opens the main popup in that mode, then turns the override off once the popup closes.
 * The remaining methods open the linking, unlinking, coexistence, tester and link-key screens, and
 * send a device command only after the user accepts. Device calls run behind a cancellable
 * progress popup, and errors are shown as alerts after it closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class CrmxNavigation
    {
        public static async void Main()
        {
            // tx stays null if the mode read is cancelled or fails, and in that case no popup
            // opens.
            bool? tx = null;
            if (BridgeData.Current.IsSimulation())
            {
                tx = true;
            }
            else
            {
                CancellationTokenSource cts = new CancellationTokenSource();
                var progress = new SelmerelProgressPopup(cts: cts);
                SelmerelNavigation.Current.ShowPopup(progress);
                string errorMessage = null;
                try
                {
                    progress.Message = "CRMX_OVERRIDE_POWER_1500(on)...";
                    // Power is overridden before the mode is read, and both calls share the
                    // progress popup's token.
                    await CrmxCore.OverridePower_1500(true, cts);
                    progress.Message = "CRMX_RXTX_MODE_1503...";
                    tx = await CrmxCore.RxTxMode_1503(null, cts);
                }
                catch (TaskCanceledException) { }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                }
                finally
                {
                    SelmerelNavigation.Current.ClosePopup(progress);
                }

                if (errorMessage != null)
                {
                    await SelmerelNavigation.Current.DisplayAlert(errorMessage);
                }
            }
          

            if (tx != null)
            {
                CrmxMainPopup popup = new CrmxMainPopup((bool)tx);
                await SelmerelNavigation.Current.ShowPopup(popup);
            }

            //power off on exit
            if (BridgeData.Current.IsSimulation())
            {
                return;
            }
            // Runs after the awaited popup closes. It also runs when the popup never opened
            // because the mode read failed or was cancelled.
            CrmxCore.OverridePower_1500_Sync(false);


        }


        public static async void LinkWithLights()
        {
            CrmxLinkWithLightsPopup popup = new CrmxLinkWithLightsPopup();
            // The link popup reports Accepted only after its progress animation completes;
            // cancelling skips the linking command.
            if (await SelmerelNavigation.Current.ShowPopup(popup) != PopupResult.Accepted)
            {
                return;
            }

            CrmxCore.Linking_1504(true);
        }

        public static async void UnlinkAllLights()
        {
            if (!await SelmerelNavigation.Current.CreateAlert()
                .SetTitle(AppInfo.AppName + "!!!")
                .SetMessage(Localization.Current.todo_crmx_press_to_unlink)
                .AddAccept(Localization.Current.todo_crmx_unlink)
                .AddCancel()
                .DisplayConfirmation())
            {
                return;
            }

            CrmxCore.Linking_1504(false);
        }

        public static void DmxTester()
        {
            CrmxDmxTesterPopup popup = new CrmxDmxTesterPopup();
            SelmerelNavigation.Current.ShowPopup(popup);
        }

        /// <summary>
        /// Holds the last accepted blacklist and is assigned only in simulation. When set, it
        /// replaces the device reply, so simulated edits persist between openings.
        /// </summary>
        private static byte[] _blacklist;

        public static async void CoexistenceSettings()
        {

            CancellationTokenSource cts = new CancellationTokenSource();
            var progress = new SelmerelProgressPopup(cts: cts);
            SelmerelNavigation.Current.ShowPopup(progress);
            string errorMessage = null;
            try
            {
                // Starts from the read-request bytes; the reply to this first call seeds the
                // settings popup.
                byte[] blacklist = CrmxTools.BlacklistGetReadBytes();
                blacklist = await CrmxCore.BlackList_1508(blacklist, cts);
                if (_blacklist != null)
                {
                    blacklist = _blacklist;
                }
                var popup = new CrmxCoexistenceSettingsPopup(blacklist);
                // The progress popup stays open from before the read until finally, so it spans
                // the settings popup too. An early return still reaches finally and closes it.
                PopupResult result = await SelmerelNavigation.Current.ShowPopup(popup);
                if (result != PopupResult.Accepted)
                {
                    return;
                }

                byte[] blacklistNew = popup.GetResults();

                if (BridgeData.Current.IsSimulation())
                {
                    _blacklist = blacklistNew;
                }
                else
                {
                    // The edited list is written back only on real hardware, reusing the same
                    // token.
                    await CrmxCore.BlackList_1508(blacklistNew, cts);
                }
            }
            catch (TaskCanceledException) { }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
            finally
            {
                SelmerelNavigation.Current.ClosePopup(progress);
            }

            if (errorMessage != null)
            {
                await SelmerelNavigation.Current.DisplayAlert(errorMessage);
            }
        }

        public static View CreateButton_LinkWithKeyCommand141_1510(Func<IEnumerable<ILight>> lights)
        {
            TextButton button = new TextButton { Text = "Link by LINK KEY" };
            button.Clicked += (a, b) =>
            {
                // The lights factory runs at click time, so the lights used are the ones current
                // when the button is pressed.
                LinkWithKeyCommand141_1510(lights());
            };
            return button;
        }

        /// <summary>
        /// Shows the link-key popup seeded from saved preferences and saves the accepted key, mode
        /// and universe back. It then builds the command payload and sends it with the uuids of the
        /// given lights, or with no uuid list when lights is null. Any exception, including an
        /// unparsable key, ends in a FAILED alert.
        /// </summary>
        public static async void LinkWithKeyCommand141_1510(IEnumerable<ILight> lights)
        {
            try
            {
                string key = SelmerelPref.crmx_link_key;
                bool single = SelmerelPref.crmx_link_key_mode;
                int universe = SelmerelPref.crmx_link_key_universe;

                var popup = new CrmxLinkKeyPopup(key, single, universe, false);
                PopupResult result = await SelmerelNavigation.Current.ShowPopup(popup);
                if (result != PopupResult.Accepted)
                {
                    return;
                }

                key = popup.Key;
                single = popup.Mode;
                universe = popup.Universe;

                SelmerelPref.crmx_link_key = key;
                SelmerelPref.crmx_link_key_mode = single;
                SelmerelPref.crmx_link_key_universe = universe;

                
                byte[] payload = CrmxTools.GetLinkKey141Payload(lights != null, key, single, universe);
                // A null payload is turned into an exception so it reaches the same alert as other
                // failures.
                if (payload == null)
                {
                    throw new Exception("Failed to parse payload");
                }

                IEnumerable<long> uuids = null;
                if (lights != null)
                {
                    uuids = lights.Select(l => l.Uuid);
                }
                CrmxCore.LinkWithKeyCommand141_1510(uuids, payload);
            }
            catch (Exception ex)
            {
                SelmerelNavigation.Current.DisplayAlert("FAILED:" + ex.Message);
            }
        }
    }
}
