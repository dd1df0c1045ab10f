namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Material categories 0 to 3 counted by kSize 4; -2 marks not applicable.
    /// </summary>
    public enum MaterialType
    {
        kInvalid = -1,
        kNotApplicable = -2,
        kWall = 0,
        kFloor = 1,
        kSlab = 2,
        kCircumference = 3,
        kSize = 4
    }
}
