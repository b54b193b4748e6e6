/*
 * Builds an action sheet of firmware choices for a product. It adds a cancel entry first, then one
 * command for each of the latest, last and custom versions that exist, in that order, and each
 * command calls back with its version.
 */
using System;
using System.Collections.Generic;

namespace JaldaLin
{
    public class ProductFirmwaresActionSheetBuilder : ActionSheetBuilder
    {
        public ProductFirmwaresActionSheetBuilder()
        {
            AddCancel();
        }

        public void AddProductVersionsCommands(Product product, Action<FirmwareVersion> callback)
        {
            var texts = product.Firmwares;

            var latest = texts.GetLatest();
            var last = texts.GetLast();
            var custom = texts.GetCustom();

            var list = new List<FirmwareVersionAndText>();

            if (latest != null)
            {
                list.Add(new FirmwareVersionAndText() { Text = $"to latest {latest}", Version = latest });
            }

            if (last != null)
            {
                list.Add(new FirmwareVersionAndText() { Text = $"to last {last}", Version = last });
            }

            if (custom != null)
            {
                list.Add(new FirmwareVersionAndText() { Text = $"to custom {custom}", Version = custom });
            }
            
            foreach (var item in list)
            {
                // In a C# foreach each iteration gets its own item, so each command passes its own
                // version to the callback; for example, tapping the "to last" entry calls back
                // with the last version.
                AddCommand(item.Text, () => callback(item.Version));
            }
        }
    }
}
