/*
 * Applies a deserialized backup to the database and to preferences, steered by two bit masks.
 * load_mode picks what to restore: 1 programs, 2 targets, 4 colors, 8 radio pin, 16 region, 32
 * brightness, 64 further system settings. overwrite_mode picks which of programs (1), targets (2)
 * and colors (4) replace current data instead of being appended. Read applies system settings
 * first, outside any transaction, and counts the backup's content into BackupInfo.Mode. It then
 * runs ReadTargetsAndPrograms, a brightness reader, ReadColors and, for runtime backups,
 * ReadRuntime inside one database transaction, in that order. Any exception rolls the whole
 * transaction back and is rethrown.
 */
using JaldaLin.Backup;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    public static class BackupReader
    {

        /// <summary>
        /// Always returns the summary, even when load_mode selects nothing and no transaction is
        /// opened.
        /// </summary>
        public static BackupInfo Read(jaldalin_backup backup, int load_mode, int overwrite_mode)
        {
            // A runtime block changes several paths. Brightness is read unconditionally,
            // all-lights selection is kept, targets go through InsertTarget, and ReadRuntime runs.
            var isRuntimeBackup = backup.runtime != null;

            BackupInfo info = new BackupInfo
            {
                Name = backup.name,
                Timestamp = backup.timestamp,
                IsRuntimeBackup = isRuntimeBackup,
                RuntimeBridgeName = backup.runtime?.box_name,
                Autobackup = backup.autobackup,
                ProgramPages = backup.program_page_block?.program_page,
            };


            //Read system settings
            ReadSystemSettings(info, backup, load_mode, overwrite_mode);


            // Only entries with IsIndex 0 are counted. For example, three colors with IsIndex 0,
            // 1, 0 give ColorCount 2.
            foreach (var color in backup.color_block.color)
                if (color.IsIndex == 0) info.ColorCount++;

            info.ProgramCount = backup.program_block.program.Count;
            info.TargetCount = backup.target_block.target.Count;

            // OR keeps bits 8 and 16, which ReadSystemSettings may already have set.
            info.Mode |= info.ColorCount != 0 ? 4 : 0;
            info.Mode |= info.ProgramCount != 0 ? 1 : 0;
            info.Mode |= info.TargetCount != 0 ? 2 : 0;

            // A part is restored only if it is both requested and present. For example, load_mode
            // 3 with a backup holding only targets gives restore_programs false and
            // restore_targets true.
            bool restore_programs = (load_mode & 1) > 0 && (info.Mode & 1) > 0;
            bool overwrite_programs = (overwrite_mode & 1) != 0;
            bool restore_targets = (load_mode & 2) > 0 && (info.Mode & 2) > 0;
            bool overwrite_targets = (overwrite_mode & 2) != 0;

            // The transaction is opened only when programs, targets, colors (4) or brightness (32)
            // may change. Otherwise only the system settings have been applied.
            if (restore_programs | restore_targets | (load_mode & (4 | 32)) > 0)
            {
				try
				{
					//Begin database transaction
					DataService.Instance.Connection.BeginTransaction();

					//Restore programs and targets
					if (restore_programs | restore_targets)
						ReadTargetsAndPrograms(backup, restore_programs, overwrite_programs, restore_targets, overwrite_targets);

                    //Restore Brightness
					if (isRuntimeBackup) 
						ReadBrightnessRuntime(backup, load_mode, overwrite_mode);
					else
						ReadBrightness(backup, load_mode, overwrite_mode);

					//Restore Colors
					ReadColors(info, backup, load_mode, overwrite_mode);


					// Runs last, so the selected program id is looked up after the restored
					// programs have been saved.
					if (isRuntimeBackup && (restore_programs | restore_targets))
                    {
						//Read runtime data and apply it
						ReadRuntime(backup.runtime);
                    }


					//Finish transaction
					DataService.Instance.Connection.Commit();
				} catch (Exception ex)
				{
					// Discards every database change made since BeginTransaction, including the
					// deletes done for overwrites, before the caller sees the exception.
					DataService.Instance.Connection.Rollback();
					throw ex;
				}

			}

            return info;
        }

        /// <summary>
        /// Works in a fixed order. It deletes existing data when overwriting, restores referenced
        /// layers and builds an id map, saves programs and pages, then scene programs. After that
        /// it inserts last programs and targets, and finally repoints scene programs to the target
        /// ids.
        /// </summary>
        private static void ReadTargetsAndPrograms(jaldalin_backup backup, bool restore_programs, bool overwrite_programs, bool restore_targets, bool overwrite_targets)
        {
            // When appending instead, existing programs and pages stay, and restored pages are
            // placed after programs_page_count.
            if (restore_programs & overwrite_programs)
            {
                SelmerelPref.programs_page_count = backup.program_block.page_count;
                DataService.Instance.DeleteAllPrograms();
                DataService.Instance.DeleteAllScenePrograms();
                DataService.Instance.DeleteAllProgramPages();
            }

            if (restore_targets & overwrite_targets)
            {
                SelmerelPref.targets_page_count = backup.target_block.page_count;
                DataService.Instance.DeleteAllTargets();
                DataService.Instance.DeleteAllLastPrograms();
            }

            // Called after the deletes above and before any layer is restored.
            DataService.Instance.FreeNotUsedLayers();
           

            bool restore_any = restore_programs | restore_targets;
            // Both overwrite bits must be set. Only then are layers restored without remapping.
            // Otherwise every layer id on programs, scene programs and last programs is translated
            // through layer_map.
            bool overwrite_any = overwrite_programs & overwrite_targets;
            Dictionary<int, int> layer_map = null;

            // Only layers referenced by rows that are about to be restored are collected and
            // restored.
            if (restore_any && backup.layers_block != null)
            {
                var active_layers = new List<int>();

                if (restore_programs)
                {
                    foreach (ProgramEntity program in backup.program_block.program)
                        active_layers.AddRange(program.Layers);
                    if (backup.scene_block != null)
                        foreach (SceneProgram program in backup.scene_block.scene_programs)
                            active_layers.AddRange(program.Layers);
                }
                if (restore_targets && backup.last_program_block != null)
                {
                    foreach (LastProgramEntity program in backup.last_program_block.last_program)
                        active_layers.AddRange(program.Layers);
                }

                var template_layers = new List<ILayer>();
                foreach (Layer layer in backup.layers_block.layer)
                {
                    if (active_layers.Contains(layer.Id))
                    {
                        layer.LoadColorDataToColor();
                        template_layers.Add(layer);
                    }
                }

                // When merging, a failed CanBeRestored throws the localized message, which makes
                // Read roll back the transaction.
                if (!overwrite_any && !DataService.Instance.CanBeRestored(template_layers)) throw new Exception(Localization.Current.layers_restore_backup_failed);
                // The returned map goes from backup layer id to the id now used in the database.
                layer_map = DataService.Instance.RestoreLayers(template_layers, overwrite_any);
            }



            // The dictionary holds the same Target objects that are inserted below. Reading Id
            // from it at the end therefore gives each target's Id as it stands after insertion.
            Dictionary<int, Target> mapped_targets = backup.target_block.target.ToDictionary(x => x.Id, x => x);

            if (restore_programs)
            {
                int moveOffset = 0;
                // Appending shifts restored pages past the existing ones. For example, with 3
                // current pages, backup page 1 becomes page 4.
                if (!overwrite_programs) moveOffset = SelmerelPref.programs_page_count;

				List<IProgram> programs = new List<IProgram>();
				foreach (ProgramEntity program in backup.program_block.program)
				{
                    var page = TilePositionCalc.GetPage(program.Position);

					//calculate page depending on the restored page count 
					int moveMinus = 0;
					if (backup.program_page_block != null)
                    {
                        // Programs on pages that have no RestoreEnabled entry are skipped.
                        // moveMinus counts the skipped pages before this one, so the restored
                        // pages close up. For example, pages 0–2 with page 1 disabled and
                        // moveOffset 3 move a program on page 2 to 2 + 3 − 1 = 4.
                        bool restoreProgram = backup.program_page_block.program_page.Any(x => x.Position == page && x.RestoreEnabled);
                        if (!restoreProgram) continue;

                        moveMinus = backup.program_page_block.program_page.Count(x => x.Position < page && !x.RestoreEnabled);
                    }

                    page += moveOffset - moveMinus;

					//Correct bug where crossfader is needed instead of manual notification
					if (program.CrossfadeTime == 0 && program.EffectId != 999) program.CrossfadeTime = 100;

					program.LoadColorDataToColor();
					var posOnPage = TilePositionCalc.GetPositionOnPage(program.Position);
					var pos = TilePositionCalc.GetPosition(page, posOnPage);
					// Keeps the slot within the page and only changes the page part of Position.
					program.Position = pos;

					// Duplicates are removed before mapping, so each layer id is translated once.
					program.Layers = program.Layers.Distinct().ToList();
					if (!overwrite_any && program.Layers.Count > 0)
					{
						var mapped = program.Layers.Select(id => layer_map[id]).ToList();
						program.Layers = mapped;
					}

					// Tiles that already have a UniqueId keep it. Every other program gets a new
					// Guid and becomes a tile.
					if (program.IsTile && Guid.Empty.Equals(program.UniqueId) != true)
					{ }
					else
					{
						program.UniqueId = Guid.NewGuid();
						program.IsTile = true;
					}
					programs.Add(program);
				}

				// Pages use the same shift as their programs, so page positions stay aligned with
				// the program positions computed above.
				if (backup.program_page_block != null)
                {
                    //Move current programpages to free space
                    var programPagePositions = backup.program_page_block.program_page.Where(x => !x.RestoreEnabled).Select(x => x.Position).ToList();

                    var programPages = backup.program_page_block.program_page.Where(x => x.RestoreEnabled).ToList();
                    foreach (var page in programPages)
                    {
                        int moveMinus = programPagePositions.Count(x => x < page.Position);
                        page.Position += moveOffset - moveMinus;
                    }

                    DataService.Instance.InsertOrUpdateProgramPages(programPages, true);
                    // Overwrite sets the count to the number of restored pages, and appending adds
                    // that number to the current count.
                    if (overwrite_programs) SelmerelPref.programs_page_count = programPages.Count();
                    else SelmerelPref.programs_page_count += programPages.Count();
                }




				// Keyed by backup id before saving. Because it holds the same objects, the later
				// lookup reads each program's Id as it stands after SavePrograms.
				Dictionary<int, IProgram> mapped_programs = programs.ToDictionary(x => x.Id, x => x);
				DataService.Instance.SavePrograms(programs, true);
				if (backup.scene_block != null)
				{
					// When targets are not restored, each scene program must point at a target
					// that exists. A current target with the same id and UniqueId is used.
					// Otherwise the backup's target is added as deleted at position 0 and
					// referenced instead.
					if (!restore_targets)
					{
						var targets = DataService.Instance.GetAllTargets();

						foreach (SceneProgram scene_program in backup.scene_block.scene_programs)
						{
							var oldTarget = backup.target_block.target.FirstOrDefault(x => x.Id == scene_program.SetId);
							var targetExists = targets.FirstOrDefault(x => x.Id == scene_program.SetId);
							if (oldTarget.UniqueId == targetExists?.UniqueId) scene_program.SetId = targetExists.Id;
							else
							{
								oldTarget.IsDeleted = true;
								oldTarget.Position = 0;
								DataService.Instance.AddTarget(oldTarget, true);
								scene_program.SetId = oldTarget.Id;
							}
						}
					}

					foreach (SceneProgram scene_program in backup.scene_block.scene_programs)
					{
						scene_program.LoadColorDataToColor();
						mapped_programs.TryGetValue(scene_program.ProgramId, out IProgram mapped_program);
						// Scene programs whose program was not restored, for example because its
						// page was disabled, are skipped.
						if (mapped_program == null)
						{
							System.Diagnostics.Debugger.Break();
							continue;
						}
						scene_program.ProgramId = mapped_program.Id;
						if (!overwrite_any && scene_program.Layers.Count > 0)
						{
							var mapped = scene_program.Layers.Select(id => layer_map[id]).ToList();
							scene_program.Layers = mapped;
						}
						DataService.Instance.AddSceneProgram(scene_program);
					}
				}
			}

            if (restore_targets)
            {
                //Restore last programs
                Dictionary<int, LastProgramEntity> mapped_last_programs = null;
                // Last programs are inserted before targets, so each box.LastProgram can be
                // remapped below through these same objects.
                if (backup.last_program_block != null)
                {
                    var lastPrograms = backup.last_program_block.last_program;
                    foreach (var lastProgram in lastPrograms)
                    {
                        lastProgram.LoadColorDataToColor();
                        if (!overwrite_any && lastProgram.Layers.Count > 0)
                        {
                            var mapped = lastProgram.Layers.Select(id => layer_map[id]).ToList();
                            lastProgram.Layers = mapped;
                        }
                    }
                    mapped_last_programs = lastPrograms.ToDictionary(x => x.Id, x => x);
                    DataService.Instance.InsertLastPrograms(lastPrograms);
                }


                int moveOffset = 0;
                // The append offset is one past the highest page used by current targets, or
                // targets_page_count if that is larger. For example, targets on pages 0 and 2 with
                // a count of 2 give max(2 + 1, 2) = 3.
                if (!overwrite_targets)
                {
                    foreach (var target in DataService.Instance.GetTargets())
                        moveOffset = Math.Max(moveOffset, TilePositionCalc.GetPage(target.Position));
                    moveOffset ++; //Index page count to count
                    moveOffset = Math.Max(moveOffset, SelmerelPref.targets_page_count);
                }

                var isRuntimeBackup = backup.runtime != null;

                var allLightsPage = backup.target_block.target.FirstOrDefault(x => x.Type == TargetTypes.AllLights)?.Page;
                var targetPages = backup.target_block.target.Where(x => (int)x.Type != (int)TargetTypes.AllLights).Select(x => x.Page).ToList();

                foreach (Target box in backup.target_block.target)
                {
                    // Deleted targets are restored only when programs are restored as well.
                    if (!restore_programs)
                        if (box.IsDeleted) continue;

                    int page = TilePositionCalc.GetPage(box.Position); //get original position page        
                    page += moveOffset;
                    // Pulls a target back one page when three things hold. The backup's all-lights
                    // target sits alone on an earlier page, no other target shares that page, and
                    // the device already has an all-lights target. For example, page 1 with offset
                    // 3 becomes 3.
                    if (allLightsPage != null && allLightsPage < box.Page && !targetPages.Any(x => x == allLightsPage) && DataService.Instance.HasAllLightsTarget()) page--;

                    var posOnPage = TilePositionCalc.GetPositionOnPage(box.Position);
                    var pos = TilePositionCalc.GetPosition(page, posOnPage);
                    box.Position = pos;   ///set new position

                    // When overwriting, a runtime backup keeps the stored selection, and any other
                    // backup selects the all-lights box. When appending, it is skipped if one
                    // already exists.
                    if (box.Type == TargetTypes.AllLights)
                    {
                        //Do not restore new all-lights box
                        if (overwrite_targets)
                        {
                            if (isRuntimeBackup) box.IsSelected = box.IsSelected;
                            else box.IsSelected = true;
                        }
                        else
                        {
                            var hasAllLightsTarget = DataService.Instance.HasAllLightsTarget();
                            if (hasAllLightsTarget == true) continue;
                        }
                    }

                    // A LastProgram of 0 means none. Ids with no restored last program are reset
                    // to 0.
                    if (mapped_last_programs != null && box.LastProgram > 0)
                    {
                        mapped_last_programs.TryGetValue(box.LastProgram, out LastProgramEntity program);
                        if (program != null) box.LastProgram = program.Id;
                        else box.LastProgram = 0;
                    }

                    // Runtime backups and overwrites use InsertTarget. Appends use AddTarget with
                    // false, the same call that added placeholder targets with true above.
                    if (isRuntimeBackup || overwrite_targets) DataService.Instance.InsertTarget(box);
                    else DataService.Instance.AddTarget(box, false);
                }

                //If runtime not restored, validate target selection so that no deleted targets are selected
                if (backup.runtime == null)
                {
                    DataService.Instance.ValidateTargetSelection();
                }

                if (backup.scene_block != null)
                {
                    foreach (SceneProgram scene_program in backup.scene_block.scene_programs)
                    {
                        // SetIds with no backup target are left as they are.
                        if (mapped_targets.TryGetValue(scene_program.SetId, out Target target))
                        {
                            scene_program.SetId = target.Id;
                            DataService.Instance.UpdateSceneProgram(scene_program);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all lights with the stored ones, resetting their retry counters first. It then
        /// restores the selected program, the editor program and the light and target filters.
        /// AckReceiver is stopped while this happens and restarted at the end.
        /// </summary>
        private static void ReadRuntime(runtime_type runtime)
        {
            //Stop device wide LightsTimeoutObserver
            AckReceiver.Current.Stop();

            DataService.Instance.DeleteAllLights();
            IProgram cprog;

            foreach (var light in runtime.light)
                light.Retries = 0;
            DataService.Instance.AddLights(runtime.light);

            // A stored id that matches no program leaves the selection unchanged.
            cprog = DataService.Instance.GetProgram(runtime.selected_program);
            if (cprog != null)
            {
                DataService.Instance.SelectProgram(cprog);
                cprog.IsSelected = true;
            }

            if (runtime.editor_program != null)
            {
                runtime.editor_program.LoadColorDataToColor();
                DataService.Instance.SetProgramForEditor(runtime.editor_program);
            }

            // Empty or null filter strings keep the current filters. Non-empty ones are parsed as
            // JSON.
            if (!String.IsNullOrEmpty(runtime.light_filter))
                DataService.Instance.LightFilter = JsonConvert.DeserializeObject<LightFilter>(runtime.light_filter);
            if (!String.IsNullOrEmpty(runtime.target_filter))
                DataService.Instance.TargetFilter = JsonConvert.DeserializeObject<TargetFilter>(runtime.target_filter);

            //Restart device wide LightsTimeoutObserver
            AckReceiver.Current.Start();
        }

        /// <summary>
        /// Copies master brightness and runtime values straight into SelmerelPref, without checking
        /// load_mode bit 32 or either mask.
        /// </summary>
        private static void ReadBrightnessRuntime(jaldalin_backup backup, int load_mode, int overwrite_mode)
        {
            SelmerelPref.sp_master_brightness = BrightnessConvert.Int100ToFloat(backup.brightness.master);
            SelmerelPref.runtime = backup.brightness.runtime_h;
            SelmerelPref.seamless_runtime = backup.brightness.runtime_seamless;
        }

        /// <summary>
        /// Does nothing unless load_mode bit 32 is set. A runtime_h of negative infinity forces
        /// seamless mode off. A legacy runtime value picks one of three fixed runtimes and disables
        /// seamless mode. Without it, runtime_h and its seamless flag are used.
        /// </summary>
        private static void ReadBrightness(jaldalin_backup backup, int load_mode, int overwrite_mode)
        {
			if ((load_mode & 32) > 0)
			{
				var brightness = backup.brightness;

				if (brightness.runtime_h == Double.NegativeInfinity)
					brightness.runtime_seamless = false;

				MasterBrightnessPref.SetMaster(BrightnessConvert.Int100ToFloat(brightness.master), false);
				if (brightness.runtime != null)
				{
					if (brightness.runtime == 0)
						PowerSchemePref.SetRuntime(12);
					else if (brightness.runtime == 1)
						PowerSchemePref.SetRuntime(8);
					else
						PowerSchemePref.SetRuntime(5);

					PowerSchemePref.IsSeamlessModeEnabled = false;
				} else
                {
					PowerSchemePref.SetRuntime(brightness.runtime_h);
					PowerSchemePref.IsSeamlessModeEnabled = brightness.runtime_seamless;
				}
			   
			}
        }

        /// <summary>
        /// Needs load_mode bit 4. Overwrite bit 4 deletes the favorites even when the backup has no
        /// colors. Only non-indexed colors are inserted, with IndexNum reset to 0.
        /// </summary>
        private static void ReadColors(BackupInfo info, jaldalin_backup backup, int load_mode, int overwrite_mode)
        {
            var colors = backup.color_block.color;
            if ((load_mode & 4) > 0)
            {
                //Delete current colors
                if ((overwrite_mode & 4) > 0)
                    DataService.Instance.DeleteAllFavoriteColors();

                //Restore colors
                if ((info.Mode & 4) > 0)
                    foreach (var color in colors)
                        if (color.IsIndex == 0)
                        {
                            color.IndexNum = 0;
                            DataService.Instance.InsertFavoriteColor(color);
                        }
            }
        }

        /// <summary>
        /// Runs before the transaction, so these settings stay applied even if the restore later
        /// rolls back.
        /// </summary>
        private static void ReadSystemSettings(BackupInfo info, jaldalin_backup backup, int load_mode, int overwrite_mode)
        {
            var system_settings = backup.system_settings;

            // A non-zero pin sets Mode bit 8. Bit 8 in load_mode applies the stored pin, even when
            // it is 0.
            if (system_settings.radio_pin != 0)
                info.Mode |= 8;
            else system_settings.radio_pin = 0; // old backup does not support radio pin
            if ((load_mode & 8) > 0)
                CoreService.Current.SetRadioPin_FromPopup(system_settings.radio_pin);

            // Unlike the other Mode bits, 16 is set only when the region is also requested, and
            // never for DEFAULT_255.
            if ((load_mode & 16) > 0 && system_settings.rf_region != RadioFreqRegion.DEFAULT_255)
            {
                info.Mode |= 16;
                CoreService.Current.SetRegion(system_settings.rf_region);
            }

            // These settings are copied only from backups with file_version 2 or higher.
            if ((load_mode & 64) > 0 && backup.file_version >= 2)
            {
                SelmerelPref.dmx_light_model = system_settings.dmx_light_model;
                SelmerelPref.dmx_dimmer_curve = system_settings.dmx_dimmer_curve;
                SelmerelPref.dmx_table = system_settings.dmx_table;
                SelmerelPref.dmx_strobe = system_settings.dmx_strobe;
                SelmerelPref.dmx_address = system_settings.dmx_address;
                SelmerelPref.dmx_inputselect = system_settings.dmx_inputselect;
                SelmerelPref.dmx_failure = system_settings.dmx_dmxfailure;
                SelmerelPref.ac_failure = system_settings.dmx_acfailure;
                SelmerelPref.dmx_pixels = system_settings.dmx_pixels;
                SelmerelPref.alarm_siren_state = (silent_state_t)system_settings.alarm_siren;
                SelmerelPref.alarm_sensitivity = system_settings.alarm_sensitivity;
                SelmerelPref.alarm_permanent = system_settings.alarm_permanent;
                SelmerelPref.alarm_blink = system_settings.alarm_blink;
                SelmerelPref.alarm_armed = system_settings.alarm_armed;
                SelmerelPref.antiflicker_fps = system_settings.antiflicker_fps;
                SelmerelPref.antiflicker_pwm = system_settings.antiflicker_pwm;
                SelmerelPref.runtime_send_to_all = system_settings.runtime_send_to_all;
                SelmerelPref.no_auto_bpm = system_settings.no_auto_bpm;
                SelmerelPref.sp_expert_mode = system_settings.expert_mode;
                SelmerelPref.screen_keepalive = system_settings.scree_keep_alive;
                SelmerelPref.runtime = system_settings.runtime;
                SelmerelPref.standby_on_mode = system_settings.standby_on_mode;
                SelmerelPref.standby_on_hour = system_settings.standby_on_hour;
                SelmerelPref.standby_on_minute = system_settings.standby_on_minute;
                SelmerelPref.standby_off_mode = system_settings.standby_off_mode;
                SelmerelPref.standby_off_hour = system_settings.standby_off_hour;
                SelmerelPref.standby_off_minute = system_settings.standby_off_minute;
                SelmerelPref.scene_deletes_target_selection = system_settings.scene_deletes_target_selection;
                SelmerelPref.targets_tem = system_settings.tem;
                // A code of 0 becomes an empty string. Any other value is stored as its decimal
                // text.
                SelmerelPref.custom_firmware_code_string = system_settings.custom_firmware_code == 0 ? "" : system_settings.custom_firmware_code.ToString();
                SelmerelPref.sp_auto_update = system_settings.auto_update;
                SelmerelPref.name_pages = system_settings.name_pages;
                SelmerelPref.lock_buttons = system_settings.lock_buttons;
                SelmerelPref.flash_buttons = system_settings.flash_buttons;

				CoreService.Current.SetTalkback(system_settings.talkback_p);
            }
           
        }



    }


    

}
