/*
 * Queues requests to the bridge, turns their commands into raw parameter strings and sends them
 * one at a time, retrying or dropping each one by transmit count, fault state and lifetime.
 * CoreServiceQueue's worker thread picks the head request, has CoreServiceProcessor build its
 * RawString once, and passes it to CoreService.SendRawString. ProcessResponse then acknowledges or
 * faults that request and wakes the worker. While building, the processor scales brightness
 * values, groups set addresses into bank masks under talkbackplus, and collects targets whose
 * program brightness or auto-beat state changed for DataService. CoreServiceResponse offers
 * lookups over the reply's param/value pairs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
	/// <summary>
	/// Builds one raw send string from a request's BoxCommands and, as a side effect, changes
	/// target state and reports changed targets to DataService. _masterValue is reset at the start
	/// of each ProcessTarget call, so overlapping builds on one instance would interfere with each
	/// other.
	/// </summary>
	public class CoreServiceProcessor
	{
		private readonly CoreService _service;
		private string _masterValue;

		public CoreServiceProcessor(CoreService service)
		{
			_service = service;
		}

		/// <summary>
		/// The single Command comes first, then the Commands list. A request with neither gives an
		/// empty list, and the built string then holds no commands.
		/// </summary>
		private IEnumerable<BoxCommand> GetRequestCommands(CoreServiceRequest request)
		{
			List<BoxCommand> list = new List<BoxCommand>();
			if (request.Command != null)
			{
				list.Add(request.Command);
			}
			if (request.Commands != null)
			{
				list.AddRange(request.Commands);
			}
			return list;
		}

		public void BuildRequestRawString(CoreServiceRequest request)
		{
			List<ITarget> updatedTargets = new List<ITarget>();
			bool flag = false;
			IEnumerable<BoxCommand> enumerable = GetRequestCommands(request);
			int cnt = enumerable.Count();
			BoxCommandBuffer boxCommandBuffer = new BoxCommandBuffer();
			// Any targeted command other than a brightness or lights-observer command postpones
			// the lights observer through AckReceiver.
			if (enumerable.Any((BoxCommand command) => !command.IsNoTargetCommand && !command.IsSetBrightnessCommand && !command.IsLightsObserverCommand))
			{
				AckReceiver.Current.DelayLightsObserver();
			}
			bool includeDmxProcess = enumerable.Any((BoxCommand command) => command.Params.ContainsKey(7007));
			// Targeted output is bracketed by 2012=0 here and 2012=1 at the end, the latter only
			// if a targeted command was written. 7007 is also reset to 0 up front.
			if (enumerable.Any((BoxCommand command) => !command.IsNoTargetCommand))
			{
				boxCommandBuffer.Add(2012, 0);
				boxCommandBuffer.Add(7007, 0);
			}
			foreach (BoxCommand item in enumerable)
			{
				if (item.IsNoTargetCommand)
				{
					// No-target commands are appended verbatim from their own string.
					string @string = item.GetString();
					boxCommandBuffer.Add(@string);
					continue;
				}
				if (item.IsSetBrightnessCommand)
				{
					boxCommandBuffer.AddSetCurrentSlot();
					// One "s804=" param holds, per target, two hex digits of set address followed
					// by two hex digits of inverted brightness. Example: address 3 with
					// DoubleToInt255 giving 200 appends "03", and 200^255=55 appends "37", so
					// "0337".
					StringBuilder stringBuilder = new StringBuilder("s804=");
					flag = true;
					foreach (ITarget target in item.TargetList)
					{
						int setAddress = target.SetAddress;
						double val = 0.0;
						// Flashing targets send full brightness and blackout sends 0; otherwise
						// brightness is combined with the program brightness.
						if (target.FlashingMaster || target.FlashingSubMaster)
						{
							val = 1.0;
						}
						else if (!target.Blackout)
						{
							val = target.Brightness;
							val = BrightnessConvert.MultiplyByDouble(val, target.ProgramBrightness);
						}
						stringBuilder.Append($"{setAddress:X2}{BrightnessConvert.DoubleToInt255(val) ^ 0xFF:X2}");
					}
					boxCommandBuffer.Add(stringBuilder.ToString());
					continue;
				}
				flag = true;
				// A null TargetList means the command applies to whatever DataService currently
				// has selected.
				IEnumerable<ITarget> selectedTargets = item.TargetList ?? DataService.Instance.GetSelectedTargets();
				bool nodesIncluded = selectedTargets.Any((ITarget t) => t.Type == TargetTypes.Node);
				bool flashingIncludedTargets = selectedTargets.Any((ITarget t) => t.FlashingMaster || t.FlashingSubMaster);
				if (!SelmerelPref.talkbackplus)
				{
					// Outside talkbackplus, 2003 is 1 when there is more than one target, more
					// than one command in the request, or a high-speed command; otherwise it is 0.
					int value = ((selectedTargets.Count() > 1 || cnt > 1 || item.IsHighSpeedCommand) ? 1 : 0);
					boxCommandBuffer.Add(2003, value);
				}
				// The slot carries the DMX-process flag when any command in the request has param
				// 7007 or this command addresses a node.
				bool includeDmxProcess2 = includeDmxProcess || nodesIncluded;
				boxCommandBuffer.AddSetCurrentSlot(1, includeDmxProcess2);
				if (SelmerelPref.talkbackplus)
				{
					// list holds the compacted addresses of all selected targets and is used later
					// for the shared normal params.
					List<ITarget> list = OptimizeTargets(selectedTargets);
					string text = "";
					List<ITarget> list2 = new List<ITarget>();
					foreach (ITarget item2 in selectedTargets)
					{
						// Consecutive targets with the same nonempty master-only value are
						// collected in list2. When the value changes, that group is flushed as
						// compacted address commands followed by param 7 with the previous value.
						// Example: values "128","128","64" send the first two addresses with 7=128
						// and hold the third for the trailing flush.
						string text2 = ProcessTarget(updatedTargets, item, item2, writeNormal: false, writeMaster: true);
						if (!text2.Equals(text) && text2.Length > 0 && text.Length > 0)
						{
							list2 = OptimizeTargets(list2);
							foreach (ITarget item3 in list2)
							{
								boxCommandBuffer.Add(BoxCommandFactory.BuildFromTarget(item3));
							}
							list2.Clear();
							boxCommandBuffer.Add(7, text);
						}
						if (text2.Length > 0)
						{
							list2.Add(item2);
						}
						text = text2;
					}
					if (list2.Count > 0)
					{
						list2 = OptimizeTargets(list2);
						foreach (ITarget item4 in list2)
						{
							boxCommandBuffer.Add(BoxCommandFactory.BuildFromTarget(item4));
						}
						list2.Clear();
						// The trailing group is flushed the same way, except that param 7 becomes
						// "255" if any selected target is flashing.
						if (flashingIncludedTargets)
						{
							text = "255";
						}
						boxCommandBuffer.Add(7, text);
					}
					if (selectedTargets.Any())
					{
						// Normal params are computed once against a fresh blank target. If the
						// result is longer than one character, it is sent after the addresses of
						// every selected target, so it applies to all of them together.
						ITarget target2 = TargetFactory.Create();
						string text3 = ProcessTarget(updatedTargets, item, target2, writeNormal: true, writeMaster: false);
						if (text3.Length > 1)
						{
							foreach (ITarget item5 in list)
							{
								boxCommandBuffer.Add(BoxCommandFactory.BuildFromTarget(item5));
							}
							boxCommandBuffer.Add(text3);
						}
					}
					continue;
				}
				// Without talkbackplus, each target gets its own address command followed by its
				// full param string, with master and normal values combined.
				foreach (ITarget item6 in selectedTargets)
				{
					boxCommandBuffer.Add(BoxCommandFactory.BuildFromTarget(item6));
					string value2 = ProcessTarget(updatedTargets, item, item6, writeNormal: true, writeMaster: true);
					boxCommandBuffer.Add(value2);
				}
			}
			if (flag)
			{
				boxCommandBuffer.Add(2012, 1);
			}
			// Targets collected while processing, such as program brightness or auto-beat changes,
			// are pushed to DataService before the observer refresh.
			DataService.Instance.UpdateTargets(updatedTargets);
			DataService.Instance.RefreshTargetObserver();
			string sendString = boxCommandBuffer.GetSendString();
			request.RawString = sendString;
		}

		/// <summary>
		/// Runs every param of the command through PostProcessParam for one target. With
		/// writeMaster alone it returns the last nonempty master value; otherwise it returns the
		/// normal params, plus param 7 when both modes are on. Params 36 and 64 are copied into the
		/// target's auto-beat config and fade, and a missing key or non-numeric value is ignored.
		/// </summary>
		private string ProcessTarget(List<ITarget> updatedTargets, BoxCommand requestCommand, ITarget target, bool writeNormal, bool writeMaster)
		{
			BoxCommand boxCommand = new BoxCommand();
			try
			{
				target.AutoBeatConfig = int.Parse(requestCommand.Params[36]);
			}
			catch (Exception)
			{
			}
			try
			{
				target.AutoBeatFade = int.Parse(requestCommand.Params[64]);
			}
			catch (Exception)
			{
			}
			if (requestCommand.Params.ContainsKey(7006))
			{
				// Passes true when 7006 is "0" and false for any other value.
				TapSyncHelper.SetManualBeat(requestCommand.Params[7006].Equals("0"));
			}
			// Reset per call because the field outlives each target. A later param with a master
			// value overwrites an earlier one.
			_masterValue = "";
			foreach (KeyValuePair<int, string> param in requestCommand.Params)
			{
				string masterValue = PostProcessParam(updatedTargets, target, boxCommand, param.Key, param.Value, writeNormal, writeMaster);
				if (masterValue.Length > 0)
				{
					_masterValue = masterValue;
				}
				if (writeMaster & writeNormal && masterValue.Length > 0)
				{
					boxCommand.AddParam(7, masterValue);
				}
			}
			if (SelmerelPref.talkbackplus)
			{
				boxCommand.CheckForMacro();
			}
			// Param 10002 is dropped after all params and CheckForMacro have run, so it never
			// reaches the output string.
			boxCommand.Params.Remove(10002);
			if (writeMaster && !writeNormal)
			{
				return _masterValue;
			}
			return boxCommand.GetString();
		}

		/// <summary>
		/// Handles one param. Normal output goes into command when writeNormal is set, and the
		/// return value is a master value or empty. Several cases also change target or append to
		/// updatedTargets.
		/// </summary>
		private string PostProcessParam(List<ITarget> updatedTargets, ITarget target, BoxCommand command, int paramName, string paramValue, bool writeNormal, bool writeMaster)
		{
			string result = "";
			switch (paramName)
			{
			case 805:
			{
				if (!writeNormal)
				{
					break;
				}
				// Speed is sent unchanged as 805 under talkbackplus; otherwise it is converted to
				// 8-bit and sent as param 4.
				int num = int.Parse(paramValue);
				if (SelmerelPref.talkbackplus)
				{
					command.AddParam(805, num);
					break;
				}
				int value = (int)SpeedConvert.To8bit(num);
				command.AddParam(4, value);
				break;
			}
			case 10003:
				// Under talkbackplus this yields only a master value: the raw brightness as 0–255,
				// or "0" on blackout. Otherwise it writes param 5 as brightness combined with
				// program brightness.
				if (SelmerelPref.talkbackplus)
				{
					if (writeMaster)
					{
						if (target.Blackout)
						{
							result = "0";
							break;
						}
						double num2 = target.Brightness;
						result = BrightnessConvert.DoubleToInt255(num2).ToString();
					}
					break;
				}
				if (writeNormal)
				{
					if (target.Blackout)
					{
						command.AddParam(5, "0");
						break;
					}
					double val = target.Brightness;
					val = BrightnessConvert.MultiplyByDouble(val, target.ProgramBrightness);
					command.AddParam(5, BrightnessConvert.ToString(val));
				}
				break;
			case 10000:
			{
				// This case acts on the master pass only.
				if (!writeMaster)
				{
					break;
				}
				if (target.Blackout)
				{
					if (SelmerelPref.talkbackplus)
					{
						result = "0";
						break;
					}
					int value3 = 5;
					if (SelmerelPref.talkbackplus)
					{
						value3 = 7;
					}
					command.AddParam(value3, "0");
					break;
				}
				bool flag = target.Type == TargetTypes.Master;
				// A value of "-1" means use the target's current brightness.
				double num3 = (paramValue.Equals("-1") ? target.Brightness : BrightnessConvert.StringToDouble(paramValue));
				if (!SelmerelPref.talkbackplus)
				{
					// A master target uses DataService's highest program brightness across
					// targets, and the debugger breaks if the observer's copy differs by more than
					// 0.0001.
					double targetsMaxProgramBrightness = target.ProgramBrightness;
					if (flag)
					{
						double maxProgramBrightness = TargetsObserver.MaxProgramBrightness;
						targetsMaxProgramBrightness = DataService.Instance.GetTargetsMaxProgramBrightness();
						if (Math.Abs(maxProgramBrightness - targetsMaxProgramBrightness) > 0.0001)
						{
							Debugger.Break();
						}
					}
					num3 = BrightnessConvert.MultiplyByDouble(num3, targetsMaxProgramBrightness);
				}
				if (SelmerelPref.talkbackplus)
				{
					result = BrightnessConvert.DoubleToInt255(num3).ToString();
				}
				else
				{
					command.AddParam(5, BrightnessConvert.ToString(num3));
				}
				break;
			}
			case 10001:
			{
				// On blackout without talkbackplus, only param 5 = "0" is written and program
				// brightness is left unchanged.
				if (target.Blackout && !SelmerelPref.talkbackplus)
				{
					if (writeNormal)
					{
						command.AddParam(5, "0");
					}
					break;
				}
				double num4 = BrightnessConvert.StringToDouble(paramValue);
				bool flag2 = target.Type == TargetTypes.Master;
				// A changed value on an ordinary target marks that target updated when writing
				// master and its Id is nonzero. A master target always pushes the value to every
				// target that differs from it.
				if (target.ProgramBrightness != num4 || flag2)
				{
					target.ProgramBrightness = num4;
					if (!flag2)
					{
						if (writeMaster && target.Id != 0)
						{
							updatedTargets.Add(target);
						}
					}
					else
					{
						foreach (ITarget target2 in DataService.Instance.GetTargets())
						{
							if (target2.ProgramBrightness != num4)
							{
								target2.ProgramBrightness = num4;
								if (writeMaster)
								{
									updatedTargets.Add(target2);
								}
							}
						}
					}
				}
				// The written value is the current master, combined with the target's submaster
				// when only sets are selected, then with the new value. Talkbackplus starts from
				// 1.0, so only the new value counts.
				double val = TargetsObserver.CurrentMaster;
				if (DataService.Instance.IsOnlySetTargetsSelected())
				{
					val = BrightnessConvert.MultiplyByDouble(val, target.Submaster);
				}
				if (SelmerelPref.talkbackplus)
				{
					val = 1.0;
				}
				val = BrightnessConvert.MultiplyByDouble(val, num4);
				if (writeNormal)
				{
					command.AddParam(5, BrightnessConvert.ToString(val));
				}
				break;
			}
			case 51:
				// For effect 15, values 0 and 1 swap, as do 2 and 3; any other value passes
				// unchanged.
				if (_service.GetCachedProgram().Effect == 15)
				{
					string text = paramValue;
					if (text.Equals("0"))
					{
						text = "1";
					}
					else if (text.Equals("1"))
					{
						text = "0";
					}
					else if (text.Equals("2"))
					{
						text = "3";
					}
					else if (text.Equals("3"))
					{
						text = "2";
					}
					if (writeNormal)
					{
						command.AddParam(51, text);
					}
				}
				else if (writeNormal)
				{
					command.AddParam(51, paramValue);
				}
				break;
			case 7006:
			{
				// "0" is not forwarded. A positive number is sent one lower, so "3" becomes 2, and
				// negative or non-numeric values are dropped.
				if (paramValue.Equals("0"))
				{
					break;
				}
				try
				{
					int num5 = int.Parse(paramValue);
					if (num5 > 0)
					{
						num5--;
						if (writeNormal)
						{
							command.AddParam(7006, num5);
						}
					}
				}
				catch (Exception)
				{
				}
				break;
			}
			case 60:
			{
				// "65535" means auto-beat is off.
				bool flag3 = !paramValue.Equals("65535");
				if (writeMaster)
				{
					// The flag passed is true only when auto-beat is enabled and manual beat is
					// not on.
					bool manual = !TapSyncHelper.IsManualBeat && flag3;
					IEnumerable<ITarget> autoBeatTargetsUpdate = DataService.Instance.GetAutoBeatTargetsUpdate(target, manual);
					updatedTargets.AddRange(autoBeatTargetsUpdate);
				}
				if (writeNormal)
				{
					if (flag3)
					{
						// Manual beat sends the tapped interval; otherwise 0 is sent, or 95 on a
						// non-box bridge.
						int value2 = (TapSyncHelper.IsManualBeat ? TapSyncHelper.Interval10ms : 0);
						if (value2 == 0 && !BridgeData.Current.IsBox())
						{
							value2 = 95;
						}
						command.AddParam(60, value2);
					}
					else
					{
						command.AddParam(60, 65535);
					}
				}
				break;
			}
			default:
				// Unlisted params pass through, but only in normal mode.
				if (writeNormal)
				{
					command.AddParam(paramName, paramValue);
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Keeps non-set targets, marks set addresses 1–256 (others are dropped) and splits them
		/// into eight banks of 32. Under talkbackplus, a bank with more than two addresses becomes
		/// one target of type 100+bank with a bit mask; otherwise each address becomes its own set
		/// target. Example: addresses 1, 2 and 5 give bits 0, 1 and 4, mask 0x13, type 100, while
		/// 33 and 34 stay as two set targets.
		/// </summary>
		private static List<ITarget> OptimizeTargets(IEnumerable<ITarget> targets)
		{
			List<ITarget> list = new List<ITarget>();
			bool[] array = new bool[256];
			foreach (ITarget target in targets)
			{
				if (target.Type == TargetTypes.Set)
				{
					if (target.SetAddress > 0 && target.SetAddress <= 256)
					{
						array[target.SetAddress - 1] = true;
					}
				}
				else
				{
					list.Add(target);
				}
			}
			for (int i = 0; i < 8; i++)
			{
				int num = 0;
				long num2 = 0L;
				for (int j = i * 32; j < i * 32 + 32; j++)
				{
					if (array[j])
					{
						num++;
						num2 |= 1L << j - i * 32;
					}
				}
				if (num > 2 && SelmerelPref.talkbackplus)
				{
					ITarget target2 = TargetFactory.Create();
					target2.Type = (TargetTypes)(100 + i);
					target2.SetMask = num2;
					// Inserting at index 0 reverses order: later banks and higher addresses come
					// first, and non-set targets end up last.
					list.Insert(0, target2);
					continue;
				}
				for (int k = i * 32; k < i * 32 + 32; k++)
				{
					if (array[k])
					{
						ITarget target3 = TargetFactory.Create();
						target3.Type = TargetTypes.Set;
						target3.SetAddress = k + 1;
						list.Insert(0, target3);
					}
				}
			}
			return list;
		}
	}
	/// <summary>
	/// Sends at most one request at a time from a long-running worker started in the constructor.
	/// _locker guards _queue and _currentRequest, and the AutoResetEvent wakes the worker after a
	/// push or a response.
	/// </summary>
	public class CoreServiceQueue
	{
		private const string TAG = "CoreService/CoreServiceQueue";

		private readonly CoreService _service;

		private readonly CoreServiceProcessor _processor;

		private readonly List<CoreServiceRequest> _queue;

		private CoreServiceRequest _currentRequest;

		private readonly AutoResetEvent _autoResetEvent;

		/// <summary>
		/// A value of 0 means no parsed response since start or since Offline, which disarms the 10
		/// s silence check.
		/// </summary>
		private int _lastParsedResponseTick;

		private readonly object _locker = new object();

		public CoreServiceQueue(CoreService service)
		{
			Logger.Info("CoreService/CoreServiceQueue", "", ".ctor", 29);
			_service = service;
			_processor = new CoreServiceProcessor(_service);
			_queue = new List<CoreServiceRequest>();
			_autoResetEvent = new AutoResetEvent(initialState: false);
			Task.Factory.StartNew(ProcessingThread, TaskCreationOptions.LongRunning);
		}

		/// <summary>
		/// After this, a late response is ignored because there is no current request.
		/// </summary>
		public void Reset()
		{
			Logger.Info("CoreService/CoreServiceQueue", "", "Reset", 41);
			lock (_locker)
			{
				Logger.Info("CoreService/CoreServiceQueue", "clearing...", "Reset", 45);
				_queue.Clear();
				_currentRequest = null;
			}
		}

		public int Count()
		{
			return _queue.Count;
		}

		public void PushRequest(CoreServiceRequest request)
		{
			Logger.Info("CoreService/CoreServiceQueue", $"request:{request}", "PushRequest", 58);
			lock (_locker)
			{
				// A front request goes ahead of all waiting ones and is picked once the current
				// request is finished.
				if (request.SendToFront)
				{
					_queue.Insert(0, request);
				}
				else
				{
					_queue.Add(request);
				}
			}
			_autoResetEvent.Set();
		}

		/// <summary>
		/// Each loop runs one Process pass under the lock, then waits for a signal: indefinitely
		/// when idle, otherwise up to the current request's remaining lifetime clamped at 0.
		/// Example: a request created at tick 1000 with additionalLifespan 500 and sent once has
		/// Ticks 700 at tick 2200, so LifeTime is 1500-700=800 and the wait is 800 ms.
		/// </summary>
		private void ProcessingThread()
		{
			while (true)
			{
				lock (_locker)
				{
					try
					{
						Process();
					}
					catch (Exception)
					{
						Debugger.Break();
					}
				}
				int num = -1;
				CoreServiceRequest currentRequest = _currentRequest;
				if (currentRequest != null)
				{
					num = currentRequest.LifeTime;
					if (num < 0)
					{
						num = 0;
					}
				}
				_autoResetEvent.WaitOne(num);
			}
		}

		/// <summary>
		/// Marks faulted or expired requests, then removes every request marked ToDelete, including
		/// one acknowledged by ProcessResponse. The current request is cleared if it was removed.
		/// </summary>
		private void RemoveFaultedRequests()
		{
			foreach (CoreServiceRequest item in _queue)
			{
				if (item.IsFaultedOrTimeout)
				{
					Logger.Info("CoreService/CoreServiceQueue", $"toDelete:{true}, request:{item}", "RemoveFaultedRequests", 115);
					item.ToDelete = true;
				}
			}
			_queue.RemoveAll((CoreServiceRequest r) => r.ToDelete);
			if (_currentRequest != null && _currentRequest.ToDelete)
			{
				_currentRequest = null;
			}
		}

		public void Offline()
		{
			_lastParsedResponseTick = 0;
		}

		/// <summary>
		/// Each pass prunes the queue, then disconnects on the main thread if the service is online
		/// outside developer mode and more than 10000 ms have passed since the last parsed
		/// response. If idle and connected, it then sends the queue head. The head stays queued
		/// while current, so a faulted request that allows retransmit is sent again on the next
		/// pass.
		/// </summary>
		private void Process()
		{
			RemoveFaultedRequests();
			if (!SystemInfo.Current.DeveloperMode && _service.State == CoreServiceState.Online && _lastParsedResponseTick != 0 && Environment.TickCount - _lastParsedResponseTick > 10000)
			{
				Device.BeginInvokeOnMainThread(delegate
				{
					BridgeService.Current.Disconnect(false, "queue 10s timeout");
				});
			}
			if (_currentRequest != null || !BridgeData.Current.IsConnected)
			{
				return;
			}
			_currentRequest = _queue.FirstOrDefault();
			if (_currentRequest != null)
			{
				// The string is built only once, and retransmits reuse it.
				if (string.IsNullOrEmpty(_currentRequest.RawString))
				{
					_processor.BuildRequestRawString(_currentRequest);
				}
				_currentRequest.TransmitCount++;
				string rawString = _currentRequest.RawString;
				Logger.Info("CoreService/CoreServiceQueue", "rawString:" + rawString, "Process", 184);
				_service.SendRawString(rawString);
			}
		}

		/// <summary>
		/// A parsed reply marks the current request for deletion on the next pass and records the
		/// tick. A faulted reply marks it and frees the slot, and with neither flag the request
		/// stays current until it expires. The worker is woken in every case where a current
		/// request exists.
		/// </summary>
		public void ProcessResponse(bool parsed, bool faulted)
		{
			lock (_locker)
			{
				if (_currentRequest == null)
				{
					return;
				}
				if (parsed)
				{
					_lastParsedResponseTick = Environment.TickCount;
					_currentRequest.ToDelete = true;
				}
				else if (faulted)
				{
					_currentRequest.IsFaulted = true;
					_currentRequest = null;
				}
			}
			_autoResetEvent.Set();
		}
	}
	/// <summary>
	/// Carries either one Command or a Commands list. The list constructor always allows retransmit
	/// and adds no extra lifespan.
	/// </summary>
	public class CoreServiceRequest
	{
		public BoxCommand Command { get; }

		public IEnumerable<BoxCommand> Commands { get; }

		public bool SendToFront;

		private readonly bool _allowRetransmit;

		private readonly int _tickCount;

		private readonly bool _connected;

		public bool IsFaulted;

		public string RawString;

		public bool ToDelete;

		public int TransmitCount;

		public CoreServiceRequest(BoxCommand command, bool allowRetransmit, int additionalLifespan, bool connected)
			: this(allowRetransmit, additionalLifespan, connected)
		{
			Command = command;
		}

		public CoreServiceRequest(IEnumerable<BoxCommand> commands, bool connected)
			: this(allowRetransmit: true, 0, connected)
		{
			Commands = commands;
		}

		private CoreServiceRequest(bool allowRetransmit, int additionalLifespan, bool connected)
		{
			_allowRetransmit = allowRetransmit;
			// Moving the start tick forward by additionalLifespan lengthens the lifetime by that
			// many milliseconds.
			_tickCount = Environment.TickCount + additionalLifespan;
			_connected = connected;
		}

		/// <summary>
		/// A request expires after more than 10 transmits, after a fault when retransmit is off, or
		/// when its lifetime runs out.
		/// </summary>
		public bool IsFaultedOrTimeout
		{
			get
			{
				if (TransmitCount > 10)
				{
					return true;
				}
				if (IsFaulted && !_allowRetransmit)
				{
					return true;
				}
				return LifeTime <= 0;
			}
		}

		public int LifeTime => Timeout - Ticks;

		public int Ticks => Environment.TickCount - _tickCount;

		/// <summary>
		/// Timeout is 1500 ms after the first transmit. Before that it is 800 ms for a short-timed
		/// command or 2000 ms when connected, and 10000 ms when not. Lifetime counts from creation,
		/// not from the last transmit.
		/// </summary>
		public int Timeout
		{
			get
			{
				if (TransmitCount != 0)
				{
					return 1500;
				}
				return PeekTimeout;
			}
		}

		private int PeekTimeout
		{
			get
			{
				if (_connected)
				{
					if (!(Command?.ShortTimed ?? false))
					{
						return 2000;
					}
					return 800;
				}
				return 10000;
			}
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(">>> CoreServiceRequest >>>");
			if (Command != null)
			{
				stringBuilder.AppendLine(Command.ToString());
			}
			else if (Commands != null)
			{
				foreach (BoxCommand command in Commands)
				{
					stringBuilder.AppendLine(command.ToString());
				}
			}
			else
			{
				stringBuilder.AppendLine("<<empty>>");
			}
			stringBuilder.AppendLine("<<< CoreServiceRequest <<<");
			return stringBuilder.ToString();
		}
	}

	public class CoreServiceResponseItem
	{
		public int Param;

		public string Value;

		public override string ToString()
		{
			return $"{Param}={Value}";
		}

		public int ToInt32(int defaultValue = 0)
		{
			if (!int.TryParse(Value, out var result))
			{
				return defaultValue;
			}
			return result;
		}

		/// <summary>
		/// Returns the default for non-numeric values or values outside 0–65535.
		/// </summary>
		public int ToUInt16(int defaultValue = 0)
		{
			if (!ushort.TryParse(Value, out var result))
			{
				return defaultValue;
			}
			return result;
		}
	}
	/// <summary>
	/// An ordered list of param/value pairs. Get returns the first match or null; the int overload
	/// falls back to the default when the value is missing or non-numeric, and All returns every
	/// value for a param in order.
	/// </summary>
	public class CoreServiceResponse : List<CoreServiceResponseItem>
	{
		public string Get(int param)
		{
			return this.FirstOrDefault((CoreServiceResponseItem i) => i.Param.Equals(param))?.Value;
		}

		public string Get(int param, string defaultValue)
		{
			return Get(param) ?? defaultValue;
		}

		public int Get(int param, int defaultValue)
		{
			if (!int.TryParse(Get(param), out var result))
			{
				return defaultValue;
			}
			return result;
		}

		public IEnumerable<string> All(int param)
		{
			return from i in this
				where i.Param.Equals(param)
				select i.Value;
		}

		public string First(bool checkCount = true)
		{
			return First2(checkCount).Value;
		}

		/// <summary>
		/// Expects exactly one item and breaks into an attached debugger otherwise when checkCount
		/// is set. An empty response yields a blank item, so First returns null.
		/// </summary>
		public CoreServiceResponseItem First2(bool checkCount = true)
		{
			if (checkCount && Count != 1)
			{
				Debugger.Break();
			}
			return this.FirstOrDefault() ?? new CoreServiceResponseItem();
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (CoreServiceResponseItem item in this)
			{
				// Every item is followed by "|", including the last one.
				stringBuilder.Append($"{item}|");
			}
			return stringBuilder.ToString();
		}
	}
}
