namespace Jalranix.BrxEnums
{
  public enum BrxCompareType
  {
    kCompareElementAutoSorting
  }
}
