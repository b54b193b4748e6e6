/*
 * Implements the user-action API by looking up programs and targets in DataService and returning
 * DTOs or plain strings. Programs and targets can be addressed in three ways, tried in order: a
 * non-empty id, a case-insensitive substring of the localized name, then page and tile position.
 * Calls that change state go through transmit or brightness helpers and then send a ReloadData
 * message so the UI reflects the change. Tile images are rendered with SkiaSharp under a shared
 * lock.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class UserActions_Api_Implementation : IUserActions_Api, IUserActions
    {
        /// <summary>
        /// Serializes tile rendering across concurrent callers.
        /// </summary>
        static readonly object _locker = new object();

        public object GetStatus()
        {
            return DtoFactory.CreateStatus();
        }

        /// <summary>
        /// A size of 0 means 64 pixels. The tile is drawn on a size-by-size surface, encoded as PNG
        /// at quality 100 and written to httpStream. The stream is disposed afterwards, so the
        /// caller cannot write to it again.
        /// </summary>
        public Task GetProgramTile(Guid uuid, int size, Stream httpStream)
        {
            if (size == 0)
            {
                size = 64;
            }
            lock (_locker)
            {
                using (SKSurface surface = SKSurface.Create(new SKImageInfo(size, size)))
                {
                    SkiaEffectIcon.DrawProgram(surface.Canvas, uuid, size);
                    using (SKImage image = surface.Snapshot())
                    {
                        using (SKData encoded = image.Encode(SKEncodedImageFormat.Png, 100))
                        {
                            using (Stream raw = httpStream)
                            {
                                encoded.SaveTo(raw);
                            }
                        }
                    }
                }
            }
            return Task.CompletedTask;
        }

        public object GetPrograms()
        {
            return DataService.Instance.GetPrograms(false).Select(ProgramDto.FromProgram);
        }

        /// <summary>
        /// Lookup order is uuid when it is not Guid.Empty, else the first program whose localized
        /// name contains name ignoring case ("kit" matches "Kitchen"), else the first program at
        /// that page and tile. Once an earlier criterion is given, the later ones are ignored, and
        /// no match throws.
        /// </summary>
        public object Launch(Guid uuid, string name, int page, int tile)
        {
            IProgram program = null;
            Guid emptyGuid = Guid.Empty;

            // Find by guid
            if (!emptyGuid.Equals(uuid))
            {
                program = DataService.Instance.GetProgram(uuid);
            }

            // Find by name
            else if (!string.IsNullOrEmpty(name))
            {
                program = DataService.Instance.GetPrograms(false).FirstOrDefault(p =>
                  Localization.Localize(p.Name).IndexOf(name, 0, StringComparison.CurrentCultureIgnoreCase) != -1);
            }

            // Find by page and tile
            else
            {
                program = DataService.Instance.GetPrograms(false).FirstOrDefault(p =>
                  p.PagePosition == page && p.TilePosition == tile);
            }

            // Return not found
            if (program == null)
            {
                throw new Exception("program not found");
            }

            Launch(program);
                        
            // Return result
            return ProgramDto.FromProgram(program);
        }

        /// <summary>
        /// Flash programs transmit either the program or its strobe and then always call
        /// TransmitReleaseFlash with 1000; a flash program with any other function type only gets
        /// that release call. Media programs run their tile function, and all others are
        /// transmitted.
        /// </summary>
        public void Launch(IProgram program)
        {
            if (program.IsFlash)
            {
                if (program.FunctionType == ProgramFunction.Flash)
                {
                    TransmitProgramHelper.TransmitProgram(program);
                }
                else if (program.FunctionType == ProgramFunction.Strobe)
                {
                    TransmitProgramHelper.TransmitStrobe(program.Strobe);
                }
                TransmitProgramHelper.TransmitReleaseFlash(program, 1000);
            }
            else if (program.FunctionType == ProgramFunction.Media)
            {
                // Launch media player
                TransmitProgramHelper.RunTileFunction(program);
            }
            else
            {
                TransmitProgramHelper.TransmitProgram(program);
            }
        }
        
        public object GetTargets()
        {
            return DataService.Instance.GetTargets().Select(target =>
                TargetDto.FromTarget(target, SkiaTargetIcon.GetTargetImageName(target)));
        }

        /// <summary>
        /// Unlike SelectTarget and SetBrightness, a missing target returns the string "not found"
        /// instead of throwing.
        /// </summary>
        public object GetTarget(int id, string name, int page, int tile)
        {
            ITarget target = GetTargetInternal(id, name, page, tile);
            if (target == null)
            {
                return "not found";
            }

            return TargetDto.FromTarget(target, SkiaTargetIcon.GetTargetImageName(target));
        }

        public object SelectTarget(int id, string name, int page, int tile)
        {
            ITarget target = GetTargetInternal(id, name, page, tile);
            if (target == null)
            {
                throw new Exception("target not found");
            }

            DataService.Instance.SelectTarget(target);
            SelmerelMessaging.Current.Send(new Messages.ReloadData());
            return TargetDto.FromTarget(target, SkiaTargetIcon.GetTargetImageName(target));
        }

        /// <summary>
        /// The percentage is scaled to a fraction, so 40 becomes 0.4. The Master target sets the
        /// master level directly, and any other target goes through SetMasterOrSubMaster.
        /// </summary>
        public object SetBrightness(int id, string name, int page, int tile, int brightness)
        {
            // brightness 0..100
            
            ITarget target = GetTargetInternal(id, name, page, tile);
            if (target == null)
            {
                throw new Exception("target not found");
            }
            float bright = brightness / 100f;
            
            // Master special target
            if (target.Type == TargetTypes.Master)
            {
                MasterBrightnessHelper.SetMaster(bright, false);
            }
            else
            {
                MasterBrightnessHelper.SetMasterOrSubMaster(target, bright, false);
            }

            // Update UI
            SelmerelMessaging.Current.Send(new Messages.ReloadData());
                        
            // Result
            return TargetDto.FromTarget(target, SkiaTargetIcon.GetTargetImageName(target));
        }

        /// <summary>
        /// Zero powers down; any other value powers up.
        /// </summary>
        public object SetPower(int value)
        {
            if (value == 0)
            {
                PowerSchemeSender.SetPowerDown();
            }
            else
            {
                PowerSchemeSender.SetPowerUp();
            }
            return "OK";
        }

        /// <summary>
        /// The command runs later on the main thread, so "OK" is returned before it executes;
        /// unknown commands do nothing.
        /// </summary>
        public object DevAction(string command)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (command)
                {
                    case "offline":
                        BridgeService.Current.Disconnect(true, "remote");
                        break;
                    case "disconnect":
                        BridgeService.Current.Disconnect(false, "remote");
                        break;
                    case "clearlog":
                        Logger.Clear();
                        break;
                }
            });
            return "OK";
        }

        public object GetLog()
        {
            return Logger.GetContent();
        }

        public void ClearLog()
        {
            Logger.Clear();
        }

        /// <summary>
        /// The first item is a synthetic all-lights entry with Id 0. Its brightness is the master
        /// level rounded to two decimals and scaled to percent, so 0.754 gives 0.75 and then 75.
        /// Set targets follow only when only set targets are selected; otherwise the list holds
        /// just that entry.
        /// </summary>
        public object GetBrightnessTargets()
        {
            // Add Master target item
            var result = new List<TargetDto>();
            float masterBright = (float)Math.Round(MasterBrightnessHelper.GetMasterOrSubmaster(null), 2);
            TargetDto All_Lights_target = new TargetDto()
            {
                Id = 0,
                Name = Localization.Current.target_all_lights,
                NameLocalized = Localization.Localize(Localization.Current.target_all_lights),
                Brightness = (int)(100f * masterBright)
            };
            result.Add(All_Lights_target);

            // Add real targets
            var setTargets = DataService.Instance.IsOnlySetTargetsSelected() ? DataService.Instance.GetSortedSetTargets() : new List<ITarget>();
            result.AddRange(setTargets.Select(target => TargetDto.FromTarget(target,
                SkiaTargetIcon.GetTargetImageName(target))));
            return result;
        }

        /// <summary>
        /// Uses the same order as the program lookup: a non-zero id wins, then a case-insensitive
        /// substring of the localized name, then page and tile. Returns null when nothing matches.
        /// </summary>
        private ITarget GetTargetInternal(int id, string name, int page, int tile)
        {
            ITarget target = null;

            // Find by id
            if (id != 0)
            {
                target = DataService.Instance.GetTarget(id);
            }
            // Find by name
            else if (!string.IsNullOrEmpty(name))
            {
                target = DataService.Instance.GetTargets().FirstOrDefault(t =>
                   Localization.Localize(t.Name).IndexOf(name, 0, StringComparison.CurrentCultureIgnoreCase) != -1);
            }
            // Find by page and tile
            else
            {
                target = DataService.Instance.GetTargets().FirstOrDefault(t =>
                  t.PagePosition == page && t.TilePosition == tile);
            }
            return target;
        }
    }
}
