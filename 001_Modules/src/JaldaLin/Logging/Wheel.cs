/*
 * Declares Wheel in the logging namespace, a class with no members.
 */
namespace JaldaLin.Logging;

public class Wheel
{
    
}
