/*
 * Contract for objects that render their members as one string for a given context.
 */
namespace Jalranix.RrxData
{
    public interface RrxIMembers
    {
        string getMemberString(int context);
    }
}
