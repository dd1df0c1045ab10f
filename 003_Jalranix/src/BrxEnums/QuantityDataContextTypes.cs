namespace Jalranix.BrxEnums
{
  public enum QuantityDataContextTypes
  {
    kFull
  }
}
