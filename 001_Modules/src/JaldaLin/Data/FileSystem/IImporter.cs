using System.IO;

namespace JaldaLin
{
    /// <summary>
    /// Imports an opened file (a backup or a show) and asks the user about a waiting import.
    /// </summary>
    public interface IImporter
    {
        void ImportStream(Stream stream);

        void CheckForImport();
    }
}
