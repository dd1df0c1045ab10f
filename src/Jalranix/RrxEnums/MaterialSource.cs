namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Material taken from the element or set as custom; -1 is invalid.
    /// </summary>
    public enum MaterialSource
    {
        kInvalid = -1,
        kByElement = 0,
        kCustom = 1
    }
}
