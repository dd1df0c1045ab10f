namespace Jalranix.BrxEnums
{
  public enum EOptionsGroupsIndex
  {
    kGeneral
  }
}
