/*
 * Declares a contract for area calculation output, in which computeOutputData overloads are chosen
 * by the data array type (GFA, NFA or 2BV), and the do…Output methods pair an area calculation
 * type with such an array.
 */
namespace Jalranix.DrxDataManagers
{
    using Jalranix.DrxData;
    using Jalranix.DrxEnums;

    public interface DrxIAreasOutputManager
    {
        ResultStatus computeOutputData(DrxFloorData floorData, DrxFlaGFADataArray datasGFA);
        ResultStatus computeOutputData(DrxElementIdArray rooms, DrxElementIdArray groups, DrxFlaNFADataArray datasNFA);
        ResultStatus computeOutputData(DrxElementIdArray rooms, DrxElementIdArray groups, DrxFla2BVDataArray datas2BV);
        /// <summary>
        /// Takes the same parameter types as the 2BV overload above, so it needs its own name to
        /// exist beside it.
        /// </summary>
        ResultStatus computeOutputData_2BVForm(DrxElementIdArray rooms, DrxElementIdArray groups, DrxFla2BVDataArray datas2BV);
        ResultStatus doGFAOutput(DrxAreaCalculationType type, DrxFlaGFADataArray data);
        ResultStatus doIIBVFormOutput(DrxAreaCalculationType type, DrxFla2BVDataArray data);
        ResultStatus doIIBVOutput(DrxAreaCalculationType type, DrxFla2BVDataArray data);
        ResultStatus doNFAOutput(DrxAreaCalculationType type, DrxFlaNFADataArray data);
        ResultStatus doWoflVFormOutput(DrxAreaCalculationType type, DrxFla2BVDataArray data);
        /// <summary>
        /// Returns nothing, unlike every other member here, which reports a ResultStatus.
        /// </summary>
        void initData();
    }
}
