/*
 * Receives Bluetooth adapter state broadcasts and calls the Central's StateChangedHandler only
 * when the adapter has reached On or Off, so transitional states such as turning on or off are
 * ignored.
 */
using Android.Bluetooth;
using Android.Content;

namespace JaldaLin.BleCore.Droid
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class AdapterActionStateChangedBroadcastReceiver : BroadcastReceiver
    {
        private readonly Central _central;
        public AdapterActionStateChangedBroadcastReceiver() { }
        public AdapterActionStateChangedBroadcastReceiver(Central central) { _central = central; }

        public override void OnReceive(Context context, Intent intent)
        {
            // int.MinValue is the fallback when the intent has no state extra; it matches neither
            // On nor Off, so nothing is called.
            var state = intent.GetIntExtra(BluetoothAdapter.ExtraState, int.MinValue);
            if (state == (int) Android.Bluetooth.State.On || state == (int) Android.Bluetooth.State.Off)
            {
                _central.StateChangedHandler();
            }
        }
    }
}
