using System;
using Autodesk.Revit.DB;

namespace Jalranix.RrxGeometry
{
    /// <summary>
    /// Kind of curve a RrxCurveCore stands for. The values are stored with quantity ids, where 6
    /// (kUndefined) means "no segment".
    /// </summary>
    public enum RrxCurveType
    {
        kLine = 0,
        kArc = 1,
        kEllipse = 2,
        kNurbSpline = 3,
        kHermiteSpline = 4,
        kCylindricalHelix = 5,
        kUndefined = 6
    }

    /// <summary>
    /// A curve kept only by its kind and its start, end and middle points, so it can be stored and
    /// rebuilt without the Revit curve.
    /// </summary>
    public class RrxCurveCore : IDisposable
    {
        private readonly XYZ mStartPoint;
        private readonly XYZ mEndPoint;
        private readonly XYZ mMidPoint;
        private readonly RrxCurveType mType;

        public RrxCurveCore(XYZ startPoint, XYZ endPoint, XYZ midPoint, RrxCurveType type)
        {
            mStartPoint = startPoint;
            mEndPoint = endPoint;
            mMidPoint = midPoint;
            mType = type;
        }

        /// <summary>A straight segment between two points.</summary>
        public RrxCurveCore(XYZ startPoint, XYZ endPoint)
            : this(startPoint, endPoint, (startPoint + endPoint) / 2.0, RrxCurveType.kLine)
        {
        }

        /// <summary>Takes the end points and the point halfway along the curve.</summary>
        public RrxCurveCore(Curve curve)
            : this(curve.GetEndPoint(0), curve.GetEndPoint(1), curve.Evaluate(0.5, true),
                   curve is Line ? RrxCurveType.kLine : curve is Arc ? RrxCurveType.kArc :
                   curve is Ellipse ? RrxCurveType.kEllipse : curve is NurbSpline ? RrxCurveType.kNurbSpline :
                   curve is HermiteSpline ? RrxCurveType.kHermiteSpline : RrxCurveType.kCylindricalHelix)
        {
        }

        public RrxCurveType type => mType;

        public XYZ startPoint => mStartPoint;

        public XYZ endPoint => mEndPoint;

        public XYZ midPoint => mMidPoint;

        public void Dispose()
        {
        }
    }
}
