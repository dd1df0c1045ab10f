/*
 * Highlight and isolate methods. kNone is 0, and each later member takes the next number, ending
 * with kWhole at 40, while kUndefined stands apart at -1.
 */
namespace Jalranix.BrxEnums
{
  public enum HighlightIsolateMethod
  {
    kUndefined = -1,
    kNone,
    /// <summary>
    /// The numbers follow declaration order, so kIsolate is 13 because of the thirteen members
    /// above it from kNone. Inserting a member anywhere before kWhole renumbers everything after
    /// it.
    /// </summary>
    kRelatedElements,
    kAllParts,
    kCategoryOnly,
    kComponentBoundaries,
    kComponentsRecursively,
    kCurves,
    kEntryWalls,
    kHideOtherVisibleElements,
    kHighlightAreaIsolate,
    kHighlightIsolateByLayer,
    kHighlightIsolateMethodHideViews,
    kHighlightSelected,
    kIsolate,
    kIsolateBalcony,
    kIsolateByHideAndUnhide,
    kIsolateByObject,
    kIsolateElement,
    kIsolateFace,
    kIsolateOwnerElement,
    kIsolateParts,
    kIsolateQuantityElement,
    kIsolateQuantityEntityAndBIMElement,
    kIsolateQuantityIdData,
    kIsolateSkipThis,
    kIsolatedAreas,
    kMainElement,
    kModelElement,
    kObject,
    kOthersThanObject,
    kOutlineElement,
    kParent,
    kParentElement,
    kPreSelection,
    kQuantityData,
    kRoomBasedElements,
    kTemporary,
    kTransparency,
    kTransparent,
    kUseHighlightMethod,
    kWhole
  }
}
