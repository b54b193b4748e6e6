/*
 * Holds the load and overwrite modes, both ALL by default, plus a path and program pages.
 */
using System.Collections.Generic;

namespace JaldaLin
{
    public class BackupConfig
    {
        public BackupMode LoadMode = BackupMode.ALL;

        public BackupMode OverwriteMode = BackupMode.ALL;

        public string Path;

        public List<ProgramPage> ProgramPages { get; set; }
    }
}
