/*
 * Parameter group ids numbered 0 to 6, with kSize at 7.
 */
namespace Jalranix.BrxEnums
{
  public enum ParameterGroups
  {
    kInvalid = -1,
    /// <summary>
    /// kFirst refers forward to kAreaCalculation, which C# allows, and both equal 0.
    /// </summary>
    kFirst = kAreaCalculation,
    kAreaCalculation = 0,
    kStair,
    kRoomQuantities,
    kRoomBookInternational,
    kAreabookSchedule,
    kBuildingBookSchedule,
    kBuildingPartsSchedule,
    kSize
  }
}
