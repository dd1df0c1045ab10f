namespace Jalranix.BrxEnums
{
  /// <summary>
  /// Members numbered 0 to 9 in declared order; kFull is the default.
  /// </summary>
  public enum QuantityDataContextTypes
  {
    kFull,
    kForElementIds,
    kForAreaConsumption,
    kById,
    kModifiedFieldNotMultipleEdit,
    kSorting,
    kChecking,
    kIdentity,
    kElementAutoSorting,
    kSimetrics
  }
}
