namespace Jalranix.BrxEnums
{
  /// <summary>
  /// kNone is 0; kUndefined, at -1, marks a value that was never set.
  /// </summary>
  public enum HighlightIsolateMethod
  {
    kUndefined = -1,
    kNone,
    kRelatedElements
  }
}
