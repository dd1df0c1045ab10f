namespace Jalranix.BrxEnums
{
  /// <summary>
  /// kComponent is 0, the default; kUnknown is last, at 6.
  /// </summary>
  public enum QuantityType
  {
    kComponent,
    kAdditionalQuantity,
    eUserDefined,
    kVolume,
    kVolumeFilter,
    kShaft,
    kUnknown
  }
}
