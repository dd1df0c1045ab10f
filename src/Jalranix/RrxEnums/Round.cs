namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Rounding direction up, down or none; note that kUp is 0.
    /// </summary>
    public enum Round
    {
        kUp = 0,
        kDown = 1,
        kNot = 2
    }
}
