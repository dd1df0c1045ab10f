namespace Jalranix.RrxEnums
{
    /// <summary>
    /// The context under which properties and property groups compare: kType by name (the default
    /// context -1 of an array), kIndex by position, kValues by their values.
    /// </summary>
    public enum CompareContext
    {
        kInvalid = -2,
        kType = -1,
        kIndex = 0,
        kValues = 1
    }
}
