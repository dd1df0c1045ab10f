namespace Jalranix.BrxData
{
    /// <summary>
    /// Category assignment of a generic model opening family: kNo and kDefault leave it an
    /// opening, the kAs values move it into that element list; kIdNoSubarea (0, the key the
    /// calculation's map is filled under) keys the list of assignments, kDefault (2) is what
    /// Restore defaults sets, kProhibited is the answer where no assignment can be read.
    /// </summary>
    public enum ECategoryAssignment
    {
        kProhibited = -1,
        kIdNoSubarea = 0,
        kNo,
        kDefault,
        kAsWall,
        kAsWindow,
        kAsDoor,
        kAsFloor,
        kAsCurtainPanel,
        kAsCurtainMullion,
        kArchicad,
        kBuilding,
        kComplex,
        kDocument,
        kFacility,
        kFamilyelem,
        kHeaddata,
        kLocation,
        kProjectparameterrules,
        kQuantityModel,
        kRoom,
        kSite,
        kStorey,
        kText,
        kTickbox
    }
}
