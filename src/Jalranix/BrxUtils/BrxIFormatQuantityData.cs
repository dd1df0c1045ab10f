/*
 * Declares one operation, showBuildNumber, which reports its outcome as a ResultStatus.
 */
using Jalranix.BrxData;
using Jalranix.BrxEnums;

namespace Jalranix.BrxUtils
{
    public interface BrxIFormatQuantityData
    {
        ResultStatus showBuildNumber();
    }
}
