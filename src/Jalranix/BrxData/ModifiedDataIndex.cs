namespace Jalranix.BrxData
{
    /// <summary>
    /// What a kGetStatus process request on modified data asks about (its context's IntValue):
    /// kEditCantoProfile asks whether a subcomponent still has an element to edit the profile of.
    /// </summary>
    public enum ModifiedDataIndex
    {
        kEditCantoProfile
    }
}
