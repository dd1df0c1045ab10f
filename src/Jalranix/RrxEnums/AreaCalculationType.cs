/*
 * Area calculation variants; kInvalid is -1 and the valid values run without gaps from 0 to 9.
 */
namespace Jalranix.RrxEnums
{
    public enum AreaCalculationType
    {
        kInvalid = -1,
        kLiving = 0,
        kLivingNoReduction = 1,
        kUnfinished = 2,
        kUnfinishedFixedReduction = 3,
        kReal = 4,
        kUnfinishedLivingReal = 5,
        kLivingReal = 6,
        kFLA_2BV = 7,
        kFLA_2BVForm = 8,
        kFLA_NFA = 9
    }
}
