/*
 * Declares room output operations: prepare data, report the output path, and write quantities for
 * a calculation style.
 */
namespace Jalranix.RrxDataManagers
{
    using Jalranix.RrxData;
    using Jalranix.RrxEnums;

    public interface RrxIRoomOutputManager
    {
        void initData();

        string getOutputFullPath();

        ResultStatus doRoomQntOutput(string xltFile, RrxRoomQuantityCalculationStyle style);
    }
}
