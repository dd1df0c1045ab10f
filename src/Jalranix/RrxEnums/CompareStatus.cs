/*
 * Comparison outcome whose -1, 0 and 1 follow the CompareTo sign convention; -2 is invalid.
 */
namespace Jalranix.RrxEnums
{
    public enum CompareStatus
    {
        kInvalid = -2,
        kSmaller = -1,
        kEquals = 0,
        kBigger = 1
    }
}
