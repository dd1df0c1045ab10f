/*
 * Menu item ids. Regular items count up from kAdd at 0 to kSetConstantValue at 16, while negative
 * values mark kInvalid and the two column-visibility items.
 */
namespace Jalranix.BrxEnums
{
  public enum MenuItems
  {
    kInvalid = -1,
    kHideShowColumns = -2,
    kHideThisColumn = -3,
    kAdd = 0,
    kAddSelection,
    kAddFaceSelection,
    kDelete,
    kCollapseAll,
    kExpandAll,
    kDeleteMaterialOverrides,
    kHighlight,
    kGoToElement,
    kGoToHostElement,
    kSetOverride,
    kRemoveOverride,
    kCalculateQuantity,
    kCreateVariable,
    kRecalculateQuantity,
    kResetAllOverrides,
    kSetConstantValue
  }
}
