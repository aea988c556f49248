/*
 * Declares an empty public class with no members.
 */
namespace Zallavo.SemiFramework.MTBA
{
    public class Class1
    {
    }
}
