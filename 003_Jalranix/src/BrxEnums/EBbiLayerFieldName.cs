namespace Jalranix.BrxEnums
{
  public enum EBbiLayerFieldName
  {
    SUBAREAS
  }
}
