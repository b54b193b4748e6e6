using System;
using System.Globalization;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Entry of a time of day as HH:mm; Changed tells when the person set another time.
    /// </summary>
    public class TimePicker : Entry
    {
        public event Action Changed;

        public int Hour { get; set; }

        public int Minute { get; set; }

        public TimePicker()
        {
            TextChanged += TextChangedHandler;
        }

        /// <summary>
        /// Shows Hour and Minute.
        /// </summary>
        public void SetTime()
        {
            Text = $"{Hour:D2}:{Minute:D2}";
        }

        private void TextChangedHandler(object sender, TextChangedEventArgs e)
        {
            if (!TimeSpan.TryParseExact(e.NewTextValue ?? "", "h\\:mm", CultureInfo.InvariantCulture, out var time) || time.TotalHours >= 24)
            {
                return;
            }
            if (time.Hours == Hour && time.Minutes == Minute)
            {
                return;
            }
            Hour = time.Hours;
            Minute = time.Minutes;
            Changed?.Invoke();
        }
    }
}
