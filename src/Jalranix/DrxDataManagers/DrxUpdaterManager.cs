using Autodesk.Revit.DB;
using Jalranix.DrxData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxDataManagers
{
    /// <summary>
    /// The updater's element data lookup.
    /// </summary>
    public class DrxUpdaterManager
    {
        public enum EDataType
        {
            kElementBodyData = 0,
            kSize
        }

        static DrxUpdaterManager mpInstance;

        public static DrxUpdaterManager instance()
        {
            if (mpInstance == null)
                mpInstance = new DrxUpdaterManager();
            return mpInstance;
        }

        /// <summary>
        /// Nothing in the Drx family records element data (its updater is never switched on), so
        /// the lookup succeeds and leaves elementData unset.
        /// </summary>
        public ResultStatus getElementData(Element elem, EDataType dataType, ref DrxUpdaterElementData elementData)
        {
            return ResultStatus.kOk;
        }
    }
}
