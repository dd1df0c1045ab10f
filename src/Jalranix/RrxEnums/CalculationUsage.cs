/*
 * Whether a calculation feeds area calculation or output; -1 is invalid.
 */
namespace Jalranix.RrxEnums
{
    public enum CalculationUsage
    {
        kInvalid = -1,
        kForAreaCalculation = 0,
        kForOutput = 1
    }
}
