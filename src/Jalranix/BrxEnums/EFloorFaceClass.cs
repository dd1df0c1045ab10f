namespace Jalranix.BrxEnums
{
  /// <summary>
  /// The only member, so kInvalid is 0, the default of the type.
  /// </summary>
  public enum EFloorFaceClass
  {
    kInvalid
  }
}
