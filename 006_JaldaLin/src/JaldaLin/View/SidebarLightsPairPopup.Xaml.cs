/*
 * Asks the user to confirm pairing with lights. OK replaces both buttons with a single Done
 * button, tells the service to pair and fades in a progress bar that fills over 33 seconds. If
 * that animation finishes, the popup closes itself. Done stops the animation and closes with an OK
 * result, and Cancel closes with a Cancel result. The lights timeout observer is paused while the
 * popup is shown, and on disappearing the popup stops transmitting and resumes observing.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
  public class SidebarLightsPairPopup : SelmerelPopup
  {
    /// <summary>
    /// Shared by Animate and AbortAnimation so that Done cancels the same animation that OK
    /// started.
    /// </summary>
    private static readonly string PROGRESS_ANIMATION_KEY = "lights_pair_progress";
    private readonly ProgressBar _progress;

    public SidebarLightsPairPopup()
    {
      Title = Localization.Current.sidebar_lights_pair_title;

      StackLayout layout = new StackLayout
      {
        Padding = new Thickness(10),
        Spacing = 0
      };

      SelmerelLabel messageLabel = new SelmerelLabel
      {
        TextColor = Color.White,
        HorizontalTextAlignment = TextAlignment.Center,
        LineBreakMode = LineBreakMode.WordWrap,
        Text = Localization.Current.sidebar_lights_pair_message
      };
      layout.Children.Add(messageLabel);

      // Fully transparent at first, so the bar stays hidden until OK starts pairing.
      _progress = new ProgressBar
      {
        Opacity = 0,
        Margin = new Thickness(0, 15, 0, 0)
      };
      layout.Children.Add(_progress);

      Content = layout;

      AddButton(Localization.Current.general_cancel, CancelHandler);
      AddButton(Localization.Current.general_ok, OkHandler);
    }

    #region Event handlers

    private void CancelHandler(object sender, EventArgs e)
    {
      PopupResult = PopupResult.Cancel;
      Close();
    }

    private void OkHandler(object sender, EventArgs e)
    {
      // Removing Cancel and OK leaves Done as the only action, so pairing cannot be started twice.
      ClearButtons();
      AddButton(Localization.Current.general_done, DoneHandler);

      // start pairing with lights in service
      App.Current.Service.PairWithLights();

      // start progress
      _progress.Opacity = 1;
      // Ticks every 16 ms for 33000 ms while the callback maps t from 0 to 1 onto Progress. The
      // finished callback closes only when aborted is false; after Done calls AbortAnimation it is
      // true, so Close is not called a second time.
      this.Animate(PROGRESS_ANIMATION_KEY, t => _progress.Progress = t, 16, 33000, finished: (f, a) => { if (!a) Close(); });

    }

    private void DoneHandler(object sender, EventArgs e)
    {
      this.AbortAnimation(PROGRESS_ANIMATION_KEY);

      PopupResult = PopupResult.OK;
      Close();
    }

    public override void OnAppearing()
    {
      base.OnAppearing();

      // Paused for as long as the popup is visible; OnDisappearing restarts it.
      App.Current.Service.LightsTimeoutObserver.StopObserve();
    }

    public override void OnDisappearing()
    {
      // stop tx thread
      App.Current.Service.StopTransmit();

      // restart observe
      App.Current.Service.LightsTimeoutObserver.StartObserve();

      base.OnDisappearing();
    }
    #endregion
  }
}
