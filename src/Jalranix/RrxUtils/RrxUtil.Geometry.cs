/*
 * Helpers that turn Revit geometry into other forms: element material ids into id or element
 * lists, solid edges into drawn model curves, and modeler body faces into 2D rings of a profile in
 * a plane's own axes. addSolidToProject walks a geometry tree down to its solids and passes each
 * face's edge loops through convertEdgeArrayArrayToCurveArrayArray and addCurvesToProject.
 * createAVFDisplayStyle is private and is called by PaintSolid before it works with the view's
 * spatial field manager.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
    public partial class RrxUtil : RrxUtilDb
    {
        /// <summary>
        /// The materials of the element. Only kAllMaterials is taken (the one kind callers ask
        /// for): every material of the element, whatever its face position and height.
        /// </summary>
        public static ResultStatus getElementMaterials(Element element, MaterialsType type, FacePosition position, double dMinHeight, double dMaxHeight, RrxElementIdArray materials)
        {
            if (element == null || materials == null)
                return ResultStatus.kInvalidInput;
            if (type != MaterialsType.kAllMaterials)
                return ResultStatus.kNotImplementedYet;
            // The ids come from GetMaterialIds with paint materials not requested; the returned
            // status is the one materials.add gives.
            return materials.add(element.GetMaterialIds(false));
        }

        public static ResultStatus getElementMaterials(Element element, MaterialsType type, FacePosition position, double dMinHeight, double dMaxHeight, ElementArray materials)
        {
            if (element == null || materials == null)
                return ResultStatus.kInvalidInput;
            if (type != MaterialsType.kAllMaterials)
                return ResultStatus.kNotImplementedYet;
            foreach (ElementId id in element.GetMaterialIds(false))
            {
                // An id that resolves to no element in the element's own document is skipped
                // rather than appended as null.
                Element material = element.Document.GetElement(id);
                if (material != null)
                    materials.Append(material);
            }
            return ResultStatus.kOk;
        }

        /// <summary>Adds the edges of the solids as model curves to the project.</summary>
        public static ResultStatus addSolidToProject(GeometryObject pGeoObj, Colors color)
        {
            CurveArrArray curveArrArray = null;
            ResultStatus resultStatus = ResultStatus.kOk;

            if (pGeoObj == null)
                return ResultStatus.kNullReference;

            // The type tests compare exact types, so only these three runtime types are walked;
            // any other geometry object draws nothing and still yields kOk.
            if (pGeoObj.GetType() == typeof(GeometryElement))
            {
                // Each child overwrites resultStatus, so a GeometryElement reports the status of
                // its last child only.
                foreach (GeometryObject o in (GeometryElement)pGeoObj)
                    resultStatus = addSolidToProject(o, color);
                return resultStatus;
            }
            else if (pGeoObj.GetType() == typeof(GeometryInstance))
            {
                // Instance geometry is taken with the instance's transform applied, so curves land
                // at their placed position in the model.
                return addSolidToProject(((GeometryInstance)pGeoObj).GetInstanceGeometry(), color);
            }
            else if (pGeoObj.GetType() == typeof(Solid))
            {
                foreach (Face f in ((Solid)pGeoObj).Faces)
                {
                    if (f == null)
                        continue;
                    // A fresh loop array per face is disposed when the using block ends, after its
                    // curves have been drawn.
                    using (curveArrArray = new CurveArrArray())
                    {
                        resultStatus = convertEdgeArrayArrayToCurveArrayArray(f.EdgeLoops, f, ref curveArrArray);
                        resultStatus = addCurvesToProject(curveArrArray, color);
                    }
                }
            }
            // For a solid the per-face statuses are not passed on and kOk is returned.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The faces of a modeler body projected onto the plane, as rings of profile (united into
        /// one when bUniteAllRings); profile is created when null.
        /// </summary>
        public static unsafe ResultStatus projectOnPlane(AModeler.Body* pBody, Plane plane, bool bUniteAllRings, ref Jalranix.RrxGeometry.RrxGeProfile profile)
        {
            if (pBody == null || plane == null)
                return ResultStatus.kError;
            if (profile == null)
                profile = new Jalranix.RrxGeometry.RrxGeProfile();
            // Faces are visited by following each face's next link until it is null.
            for (AModeler.Face* pFace = global::Module1.getBodyFaces(pBody); pFace != null; pFace = global::Module1.getNextFace(pFace))
            {
                List<XYZ> pts = new List<XYZ>();
                foreach (XYZ p in RrxBody.facePoints(pFace))
                {
                    // Each point is made relative to the plane origin and expressed in the plane's
                    // X and Y axes with Z dropped; e.g. origin (1,0,0), XVec (1,0,0), YVec (0,1,0)
                    // turns (3,2,5) into (2,2,0).
                    XYZ q = p - plane.Origin;
                    pts.Add(new XYZ(q.DotProduct(plane.XVec), q.DotProduct(plane.YVec), 0));
                }
                // Fewer than three points cannot bound an area.
                if (pts.Count < 3)
                    continue;
                // Repeating the first point closes the ring.
                pts.Add(pts[0]);
                Jalranix.RrxGeometry.RrxGeRing ring = Jalranix.RrxGeometry.RrxGeRing.createFromSortedSegmentCurves(pts);
                // A face seen edge-on from the plane projects to near-zero area and is left out.
                if (System.Math.Abs(ring.Area) > 1e-9)
                    profile.addRing(ring);
            }
            if (bUniteAllRings)
                profile.uniteAllRings(true);
            return ResultStatus.kOk;
        }

        /// <summary>Gives the current view an analysis display style (coloured surfaces) when it has none.</summary>
        static void createAVFDisplayStyle()
        {
            RrxContext context = RrxContext.currentContext();
            View view = context.view();
            // An existing style on the view is kept; nothing is created when there is no view.
            if (view == null || view.AnalysisDisplayStyleId != ElementId.InvalidElementId)
                return;
            // Creating the style adds an element to the document, so the document must be open for
            // changes.
            Autodesk.Revit.DB.Analysis.AnalysisDisplayStyle style = Autodesk.Revit.DB.Analysis.AnalysisDisplayStyle.CreateAnalysisDisplayStyle(
                context.document(), "PaintedSolid",
                new Autodesk.Revit.DB.Analysis.AnalysisDisplayColoredSurfaceSettings(),
                new Autodesk.Revit.DB.Analysis.AnalysisDisplayColorSettings(),
                new Autodesk.Revit.DB.Analysis.AnalysisDisplayLegendSettings());
            view.AnalysisDisplayStyleId = style.Id;
        }
    }
}
