using System.Diagnostics;

namespace JaldaLin
{
    public static class TargetsObserver
    {
        public class Configuration
        {
            public double CurrentMaster;
            public double MasterForSubmasters;
            public double MaxProgramBrightness;

            public Configuration()
            {
                CurrentMaster = 1.0;
                MasterForSubmasters = 1.0;
                MaxProgramBrightness = 1.0;
            }
        }

        private static Configuration _config;

        private static Configuration Config
        {
            get
            {
                if (_config == null)
                {
                    Debugger.Break();
                }
                return _config;
            }
        }

        public static double CurrentMaster => Config.CurrentMaster;

        public static double MasterForSubmasters => Config.MasterForSubmasters;

        public static double MaxProgramBrightness => Config.MaxProgramBrightness;

        public static void Refresh(Configuration config)
        {
            _config = config;
        }
    }
}
