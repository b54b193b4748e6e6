using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Text;

namespace JaldaLin
{
	/// <summary>
	/// One name change. It sends the change once, then checks the light every second. True when the
	/// light's state matches the item; false after 30 failed checks, on an exception, or on Cancel.
	/// </summary>
	public class LightChangeNameWorker
	{
		private const string TAG = "LightChangeName/LightChangeNameWorker";

		// parameters
		private LightChangeNameItem _item;

		//----------------
		private readonly Timer _timer;
		private int _count;
		private TaskCompletionSource<bool> _tcs;

		//-------------------------------------------------------------
		public LightChangeNameWorker()
		{
			Logger.Info(TAG);
			_timer = new Timer(TimerHandler);
			_tcs = null;
		}

		//-------------------------------------------------------------
		public Task<bool> Start(LightChangeNameItem item)
		{
			Logger.Info(TAG, $"item:{item}");

			// store parameters
			_item = item;

			long uuid = _item.Light.Uuid;
			string name = _item.Name;
			long masterPin = _item.MasterPin;
			bool locked = _item.Locked;
			bool isFixtureNumber = _item.IsFixtureNumber;

			// send
			LightNameHelper.SendChangeLightNameCommand(uuid, name, masterPin, locked, isFixtureNumber);

			_count = 0;

			// start timer
			StartTimer();

			_tcs = new TaskCompletionSource<bool>();
			return _tcs.Task;
		}

		public void Cancel()
		{
			Logger.Info(TAG);
			// stop timer
			StopTimer();
			_tcs?.TrySetCanceled();
		}

		//-------------------------------------------------------------
		private void StartTimer()
		{
			Logger.Info(TAG);
			SystemThreadingTimerExtensions.Change(_timer, 1000, Timeout.Infinite);
		}
		private void StopTimer()
		{
			Logger.Info(TAG);
			// stop timer
			_timer.Stop();
		}

		//-------------------------------------------------------------
		private void TimerHandler(object state)
		{
			Logger.Info(TAG, $"_item:{(_item != null)}");

			// Step markers a1..b4 are added to the exception report to show how far the tick got.
			StringBuilder builder = new StringBuilder();
			try
			{
				builder.Append("a1");
				// s-old status
				ILight light = _item.Light;
				string name = _item.Name;
				_ = _item.MasterPin;
				bool locked = _item.Locked;
				bool isFixtureNumber = _item.IsFixtureNumber;

				// the uuid is read from header
				Logger.Info(TAG, $"name:{name}");

				bool verified = false;
				builder.Append("a2");
				// Verification per case. Deleting a fixture number needs IsTemporaryName off.
				// Setting a fixture number needs it on, with Name equal. A normal name needs the
				// lock state to match and the effective name (MainName when temporary, else Name)
				// to be equal.
				if (isFixtureNumber && string.IsNullOrEmpty(name))
				{
					builder.Append("a3");
					// fixture number is deleted (was not set before importing)
					verified = !light.IsTemporaryName;
				}
				else if (isFixtureNumber)
				{
					builder.Append("a4");
					verified = light.IsTemporaryName.Equals(isFixtureNumber) && light.Name.Equals(name);
				}
				else
				{
					builder.Append("a5");
					var newName = light.IsTemporaryName ? light.MainName : light.Name;
					verified = light.NameIsLocked.Equals(locked) && newName.Equals(name);
				}

				builder.Append("a6");
				if (verified)
				{
					builder.Append("a7");
					// ok name is set
					OnFinished(true);
					return;
				}

				// update count
				_count++;

				// max count reached?
				builder.Append("a8");
				// The limit is about 30 s: one check per second, each failed check counting once.
				if (_count == 30)
				{
					// exit with error, timeout
					OnFinished(false);
					return;
				}

				builder.Append("a9");
				// update name
				List<BoxCommand> commands = new List<BoxCommand>();
				ITarget target = TargetFactory.Create(light.Uuid);

				// build command
				builder.Append("b1");
				BoxCommand cmd = new BoxCommand();
				cmd.AddTarget(target);
				cmd.AddParam(603, $"{2:X2}");   // Get name -> no harm to do this again
				commands.Add(cmd);

				// we always need the maintained stuff (we also may be in the fixture view, with masterpin unlock procedure)
				builder.Append("b2");
				cmd = new BoxCommand();
				cmd.AddTarget(target);
				cmd.AddParam(603, $"{17:X2}"); // Get long name -> no harm to do this again
				commands.Add(cmd);

				// send
				builder.Append("b3");
				CoreService.Current.SendCommandsBatch(commands);

				// re-start
				builder.Append("b4");
				StartTimer();
			}
			catch (Exception e)
			{
				Tiamat.ShitHappens(e, builder.ToString());
				OnFinished(false);
			}
		}

		//-------------------------------------------------------------
		private void OnFinished(bool success)
		{
			Logger.Info(TAG, $"success:{success}");

			if (success)
			{
				// sync Name of device in box
				// ! important because some devices doesnt allow SETNAME, these can only
				// be detected by checking the fixture name after applying a template
				SyncSoloSetName(_item.Light);
			}

			// cancel timer
			_timer?.Stop();

			// Cleared so that a later Cancel or a second finish has no effect.
			_tcs?.TrySetResult(success);
			_tcs = null;

			// dispose
			_item = null;
		}
		
		/// <summary>
		/// Copies the light's current Name onto the stored single target with the same ProdId and
		/// light Uuid. Does nothing if there is no such target.
		/// </summary>
		private void SyncSoloSetName(ILight light)
		{
			ITarget target = DataService.Instance.FindTarget(t => t.Type == TargetTypes.Single && t.ProdId == light.ProdId && t.LightUuid == light.Uuid);
			if (target == null)
				return;

			target.Name = light.Name;
			DataService.Instance.UpdateTarget(target);
		}
	}
}
