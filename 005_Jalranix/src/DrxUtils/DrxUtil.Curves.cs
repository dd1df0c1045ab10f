using Autodesk.Revit.DB;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    /// <summary>DrxUtil's copy of curve loops (part 005's callers: DrxCurveVectorBox).</summary>
    public partial class DrxUtil
    {
        /// <summary>Appends a copy of each loop of arrFrom to arrTo (made when null).</summary>
        public static ResultStatus copy(ref CurveArrArray arrTo, CurveArrArray arrFrom)
        {
            if (arrTo == null)
                arrTo = new CurveArrArray();
            if (arrFrom == null)
                return ResultStatus.kNullReference;
            foreach (CurveArray loop in arrFrom)
            {
                if (loop == null)
                    continue;
                CurveArray copied = null;
                copy(ref copied, loop);
                arrTo.Append(copied);
            }
            return ResultStatus.kOk;
        }
    }
}
