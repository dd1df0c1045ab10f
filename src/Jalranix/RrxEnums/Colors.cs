/*
 * Palette indices 0 to 8 plus kNone for no color; kSize, 10, counts all members.
 */
namespace Jalranix.RrxEnums
{
    public enum Colors
    {
        kRed = 0,
        kYellow = 1,
        kGreen = 2,
        kCyan = 3,
        kBlue = 4,
        kMagenta = 5,
        kDarkGray = 6,
        kLightGray = 7,
        kBlack = 8,
        kNone = 9,
        kSize = 10
    }
}
