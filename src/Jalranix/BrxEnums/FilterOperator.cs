/*
 * Comparison operators numbered 0 to 7, with kSize counting them and kUndefined at -1.
 */
namespace Jalranix.BrxEnums
{
  public enum FilterOperator
  {
    kUndefined = -1,
    kEquals,
    kDiffers,
    kContains,
    kDoesNotContain,
    kLess,
    kLessOrEqual,
    kBigger,
    kBiggerOrEqual,
    kSize
  }
}
