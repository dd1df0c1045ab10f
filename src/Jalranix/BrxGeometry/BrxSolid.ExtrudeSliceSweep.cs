/*
 * Finds faces of the held solid by curve contact or orientation, projects points onto it, builds
 * it from extruded curve loops or a sweep, and cuts it by a plane. The builders replace the held
 * solid through setSolid. An exception from a guarded Revit creation call is logged and returned
 * as kNotExecutable, leaving the held solid as it was. The plane slice delegates to the
 * curve-and-normal slice and keeps only one part.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxGeometry
{
    public partial class BrxSolid
    {
        /// <summary>The faces whose surface carries the curve: the faces on top of it, probing along normal.</summary>
        public ResultStatus getFacesWithSurfaceOnTopOfCurve(Curve curve, XYZ normal, FaceArray faceArray)
        {
            // Passing false for bIfCurveIsInvalidGetMaxAreaFace means a null curve gives
            // kIgnoreElement and no faces, not the largest face.
            return getFacesOnTopOfCurve(curve, normal, false, true, faceArray);
        }

        /// <summary>The point of the solid's faces nearest to point.</summary>
        public XYZ closestPointOnBody(XYZ point)
        {
            XYZ best = null;
            // dMin starts at the largest double so the first face that projects wins; faces whose
            // projection gives null are skipped, so the result stays null when no face projects.
            double dMin = double.MaxValue;
            FaceArray faces = getFaceArray();
            if (faces == null || point == null)
                return null;
            foreach (Face face in faces)
            {
                IntersectionResult r = face.Project(point);
                if (r != null && r.Distance < dMin)
                {
                    dMin = r.Distance;
                    best = r.XYZPoint;
                }
            }
            return best;
        }

        /// <summary>The planar faces pointing up (bTop) or down.</summary>
        public ResultStatus getTopBottomSolidFaces(bool bTop, FaceArray faces)
        {
            FaceArray all = getFaceArray();
            if (all == null || faces == null)
                return ResultStatus.kInvalidInput;
            foreach (Face face in all)
            {
                PlanarFace planarFace = face as PlanarFace;
                if (planarFace == null)
                    continue;
                // A vertical planar face has a dot of zero, and the strict isBigger test puts it
                // in neither the top nor the bottom set; a normal of (0,0,-1) gives -1 and counts
                // as bottom.
                double dot = planarFace.FaceNormal.DotProduct(XYZ.BasisZ);
                if (bTop ? BrxUtilDb.isBigger(dot, 0.0) : BrxUtilDb.isBigger(0.0, dot))
                    faces.Append(face);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Extrudes the closed curves along extrusionVector, moved along it by elevation, and
        /// unites the pieces; each piece also goes to individualSolids.
        /// </summary>
        public ResultStatus extrudeUnite(CurveArray curves, XYZ extrusionVector, double elevation, List<Solid> individualSolids)
        {
            if (curves == null || extrusionVector == null || curves.Size == 0)
                return ResultStatus.kInvalidInput;
            // All curves go into one array that BrxGeometryUtils.getCurveLoops reworks in place;
            // each array left in loops after that call becomes one extruded piece.
            CurveArrArray loops = new CurveArrArray();
            CurveArray arr = new CurveArray();
            foreach (Curve c in curves)
                arr.Append(c);
            loops.Append(arr);
            BrxGeometryUtils.getCurveLoops(loops, true);
            // The shift runs along the unit extrusion direction, so elevation is a distance along
            // the vector, not along Z: vector (0,0,10) with elevation 2 moves the profile by
            // (0,0,2) and extrudes it 10 from there.
            Transform shift = Transform.CreateTranslation(extrusionVector.Normalize() * elevation);
            List<Solid> pieces = new List<Solid>();
            try
            {
                foreach (CurveArray loop in loops)
                {
                    List<Curve> moved = new List<Curve>();
                    foreach (Curve c in loop)
                        moved.Add(c.CreateTransformed(shift));
                    List<CurveLoop> profile = new List<CurveLoop> { CurveLoop.Create(moved) };
                    pieces.Add(GeometryCreationUtilities.CreateExtrusionGeometry(profile, extrusionVector, extrusionVector.GetLength()));
                }
            }
            catch (Exception ex)
            {
                BrxUtil.dbgMessage(ex.ToString());
                return ResultStatus.kNotExecutable;
            }
            if (pieces.Count == 0)
                return ResultStatus.kEmptyArray;
            // Callers receive the separate pieces before they are united.
            if (individualSolids != null)
                individualSolids.AddRange(pieces);
            Solid united = pieces[0];
            // Pieces are united one after another into the running result; a failure here is
            // outside the try block.
            for (int k = 1; k < pieces.Count; k++)
                united = BooleanOperationsUtils.ExecuteBooleanOperation(united, pieces[k], BooleanOperationsType.Union);
            setSolid(united);
            return ResultStatus.kOk;
        }

        /// <summary>Cuts the solid by the plane in place, keeping the part on the side opposite its normal.</summary>
        public ResultStatus slice(Plane plane)
        {
            if (plane == null || mSolid == null)
                return ResultStatus.kInvalidInput;
            BrxSolid kept = null;
            BrxSolid other = null;
            // The plane becomes a line starting at its origin; the curve slice uses only that
            // start point and the normal, and false selects the half opposite the normal.
            ResultStatus status = slice(Line.CreateBound(plane.Origin, plane.Origin + plane.XVec), plane.Normal, false, ref kept, ref other);
            if (status == ResultStatus.kOk && kept != null)
                setSolid(kept.getSolid());
            return status;
        }

        /// <summary>
        /// Makes the solid the sweep of the profile loops along the path; the profile stands at
        /// parameter pathParam of the path's curve pathCurveIndex.
        /// </summary>
        public ResultStatus sweep(CurveLoop path, int pathCurveIndex, double pathParam, IList<CurveLoop> profile)
        {
            if (path == null || profile == null || profile.Count == 0)
                return ResultStatus.kInvalidInput;
            try
            {
                // The path index and parameter go straight to Revit, which places the profile at
                // that point of the path.
                setSolid(GeometryCreationUtilities.CreateSweptGeometry(path, pathCurveIndex, pathParam, profile));
            }
            catch (Exception ex)
            {
                BrxUtil.dbgMessage(ex.ToString());
                return ResultStatus.kNotExecutable;
            }
            return ResultStatus.kOk;
        }
    }
}
