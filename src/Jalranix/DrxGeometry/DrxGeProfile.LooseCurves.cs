using Autodesk.Revit.DB;
using Jalranix.DrxUtils;

namespace Jalranix.DrxGeometry
{
    /// <summary>
    /// The profile of loose curves the contour detection calls.
    /// </summary>
    public partial class DrxGeProfile
    {
        /// <summary>The profile of loose curves: they are gathered into loops first (bConsiderBridges: not through bridge curves).</summary>
        public static DrxGeProfile createFromCurves(CurveArray curves, bool bConsiderBridges)
        {
            if (curves == null)
                return null;
            CurveArrArray loops = new CurveArrArray();
            CurveArray all = new CurveArray();
            foreach (Curve c in curves)
                all.Append(c);
            loops.Append(all);
            DrxGeometryUtils.getCurveLoops(loops, bConsiderBridges);
            return createFromCurves(loops);
        }
    }
}
