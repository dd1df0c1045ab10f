/*
 * Builds the solid's body by extrusion, from loops of curves or from a point polygon, through the
 * host's GeometryCreationUtilities. The point path and the non-tessellating curve path both end in
 * extrudeLoops. The tessellating path extrudes each curve array into a temporary PrilavelSolid and
 * unites the results into this one.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;

namespace Jalranix.PrilavelGeometry
{
    /// <summary>
    /// The solid's copy and extrusion workers, built on the host's solid creation.
    /// </summary>
    public partial class PrilavelSolid
    {
        /// <summary>
        /// A null solid gives null; any other solid gives an independent copy made by
        /// SolidUtils.Clone.
        /// </summary>
        static Autodesk.Revit.DB.Solid copySolid(Autodesk.Revit.DB.Solid solid)
        {
            return solid == null ? null : SolidUtils.Clone(solid);
        }

        ResultStatus extrudeLoops(IList<CurveLoop> loops, XYZ extrusionVector)
        {
            // An empty loop list, or a missing or zero-length vector, gives kInvalidInput before
            // the host is called.
            if (loops.Count == 0 || extrusionVector == null || extrusionVector.IsZeroLength())
                return ResultStatus.kInvalidInput;
            // The vector is split into a direction and a distance: (0, 0, 3) extrudes along (0, 0,
            // 1) for 3 units.
            Autodesk.Revit.DB.Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(
                loops, extrusionVector.Normalize(), extrusionVector.GetLength());
            // On kFail, setSolid is never reached and the current body is left as it was.
            if (solid == null)
                return ResultStatus.kFail;
            setSolid(solid);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Extrudes each loop, moved up by zOffset, along extrusionVector (its length is the
        /// height). With bDoNotTesselate the loops go in as their curves; else each as the polygon
        /// of its curves' tessellation (bTransformVerticalGeometry handed on), the loops united.
        /// </summary>
        public ResultStatus extrude(CurveArrArray arr, XYZ extrusionVector, double zOffset, bool bTransformVerticalGeometry, bool bDoNotTesselate)
        {
            if (arr == null)
                return ResultStatus.kInvalidInput;
            if (!bDoNotTesselate)
            {
                // Starts at kInvalidInput, so an arr that holds no curve arrays returns
                // kInvalidInput.
                ResultStatus rs = ResultStatus.kInvalidInput;
                foreach (CurveArray curves in arr)
                    using (PrilavelSolid solid = new PrilavelSolid())
                    {
                        rs = solid.extrude(curves, extrusionVector, zOffset, bTransformVerticalGeometry, false);
                        // The first failing array stops the loop, and the arrays already united
                        // stay in this solid.
                        if (rs != ResultStatus.kOk)
                            return rs;
                        // The first result is cloned because the temporary solid is disposed when
                        // the using block ends. Later results are united into it. When this solid
                        // already has a body, even the first result is united.
                        if (mSolid == null)
                            setSolid(copySolid(solid.mSolid));
                        else
                            rs = boolOper(solid, DrxBoolOperType.kBoolOperUnite);
                    }
                // Returns the status of the last extrusion or union.
                return rs;
            }
            // Example: a zOffset of 2.5 lifts a curve at z = 0 to z = 2.5 before it is extruded.
            Transform move = Transform.CreateTranslation(new XYZ(0.0, 0.0, zOffset));
            List<CurveLoop> loops = new List<CurveLoop>();
            foreach (CurveArray curves in arr)
            {
                List<Curve> loop = new List<Curve>();
                // Null curves are skipped, and the transformed copies leave arr's own curves
                // untouched.
                foreach (Curve curve in curves)
                    if (curve != null)
                        loop.Add(curve.CreateTransformed(move));
                // Arrays without curves add no loop; when no array has curves, extrudeLoops
                // returns kInvalidInput.
                if (loop.Count > 0)
                    loops.Add(CurveLoop.Create(loop));
            }
            return extrudeLoops(loops, extrusionVector);
        }

        /// <summary>Extrudes the closed polygon through the points along extrusionVector.</summary>
        public ResultStatus extrude(List<XYZ> xyzArray, XYZ extrusionVector, bool bTransformVerticalGeometry)
        {
            // Fewer than three points cannot enclose an area.
            if (xyzArray == null || xyzArray.Count < 3)
                return ResultStatus.kInvalidInput;
            List<Curve> loop = new List<Curve>();
            for (int i = 0; i < xyzArray.Count; i++)
            {
                // The modulo closes the polygon: with four points, i = 3 pairs the last point with
                // the first.
                XYZ a = xyzArray[i], b = xyzArray[(i + 1) % xyzArray.Count];
                // Neighbours at the same spot are skipped, because a bound line needs two distinct
                // points.
                if (!a.IsAlmostEqualTo(b))
                    loop.Add(Line.CreateBound(a, b));
            }
            return extrudeLoops(new List<CurveLoop> { CurveLoop.Create(loop) }, extrusionVector);
        }
    }
}
