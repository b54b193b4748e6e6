/*
 * Turns a queued request into the single raw string sent to the device. BuildRequestRawString
 * walks the request's commands in order and fills a BoxCommandBuffer: no-target commands go in
 * verbatim, brightness commands become one packed param, and every other command selects a slot,
 * addresses its targets and appends each target's rewritten params. A fixed param pair is written
 * before the command text and a closing param after it. ProcessTarget feeds each command's params
 * through PostProcessParam, which rewrites brightness, speed, direction and tap values, changes
 * target state and collects changed targets for DataService. With talkback enabled, targets are
 * grouped by their computed master value, and OptimizeTargets folds SET targets into 32-address
 * masks.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Essentials;

namespace JaldaLin
{
    public class CoreServiceProcessor
    {
        /// <summary>
        /// Owning service; read here only for the lights timeout observer and the cached program's
        /// effect.
        /// </summary>
        private readonly CoreService _service;

        public CoreServiceProcessor(CoreService service)
        {
            _service = service;
        }

        /// <summary>
        /// Puts the single Command first, then the Commands collection; a request with neither
        /// yields an empty list, so no prefix or closing param is written.
        /// </summary>
        private IEnumerable<BoxCommand> GetRequestCommands(CoreServiceRequest request)
        {
            var list = new List<BoxCommand>();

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

        /// <summary>
        /// Stores the result in request.RawString and returns nothing. The queue calls this only
        /// while RawString is empty, so a retransmitted request reuses the first build, and the
        /// changes to targets and DataService happen once.
        /// </summary>
        public void BuildRequestRawString(CoreServiceRequest request)
        {
            List<ITarget> updatedTargets = new List<ITarget>();
            // Set as soon as a brightness or target command is handled, and decides whether param
            // 2012 is set back to 1 at the end; no-target commands leave it false.
            bool faultMask = false;

            var requestCommands = GetRequestCommands(request);

            // Counted once up front because param 2003 depends on whether the request carries more
            // than one command of any kind.
            var requestCommandsCount = requestCommands.Count();

            var commandBuffer = new BoxCommandBuffer();

            // The lights timeout observer starts only when some command is neither no-target,
            // brightness nor lights-observer, and never while BLE debug is on.
            if (requestCommands.Any(command => command.IsNoTargetCommand == false && command.IsSetBrightnessCommand == false && command.IsLightsObserverCommand == false))
            {
                if (!App.Current.Features.Dev.BleDebug)
                {
                    _service.LightsTimeoutObserver.StartObserve(Timings.CoreService.LightsObserverStartObserveNormalProcessingDelay);
                }
            }

            // If any command carries param 7007, pull is enabled for the slot selection of every
            // target command in this request, not only that one.
            bool wasSuppressedByMasterValue = requestCommands.Any(command => command.Params.ContainsKey(7007));

            // Written once before any command text whenever a command other than no-target exists;
            // it pairs with the closing 2012=1 that is written when faultMask is set.
            if (requestCommands.Any(command => command.IsNoTargetCommand == false))
            {
                commandBuffer.Add(2012, 0);

                commandBuffer.Add(7007, 0);
            }

            foreach (BoxCommand boxCommand in requestCommands)
            {
                if (boxCommand.IsNoTargetCommand)
                {
                    // The command's own string is appended, with no slot selection and no effect
                    // on faultMask.
                    var rawString = boxCommand.GetString();
                    commandBuffer.Add(rawString);
                    continue;
                }

                if (boxCommand.IsSetBrightnessCommand)
                {
                    // Brightness commands always use slot 1 without pull and emit one param 804
                    // whose value is four hex digits per target: the address, then the inverted
                    // 0-255 brightness.
                    commandBuffer.AddSetCurrentSlot(1, false);

                    StringBuilder sb = new StringBuilder("s804=");
                    faultMask = true;

                    foreach (ITarget target in boxCommand.TargetList)
                    {
                        int addr = target.SetAddress;
                        double brightness = 0;

                        // Flashing master and submaster targets are sent at full brightness and
                        // blacked-out targets at 0. All others get brightness scaled by program
                        // brightness through MultiplyByDouble.
                        if (target.FlashingMaster || target.FlashingSubMaster)
                        {
                            brightness = 1;
                        }
                        else if (target.Blackout == false)
                        {
                            brightness = target.Brightness;
                            brightness = BrightnessConvert.MultiplyByDouble(brightness, target.ProgramBrightness);
                        }

                        // The 0-255 value is XORed with 0xff, so 255 becomes 00 and 0 becomes FF;
                        // a target at address 5 whose value converts to 200 (0xC8) appends 0537.
                        sb.Append(string.Format("{0:X2}{1:X2}", addr, BrightnessConvert.DoubleToInt255(brightness) ^ 0xff));
                    }

                    commandBuffer.Add(sb.ToString());

                    continue;
                }

                faultMask = true;

                // A command with no TargetList acts on the targets DataService reports as selected
                // at build time.
                IEnumerable<ITarget> targets = boxCommand.TargetList ?? DataService.Instance.GetSelectedTargets();
                bool targetSetAddress = targets.Any(t => t.Type == TargetTypes.SET_ADDRESS);
                bool flashingMasterOrSubmasterSelected = targets.Any(t => t.FlashingMaster || t.FlashingSubMaster);

                // Without talkback, param 2003 is 1 for several targets, several commands or a
                // high-speed command, and 0 otherwise. For example, one command with a single
                // target gives 0, and the same command with three targets gives 1.
                if (TalkbackStatus.IsEnabled == false)
                {
                    int paramValue = 0;
                    if (targets.Count() > 1 || requestCommandsCount > 1 || boxCommand.IsHighSpeedCommand)
                    {
                        paramValue = 1;
                    }

                    commandBuffer.Add(2003, paramValue);
                }

                bool enablePull = wasSuppressedByMasterValue || targetSetAddress;

                if (boxCommand.IsBackgroundCommand)
                {
                    System.Diagnostics.Debugger.Break();
                }

                // Background commands go to slot 2, all others to slot 1.
                commandBuffer.AddSetCurrentSlot(boxCommand.IsBackgroundCommand ? 2 : 1, enablePull);

                if (TalkbackStatus.IsEnabled)
                {
                    // Computed from all targets before grouping, and used only to address targets
                    // ahead of the final non-master param string.
                    var optimizeTargets = OptimizeTargets(targets);
                    string current_674_value = "";
                    List<ITarget> targetsAt674 = new List<ITarget>();

                    // Each target is run in master-only mode to get its param 7 value, and
                    // consecutive targets are collected into a group. A group is flushed
                    // (addressing commands, then 7=value) when a non-empty value differs from a
                    // non-empty previous one. With values 200, 200, 80 the first two are flushed
                    // with 7=200 when the third arrives, and the third is flushed after the loop
                    // with 7=80. Targets whose value is empty join no group.
                    foreach (ITarget target in targets)
                    {
                        string process_674_ValueBackup = ProcessTarget(updatedTargets, boxCommand, target, false, true);

                        if (!process_674_ValueBackup.Equals(current_674_value) && process_674_ValueBackup.Length > 0 && current_674_value.Length > 0)
                        {
                            targetsAt674 = OptimizeTargets(targetsAt674);

                            foreach (ITarget t in targetsAt674)               
                            {
                                commandBuffer.Add(BoxCommandFactory.BuildFromTarget(t));
                            }

                            targetsAt674.Clear();

                            commandBuffer.Add(7, current_674_value);
                        }

                        if(process_674_ValueBackup.Length > 0)
                        {
                            targetsAt674.Add(target);
                        }

                        current_674_value = process_674_ValueBackup;
                    }

                    // Flushes the last pending group; only this group is sent with 255 when any
                    // flashing master or submaster target is selected.
                    if(targetsAt674.Count > 0)
                    {
                        targetsAt674 = OptimizeTargets(targetsAt674);

                        foreach (ITarget t in targetsAt674)
                        {
                            commandBuffer.Add(BoxCommandFactory.BuildFromTarget(t));
                        }

                        targetsAt674.Clear();

                        if (flashingMasterOrSubmasterSelected)
                        {
                            current_674_value = "255";
                        }

                        commandBuffer.Add(7, current_674_value);
                    }

                    // A fresh target from TargetFactory is run in normal-only mode, so the string
                    // holds the command's non-master params. It is emitted, after re-addressing
                    // all optimized targets, only when longer than one character.
                    if (targets.Any())
                    {
                        ITarget emptyTarget = TargetFactory.Create();
                        var masterUpdateString = ProcessTarget(updatedTargets, boxCommand, emptyTarget, true, false);

                        if (masterUpdateString.Length > 1)
                        {
                            foreach (ITarget t in optimizeTargets)
                            {
                                commandBuffer.Add(BoxCommandFactory.BuildFromTarget(t));
                            }

                            commandBuffer.Add(masterUpdateString);
                        }
                    }
                }
                else
                {
                    // Without talkback, each target gets its own addressing command followed by
                    // its full param string, so the params are repeated for every target.
                    foreach (ITarget target in targets)
                    {
                        commandBuffer.Add(BoxCommandFactory.BuildFromTarget(target));

                        var rawString = ProcessTarget(updatedTargets, boxCommand, target, true, true);
                        commandBuffer.Add(rawString);
                    }
                }
            }

            // Closes the request with 2012=1 after all command text.
            if (faultMask)
            {
                commandBuffer.Add(2012, 1);
            }

            // Targets changed by PostProcessParam during the whole build go to DataService in one
            // call before the send string is stored.
            DataService.Instance.UpdateTargets(updatedTargets);
            DataService.Instance.RefreshTargetObserver();

            var sendString = commandBuffer.GetSendString();
            request.RawString = sendString;
        }

        /// <summary>
        /// Reset to empty at the start of every ProcessTarget call; afterwards it holds the last
        /// non-empty master value that any param produced in that call.
        /// </summary>
        string _masterValue = null;

        /// <summary>
        /// Non-SET targets keep their input order. SET targets with address 1 to 256 are marked in
        /// a 256-entry table (address n at index n-1), so duplicates collapse and other addresses
        /// are dropped. Each of the 8 blocks of 32 addresses is then rebuilt and inserted at the
        /// front, so all SET entries come before the non-SET ones and later blocks come before
        /// earlier ones.
        /// </summary>
        static List<ITarget> OptimizeTargets(IEnumerable<ITarget> targets)
        {
            List<ITarget> list = new List<ITarget>();
            var set = new bool[256];

            foreach (var target in targets)
            {
                if (target.Type == TargetTypes.SET)
                {
                    if (target.SetAddress > 0 && target.SetAddress <= 256)
                    {
                        set[target.SetAddress - 1] = true;
                    }
                }
                else
                {
                    list.Add(target);
                }
            }

            for (int i = 0; i < 8; i++)
            {
                int count32 = 0;
                long mask32 = 0;
                for (int j = i * 32; j < i * 32 + 32; j++)
                {
                    if (set[j])
                    {
                        count32++;
                        // Bit k of the mask stands for address i*32+k+1; addresses 1, 2 and 3 give
                        // mask 7.
                        mask32 |= (1L << (j - i * 32));
                    }
                }

                // A block becomes one SET32 target only when it holds more than two addresses and
                // talkback is on; otherwise each address is re-created as its own SET target.
                if (count32 > 2)
                {
                    if (TalkbackStatus.IsEnabled)
                    {
                        ITarget target = TargetFactory.Create();
                        target.Type = TargetTypes.SET32_1 + i;
                        target.SetMask = mask32;

                        list.Insert(0, target);

                        continue;
                    }
                }

                // Front insertion reverses order within a block: addresses 33 and 40 come out as
                // 40, then 33.
                for (int j = i * 32; j < i * 32 + 32; j++)
                {
                    if (set[j])
                    {
                        ITarget target = TargetFactory.Create();
                        target.Type = TargetTypes.SET;
                        target.SetAddress = j + 1;

                        list.Insert(0, target);
                    }
                }
            }

            return list;
        }

        [DebexUnMute]
        private string ProcessTarget(List<ITarget> updatedTargets, BoxCommand requestCommand, ITarget target, bool writeNormal, bool writeMaster)
        {
            Debex.DebugWriteLine("ProcessTarget", DebexColor.Purple);

            BoxCommand boxTargetCommand = new BoxCommand();

            // Params 36 and 64 set the target's auto beat fields when present and numeric; a
            // missing key or a bad number is swallowed, and the field keeps its value.
            try
            {
                target.AutoBeatConfig = int.Parse(requestCommand.Params[36]);
            }
            catch (Exception)
            {
                //do nothing
            }

            try
            {
                target.AutoBeatFade = int.Parse(requestCommand.Params[64]);
            }
            catch (Exception)
            {
                //do nothing
            }

            // Manual beat is on only when param 7006 is exactly "0". It is set before the loop, so
            // the tap handling for param 60 sees the new state.
            if (requestCommand.Params.ContainsKey(7006))
            {
                TapSyncHelper.SetManualBeat(requestCommand.Params[7006].Equals("0"));
            }

            _masterValue = "";

            foreach (KeyValuePair<int, string> kv in requestCommand.Params)
            {
                string paramMasterValue = PostProcessParam(updatedTargets, target, boxTargetCommand, kv.Key, kv.Value, writeNormal, writeMaster);

                if (paramMasterValue.Length > 0)
                {
                    _masterValue = paramMasterValue;
                }

                // Only when both modes are on does the master value go straight into the same
                // command as param 7; master-only callers get it as the return value instead.
                if ((writeMaster & writeNormal) == true)
                {
                    if (paramMasterValue.Length > 0)
                    {
                        boxTargetCommand.AddParam(7, paramMasterValue);
                    }
                }
            }

            if (TalkbackStatus.IsEnabled)
            {
                boxTargetCommand.CheckForMacro();
            }

            boxTargetCommand.Params.Remove(10002); //doesn't rely to any params, we need it here to keep program brightness per-target and update ui

            if (writeMaster == true && writeNormal == false)
            {
                return _masterValue;
            }

            var rawString = boxTargetCommand.GetString();

            return rawString;
        }

        /// <summary>
        /// Writes rewritten params into command only when writeNormal is set. It returns a 0-255
        /// master value string only for params 10003 and 10000 with talkback on and writeMaster
        /// set, and an empty string in every other case. Param 805 matches only with writeNormal,
        /// and param 51 only when the cached effect is 15; otherwise they reach the final branch
        /// and are copied unchanged when writeNormal is set.
        /// </summary>
        private string PostProcessParam(List<ITarget> updatedTargets, ITarget target, BoxCommand command, int paramName, string paramValue, bool writeNormal, bool writeMaster)
        {
            string master_674_format_value = ""; 

            if (writeNormal && paramName == 805)
            {
                // int.Parse throws on a non-numeric value, and nothing in BuildRequestRawString
                // catches it.
                int param805 = int.Parse(paramValue);

                if (TalkbackStatus.IsEnabled)
                {
                    command.AddParam(805, param805);
                }
                else
                {
                    // Without talkback, the speed is converted to an 8-bit rate, truncated to int
                    // and sent as param 4 instead of 805.
                    double tempRate = SpeedConvert.To8bit(param805);
                    int intParamValue = (int)tempRate;
                    command.AddParam(4, intParamValue);
                }
            }
            else if (paramName == 10003)
            {
                // With talkback, param 10003 only yields a master value ("0" when blacked out).
                // Without talkback, it writes param 5 as brightness scaled by program brightness.
                if (TalkbackStatus.IsEnabled)
                {
                    if (writeMaster)
                    {
                        if (target.Blackout == true)
                        {
                            master_674_format_value = "0";
                        }
                        else
                        {
                            master_674_format_value = BrightnessConvert.DoubleToInt255(target.Brightness).ToString();
                        }
                    }
                }
                else
                {
                    if (writeNormal)
                    {
                        if (target.Blackout == true)
                        {
                            command.AddParam(5, "0");
                        }
                        else
                        {
                            var programBrightness = BrightnessConvert.MultiplyByDouble(target.Brightness, target.ProgramBrightness);
                            command.AddParam(5, BrightnessConvert.ToString(programBrightness));
                        }
                    }
                }
            }
            else if (paramName == 10000)
            {
                // Param 10000 does nothing unless writeMaster is set; a value of "-1" means the
                // target's stored brightness is used instead of the param.
                if (writeMaster)
                {
                    if (target.Blackout == true)
                    {
                        if(TalkbackStatus.IsEnabled == true)
                        {
                            master_674_format_value = "0";
                        }
                        else
                        {
                            int paramId = TalkbackStatus.IsEnabled ? 7 : 5;
                            command.AddParam(paramId, "0");
                        }
                    }
                    else
                    {
                        bool isMaster = target.Type == TargetTypes.MASTER;

                        double calculatedBrightness = paramValue.Equals("-1") ? target.Brightness : BrightnessConvert.StringToDouble(paramValue);

                        if (TalkbackStatus.IsEnabled == false)
                        {
                            double targetProgramBrightness = target.ProgramBrightness;

                            // For a MASTER target, the scale is the highest program brightness
                            // across all targets from DataService rather than the target's own.
                            if (isMaster)
                            {
                                var cachedMaxProgramBrightness = TargetsObserver.MaxProgramBrightness;
                                var calculatedMaxProgramBrightness = DataService.Instance.GetTargetsMaxProgramBrightness();

                                if (Math.Abs(cachedMaxProgramBrightness - calculatedMaxProgramBrightness) > 0.0001)
                                {
                                    System.Diagnostics.Debugger.Break();
                                }

                                targetProgramBrightness = calculatedMaxProgramBrightness;
                            }

                            calculatedBrightness = BrightnessConvert.MultiplyByDouble(calculatedBrightness, targetProgramBrightness);
                        }

                        if (TalkbackStatus.IsEnabled)
                        {
                            master_674_format_value = BrightnessConvert.DoubleToInt255(calculatedBrightness).ToString();
                        }
                        else
                        {
                            command.AddParam(5, BrightnessConvert.ToString(calculatedBrightness));
                        }
                    }
                }
            }
            else if (paramName == 10001)
            {
                // Without talkback, a blacked-out target gets param 5 = 0, and its stored program
                // brightness is left unchanged.
                if (target.Blackout == true && TalkbackStatus.IsEnabled == false)
                {
                    if (writeNormal)
                    {
                        command.AddParam(5, "0");
                    }
                }
                else
                {
                    double value = BrightnessConvert.StringToDouble(paramValue);

                    bool isMaster = target.Type == TargetTypes.MASTER;

                    // A MASTER target always pushes the value to every target whose program
                    // brightness differs, and those targets are reported to DataService only in
                    // master mode. A non-master target is reported only in master mode and when
                    // its Id is nonzero.
                    if (target.ProgramBrightness != value || isMaster == true)
                    {
                        target.ProgramBrightness = value;

                        if (isMaster)
                        {
                            var allTargets = DataService.Instance.GetTargets();

                            foreach (ITarget t in allTargets)
                            {
                                if (t.ProgramBrightness != value)
                                {
                                    t.ProgramBrightness = value;

                                    if (writeMaster)
                                    {
                                        updatedTargets.Add(t);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (writeMaster && target.Id != 0)
                            {
                                updatedTargets.Add(target);
                            }
                        }
                    }

                    // The param 5 value starts from the observer's current master and is
                    // multiplied by the target's submaster when only SET targets are selected.
                    // Under talkback it is replaced by 1.0, and it is finally multiplied by the
                    // new program brightness.
                    double currentMaster = TargetsObserver.CurrentMaster;

                    if (DataService.Instance.IsOnlySetTargetsSelected())
                    {
                        currentMaster = BrightnessConvert.MultiplyByDouble(currentMaster, target.Submaster);
                    }

                    if (TalkbackStatus.IsEnabled)
                    {
                        currentMaster = 1.0;
                    }

                    currentMaster = BrightnessConvert.MultiplyByDouble(currentMaster, value);                    

                    if (writeNormal)
                    {
                        command.AddParam(5, BrightnessConvert.ToString(currentMaster));
                    }
                }
            }
            else if (paramName == 51 && _service.CachedProgram.Effect == 15)
            {
                string direction =  paramValue;

                if (direction.Equals("0")) //x+
                {
                    direction = "1";
                }
                else if (direction.Equals("1")) //x-
                {
                    direction = "0";
                }
                else if (direction.Equals("2")) //x+/-
                {
                    direction = "3";
                }
                else if (direction.Equals("3")) //x-/+
                {
                    direction = "2";
                }

                if (writeNormal)
                {
                    command.AddParam(51, direction);
                }
            }
            else if (paramName == 7006)
            {
                // A "0" or non-numeric value is dropped, and a positive one is forwarded reduced
                // by one, so "5" is sent as 4 and "1" as 0.
                if (paramValue.Equals("0") == false)
                {
                    try
                    {
                        int param7006 = int.Parse(paramValue);

                        if (param7006 > 0)
                        {
                            param7006--; //Это нужно, чтобы исключить ситуацию, при которой от нас потеряли команду со значением 0
                                         //и при этом ложно удовлетворили, сыграв "пустую" тапсинхронизацию.

                            if (writeNormal)
                            {
                                command.AddParam(7006, param7006);
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

            }
            else if (paramName == 60)
            {
                // The value 65535 marks the absence of a tap.
                bool hasTap = !paramValue.Equals("65535");

                if (writeMaster)
                {
                    // Auto beat is requested only with a tap and without manual beat; the targets
                    // this affects are added to the update list.
                    bool setAutoBeat = TapSyncHelper.IsManualBeat == false & hasTap;

                    var affectedByAutoBeatTargets = DataService.Instance.GetAutoBeatTargetsUpdate(target, setAutoBeat);

                    updatedTargets.AddRange(affectedByAutoBeatTargets);
                }

                if (writeNormal)
                {
                    if (hasTap)
                    {
                        // With a tap, the param carries the manual beat interval, or 0 in auto
                        // mode; on ESP32 hardware the 0 is replaced by 95.
                        int value600values = TapSyncHelper.IsManualBeat ? TapSyncHelper.Interval10ms : 0;

                        if (value600values == 0 && AppControllerService.IsEsp32())
                        {
                            value600values = 95;
                        }

                        command.AddParam(60, value600values);
                    }
                    else
                    {
                        command.AddParam(60, 65535);
                    }
                }
            }
            else if (writeNormal)
            {
                // Any other param is copied unchanged into the normal command.
                command.AddParam(paramName, paramValue);
            }

            return master_674_format_value;
        }
    }
}
