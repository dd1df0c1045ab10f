/*
 * Registers a glazing roof algorithm under kBbiGlazingRoof, using the same priority-or-register
 * pattern, and supplies geometry helpers for roof curves. One helper flattens a curve onto the Z =
 * 0 plane and rebuilds it as a line or an arc. The other decides whether a roof curve is a gable
 * curve: it must be sloped, long enough and not shared with another curve loop of the roof.
 */
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Jalranix.BrxDataManagers
{
    public class BrxAlgorithmGlazingRoof : BrxAlgorithmStandard
    {
        public BrxAlgorithmGlazingRoof()
        {
        }

        public override object createNew(NewDataType newDataType)
        {
            return new BrxAlgorithmGlazingRoof();
        }
        
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if (registerContextData != null)
            {
                if (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
                {
                    registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
                    return;
                }
            }
            BrxCacheAlgorithmData cacheAlgorithmDatum = BrxCacheManager.instance().getCacheAlgorithmData();
            if (cacheAlgorithmDatum != null)
            {
                cacheAlgorithmDatum.registerAlgorithm(AlgorithmType.kBbiGlazingRoof, new BrxAlgorithmGlazingRoof());
            }
        }
        
        public override ResultStatus init()
        {
            this.mStepNumber = 1;
            return ResultStatus.kOk;
        }
        
        public override ResultStatus end()
        {
            base.end();
            return ResultStatus.kOk;
        }
        
        /// <summary>
        /// Samples the start, the normalized midpoint and the end, and drops their Z. A null curve
        /// gives null. Example: ends (0,0,5) and (2,0,5) with midpoint (1,1,5) give vectors
        /// (-1,-1,0) and (-2,0,0), which are not parallel, so an arc through (0,0,0), (2,0,0) and
        /// (1,1,0) is returned.
        /// </summary>
        protected Curve getCurveProjectionOnZZero(Curve curve)
        {
            if (curve == null)
            {
                return null;
            }
            XYZ endPoint = curve.GetEndPoint(0);
            XYZ midPoint = curve.Evaluate(0.5, true);
            XYZ endPoint1 = curve.GetEndPoint(1);
            endPoint = new XYZ(endPoint.X, endPoint.Y, 0);
            midPoint = new XYZ(midPoint.X, midPoint.Y, 0);
            endPoint1 = new XYZ(endPoint1.X, endPoint1.Y, 0);
            Line line = null;
            Arc arc = null;
            // When the midpoint lies in line with the two ends, the projection is straight, so a
            // line between the flattened ends is built instead of an arc.
            if (BrxGeometryUtils.isVectorsParallel(endPoint - midPoint, endPoint - endPoint1))
            {
                BrxGeometryUtils.createNewLine(endPoint, endPoint1, ref line);
                return line;
            }
            BrxGeometryUtils.createNewArc(endPoint, endPoint1, midPoint, ref arc);
            return arc;
        }
        
        /// <summary>
        /// curves is the loop that holds curve, and curvesArr is all of the roof's loops. Any null
        /// argument gives false.
        /// </summary>
        protected bool isGableCurve(Element elemRoof, Curve curve, CurveArray curves, CurveArrArray curvesArr)
        {
            if (elemRoof == null)
            {
                return false;
            }
            if (curve == null)
            {
                return false;
            }
            if (curves == null)
            {
                return false;
            }
            if (curvesArr == null)
            {
                return false;
            }
            // A curve whose start and end both match the midpoint's Z is level and so is not a
            // gable. A curve from Z 0 through 1 to 2 passes this check.
            if (BrxUtilDb.compare(curve.GetEndPoint(0).Z, curve.Evaluate(0.5, true).Z) == CompareStatus.kEquals)
            {
                if (BrxUtilDb.compare(curve.GetEndPoint(1).Z, curve.Evaluate(0.5, true).Z) == CompareStatus.kEquals)
                {
                    return false;
                }
            }
            // Curves shorter than 0.2 in Revit's internal length units are not treated as gables.
            if (curve.Length < 0.2)
            {
                return false;
            }
            // The curve's own loop is skipped by reference. A match within 0.01 in any other loop
            // means the edge is shared, so it is not a gable.
            foreach (CurveArray curveArray in curvesArr)
            {
                if (curveArray == null)
                {
                    continue;
                }
                if (curveArray == curves)
                {
                    continue;
                }
                foreach (Curve otherCurve in curveArray)
                {
                    if (otherCurve == null)
                    {
                        continue;
                    }
                    if (BrxGeometryUtils.areCurvesEqualTol(curve, otherCurve, 0.01))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Nothing of its own to release; each branch forwards the flag to the base Dispose.
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }
    }
}
