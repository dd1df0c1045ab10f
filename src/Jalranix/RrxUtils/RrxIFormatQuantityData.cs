/*
 * Contract for a quantity formatter that can display a build number.
 */
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
    public interface RrxIFormatQuantityData
    {
        ResultStatus showBuildNumber();
    }
}
