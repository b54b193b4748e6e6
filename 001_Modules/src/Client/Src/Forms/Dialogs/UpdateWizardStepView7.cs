/*
 * Shows a progress bar that an animation fills from 0 to 1 over six seconds and then moves the
 * wizard on to the results step. The Stop button aborts that animation by the same key, so the
 * wizard stays on this step.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class UpdateWizardStepView7 : UpdateWizardStepView
    {
        private static readonly string PROGRESS_ANIMATION_KEY = "UpdateWizardStepView7ProgressAnimation";

        public UpdateWizardStepView7()
        {
            Title = "STEP7. <showing progress bar, explaining whats going on and the different colors seen on the lights>";
            RowDefinitions = new RowDefinitionCollection()
            {
                new RowDefinition() {Height = GridLength.Star},
                new RowDefinition() {Height = GridLength.Auto}
            };
            var progress = new ProgressBar()
            {
                ProgressColor = SelmerelColors.AccentColor,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill,
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                Progress = 0.5,
            };
            var stopButton = new SelmerelButton()
            {
                TextColor = Colors.White,
                Text = "Stop",
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill
            };
            stopButton.Clicked += (a,b)=>
            {
                // Aborting reports the animation as cancelled, which the finished callback below
                // checks.
                this.AbortAnimation(PROGRESS_ANIMATION_KEY);
            };
            stopButton.SetRow(1);
            Children.Add(progress);
            Children.Add(stopButton);
            // At a 16 ms rate over 6000 ms there are about 375 ticks, each writing the fraction t
            // into the bar, so the initial 0.5 is replaced on the first tick. The finished
            // callback's second argument is true when the run was aborted, so only a run that
            // completes reaches ProgressFinished.
            this.Animate(PROGRESS_ANIMATION_KEY, t=>progress.Progress=t, 16, 6000, finished: (a,b)=>{ if (!b) ProgressFinished(); });
        }

        private void ProgressFinished()
        {
            Wizard.Step = UpdateWizardStep.Step8_Question6_Results;
        }
    }
}
