namespace Jalranix.BrxEnums
{
  /// <summary>
  /// Two members, numbered 0 and 1 in declared order.
  /// </summary>
  public enum BbiParameters
  {
    BbiQuantityStructuredIdMaterialsAndFinishes,
    BbiQuantityStructuredIdSubInstances
  }
}
