/*
 * Assembles a file-version-2 backup object from the app's current state. Create stamps it with the
 * given name, the current UTC time in Unix milliseconds and the autobackup flag, then fills one
 * section after another by calling a private builder for each. Settings come from SelmerelPref,
 * PowerSchemePref, TalkbackStatus and TargetsObserver, and the lists come from
 * DataService.Instance, all read at the moment of the call. The runtime section (editor program,
 * selection, filters and lights) is built only when withRuntime is true.
 */
using JaldaLin.Backup;
using JaldaLin.Classes;
using JaldaLin.Services;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace JaldaLin
{
    public static class BackupWriter
    {
        public static jaldalin_backup Create(string name, bool withRuntime = false, bool autobackup = false)
        {
            var v2 = new jaldalin_backup
            {
                file_version = 2,
                name = name,
                timestamp = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds(),
                autobackup = autobackup,
            };

            v2.system_settings = CreateSystemSettings();
            v2.brightness = CreateBrightness();
            v2.blower = CreateBlower();
            v2.color_block = CreateColorBlock();
            v2.target_block = CreateTargetBlock();
            v2.last_program_block = CreateLastProgramBlock();
            v2.program_page_block = CreateProgramPageBlock();
            v2.program_block = CreateProgramBlock();
            v2.scene_block = CreateSceneBlock();
            v2.layers_block = CreateLayersBlock();

            // Without withRuntime the runtime field is never assigned, so the backup carries no
            // box name, editor program, filters or light list.
            if (withRuntime)
                v2.runtime = CreateRuntime();

            return v2;
        }

        private static system_settings_type CreateSystemSettings()
        {
            // Each field copies one preference value. background_upd and auto_update are both
            // filled from sp_auto_update, and this runtime setting is a preference separate from
            // the runtime section built in CreateRuntime. A custom firmware code string that is
            // not a valid integer is stored as 0, and alarm_siren stores the enum state cast to
            // int.
            return new system_settings_type
            {
                radio_pin = SelmerelPref.sp_radiopin,
                talkback_p = TalkbackStatus.IsEnabled,
                background_upd = SelmerelPref.sp_auto_update,
                rf_region = SelmerelPref.sp_rf_region,
                expert_mode = SelmerelPref.sp_expert_mode,
                runtime_send_to_all = SelmerelPref.runtime_send_to_all,
                no_auto_bpm = SelmerelPref.no_auto_bpm,

                scree_keep_alive = SelmerelPref.screen_keepalive,
                runtime = SelmerelPref.runtime,
                standby_on_mode = SelmerelPref.standby_on_mode,
                standby_on_hour = SelmerelPref.standby_on_hour,
                standby_on_minute = SelmerelPref.standby_on_minute,
                standby_off_mode = SelmerelPref.standby_off_mode,
                standby_off_hour = SelmerelPref.standby_off_hour,
                standby_off_minute = SelmerelPref.standby_off_minute,

                dmx_light_model = SelmerelPref.dmx_light_model,
                dmx_dimmer_curve = SelmerelPref.dmx_dimmer_curve,
                dmx_table = SelmerelPref.dmx_table,
                dmx_strobe = SelmerelPref.dmx_strobe,
                dmx_address = SelmerelPref.dmx_address,
                dmx_inputselect = SelmerelPref.dmx_inputselect,
                dmx_dmxfailure = SelmerelPref.dmx_failure,
                dmx_acfailure = SelmerelPref.ac_failure,
                dmx_pixels = SelmerelPref.dmx_pixels,

                alarm_siren = (int)SelmerelPref.alarm_siren_state,
                alarm_sensitivity = SelmerelPref.alarm_sensitivity,
                alarm_permanent = SelmerelPref.alarm_permanent,
                alarm_blink = SelmerelPref.alarm_blink,
                alarm_armed = SelmerelPref.alarm_armed,

                antiflicker_fps = SelmerelPref.antiflicker_fps,
                antiflicker_pwm = SelmerelPref.antiflicker_pwm,

                scene_deletes_target_selection = SelmerelPref.scene_deletes_target_selection,
                tem = SelmerelPref.targets_tem,
                custom_firmware_code = int.TryParse(SelmerelPref.custom_firmware_code_string, out var code) ? code : 0,
                auto_update = SelmerelPref.sp_auto_update,
                name_pages = SelmerelPref.name_pages,
                lock_buttons = SelmerelPref.lock_buttons,
                flash_buttons = SelmerelPref.flash_buttons,
            };
        }

        private static brightness_type CreateBrightness()
        {
            // master is TargetsObserver.MasterForSubmasters converted by
            // BrightnessConvert.DoubleToInt100; both runtime values come from the power scheme
            // preferences.
            return new brightness_type
            {
                master = BrightnessConvert.DoubleToInt100(TargetsObserver.MasterForSubmasters),
                runtime_h = PowerSchemePref.GetRuntime(),
                runtime_seamless = PowerSchemePref.IsSeamlessModeEnabled,
            };
        }

        private static blower_type CreateBlower()
        {
            // Blower speed is written as the fixed value 3 and is not read from any setting.
            return new blower_type
            {
                blowerspeed = 3
            };
        }

        private static color_block_type CreateColorBlock()
        {
            // Cast<ColorEntity> throws InvalidCastException during ToList if any favorite is of
            // another type; the same holds for every Cast in this class.
            return new color_block_type
            {
                color = DataService.Instance.GetFavoriteColors().Cast<ColorEntity>().ToList(),
            };
        }

        private static target_block_type CreateTargetBlock()
        {
            // Stores the page count, the id of the last used target and every target from
            // DataService.
            return new target_block_type
            {
                page_count = SelmerelPref.targets_page_count,
                current_target = SelmerelPref.sp_last_used_target_id,
                target = DataService.Instance.GetAllTargets().Cast<Target>().ToList(),
            };
        }

        private static last_program_block_type CreateLastProgramBlock()
        {
            return new last_program_block_type
            {
                last_program = DataService.Instance.GetLastPrograms().Cast<LastProgramEntity>().ToList(),
            };
        }

        private static program_page_block_type CreateProgramPageBlock()
        {
            return new program_page_block_type
            {
                program_page = DataService.Instance.GetProgramPages().Cast<ProgramPage>().ToList(),
            };
        }

        private static program_block_type CreateProgramBlock()
        {
            var programBlock = new program_block_type();
            programBlock.page_count = SelmerelPref.programs_page_count;
            // Items are stored as ProgramEntity but cast to Program in the loop below, so every
            // program returned must also be a Program.
            programBlock.program = DataService.Instance.GetPrograms(true).Cast<ProgramEntity>().ToList();

            // LoadColorToColorData is called on every stored program object before the section is
            // returned.
            foreach (var item in programBlock.program)
                ((Program)item).LoadColorToColorData();

            return programBlock;
        }

        private static scene_block_type CreateSceneBlock()
        {
            var block = new scene_block_type();
            block.scene_programs = DataService.Instance.GetScenePrograms().Cast<SceneProgram>().ToList();

            // Scene programs get the same LoadColorToColorData pass, which likewise requires each
            // SceneProgram to be a Program.
            foreach (var item in block.scene_programs)
                ((Program)item).LoadColorToColorData();

            return block;
        }

        private static layers_block_type CreateLayersBlock()
        {
            var block = new layers_block_type();
            block.layer = DataService.Instance.GetNotFreeLayers().Cast<Layer>().ToList();

            // Layers come from GetNotFreeLayers and are already typed as Layer, so
            // LoadColorToColorData is called without a cast.
            foreach (var item in block.layer)
                item.LoadColorToColorData();

            return block;
        }

        private static runtime_type CreateRuntime()
        {
            var runtime = new runtime_type
            {
                box_name = SelmerelPref.last_connected_name,
            };

            ((Program)DataService.Instance.TakeProgramForEditor())?.LoadColorToColorData();
            // The editor program is fetched once for the color pass above and fetched again here
            // to be stored. When there is none, ?. skips the pass and the cast stores null.
            runtime.editor_program = (ProgramEntity)DataService.Instance.TakeProgramForEditor();
            // Guid.Empty records that no program is selected.
            runtime.selected_program = DataService.Instance.SelectedProgram?.UniqueId ?? Guid.Empty;
            // Both filters are stored as JSON text produced by Newtonsoft.Json rather than as
            // objects.
            runtime.light_filter = JsonConvert.SerializeObject(DataService.Instance.LightFilter);
            runtime.target_filter = JsonConvert.SerializeObject(DataService.Instance.TargetFilter);
            // Lights are copied into a new list of LightEntity.
            var lightList = DataService.Instance.GetLights().Cast<LightEntity>().ToList();
            runtime.light = lightList;

            return runtime;
        }
    }
}
