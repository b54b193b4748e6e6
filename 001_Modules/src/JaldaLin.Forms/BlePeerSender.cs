/*
 * Sends one byte payload to a BLE peer over a fresh connection on each call, and implements the
 * controller client callbacks only as logging. The constructor creates one BleController and
 * registers this object as its client. Send then opens that controller, connects to the address,
 * writes, disconnects and closes it, waiting one second between steps.
 */
namespace JaldaLin
{
    public class BlePeerSender : IPeerConfigSender, IControllerClient
    {
        private const string TAG = "PassControlLogging/BlePeerSender";

        private System.Threading.CancellationTokenSource _cts;

        private readonly BleController _controller;

        public async System.Threading.Tasks.Task Send (string address, byte[] bytes)
        {
            Logger.Info("PassControlLogging/BlePeerSender", "", "Send", 25);
            if (this._cts != null)
            {
                Logger.Error("PassControlLogging/BlePeerSender", "Send data to " + address + " already in process", "Send", 29);
            }
            try
            {
                this._cts = new System.Threading.CancellationTokenSource();
                // If this token is ever cancelled, the registered callback disconnects without a
                // token and then closes the controller, so a cancelled send still tears the link
                // down.
                this._cts.Token.Register(async () =>
                {
                    await this._controller.Disconnect(default(System.Threading.CancellationToken));
                    this._controller.Close();
                });
                this._controller.Open();
                await System.Threading.Tasks.Task.Delay(1000);
                // The result's Success flag chooses between writing the payload and the failure
                // branch. Both branches, and the catch, end by closing the controller.
                if ((await this._controller.Connect(address, this._cts.Token)).Success)
                {
                    await System.Threading.Tasks.Task.Delay(1000);
                    this._controller.Write(bytes);
                    await System.Threading.Tasks.Task.Delay(1000);
                    if (!(await this._controller.Disconnect(this._cts.Token)))
                    {
                        Logger.Error("PassControlLogging/BlePeerSender", "Can't disconnect from " + address, "Send", 61);
                    }
                    this._controller.Close();
                }
                else
                {
                    Logger.Error("PassControlLogging/BlePeerSender", "Can't establish connection to " + address, "Send", 49);
                    this._controller.Close();
                }
            }
            catch (System.Exception e)
            {
                Logger.Error("PassControlLogging/BlePeerSender", e, "", "Send", 68);
                this._controller.Close();
            }
            finally
            {
                // The token source is disposed and cleared on every exit path, so _cts is null
                // again once Send finishes.
                this._cts?.Dispose();
                this._cts = null;
            }
        }

        public void OnResponse (string response)
        {
            Logger.Info("PassControlLogging/BlePeerSender", "", "OnResponse", 78);
        }

        public void OnPeripheralDisconnected (bool offline)
        {
            Logger.Info("PassControlLogging/BlePeerSender", "", "OnPeripheralDisconnected", 83);
        }

        public BlePeerSender ()
        {
            this._controller = new BleController(BleContext.CreateForPassOnControl());
            this._controller.Init(this);
        }
    }
}
