using Autodesk.Revit.DB;
using Jalranix.DrxUtils;

namespace Jalranix.DrxGeometry
{
    /// <summary>The face's constructor from its outline.</summary>
    public partial class DrxFace
    {
        /// <summary>Keeps a copy of the outline, its perimeter and the middle of its end points.</summary>
        public DrxFace(CurveArray curves)
        {
            mMidPoint = XYZ.Zero;
            mdPerimeter = 0.0;
            if (curves == null || curves.Size == 0)
                return;
            XYZ sum = XYZ.Zero;
            foreach (Curve curve in curves)
            {
                if (curve == null)
                    continue;
                mCurveArray.Append(curve);
                mdPerimeter += curve.Length;
                sum = sum + curve.GetEndPoint(0);
            }
            if (mCurveArray.Size > 0)
                mMidPoint = sum / mCurveArray.Size;
        }
    }
}
