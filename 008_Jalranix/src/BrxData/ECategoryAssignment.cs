namespace Jalranix.BrxData
{
    /// <summary>
    /// Category assignment of a generic model opening family: kNo and kDefault leave it an
    /// opening, the kAs values move it into that element list; kIdNoSubarea keys the list of
    /// assignments, kProhibited is the answer where no assignment can be read.
    /// </summary>
    public enum ECategoryAssignment
    {
        kProhibited = -1,
        kNo = 0,
        kDefault,
        kAsWall,
        kAsWindow,
        kAsDoor,
        kAsFloor,
        kAsCurtainPanel,
        kAsCurtainMullion,
        kIdNoSubarea,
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
