/*
 * Floor area categories kGFA, kCFA and kNFA at 0 to 2; kNone is -1.
 */
namespace Jalranix.RrxEnums
{
    public enum FloorAreaType
    {
        kNone = -1,
        kGFA = 0,
        kCFA = 1,
        kNFA = 2
    }
}
