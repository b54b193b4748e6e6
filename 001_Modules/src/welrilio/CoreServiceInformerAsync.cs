/*
 * Polls the bridge once a second with an info command and disconnects after 30 consecutive polls
 * in which Bluetooth is not required. Worker stores its CancellationTokenSource in _cts before its
 * first await, so Stop right after Start still cancels it. A cancelled delay leaves the loop
 * through the outer catch.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
	public class CoreServiceInformerAsync : ICoreServiceInformer
	{
		private const string TAG = "CoreService/CoreServiceInformerAsync";

		private CancellationTokenSource _cts;

		public CoreServiceInformerAsync()
		{
			Logger.Info("CoreService/CoreServiceInformerAsync", "", ".ctor", 19);
		}

		public void Start()
		{
			Logger.Info("CoreService/CoreServiceInformerAsync", "", "Start", 24);
			if (_cts != null)
			{
				Debugger.Break();
			}
			Worker();
		}

		public void Stop()
		{
			Logger.Info("CoreService/CoreServiceInformerAsync", "", "Stop", 36);
			_cts?.Cancel();
		}

		private async void Worker()
		{
			CancellationTokenSource cts = _cts = new CancellationTokenSource();
			try
			{
				int i = 0;
				int disconnectCounter = 0;
				CoreServiceInformerHelper.OnStart();
				do
				{
					await Task.Delay(1000, _cts.Token);
					try
					{
						CoreService current = CoreService.Current;
						bool flag = BridgeData.Current.IsConnected;
						CoreServiceState state = current.State;
						bool flag2 = current.IsBluetoothRequired();
						Logger.Info("CoreService/CoreServiceInformerAsync", $"_runCounter:{i}, connected:{flag}, state:{state}, btRequired:{flag2}.", "Worker", 63);
						// disconnectCounter counts consecutive polls where IsBluetoothRequired is
						// false, and any poll where it is true resets it. The 30th such poll in a
						// row disconnects and ends the worker.
						bool num = false;
						if (!flag2)
						{
							disconnectCounter++;
							num = disconnectCounter >= 30;
						}
						else
						{
							disconnectCounter = 0;
						}
						if (num)
						{
							Logger.Info("CoreService/CoreServiceInformerAsync", "disconnect...", "Worker", 79);
							BridgeService.Current.Disconnect(false, null);
							return;
						}
						if (SelmerelPref.talkbackplus)
						{
							LightIdentifyHelper.UpdateLights();
						}
						int runCounter = i;
						i = runCounter + 1;
						BoxCommand infoCommand = CoreServiceInformerHelper.CreateInfoCommand(runCounter);
						// runCounter advances once per poll, and CreateInfoCommand uses it to
						// schedule the less frequent params.
						await CoreServiceInformerHelper.SendInfoAsync(infoCommand, _cts);
						continue;
					}
					catch (TaskCanceledException)
					{
						continue;
					}
					catch (Exception ex2)
					{
						Logger.Error("CoreService/CoreServiceInformerAsync", ex2, "", "Worker", 97);
						continue;
					}
				}
				while (!_cts.IsCancellationRequested);
				throw new TaskCanceledException();
			}
			catch (TaskCanceledException)
			{
			}
			catch (Exception ex)
			{
				Logger.Error("CoreService/CoreServiceInformerAsync", ex, "", "Worker", 111);
			}
			finally
			{
				// _cts is cleared only if it still holds this run's source, so a later Start's
				// source is not wiped.
				Interlocked.CompareExchange(ref _cts, null, cts);
			}
		}
	}
}
