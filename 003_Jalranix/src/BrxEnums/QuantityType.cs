namespace Jalranix.BrxEnums
{
  public enum QuantityType
  {
    kComponent,
    kAdditionalQuantity,
    eUserDefined
  }
}
