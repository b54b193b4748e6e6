/*
 * Declares PassControlLogging, a class with no members or behavior.
 */
namespace JaldaLin.Logging;

public class PassControlLogging
{
    
}
