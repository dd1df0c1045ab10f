namespace Jalranix.BrxEnums
{
  /// <summary>
  /// kSize counts the real methods, 0 to 22, and excludes kUndefined.
  /// </summary>
  public enum HighlightMethod
  {
    kUndefined = -1,
    kArea,
    kSurface,
    kExteriorSurface,
    kInteriorSurface,
    kVolume,
    kElement,
    kInnerReveals,
    kOuterReveals,
    kSideArea,
    kGirthedArea,
    kFootingArea,
    kFrontFacesArea,
    kFreeFacesArea,
    kFreeSurface,
    kUpperFacesArea,
    kCircumference,
    kGableLength,
    kEaveLength,
    kRidgeLength,
    kHipRafterLength,
    kValleyLength,
    kFootprintArea,
    kVerticalArea,
    kSize
  }
}
