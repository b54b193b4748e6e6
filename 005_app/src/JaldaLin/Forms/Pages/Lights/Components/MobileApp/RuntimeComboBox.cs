/*
 * Combo box for picking a runtime value. The keys are -1 and 1 through 20, and each label comes
 * from Runtime.GetString.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public class RuntimeComboBox : TextComboBox<int>
    {
        public RuntimeComboBox()
        {
            AutomationId = "runtime_combobox";
            // Labels are computed once, at construction. No entry exists for key 0.
            Data = new Dictionary<int, string>{
                { -1, Runtime.GetString(-1) },
                { 1, Runtime.GetString(1) },
                { 2, Runtime.GetString(2) },
                { 3, Runtime.GetString(3) },
                { 4, Runtime.GetString(4) },
                { 5, Runtime.GetString(5) },
                { 6, Runtime.GetString(6) },
                { 7, Runtime.GetString(7) },
                { 8, Runtime.GetString(8) },
                { 9, Runtime.GetString(9) },
                { 10, Runtime.GetString(10) },
                { 11, Runtime.GetString(11) },
                { 12, Runtime.GetString(12) },
                { 13, Runtime.GetString(13) },
                { 14, Runtime.GetString(14) },
                { 15, Runtime.GetString(15) },
                { 16, Runtime.GetString(16) },
                { 17, Runtime.GetString(17) },
                { 18, Runtime.GetString(18) },
                { 19, Runtime.GetString(19) },
                { 20, Runtime.GetString(20) }
            };
        }

        /// <summary>
        /// Each item label takes the combo box's Color as its background and centers its text.
        /// </summary>
        protected override Label GetView()
        {
            return new TextComboBoxLabel { BackgroundColor = this.Color, HorizontalTextAlignment = TextAlignment.Center };
        }

        /// <summary>
        /// Item text is the stored label string, unchanged.
        /// </summary>
        protected override void UpdateView(Label view, string viewModel)
        {
            view.Text = viewModel;
        }
    }
}
