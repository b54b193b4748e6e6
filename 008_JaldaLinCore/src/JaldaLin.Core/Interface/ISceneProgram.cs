namespace JaldaLin
{
    /// <summary>
    /// Inherited from Program.
    /// </summary>
    public interface ISceneProgram : IProgram
    {
        /// <summary>
        /// Adds a program id, a set id and an optional submaster level to the program contract.
        /// </summary>
        int ProgramId { get; set; }

        int SetId { get; set; }

        bool HasSubmaster { get; set; }

        double Submaster { get; set; }
    }
}
