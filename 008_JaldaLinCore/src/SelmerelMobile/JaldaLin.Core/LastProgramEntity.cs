using SQLite;

namespace JaldaLin
{
    /// <summary>
    /// The program last sent to a target; Target.LastProgram holds its Id.
    /// </summary>
    [Table("last_programs")]
    public class LastProgramEntity : Program
    {
    }
}
