/*
 * Static wrappers that send numbered parameters through CoreService as no-target box commands. The
 * void methods send and return without waiting. The async methods await a response under a
 * caller-supplied or fresh CancellationTokenSource and read the value stored under the same
 * number. Cancellation is rethrown unchanged so callers can tell it apart; any other failure is
 * logged and replaced with a generic exception naming the command.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selmerel.Core;

namespace JaldaLin
{
    public static class CrmxCore
    {
        private const string TAG = "Crmx/CrmxCore";

        public static void OverridePower_1500_Sync(bool on)
        {
            // Fire and forget: on sends 1, off sends 0, and no reply is read.
            var cmd = new BoxCommand {IsNoTargetCommand = true};
            cmd.AddParam(1500, on ? 1 : 0);
            CoreService.Current.SendCommand(cmd, true);
        }

        public static async Task<string> OverridePower_1500(bool on, CancellationTokenSource cts = null)
        {
            try
            {
                Logger.Info(TAG, $"on:{on}");
                var cmd = new BoxCommand {IsNoTargetCommand = true};
                cmd.AddParam(1500, on ? 1 : 0);

                // A fresh source is created when none is given. This call passes a timeout
                // argument of 5000, while the other queries pass 1500.
                cts ??= new CancellationTokenSource();
                var response = await CoreService.Current.Async_SendCommand(1500, cmd, cts, 5000);
                // The string taken by response.First(true) is logged and returned unchanged.
                var result = response.First(true);
                Logger.Info(TAG, "result:" + result);
                return result;
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Warn(TAG, e);
                // The original exception is logged but not attached, so callers see only the
                // command name.
                throw new Exception("CRMX_OVERRIDE_POWER_1500 failed");
            }
        }

        public static async Task<string> UniverseName_1501(string name=null, CancellationTokenSource cts = null)
        {
            try
            {
                Logger.Info(TAG, "name:" + name);
                // A null name is sent as a one-character string holding a NUL, not as a missing
                // parameter.
                name ??= "\0";
                var cmd = new BoxCommand {IsNoTargetCommand = true};
                cmd.AddParam(1501, name);

                cts ??= new CancellationTokenSource();
                var response = await CoreService.Current.Async_SendCommand(1501, cmd, cts, 1500);
                var result = response.First(true);
                Logger.Info(TAG, "result:" + result);
                return result;
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Warn(TAG, e);
                throw new Exception("CRMX_UNIVERSE_NAME_1501 failed");
            }
        }

        public static async Task<int> UniverseColor_1502(int? input = null, CancellationTokenSource cts = null)
        {
            try
            {
                Logger.Info(TAG, $"input:{input}");
                var cmd = new BoxCommand {IsNoTargetCommand = true};
                // With a value, the colour is written; without one, a null parameter is sent and
                // the reply is still parsed.
                if (input.HasValue)
                {
                    cmd.AddParam(1502, input.Value);
                }
                else
                {
                    cmd.AddParam(1502, (string)null);
                }

                cts ??= new CancellationTokenSource();
                CoreServiceResponse response = await CoreService.Current.Async_SendCommand(1502, cmd, cts, 1500);
                if (response == null)
                {
                    throw new Exception();
                }

                var s = response.Get(1502);
                if (s == null)
                {
                    throw new Exception();
                }
                // A missing or non-numeric reply reaches the catch below and becomes the generic
                // failure exception.
                var output = int.Parse(s);
                Logger.Info(TAG, $"output:{output}");
                return output;
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Warn(TAG, e);
                throw new Exception("CRMX_UNIVRESE_COLOR_1502 failed");
            }
        }

        public static async Task<bool> RxTxMode_1503(bool? tx = null, CancellationTokenSource cts = null)
        {
            Logger.Info(TAG, $"tx:{tx}");
            try
            {
                var cmd = new BoxCommand {IsNoTargetCommand = true};
                if (tx == null)
                {
                    cmd.AddParam(1503, (string) null);
                }
                else
                {
                    cmd.AddParam(1503, tx.Value?1:0);
                }

                cts ??= new CancellationTokenSource();
                CoreServiceResponse response = await CoreService.Current.Async_SendCommand(1503, cmd, cts, 1500);
                if (response == null)
                {
                    throw new Exception("Failed");
                }
                var s = response.Get(1503);
                // Only the exact strings 0 and 1 are accepted. Anything else, including null,
                // throws and is wrapped as a failure.
                if ("0".Equals(s))
                {
                    return false;
                }
                if ("1".Equals(s))
                {
                    return true;
                }
                throw new Exception("Unknown response");
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Warn(TAG, e);
                throw new Exception("CRMX_RXTX_MODE_1503 failed");
            }
        }

        public static void Linking_1504(bool pairing)
        {
            Logger.Info(TAG, $"pairing:{pairing}");
            var cmd = new BoxCommand {IsNoTargetCommand = true};
            // Pairing sends 1, otherwise 2.
            cmd.AddParam(1504, pairing?1:2);
            CoreService.Current.SendCommand(cmd, true);
        }

        public static async Task<byte[]> BlackList_1508(byte[] input, CancellationTokenSource cts = null)
        {
            try
            {
                if (input == null)
                {
                    // Without input, the all-0xff 11-byte pattern from CrmxTools is sent. An
                    // explicit payload must be exactly 11 bytes.
                    input = CrmxTools.BlacklistGetReadBytes();
                }
                else if (input.Length != 11)
                {
                    throw new Exception($"Wrong input length:{input.Length}");
                }

                string hexString = HexConvert.GetString(input, input.Length);
                var cmd = new BoxCommand {IsNoTargetCommand = true};
                cmd.AddParam(1508, hexString);

                cts ??= new CancellationTokenSource();
                CoreServiceResponse response = await CoreService.Current.Async_SendCommand(1508, cmd, cts, 1500);
                if (response == null)
                {
                    throw new Exception("No response");
                }
                var s = response.Get(1508);
                if (s == null)
                {
                    throw new Exception("Result not found");
                }
                // 22 hex characters make 11 bytes, matching the request length.
                if (s.Length != 22)
                {
                    throw new Exception($"Wrong result length:{s.Length}");
                }

                return HexConvert.GetBytes(s, 0, 0);
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Warn(TAG, e);
                // This wrapper keeps the inner message in brackets, so length errors reach the
                // caller.
                throw new Exception("CRMX_BLACKLIST_1508 ["+e.Message+"]");
            }
        }

        public static void ResetSettings_1509()
        {
            Logger.Info(TAG);
            var cmd = new BoxCommand {IsNoTargetCommand = true};
            cmd.AddParam(1509, 4711);
            CoreService.Current.SendCommand(cmd, true);
        }

        public static void LinkWithKeyCommand141_1510(IEnumerable<long> uuids, byte[] data)
        {
            try
            {
                var payload = HexConvert.GetString(data, data.Length);
                // Null uuids send under parameter 1517 with no target. Otherwise parameter 1510
                // goes only to the given lights.
                if (uuids == null)
                {
                    var cmd1 = new BoxCommand {IsNoTargetCommand = true};
                    cmd1.AddParam(1517, payload);
                    CoreService.Current.SendCommand(cmd1, true);
                }
                else
                {
                    var cmd2 = new BoxCommand();
                    cmd2.AddParam(1510, payload);
                    CoreService.Current.SendCommandForLights(uuids, cmd2);
                }
            }
            catch (Exception)
            {
                // Any failure here, such as a null data array, breaks into an attached debugger
                // and is rethrown unchanged.
                Debugger.Break();
                throw;
            }
        }
    }
}
