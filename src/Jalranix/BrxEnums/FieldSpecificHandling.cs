namespace Jalranix.BrxEnums
{
  /// <summary>
  /// eNone is 0, the default; eQuantityManger is 1.
  /// </summary>
  public enum FieldSpecificHandling
  {
    eNone,
    eQuantityManger
  }
}
