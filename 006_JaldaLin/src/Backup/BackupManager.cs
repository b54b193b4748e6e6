/*
 * Writes and reads backup XML files. CreateBackup asks BackupWriter for a jaldalin_backup
 * snapshot, serializes it with XmlSerializer as UTF-8 without a byte-order mark, and returns it.
 * CreateAutoBackup uses that path and stores the snapshot's timestamp in SelmerelPref. ReadXml
 * deserializes a stream, can swap in the caller's program page list, and passes the result to
 * BackupReader.Read, which returns a BackupInfo summary.
 */
using JaldaLin.Backup;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace JaldaLin
{
    /// <summary>
    /// Summary filled by BackupReader.Read. Mode is a bit set: 1 means programs present, 2 targets,
    /// 4 non-indexed colors, 8 a non-zero radio pin, and 16 a region that was applied.
    /// </summary>
    public class BackupInfo
    {
        public string Name;
        public long Timestamp;
        public int Mode;
        public bool Autobackup;
        public int ProgramCount;
        public int ColorCount;
        public int TargetCount;
        public bool IsRuntimeBackup;
        public string RuntimeBridgeName;
        public List<ProgramPage> ProgramPages;
    }

    public static class BackupManager
    {

        public static void CreateAutoBackup()
        {
            var filePath = SelmerelFileTools.GenerateBackupFilePath();
            var backup = CreateBackup(filePath, "Auto Backup", false, true);
            SelmerelPref.last_autobackup_timestamp = backup.timestamp;
        }

        public static jaldalin_backup CreateBackup(string destinationPath, string name, bool withRuntime, bool autobackup = false)
        {
            jaldalin_backup backup = BackupWriter.Create(name, withRuntime, autobackup);

            XmlSerializer x = new XmlSerializer(typeof(jaldalin_backup));
            // FileMode.Create truncates an existing file, so a reused path is overwritten rather
            // than appended to.
            using (var sw = new StreamWriter(File.Open(destinationPath, FileMode.Create), new UTF8Encoding(false)))
            {
                x.Serialize(sw, backup);
            }
            return backup;
        }

        public static BackupInfo ReadXml(Stream stream, int load_mode, int overwrite_mode, List<ProgramPage> programPages = null)
        {
            jaldalin_backup backup;
            using (StreamReader sr = new StreamReader(stream))
            {
                XmlSerializer x = new XmlSerializer(typeof(jaldalin_backup));
                backup = x.Deserialize(sr) as jaldalin_backup;
                // The replacement list carries the RestoreEnabled flags that BackupReader uses to
                // skip pages and to close the gaps they leave.
                if (programPages != null) backup.program_page_block.program_page = programPages;
            }
            return BackupReader.Read(backup, load_mode, overwrite_mode);
        }

    }
    
}
