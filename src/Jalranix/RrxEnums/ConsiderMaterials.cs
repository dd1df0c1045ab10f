/*
 * Selects all materials or only finish materials; -1 is undefined.
 */
namespace Jalranix.RrxEnums
{
    public enum ConsiderMaterials
    {
        kUndefined = -1,
        kAllMaterials = 0,
        kFinishMaterials = 1
    }
}
