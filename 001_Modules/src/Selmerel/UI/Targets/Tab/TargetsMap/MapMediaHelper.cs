/*
 * Asks the user for a background image through an action sheet and gets a photo from the gallery
 * or, where supported, the camera. The photo is copied into the cache directory, and the native
 * service writes a resized copy. The result is the resized copy's path and the size the service
 * reports; cancelling, choosing no background, a null pick or any exception yields (null,
 * Size.Empty).
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace JaldaLin
{
    public static class MapMediaHelper
    {
        public static async Task<(string path, Size size)> TakeOrPickPhotoAsync()
        {
            // Completed by the sheet: true for the gallery, false for the camera; Cancel and No
            // background cancel it instead.
            var tcs = new TaskCompletionSource<bool>();

            try
            {
                var alert = SelmerelNavigation.Current.CreateActionSheet()
                    .SetTitle("Select background image")
                    .AddCancel(null, () => { tcs.SetCanceled(); })
                    .AddItem("Pick from gallery", () => { tcs.SetResult(true); });

                if (MediaPicker.IsCaptureSupported)
                {
                    alert.AddItem("Take photo", () => { tcs.SetResult(false); });
                }

                alert.AddItem("No background", () => { tcs.SetCanceled(); });
                alert.Display();
                // Awaiting a cancelled task throws, and the catch below turns that into the empty
                // result.
                return await TakeOrPickPhotoAsync(await tcs.Task);
            }
            catch
            {
                return (null, Size.Empty);
            }
        }

        static async Task<(string path, Size size)> TakeOrPickPhotoAsync(bool fromGallery)
        {
            try
            {
                if (fromGallery)
                {
                    var result = await MediaPicker.PickPhotoAsync();
                    return await LoadPhotoAsync(result);
                }
                else
                {
                    var result = await MediaPicker.CapturePhotoAsync();
                    return await LoadPhotoAsync(result);
                }
            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
            }

            return (null, Size.Empty);
        }

        static async Task<(string path, Size size)> LoadPhotoAsync(FileBase photo)
        {
            if (photo == null)
            {
                return (null, Size.Empty);
            }

            var path = System.IO.Path.Combine(FileSystem.CacheDirectory, photo.FileName);
            using (var stream = await photo.OpenReadAsync())
            using (var newStream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                await stream.CopyToAsync(newStream);
            }

            // The resized copy sits next to the original under a c_ prefix.
            var compressedPath = System.IO.Path.Combine(FileSystem.CacheDirectory, $"c_{photo.FileName}");
            var nativeService = SelmerelContainer.Current.Resolve<INativeService>();
            var size = await nativeService.GetResizedImage(path, 75, compressedPath);

            // An empty size from the service means no path, though the empty size is still
            // returned.
            return (size.IsEmpty ? null : compressedPath, size);
        }
    }
}
