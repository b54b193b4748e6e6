namespace JaldaLin
{
    // The live home of the class that 006 PowerSchemeHelper.cs (old, out of the build) declares.
    public class StandbySchedule
    {
        public bool Active { get; set; } = false;
        public int Hour { get; set; } = 0;
        public int Minute { get; set; } = 0;

        public int Mode
        {
            get { return Active ? 1 : 0; }
            set { Active = value > 0; }
        }
    }
}
