/*
 * Supported cultures; kFirst, kFirstProject and kNeutral all share 0, kLastProject aliases
 * kGerman, and kLast aliases kFrench.
 */
namespace Jalranix.RrxEnums
{
    public enum Culture
    {
        kInvalid = -1,
        kFirst = 0,
        kFirstProject = 0,
        kNeutral = 0,
        kGerman = 1,
        kLastProject = 1,
        kRussian = 2,
        kPolish = 3,
        kBrazil = 4,
        kFrench = 5,
        kLast = 5
    }
}
