/*
 * Builds manifest resource names from the assembly name plus a folder prefix; Beeper's sound1
 * becomes <assembly name>.Resources.Sounds.sound1.mp3. GetManifestResourceStream returns null when
 * no such resource exists.
 */
using System.Reflection;
using System.IO;
using Xamarin.Forms;
namespace JalreZo
{
    public static class ResourceHelper
    {
        private static Assembly Assembly => typeof(ResourceHelper).GetTypeInfo().Assembly;

        public static ImageSource GetImageSource(string name)
        {
            return ImageSource.FromResource(Assembly.GetName().Name + ".Resources.Images." + name, Assembly);
        }

        public static Stream GetSoundStream(string name)
        {
            var resourceName = Assembly.GetName().Name + ".Resources.Sounds." + name + ".mp3";
            return Assembly.GetManifestResourceStream(resourceName);
        }
    }
}
