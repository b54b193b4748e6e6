/*
 * DoubleLabel subclass with no members of its own, giving CRMX screens a separate type.
 */
namespace JaldaLin
{
    public class CrmxDoubleLabel : DoubleLabel
    {
    }
}
