/*
 * Numbers general field identifiers from 473 upward. Fields stops at 472 and resumes at 700, so
 * none of these values collide with it.
 */
namespace Jalranix.BrxEnums
{
  public enum GeneralFields
  {
    kNone = -1,
    kFirst = 473,
    /// <summary>
    /// kName takes kFirst's 473, and each later member adds one in declaration order, so the 62
    /// members end with kEnableHallucalc at 534. A member inserted mid-list shifts every number
    /// after it.
    /// </summary>
    kName = kFirst,
    kMaterial,
    kQuantityId,
    kArea,
    kSurface,
    kExteriorSurface,
    kInteriorSurface,
    kVolume,
    kInnerReveals,
    kOuterReveals,
    kSideArea,
    kIgnore,
    kSubDataArray,
    kFamilyName,
    kTypeName,
    kHost,
    kHostQuantityId,
    kQuantityType,
    kStructural,
    kStructuralUsage,
    kFunction,
    kHaveSubelements,
    kLevel,
    kFootprintArea,
    kFootingArea,
    kGirthedArea,
    kFrontFacesArea,
    kUpperFacesArea,
    kFreeFacesArea,
    kGableLength,
    kEaveLength,
    kRidgeLength,
    kHipRafterLength,
    kValleyLength,
    kCircumference,
    kCount,
    kDim1,
    kLayer,
    kMassType,
    kQtyIdWhereRelated,
    kSumFreeSurfaceArea,
    kSumFrondFacesArea,
    kSumTopArea,
    kSumTouchingFaceArea,
    kWrapAxis,
    kLayerIsStructural,
    kFormula,
    kConditionalFormula,
    kUnitySpecificationCode,
    kHeight,
    kLength,
    kThickness,
    kInfoOpeningTypeId,
    kInfoOpeningHostTypeId,
    kLayerTypeId,
    kContainsQuantityDataArray,
    kLengthSortValue,
    kInfoIgnored,
    kInfoIsMultiLayer,
    kOpeningWidth,
    kPartConstruction,
    kEnableHallucalc
  }
}
