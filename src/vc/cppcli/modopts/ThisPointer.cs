/*
 * Declares an internal class that has no members.
 */
namespace vc.cppcli.modopts
{
    internal class ThisPointer
    {
    }
}
