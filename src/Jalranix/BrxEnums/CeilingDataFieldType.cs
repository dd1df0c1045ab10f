namespace Jalranix.BrxEnums
{
  /// <summary>
  /// Skip is 0, the default; ElemIdLink is 1 and ElemIds is 2.
  /// </summary>
  public enum CeilingDataFieldType
  {
    Skip,
    ElemIdLink,
    ElemIds,
    Level,
    LayerList,
    LayerType
  }
}
