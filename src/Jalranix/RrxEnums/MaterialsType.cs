namespace Jalranix.RrxEnums
{
    /// <summary>
    /// All, finish-only or non-finish-only materials; -1 is undefined.
    /// </summary>
    public enum MaterialsType
    {
        kUndefined = -1,
        kAllMaterials = 0,
        kFinishMaterials = 1,
        kNonFinishMaterials = 2
    }
}
