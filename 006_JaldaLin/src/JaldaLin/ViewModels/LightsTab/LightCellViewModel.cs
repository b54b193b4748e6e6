/*
 * Cell view model for the lights tab that stores selection on the light itself and forwards taps
 * and long presses to the tab; each action that changes light state calls Update afterwards so the
 * cell shows the new state.
 */
namespace JaldaLin
{
	public class LightCellViewModel : LightCellViewModelBase
	{
		private readonly LightsTab _tab;

		public LightCellViewModel(LightsTab tab, ILight light)
			: base(light)
		{
			_tab = tab;
			Update();
		}

		public override bool IsSelected
		{
			get
			{
				return Light.IsSelected;
			}
			set
			{
				// Written through to the light, so every view of the same light sees the same
				// selection.
				Light.IsSelected = value;
				OnPropertyChanged(nameof(IsSelected));
				Update();
			}
		}

		public void OnIdentifyButtonClicked()
		{
			LightIdentifyHelper.SetIdentifyForLight(Light, !Light.IsIdentifyActive);
			Update();
		}

		public void OnIdentifyButtonLongPress()
		{
			_tab.OnLightIdentifyButtonLongPress(this);
		}

		public void OnLightIconClicked()
		{
			_tab.OnLightIconClicked(this);
			if (Blackout.IsActive)
			{
				App.Current.CorePage.UpdateBanner();
			}
		}

		public void OnIconLongPress()
		{
			_tab.OnLightIconLongPress(this);
		}

		public void OnClicked()
		{
			// During blackout a tap adds this light to the blackout configuration instead of
			// reaching the tab.
			if (Blackout.IsActive)
			{
				Blackout.Configure(new[] { Light }, true);
				return;
			}
			_tab.OnLightClicked(this);
		}

		public void OnStandbyOrPowerOnButtonClicked()
		{
			if (!Light.IsPoweredOn)
			{
				LightCommandHelper.SendPowerModeCommand(Light.Uuid);
			}
			else
			{
				// A powered-off light gets a power command; otherwise standby is toggled, sending
				// mode 0 when in standby and 1 when not, and the stored standby flag is inverted
				// to match.
				var mode = Light.IsStandby ? 0 : 1;
				LightCommandHelper.SendByLaterCommand(Light.Uuid, mode);
				DataService.Instance.UpdateLightStandby(Light.Uuid, !Light.IsStandby);
			}
			Update();
		}

		public void OnTemperatureIconClickedHandler()
		{
			App.Current.ShowLightTemperatureAlert(Light);
		}
	}
}
