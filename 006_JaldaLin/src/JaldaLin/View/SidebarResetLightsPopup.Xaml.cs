/*
 * Lets the user choose what to reset on the lights: settings, CRMX pairing and Bluetooth. The
 * three switches start from, and are saved back to, SelmerelPref. A reset command is built from
 * the current switch combination and sent when the popup appears and again on every toggle. Each
 * send first stops any running transmission, transmits only if at least one switch is on, and
 * restarts a one-minute timer that stops transmitting again. Done saves the switches, stops
 * transmitting, disposes the timer and closes.
 */
using System;
using Xamarin.Forms;
using System.Threading;


namespace JaldaLin
{
  public class SidebarResetLightsPopup : SelmerelPopup
  {
    /// <summary>
    /// Kept in a field so the previous one-shot timer can be disposed before a new one starts, and
    /// again when Done closes.
    /// </summary>
    private Timer _resetTimer;
    private readonly SwitchButton _settingsSwitch;
    private readonly SwitchButton _crmxSwitch;
    private readonly SwitchButton _bluetoothSwitch;

    public SidebarResetLightsPopup()
    {
      Title = Localization.Current.reset_lights_headline;

      Grid grid = new Grid
      {
        RowSpacing = 10,
        RowDefinitions = new RowDefinitionCollection
        {
          new RowDefinition{ Height = GridLength.Auto},
          new RowDefinition{ Height = SelmerelSizes.StandardHeight},
          new RowDefinition{ Height = SelmerelSizes.StandardHeight},
          new RowDefinition{ Height = SelmerelSizes.StandardHeight},
          new RowDefinition{ Height = GridLength.Auto}
        }
      };

      SelmerelLabel resetLightsDescLabel = new SelmerelLabel
      {
        Text = Localization.Current.reset_lights_desc,
        TextColor = SelmerelColors.TextColor,
        FontSize = SelmerelSizes.Small
      };

      SelmerelLabel lightsSettingResetLabel = new SelmerelLabel
      {
        Text = Localization.Current.reset_lights_reset_settings,
        TextColor = SelmerelColors.TextColor,
        FontSize = SelmerelSizes.Small
      };

      // The constructor takes the "no" text first and "yes" second; IsToggled true means yes.
      _settingsSwitch = new SwitchButton(Localization.Current.general_no, Localization.Current.general_yes)
      {
        IsToggled = SelmerelPref.reset_lights
      };
      _settingsSwitch.Toggled += SwitchToggledHandler;

      SelmerelLabel crmxUnpairResetLabel = new SelmerelLabel
      {
        Text = Localization.Current.reset_lights_crmx_unpair,
        TextColor = SelmerelColors.TextColor,
        FontSize = SelmerelSizes.Small
      };

      _crmxSwitch = new SwitchButton(Localization.Current.general_no, Localization.Current.general_yes)
      {
        IsToggled = SelmerelPref.reset_crmx
      };
      _crmxSwitch.Toggled += SwitchToggledHandler;

      SelmerelLabel bluetoothAleadyUsedLabel = new SelmerelLabel
      {
        Text = "Bluetooth",
        TextColor = SelmerelColors.TextColor,
        FontSize = SelmerelSizes.Small
      };

      _bluetoothSwitch = new SwitchButton(Localization.Current.general_no, Localization.Current.general_yes)
      {
        IsToggled = SelmerelPref.reset_bluetooth
      };
      _bluetoothSwitch.Toggled += SwitchToggledHandler;

      SelmerelLabel resetInstructionLabel = new SelmerelLabel
      {
        Text = Localization.Current.reset_lights_instruction,
        TextColor = SelmerelColors.TextColor,
        FontSize = SelmerelSizes.Small
      };

      // Labels sit in column 0 and switches in column 1. The description and instruction rows are
      // sized to their content and span both columns.
      grid.Children.Add(resetLightsDescLabel, 0, 0);
      grid.Children.Add(lightsSettingResetLabel, 0, 1);
      grid.Children.Add(_settingsSwitch, 1, 1);
      grid.Children.Add(crmxUnpairResetLabel, 0, 2);
      grid.Children.Add(_crmxSwitch, 1, 2);
      grid.Children.Add(bluetoothAleadyUsedLabel, 0, 3);
      grid.Children.Add(_bluetoothSwitch, 1, 3);
      grid.Children.Add(resetInstructionLabel, 0, 4);
      Grid.SetColumnSpan(resetLightsDescLabel, 2);
      Grid.SetColumnSpan(resetInstructionLabel, 2);
      Content = grid;

      AddButton(Localization.Current.general_done, DoneHandler);
    }

