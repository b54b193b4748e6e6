/*
 * Keeps one shared order in memory and on disk, and exports it. Data.Init loads Current through
 * CustomerOrder.LoadOrCreate, so it must run before any use of Data.Current, which stays null
 * until then. Each change method on CustomerOrder saves the whole order as JSON right away.
 * AddItem runs the barcode through Parser.Parse to get the item's name. Export writes the items to
 * a tab-separated file and opens the platform share sheet for it.
 */
using System;
using System.Globalization;
using CsvHelper;
using CsvHelper.Configuration;
using Xamarin.Essentials;

namespace JalreZo
{
    public static class Data
    {
        public static CustomerOrder Current { get; private set; }

        public static void Init()
        {
            Current = CustomerOrder.LoadOrCreate();
        }

        private static string FilePath => System.IO.Path.Combine(FileSystem.AppDataDirectory, "selmerel_order.csv");

        public static async void Export()
        {
            try
            {
                var filename = FilePath;

                // The false argument overwrites any earlier export, and the using block closes and
                // flushes the file before it is shared below.
                using (var textWriter = new System.IO.StreamWriter(filename, false, System.Text.Encoding.UTF8))
                {
                    var csv = new CsvWriter(textWriter, CultureInfo.InvariantCulture);

                    // Fields are split by tabs. There is one header row, then one row per item in
                    // list order, newest first.
                    csv.Configuration.Delimiter = "\t";

                    csv.WriteField("Product");
                    csv.WriteField("Serial number");
                    csv.NextRecord();

                    foreach (var item in Current.Items)
                    {
                        csv.WriteField(item.Name);
                        csv.WriteField(item.Barcode);

                        csv.NextRecord();
                    }
                }

                await ShareFile(filename, "Export CSV", "text/csv");
            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Throws if the file is missing. An empty or null title falls back to the file name
        /// without its extension.
        /// </summary>
        private static async System.Threading.Tasks.Task ShareFile(string path, string title = null, string contentType = "text/csv")
        {
            if (!System.IO.File.Exists(path))
                throw new Exception("File does not exists.");

            // On iOS tablets the share sheet is anchored to a zero-size rectangle 20 units from
            // the top; every other device passes Empty.
            var rectangle = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                        ? new System.Drawing.Rectangle(0, 20, 0, 0)
                        : System.Drawing.Rectangle.Empty;

            await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
            {
                Title = string.IsNullOrEmpty(title) ? System.IO.Path.GetFileNameWithoutExtension(path) : title,
                File = new ShareFile(path) { ContentType = contentType },
                PresentationSourceBounds = rectangle
            });
        }
    }

    public class Item
    {
        public int Id { get; set; }
        public string Barcode { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Formats the time as day.month.year hour:minute:second, zero-padded, with a four-digit
        /// year and a 24-hour clock; day 5 and month 3 give the prefix 05.03.
        /// </summary>
        public string TimeStampString()
        {
            var t = TimeStamp;
            return string.Format(
                "{0:00}.{1:00}.{2:0000} {3:00}:{4:00}:{5:00}",
                t.Day, t.Month, t.Year, t.Hour, t.Minute, t.Second);
        }

        /// <summary>
        /// Gives "Id Name / time stamp / Barcode".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1} / {2} / {3}",
                this.Id, this.Name, this.TimeStampString(), this.Barcode);
        }
    }

    public class CustomerOrder
    {
        public string Code { get; set; }

        public System.Collections.Generic.List<Item> Items { get; set; }

        private static string FilePath => System.IO.Path.Combine(FileSystem.AppDataDirectory, "order.json");

        /// <summary>
        /// Any failure to read or deserialize order.json, including a missing file, yields a new
        /// order with an empty code and an empty item list.
        /// </summary>
        public static CustomerOrder LoadOrCreate()
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<CustomerOrder>(System.IO.File.ReadAllText(FilePath));
            }
            catch (Exception)
            {
                return new CustomerOrder
                {
                    Code = "",
                    Items = new System.Collections.Generic.List<Item>()
                };
            }
        }

        /// <summary>
        /// Overwrites order.json with the whole order. Errors are only written to the console, so
        /// the caller isn't told and memory may differ from disk.
        /// </summary>
        public void Save()
        {
            try
            {
                var fn = FilePath;
                var content = Newtonsoft.Json.JsonConvert.SerializeObject(this);
                System.IO.File.WriteAllText(fn, content);

            }
            catch (Exception e)
            {
                Console.WriteLine("FAILED:" + e.Message);
                System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Rejects a barcode already in the list by exact, case-sensitive match, then defers to
        /// AddItem. So false means either a duplicate or an unparsable barcode.
        /// </summary>
        public bool AddItem2(string barcode)
        {
            foreach (var item in Items)
            {
                if (barcode.Equals(item.Barcode))
                    return false;
            }
            return AddItem(barcode);
        }



        public bool AddItem(string barcode)
        {
            // Ids are the current maximum plus one, not the count. With Ids 1, 2 and 5 the next is
            // 6, and an empty list starts at 1.
            var id = 0;

            if (Items.Count > 0)
            {
                id = System.Linq.Enumerable.Max(Items, i => i.Id);
            }

            var p = Parser.Parse(barcode);

            // Zero means the barcode didn't match the digits-hyphen-digits shape or had id 000. An
            // unknown non-zero id still passes, with an empty Name.
            if (p.ProdId == 0)
            {
                return false;
            }

            var item = new Item
            {
                Id = id + 1,
                TimeStamp = DateTime.Now,
                Barcode = barcode,
                Name = p.Name
            };

            Items.Insert(0, item);//add to the top
            Save();

            return true;
        }

        public void ClearItems()
        {
            Items.Clear();
            Save();
        }

        public void DeleteItem(Item item)
        {
            Items.Remove(item);
            Save();
        }

        public void SetCode(string code)
        {
            Code = code;
            Save();
        }

    }
}
