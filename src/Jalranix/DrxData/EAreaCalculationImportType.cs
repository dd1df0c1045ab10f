/*
 * Gives each area calculation import kind a fixed integer code.
 */
namespace Jalranix.DrxData
{
    public enum EAreaCalculationImportType
    {
        /// <summary>
        /// Members are listed out of numeric order, but their explicit codes cover 0 through 10
        /// once each, so casting any integer in that range yields a named member.
        /// </summary>
        kACLFloorAreaEnclosure = 8,
        kACLFloorAreaRange = 4,
        kACLParamFloorAreaXFAaArea = 5,
        kACLParamFloorAreaXFAbArea = 6,
        kACLParamFloorAreaXFAcArea = 7,
        kACLParamFloorAreaXFARArea = 9,
        kACLParamFloorAreaXFASArea = 10,
        kParACLRoomAreaTypeDIN277_1 = 1,
        kParACLRoomNFADivisionDIN277_2 = 3,
        kParACLRoomRange = 0,
        kParACLRoomUseTypeDIN277_2 = 2
    }
}
