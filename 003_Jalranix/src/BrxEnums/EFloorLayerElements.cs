namespace Jalranix.BrxEnums
{
  public enum EFloorLayerElements
  {
    kFieldStructure,
    kFieldAreaPercentage
  }
}
