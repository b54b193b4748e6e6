/*
 * Warns that another system uses the same radio pin and offers three choices. Each button closes
 * the popup with an Ok result and stores the choice in Result, which RadioPinHelper then acts on.
 */
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms.Xaml;

namespace JaldaLin
{
    public class DuplicatedRadioPinPopup : MessagePopup
    {
        public enum Results
        {
            Option1,
            Option2,
            Ignore,
        }

        /// <summary>
        /// Holds Option1, the enum default, until a button is pressed, so callers must check that
        /// PopupResult is Ok before reading it.
        /// </summary>
        public Results Result { get; private set; }

        public DuplicatedRadioPinPopup()
        {
            Title = Localization.Current.general_jaldalin;
            Message = "Another Selmerel system was found to use the same Radio Pin!\n\nYou are expected to have these problems:\n\n - Some lights don’t react to the app and are not shown in the list.\n - Lights don’t appear in the list after pairing.\n\nThis can be avoided by using a unique pin for each system. Please remember that ART7 boxes keep sending on the same pin until they are power-cycled.\n\nYou have two options now:\n 1) Change to another Radio Pin and pair some of your lights again.\n 2) Find the other BTB that is using the same pin and change it.\n\nWhat do you want to do?";
            // Clears any existing buttons so that only the three choices are shown.
            ClearButtons();
            AddButton("Option 1", Option1Handler);
            AddButton("Option 2", Option2Handler);
            AddButton("Ignore the Problem", IgnoreHandler);
        }

        private void Option1Handler(object sender, System.EventArgs e)
        {
            OnResult(Results.Option1);
        }

        private void Option2Handler(object sender, System.EventArgs e)
        {
            OnResult(Results.Option2);
        }

        private void IgnoreHandler(object sender, System.EventArgs e)
        {
            OnResult(Results.Ignore);
        }

        /// <summary>
        /// Sets both results before Close, so they are ready when the awaiting caller resumes.
        /// </summary>
        private void OnResult(Results result)
        {
            PopupResult = PopupResult.Ok;
            Result = result;
            Close();
        }
    }
}
