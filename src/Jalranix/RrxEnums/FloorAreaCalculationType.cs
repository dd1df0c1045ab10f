/*
 * Whether a floor area calculation serves editing or output; -1 is invalid.
 */
namespace Jalranix.RrxEnums
{
    public enum FloorAreaCalculationType
    {
        kInvalid = -1,
        kForEdit = 0,
        kForOutput = 1
    }
}
