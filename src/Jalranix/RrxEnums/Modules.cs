namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Module identifiers 0 to 9, where the _Excel and _Project members are values of their own;
    /// kSize, 10, is their count and kNone, -1, means no module.
    /// </summary>
    public enum Modules
    {
        kNone = -1,
        kAreaCalculation = 0,
        kWinderStair = 1,
        kRrxBase = 2,
        kRoomQuantities = 3,
        kRoomBookInternational = 4,
        kRoomBookInternational_Excel = 5,
        kBaseUi = 6,
        kRrxBase_Project = 7,
        kBuildingPartQuantities = 8,
        kBuildingPartQuantities_Excel = 9,
        kSize = 10
    }
}
