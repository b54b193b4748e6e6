/*
 * Declares an empty RemoteControl class, with no fields or methods, in the logging namespace.
 */
namespace JaldaLin.Logging
{
    public class RemoteControl
    {
    }
}
