/*
 * Module ids run from kAreaCalculation at 0 to kBuildingPartQuantities at 12, so kSize is 13,
 * their count, and kNone is -1.
 */
namespace Jalranix.BrxEnums
{
  public enum Modules
  {
    kNone = -1,
    kAreaCalculation,
    kWinderStair,
    kBrxBase,
    kRoomQuantities,
    kRoomBookInternational,
    kRoomBookInternational_Excel,
    kBaseUi,
    kBrxBase_Project,
    kAreaCalculationInternational,
    kAreaCalculationInternational_Excel,
    kBuildingBookInternational,
    kBuildingBookInternational_Excel,
    kBuildingPartQuantities,
    kSize
  }
}
