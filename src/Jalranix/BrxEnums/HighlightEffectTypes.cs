namespace Jalranix.BrxEnums
{
  /// <summary>
  /// The only member, so its value is 0, the default of the type.
  /// </summary>
  public enum HighlightEffectTypes
  {
    kWithArrows
  }
}
