/*
 * Polls the selected lights while the page is visible and redraws the controls. OnAppearing starts
 * a timer, and OnDisappearing stops it and drops the reference. Each tick requests light info,
 * rebuilds _data from the cache, and posts UpdateControls to the main thread.
 */
using System.Collections.Generic;
using System.Threading;
using Selmerel.UI.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public partial class MultiLightPage : BaseLightsDetailsPage
    {
        private DmxController _dmxController;
        private Timer _refreshTimer;
        private Label _enableBlueModeLabel;
        private SwitchButton _enableBlueModeButton;


        protected override void OnAppearing()
        {
            // First tick after 200 ms, then every 2000 ms; a new timer is created on every
            // appearance.
            _refreshTimer = new Timer(Refresh, null, 200, 2000);
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            _refreshTimer.Stop();
            _refreshTimer = null;
            base.OnDisappearing();
        }

        private void Refresh(object a)
        {
            RequestLightInfo();
            UpdateData();
            Device.BeginInvokeOnMainThread(UpdateControls);
        }

        private void RequestLightInfo()
        {
            // Two commands per light, each with parameter 603: one carries 1 and one carries 14,
            // formatted as two-digit uppercase hex ("01" and "0E").
            var commands = new List<BoxCommand>();
            foreach (var light in SelectedLights)
            {
                var cmd = new BoxCommand();
                var targetUuid = TargetFactory.Create(light.Uuid);
                cmd.AddTarget(targetUuid);
                cmd.AddParam(603, $"{1:X2}");
                commands.Add(cmd);
                cmd = new BoxCommand();
                cmd.AddTarget(targetUuid);
                cmd.AddParam(603, $"{14:X2}");
                commands.Add(cmd);
            }
            // The whole batch is skipped while MultiUuidSenderAsync is busy. Refresh still
            // rebuilds the data and controls from the cache, and the next tick tries again.
            if (!MultiUuidSenderAsync.IsBusy)
            {
                CoreService.Current.SendCommandsBatch(commands);
            }
        }
    }
}