    private void DoneHandler(object sender, EventArgs e)
    {
      // save values
      SelmerelPref.reset_lights = _settingsSwitch.IsToggled;
      SelmerelPref.reset_crmx = _crmxSwitch.IsToggled;
      SelmerelPref.reset_bluetooth = _bluetoothSwitch.IsToggled;
      // Ends the transmission right away rather than waiting for the timer to do it.
      CoreService.Current.StopTransmit();

      // Dispose of our timer
      _resetTimer?.Dispose();

      Close();
    }

    public override void OnAppearing()
    {
      base.OnAppearing();
      // Sends at once for the saved switch states, so a reset runs even if the user toggles
      // nothing.
      SendCommand();
    }

    private void SendCommand()
    {
      // create command
      var command = new BoxCommand();

      Debex.DebugWriteLine($"ResetSettingsLights={_settingsSwitch.IsToggled}, UnpairLights={_crmxSwitch.IsToggled}, ResetBluetooth= {_bluetoothSwitch.IsToggled}", DebexColor.Red);
      // Null when all switches are off, in which case the command gets no target.
      var type = GetResetType();
      // add reset target
      if (type != null)
      {
        command.AddTarget(TargetFactory.Create(type.Value));
      }

      // add 1000ms delay
      command.AddParam(1000);
      // Any transmission from an earlier combination stops before the new command is considered.
      CoreService.Current.StopTransmit();
      // send command only when any checkbox was checked
      if (_settingsSwitch.IsToggled || _crmxSwitch.IsToggled || _bluetoothSwitch.IsToggled)
      {
        // With every switch off, nothing is sent, and the earlier transmission stays stopped.
        CoreService.Current.SendCommand(command);
      }

      // start automatic if selected reset led lights
      if (_settingsSwitch.IsToggled)
      {
        // Only the settings switch triggers this, and it runs on every send while that switch
        // stays on.
        LayersBroadcastStarter.StartAutomaticAfterOneMinute();
      }

      // dispose of any extant timer
      _resetTimer?.Dispose();

      // start new, 1 minute timer
      _resetTimer = new Timer(_ =>
      {
        // A due time of 60000 ms with an infinite period fires once, one minute after the most
        // recent send. The callback runs on a thread-pool thread.
        CoreService.Current.StopTransmit();
      }, null, 60000, Timeout.Infinite);
    }

    /// <summary>
    /// Maps each of the seven non-empty switch combinations to its own target type and returns null
    /// when none is on.
    /// </summary>
    private TargetTypes? GetResetType()
    {
      TargetTypes? type = null;

      var settingsToggled = _settingsSwitch.IsToggled;
      var crmxToggled = _crmxSwitch.IsToggled;
      var bluetoothToggled = _bluetoothSwitch.IsToggled;
      // The three- and two-switch combinations are tested first. The later single-switch branches
      // are reached only when exactly one switch is on; for example, settings plus Bluetooth gives
      // _12, and settings alone gives _8.
      if (settingsToggled && crmxToggled && bluetoothToggled)
      {
        type = TargetTypes.RemoteFactoryResetBluetoothSetttingsCrmx_13;
      }
      else if (settingsToggled && !crmxToggled && bluetoothToggled)
      {
        type = TargetTypes.RemoteFactoryResetBluetoothSettings_12;
      }
      else if (!settingsToggled && crmxToggled && bluetoothToggled)
      {
        type = TargetTypes.RemoteFactoryResetBluetoothCrmx_11;
      }
      else if (settingsToggled && crmxToggled && !bluetoothToggled)
      {
        type = TargetTypes.RemoteFactoryResetSettingsCrmx_7;
      }
      else if (settingsToggled)
      {
        type = TargetTypes.RemoteFactoryResetSettings_8;
      }
      else if (crmxToggled)
      {
        type = TargetTypes.RemoteFactoryResetCrmx_9;
      }
      else if (bluetoothToggled)
      {
        type = TargetTypes.RemoteFactoryResetBluetooth_10;
      }

      return type;
    }

    /// <summary>
    /// Shared by all three switches, so any toggle sends a fresh command for the whole new
    /// combination.
    /// </summary>
    private void SwitchToggledHandler(object sender, EventArgs e)
    {
      SendCommand();
    }
  }
}
