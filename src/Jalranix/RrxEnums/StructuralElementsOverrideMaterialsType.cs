namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Whether structural element materials are overridden; -1 is invalid.
    /// </summary>
    public enum StructuralElementsOverrideMaterialsType
    {
        kInvalid = -1,
        kNoOverride = 0,
        kOverride = 1
    }
}
