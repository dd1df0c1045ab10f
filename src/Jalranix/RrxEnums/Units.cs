namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Unit kinds for values: generic, integer, double, percent variants, reductions, length, area,
    /// volume and string; kInvalid is -10.
    /// </summary>
    public enum Units
    {
        kInvalid = -10,
        kGeneric = 0,
        kInteger = 1,
        kDouble = 2,
        kPercent = 3,
        kPercentInt = 4,
        kPercentReduction = 5,
        kFixedReduction = 6,
        kLength = 7,
        kArea = 8,
        kVolume = 9,
        kString = 10
    }
}
