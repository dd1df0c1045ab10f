namespace Jalranix.BrxEnums
{
  /// <summary>
  /// Same names as CeilingDataFieldType, but here ElemIds is 1 and ElemIdLink 2.
  /// </summary>
  public enum RoofDataFieldType
  {
    Skip,
    ElemIds,
    ElemIdLink,
    Level,
    LayerList,
    LayerType
  }
}
