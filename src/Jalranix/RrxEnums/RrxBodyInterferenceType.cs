namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Result of testing two bodies: apart, touching or interfering.
    /// </summary>
    public enum RrxBodyInterferenceType
    {
        kBodiesDoNotInterfere = 0,
        kBodiesTouch = 1,
        kBodiesInterfere = 2
    }
}
