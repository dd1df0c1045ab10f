using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;

namespace Jalranix.BrxUtils
{
    public partial class BrxUtil
    {
        /// <summary>
        /// The faces of the solids in the geometry: kTop faces whose normal points up by more than
        /// value (its Z component), kBottom those pointing down by more than value, kTopAndBottom
        /// both, kAll every planar face, kAllKind every face.
        /// </summary>
        public static ResultStatus getFaces(GeometryObject pGeoObj, FilterFaceType faceType, double value, FaceArray faces)
        {
            if (pGeoObj == null || faces == null)
                return ResultStatus.kInvalidInput;
            List<Solid> solids = new List<Solid>();
            getSolids(pGeoObj, solids);
            foreach (Solid solid in solids)
                foreach (Face face in solid.Faces)
                {
                    if (faceType == FilterFaceType.kAllKind)
                    {
                        faces.Append(face);
                        continue;
                    }
                    PlanarFace planarFace = face as PlanarFace;
                    if (planarFace == null)
                        continue;
                    double z = planarFace.FaceNormal.Z;
                    bool bTop = z > value, bBottom = z < -value;
                    if (faceType == FilterFaceType.kAll || (faceType == FilterFaceType.kTop && bTop) ||
                        (faceType == FilterFaceType.kBottom && bBottom) || (faceType == FilterFaceType.kTopAndBottom && (bTop || bBottom)))
                        faces.Append(face);
                }
            return ResultStatus.kOk;
        }
    }
}

namespace Jalranix.BrxUtils
{
    public partial class BrxUtil
    {
        /// <summary>
        /// Bound lines are collected into highlightLines for the caller to draw; unbound lines, arcs
        /// and ellipses are drawn at once and other curves as numSteps chords, the new elements' ids
        /// going into elemIdList. The drawn curves here have one line weight, whatever wideLine asks.
        /// </summary>
        public static ResultStatus addCurvesToStream(CurveArray curves, Colors color, View view, bool wideLine, int numSteps,
            List<ElementId> elemIdList, ref CurveArray highlightLines)
        {
            if (curves == null || elemIdList == null)
                return ResultStatus.kNullReference;
            if (highlightLines == null)
                highlightLines = new CurveArray();
            foreach (Curve curve in curves)
            {
                if (curve == null)
                    continue;
                Element elem = null;
                Line line = curve as Line;
                if (line != null && line.IsBound)
                {
                    highlightLines.Append(line);
                    continue;
                }
                if (line != null)
                    addLineToProject(line.Origin, line.Origin + line.Direction * 10000.0, color, view, false, ref elem);
                else if (curve is Arc arc)
                    addArcToProject(arc, color, false, ref elem);
                else if (curve is Ellipse ellipse)
                    addEllipseToProject(ellipse, color, false, ref elem);
                else
                {
                    int steps = numSteps > 0 ? numSteps : 1;
                    for (int i = 0; i < steps; i++)
                    {
                        Element segment = null;
                        addLineToProject(curve.Evaluate((double)i / steps, true), curve.Evaluate((double)(i + 1) / steps, true), color, view, false, ref segment);
                        if (segment != null)
                            elemIdList.Add(segment.Id);
                    }
                }
                if (elem != null)
                    elemIdList.Add(elem.Id);
            }
            return ResultStatus.kOk;
        }
    }
}
