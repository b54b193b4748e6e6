namespace JaldaLin
{
    /// <summary>
    /// Represents a log output source via an interface.
    /// </summary>
    public interface ILoggerOutput
    {
        /// <summary>
        /// Returns the contents of the output as string.
        /// </summary>
        /// <returns></returns>
        string GetContent();

        /// <summary>
        /// Clears the contents.
        /// </summary>
        void Clear();

        /// <summary>
        /// Appends text to output.
        /// </summary>
        /// <param name="line"></param>
        void AppendLine(string line);
    }
}
