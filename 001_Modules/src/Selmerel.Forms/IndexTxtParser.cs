/*
 * Turns index text into FirmwareSource entries, one for each line that is not blank and does not
 * start with "#". It then keeps only entries whose prefix matches a known product, and only the
 * first entry for each product key. When no text is passed, DownloadsTestData.CurrentIndexTxt is
 * parsed instead. A later duplicate is dropped, and its message is written to
 * DownloadManager.ErrorMessage, replacing any earlier message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MobileCore.Logs;

namespace JaldaLin
{
    public static class IndexTxtParser
    {
        private const string TAG = "Downloads/IndexTxtParser";

        private static IEnumerable<string> GetContent(string text = null)
        {
            // Splits on '\n' only; a trailing '\r' is removed by the Trim in Parse.
            return (text ?? DownloadsTestData.CurrentIndexTxt).Split('\n');
        }

        public static IEnumerable<FirmwareSource> Parse(string text = null, FirmwareType firmwareType = FirmwareType.Box)
        {
            List<FirmwareSource> sources = new List<FirmwareSource>();

            foreach (var row in GetContent(text))
            {
                var entry = row.Trim();

                if (string.IsNullOrEmpty(entry))
                {
                    continue;
                }

                if (entry.StartsWith("#"))
                {
                    continue;
                }

                // Each kept line goes to FirmwareSourceFactory; an exception from it ends the
                // parse.
                var source = FirmwareSourceFactory.Parse(firmwareType, entry);
                sources.Add(source);
            }

            sources = AssignSourcesProducts(sources).ToList();

            return sources;
        }

        private static IEnumerable<FirmwareSource> AssignSourcesProducts(IEnumerable<FirmwareSource> sources)
        {
            Logger.Info(TAG, "");

            List<FirmwareSource> result = new List<FirmwareSource>();

            // Maps each accepted product key to the value of its first entry, so a duplicate
            // message can name both entries.
            Dictionary<ProductKey, string> addedSources = new Dictionary<ProductKey, string>();

            foreach (var firmwareSource in sources)
            {
                var product = ProductRepository.FindProductByPrefix(firmwareSource.Prefix);
                if (product == null)
                {
                    Logger.Warn(TAG, "product == null");
                    continue;
                }

                // Example: two lines whose prefixes match the same product key keep the first, and
                // report "Multiple entries found for Name/Type: second and first".
                if (addedSources.ContainsKey(product.Key))
                {
                    string errorMessage = $"Multiple entries found for {product.Name}/{firmwareSource.Type}: {firmwareSource.Value} and {addedSources[product.Key]}";
                    Logger.Warn(TAG, $"errorMessage:{errorMessage}");
                    DownloadManager.ErrorMessage = errorMessage;
                    continue;
                }

                addedSources.Add(product.Key, firmwareSource.Value);

                // Gives the entry a new ProductKey built from the product's ProdId and HwRev.
                firmwareSource.Key = new ProductKey(product.Key.ProdId, product.Key.HwRev);
                result.Add(firmwareSource);
            }

            return result;
        }
    }


    public class IndexTxtParserException : Exception
    {
        public IndexTxtParserException(string message) : base(message)
        {
        }
    }
}
