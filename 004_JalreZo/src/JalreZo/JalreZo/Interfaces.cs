/*
 * Shared enums and interfaces. LogLevel values rise from Off at 0 to All at 6, and PopupResult
 * tells apart no answer, Cancel and OK.
 */
namespace JalreZo
{
    public enum LogLevel
    {
        Off = 0,
        Fatal = 1,
        Error = 2,
        Warn = 3,
        Info = 4,
        Debug = 5,
        All = 6
    }

    public enum PopupResult
    {
        None = 0,
        Cancel = 1,
        OK = 2,
    }

    public interface ILoggerOutput
    {
        string GetContent();
        void Clear();
        void AppendLine(string line);
    }

    public interface ISizeAllocatedMixinClient
    {
        double Width { get; }
        double Height { get; }
        void OnSizeAllocatedMixin(double width, double height);
    }
}
