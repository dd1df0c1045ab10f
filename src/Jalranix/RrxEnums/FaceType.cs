/*
 * Bottom, top, both, all or all kinds of faces; there is no invalid value.
 */
namespace Jalranix.RrxEnums
{
    public enum FaceType
    {
        kBottom = 0,
        kTop = 1,
        kTopAndBottom = 2,
        kAll = 3,
        kAllKind = 4
    }
}
