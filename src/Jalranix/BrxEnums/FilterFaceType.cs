/*
 * Five face choices, bottom, top, both, all and all kind, numbered 0 to 4.
 */
namespace Jalranix.BrxEnums
{
  public enum FilterFaceType
  { 
    kBottom,
    kTop,
    kTopAndBottom,
    kAll,
    kAllKind
  }
}
