/*
 * One entry in the diagnostics report. Text, Image and Type are stored in reports.json. Text and
 * Image raise change notifications through the base SetProperty.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace JaldaLin
{
    public class ReportItem : ViewModelBase
    {
        private string _text;
        public string Text { get { return _text; } set { SetProperty(ref _text, value); } }

        private string _image;
        public string Image { get { return _image; } set { SetProperty(ref _image, value); } }

        public ReportItemType Type { get; set; }

        /// <summary>
        /// Kept out of the JSON. Image items resolve their file name inside ReportsFolder, and all
        /// other items get the database icon.
        /// </summary>
        [JsonIgnore]
        public Xamarin.Forms.ImageSource Source
        {
            get
            {
                if (Type == ReportItemType.Image)
                {
                    return Path.Combine(Reporting.ReportsFolder, Image);
                }

                return ResourceHelper.GetImageSource("ic_fa_database.png");
            }
        }
    }
}
