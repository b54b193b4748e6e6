/*
 * Edits the standby schedule for one UTC_ALARM_STANDBY type using two radio buttons, Disabled and
 * Standby at, plus a time picker. At construction, InitTime loads the stored schedule through
 * SidebarEnterStandbyView.GetSchedule. An active schedule presets the picker and selects Standby
 * at; otherwise the picker shows 20:00 and Disabled stays selected. Any change to the picker
 * selects Standby at. Save writes a new StandbySchedule with SetSchedule, and Cancel leaves the
 * stored one unchanged.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
  public class StandbyLaterPopup : SelmerelPopup
  {
    /// <summary>
    /// Read by both InitTime and ConfirmHandler, so loading and saving target the same schedule.
    /// </summary>
    private UTC_ALARM_STANDBY _type;
    private readonly TimePicker _picker;
    private readonly RadioButton _disableButton;
    private readonly RadioButton _enableButton;

    public StandbyLaterPopup(UTC_ALARM_STANDBY type)
    {
      _type = type;

      Grid layout = new Grid();
      // The 80-wide column holds the Standby at button and the star column holds the picker;
      // Disabled spans both in row 0.
      layout.ColumnDefinitions.Add(new ColumnDefinition { Width = 80 });
      layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
      layout.RowDefinitions.Add(new RowDefinition { Height = 40 });
      layout.RowDefinitions.Add(new RowDefinition { Height = 180 });

      // disable
      _disableButton = new RadioButton
      {
        State = RadioButtonState.Selected,
        Title = Localization.Current.sidebar_standby_disabled
      };
      _disableButton.Clicked += ButtonClickedHandler;
      layout.Children.Add(_disableButton);
      Grid.SetColumnSpan(_disableButton, 2);

      // enable
      _enableButton = new RadioButton
      {
        VerticalOptions = LayoutOptions.Center,
        Title = Localization.Current.sidebar_standby_at
      };
      _enableButton.Clicked += ButtonClickedHandler;
      layout.Children.Add(_enableButton, 0, 1);

      // time
      _picker = new TimePicker
      {
        HorizontalOptions = LayoutOptions.Start
      };
      // Changing the time counts as choosing to enable standby.
      _picker.Changed += PickerChangedHandler;
      layout.Children.Add(_picker, 1, 1);

      // description
      SelmerelLabel descriptionLabel = new SelmerelLabel
      {
        Text = Localization.Current.sidebar_standby_description,
        LineBreakMode = LineBreakMode.WordWrap,
        TextColor = SelmerelColors.TextColor
      };
      layout.Children.Add(descriptionLabel, 0, 2);
      Grid.SetColumnSpan(descriptionLabel, 2);

      Content = layout;

      AddButton(Localization.Current.general_cancel, CancelHandler);
      AddButton(Localization.Current.general_save, ConfirmHandler);

      // display alarm if active
      InitTime();
    }

    /// <summary>
    /// Queues the selection update to run later on the main thread instead of running it inside the
    /// picker's change notification.
    /// </summary>
    private void PickerChangedHandler()
    {
      //WARNING: IOS fix/hack. Important
      Device.BeginInvokeOnMainThread(() => ButtonClickedHandler(_enableButton, null)); // manage selections
    }

    /// <summary>
    /// Makes the two buttons behave as one group: the clicked button is selected and the other is
    /// cleared. The event args are not used, so callers pass null.
    /// </summary>
    private void ButtonClickedHandler(object sender, EventArgs e)
    {
      // The sender must be one of the two RadioButtons; any other sender fails the cast.
      var button = (RadioButton)sender;
      button.State = RadioButtonState.Selected;
      if (button == _enableButton)
      {
        _disableButton.State = RadioButtonState.Unselected;
      }
      else
      {
        _enableButton.State = RadioButtonState.Unselected;
      }
    }

    /// <summary>
    /// Initialize time if alarm has been and still is active
    /// </summary>
    private void InitTime()
    {
      var schedule = SidebarEnterStandbyView.GetSchedule(_type);
      if (schedule.Active)
      {
        var hour = schedule.Hour;
        var minute = schedule.Minute;

        _picker.Hour = hour;
        _picker.Minute = minute;
        // Called in both branches only after Hour and Minute are both assigned.
        _picker.SetTime();
        ButtonClickedHandler(_enableButton, null); // manage selections
      }
      else
      {
        // With no active schedule, 20:00 is offered as the starting time, and Disabled stays
        // selected from the constructor.
        _picker.Hour = 20;
        _picker.Minute = 0;
        _picker.SetTime();
      }
    }

    private void CancelHandler(object sender, EventArgs e)
    {
      PopupResult = PopupResult.Cancel;
      Close();
    }

    private void ConfirmHandler(object sender, EventArgs e)
    {
      // The time is saved even when Disabled is chosen. InitTime ignores it on the next open
      // because Active is false and shows 20:00 instead.
      var schedule = new StandbySchedule
      {
        Active = _enableButton.IsSelected,
        Hour = _picker.Hour,
        Minute = _picker.Minute,
      };
      SidebarEnterStandbyView.SetSchedule(_type, schedule);

      PopupResult = PopupResult.OK;
      Close();
    }
  }
}
