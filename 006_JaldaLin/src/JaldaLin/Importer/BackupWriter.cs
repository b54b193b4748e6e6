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
        public static jaldalin_backup Create(string name, bool withRuntime, bool autobackup)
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

            if (withRuntime)
                v2.runtime = CreateRuntime();

            return v2;
        }

        private static system_settings_type CreateSystemSettings()
        {
            return new system_settings_type
            {
                radio_pin = SelmerelPref.Radiopin,
                talkback_p = TalkbackStatus.IsEnabled,
                background_upd = SelmerelPref.AutoUpdate,
                rf_region = SelmerelPref.RfRegion,
                expert_mode = SelmerelPref.ExpertMode,
                runtime_send_to_all = SelmerelPref.RuntimeSendToAll,
                no_auto_bpm = SelmerelPref.NoAutoBpm,

                scree_keep_alive = SelmerelPref.ScreenKeepAlive,
                runtime = SelmerelPref.Runtime,
                standby_on_mode = SelmerelPref.StandbyOnMode,
                standby_on_hour = SelmerelPref.StandbyOnHour,
                standby_on_minute = SelmerelPref.StandbyOnMinute,
                standby_off_mode = SelmerelPref.StandbyOffMode,
                standby_off_hour = SelmerelPref.StandbyOffHour,
                standby_off_minute = SelmerelPref.StandbyOffMinute,

                dmx_light_model = SelmerelPref.DmxLightModel,
                dmx_dimmer_curve = SelmerelPref.DmxDimmerCurve,
                dmx_table = SelmerelPref.DmxTable,
                dmx_strobe = SelmerelPref.DmxStrobe,
                dmx_address = SelmerelPref.DmxAddress,
                dmx_inputselect = SelmerelPref.DmxInputSelect,
                dmx_dmxfailure = SelmerelPref.DmxFailure,
                dmx_acfailure = SelmerelPref.DmxAcFailure,
                dmx_pixels = SelmerelPref.DmxPixels,

                alarm_siren = SelmerelPref.AlarmSiren,
                alarm_sensitivity = SelmerelPref.AlarmSensitivity,
                alarm_permanent = SelmerelPref.AlarmPermanent,
                alarm_blink = SelmerelPref.AlarmBlink,
                alarm_armed = SelmerelPref.AlarmArmed,

                antiflicker_fps = SelmerelPref.AntiflickerFps,
                antiflicker_pwm = SelmerelPref.AntiflickerPwm,

                scene_deletes_target_selection = SelmerelPref.SceneDeletesTargetSelection,
                tem = SelmerelPref.Tem,
                custom_firmware_code = SelmerelPref.CustomFirmwareCode,
                auto_update = SelmerelPref.AutoUpdate,
                name_pages = SelmerelPref.NamePages,
                lock_buttons = SelmerelPref.LockButtons,
                flash_buttons = SelmerelPref.FlashButtons,
            };
        }

        private static brightness_type CreateBrightness()
        {
            return new brightness_type
            {
                master = TargetsObserver.MasterForSubmasters.DoubleToInt100(),
                runtime_h = PowerSchemeHelper.GetRuntime(),
                runtime_seamless = PowerSchemeHelper.IsSeamlessModeEnabled,
            };
        }

        private static blower_type CreateBlower()
        {
            return new blower_type
            {
                blowerspeed = 3
            };
        }

        private static color_block_type CreateColorBlock()
        {
            return new color_block_type
            {
                color = DataService.Instance.GetFavoriteColors().Cast<ColorEntity>().ToList(),
            };
        }

        private static target_block_type CreateTargetBlock()
        {
            return new target_block_type
            {
                page_count = SelmerelPref.TargetsPageCount,
                current_target = SelmerelPref.LastUsedTargetId,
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
            programBlock.page_count = SelmerelPref.ProgramsPageCount;
            programBlock.program = DataService.Instance.GetPrograms(true).Cast<ProgramEntity>().ToList();

            foreach (var item in programBlock.program)
                ((Program)item).LoadColorToColorData();

            return programBlock;
        }

        private static scene_block_type CreateSceneBlock()
        {
            var block = new scene_block_type();
            block.scene_programs = DataService.Instance.GetScenePrograms().Cast<SceneProgram>().ToList();

            foreach (var item in block.scene_programs)
                ((Program)item).LoadColorToColorData();

            return block;
        }

        private static layers_block_type CreateLayersBlock()
        {
            var block = new layers_block_type();
            block.layer = DataService.Instance.GetNotFreeLayers().Cast<Layer>().ToList();

            foreach (var item in block.layer)
                item.LoadColorToColorData();

            return block;
        }

        private static runtime_type CreateRuntime()
        {
            var runtime = new runtime_type
            {
                box_name = SelmerelPref.LastConnectedName,
            };

            ((Program)App.Current.CorePage.EditorProgram)?.LoadColorToColorData();
            runtime.editor_program = App.Current.CorePage.EditorProgram;
            runtime.selected_program = DataService.Instance.SelectedProgram?.UniqueId ?? Guid.Empty;
            runtime.light_filter = JsonConvert.SerializeObject(DataService.Instance.LightFilter);
            runtime.target_filter = JsonConvert.SerializeObject(DataService.Instance.TargetFilter);
            var lightList = DataService.Instance.GetLights().Cast<LightEntity>().ToList();
            runtime.light = lightList;

            return runtime;
        }
    }
}
