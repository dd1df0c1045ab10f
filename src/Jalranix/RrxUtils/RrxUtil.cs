/*
 * Provides static helpers for a Revit add-in that order geometric and database objects and that
 * draw curves, faces and room boundaries into the active document. The compare overloads return a
 * CompareStatus by handing scalar comparisons to RrxUtilDb.compare, checking nulls first and, for
 * points and curves, comparing fields in a fixed sequence where the first difference decides. The
 * drawing helpers read the document and view from RrxContext.currentContext(), create sketch
 * planes and model or detail curves through document.Create, collect the new element ids and then
 * recolour those elements in the view. Since they modify the document, Revit requires the caller
 * to have an open transaction on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Runtime.InteropServices;

using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Jalranix.RrxData;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
    public partial class RrxUtil : RrxUtilDb
    {
        //
        // Calculate tthe mid point of two points.
        //
        public static XYZ midPoint(XYZ point1, XYZ point2)
        {
            // Returns null when either point is null; otherwise each coordinate is averaged, so
            // (0,0,0) and (2,4,6) give (1,2,3).
            if (point1 == null)
                return null;
            if (point2 == null)
                return null;

            XYZ midPoint = new XYZ((point1.X + point2.X) * 0.5, (point1.Y + point2.Y) * 0.5, (point1.Z + point2.Z) * 0.5);
            if (midPoint == null)
                return null;
            else
                return midPoint;
        }

        //
        // Compare two RrxParametersData object.
        // 
        // Comparison is made based solely on the id member.
        // The other members (order and name) are considered insignificant
        // for the purpose of the comparison.
        //
        public static CompareStatus compare(RrxParametersData x, RrxParametersData y)
        {
            // A null argument ranks below any non-null one, and two nulls are equal; otherwise the
            // ElementId integer values decide.
            if (x == null)
                return y == null ? CompareStatus.kEquals : CompareStatus.kSmaller;
            else if (y == null)
                return CompareStatus.kBigger;

           return RrxUtilDb.compare(x.ElementId.IntegerValue, y.ElementId.IntegerValue);
        }

        /// <summary>
        /// Matches y by exact runtime type: a boxed int or an ElementId is compared against x's id
        /// integer, and any other value, including null, goes to the Element overload through an
        /// as-cast, so a y of an unrelated type is treated like null and x ranks bigger unless x is
        /// also null.
        /// </summary>
        public static CompareStatus compare(Element x, object y)
        {
            if (y != null)
            {
                if (y.GetType() == typeof(int))
                    return RrxUtilDb.compare(x.Id.IntegerValue, (int)y);
                else if (y.GetType() == typeof(ElementId))
                    return RrxUtilDb.compare(x.Id.IntegerValue, (y as ElementId).IntegerValue);
            }

            return compare(x, y as Element); 
        }
        
        /// <summary>
        /// Same null ordering as the other overloads; two non-null documents are ordered by an
        /// RrxDocumentId built from x.
        /// </summary>
        public static CompareStatus compare(Document x, Document y)
        {
            if (x == null)
                return y == null ? CompareStatus.kEquals : CompareStatus.kSmaller;
            else if (y == null)
                return CompareStatus.kBigger;

            else
            {
                // The wrapper is disposed by the using block once the result is returned, and the
                // integer from CompareTo is cast straight to CompareStatus.
                using (var context = new RrxDocumentId(x))
                {
                    return (CompareStatus)context.CompareTo(y);
					}
            }
        }

        /// <summary>
        /// Same null ordering as above; non-null elements are ordered by their id integer values.
        /// </summary>
        public static CompareStatus compare(Element x, Element y)
        {
            if (x == null)
                return y == null ? CompareStatus.kEquals : CompareStatus.kSmaller;
            else if (y == null)
                return CompareStatus.kBigger;

           return RrxUtilDb.compare(x.Id.IntegerValue, y.Id.IntegerValue);
        }

        // Compare 2 curves
        public static CompareStatus compare(Curve c1, Curve c2)
        {
            // Same null ordering as the other overloads: null ranks below non-null.
            if (c1 == null)
                return c2 == null ? CompareStatus.kEquals : CompareStatus.kSmaller;
            else if (c2 == null)
                return CompareStatus.kBigger;

            // Fields are compared in this order: length, lower endpoint, higher endpoint, runtime
            // type, then for arcs radius, centre and midpoint; the first field that differs
            // decides.
            CompareStatus diff;
            //compare curve length
            if ((diff = RrxUtilDb.compare(c1.Length, c2.Length)) != CompareStatus.kEquals)
                return diff;


            // Each curve's endpoints are reordered so comparison starts from the endpoint that the
            // point compare ranks lower, which makes direction irrelevant: if (5,0,0) ranks above
            // (0,0,0), lines drawn from (5,0,0) to (0,0,0) and from (0,0,0) to (5,0,0) get the
            // same start and end here.
            int startPoint1 = 0, endPoint1 = 1, startPoint2 = 0, endPoint2 = 1;
            if (compare(c1.GetEndPoint(0), c1.GetEndPoint(1)) == CompareStatus.kBigger)
            {
                startPoint1 = 1;
                endPoint1 = 0;
            }

            if (compare(c2.GetEndPoint(0), c2.GetEndPoint(1)) == CompareStatus.kBigger)
            {
                startPoint2 = 1;
                endPoint2 = 0;
            }
          
            //compare start points
            if ((diff = compare(c1.GetEndPoint(startPoint1), c2.GetEndPoint(startPoint2))) != CompareStatus.kEquals)
                return diff;

            //compare end points
            if ((diff = compare(c1.GetEndPoint(endPoint1), c2.GetEndPoint(endPoint2))) != CompareStatus.kEquals)
                return diff;

            // Type GUIDs only order different curve classes against each other; the signed
            // CompareTo result is cast directly to CompareStatus.
            int retVal;
            //compare runtime type
            if ((retVal = (c1.GetType().GUID.CompareTo(c2.GetType().GUID))) != 0)
                return (CompareStatus)retVal;

            // Lines that match in length and endpoints are equal; a curve type other than Line or
            // Arc yields kInvalid once the earlier fields match.
            if (c1.GetType() == typeof(Line))
                return CompareStatus.kEquals;
            else if (c1.GetType() == typeof(Arc))
            {
                //compare arc radius
                Arc arc1 = c1 as Arc;
                // Both casts succeed here because the types already matched through their GUIDs;
                // the null checks only guard the casts.
                Arc arc2 = c2 as Arc;
                if (arc1 == null)
                    return arc2 == null ? CompareStatus.kEquals : CompareStatus.kSmaller;
                else if (arc2 == null)
                    return CompareStatus.kBigger;

                if ((diff = RrxUtilDb.compare(arc1.Radius, arc2.Radius)) != CompareStatus.kEquals)
                    return diff;

                //compare arc origin
                if ((diff = compare(arc1.Center, arc2.Center)) != CompareStatus.kEquals)
                    return diff;
                //compare midpoint
                return compare(arc1.Evaluate(0.5, true), arc2.Evaluate(0.5, true));
            }
            else
                return CompareStatus.kInvalid;
           
        }

        // Compare 2 points
        public static CompareStatus compare(UV p1, UV p2)
        {
            // Compares U, then V, so the first differing coordinate decides; both points must be
            // non-null.
            CompareStatus diff;
            for (int i = 0; i<2; ++i)
            {
                if ((diff = RrxUtilDb.compare(p1[i], p2[i])) != CompareStatus.kEquals)
                    return diff;
            }
            return CompareStatus.kEquals;
        }

        // Compare 3d points
        public static CompareStatus compare(XYZ p1, XYZ p2)
        {
            // Compares X, Y, then Z, so the first differing coordinate decides; both points must
            // be non-null.
            CompareStatus diff;
            for (int i = 0; i < 3; ++i)
            {
                if ((diff = RrxUtilDb.compare(p1[i], p2[i])) != CompareStatus.kEquals)
                    return diff;
            }
            return CompareStatus.kEquals;
        }
                  
        /// <summary>
        /// Returns the non-null strings of strsToCutFrom that are absent from strs, in their
        /// original order and with repeats kept, or null if either array is null; for example strs
        /// {"b","a"} and strsToCutFrom {"a","c",null,"c"} give {"c","c"}.
        /// </summary>
        public static RrxStringArray difference(string[] strs, string[] strsToCutFrom)
        {
            if (strs == null)
                return null;

            if (strsToCutFrom == null)
                return null;

            RrxStringArray results = new RrxStringArray();

            // Sorts the caller's strs array in place so the binary search below is valid; both
            // calls use the default string comparer, and they must use the same one for the
            // lookups to be correct.
            Array.Sort(strs);

            for (int i = 0; i < strsToCutFrom.Length; i++)
            {
                string str = strsToCutFrom[i];
                if (str == null)
                    continue;
                if (Array.BinarySearch(strs, str) < 0)
                    results.Add(str);
            }

            return results;

        }
#region Curves generation and drawing

        //
        // Create a 3D line by the 2 points, and add the line to the active Revit doc (project) and current view
        //
        public static ResultStatus addLineToProject(XYZ point1, XYZ point2, Colors color, View planView, [MarshalAs(UnmanagedType.U1)] bool detail, ref Element curve)
        {
            // Forwards to the seven-argument overload with its extra flag set to false; the
            // created element comes back through curve.
            return addLineToProject(point1, point2, color, planView, detail, false, ref curve);
        }

        public static ResultStatus addArcToProject(Arc arc, Colors color, [MarshalAs(UnmanagedType.U1)] bool bDetailCurve, ref Element curve)
        {
            if (arc == null)
                return ResultStatus.kFail;

            // The sketch plane is built from the arc's normal and centre so the arc lies in it; it
            // is created before the view check, though only the model-curve branch uses it.
            Plane plane = Plane.CreateByNormalAndOrigin(arc.Normal, arc.Center);
            SketchPlane sketchPlane = SketchPlane.Create(RrxContext.currentContext().document(), plane);
            View view = RrxContext.currentContext().view();
            List<ElementId> elemIdList = new List<ElementId>();

            if (view == null)
                return ResultStatus.kFail;

            // True gives a detail curve in the current view; false gives a model curve on the
            // sketch plane.
            if (bDetailCurve)
                curve = RrxContext.currentContext().document().Create.NewDetailCurve(view, arc);
            else
                curve = RrxContext.currentContext().document().Create.NewModelCurve(arc, sketchPlane);

            // curve is assigned before the null check, so the caller receives the result even when
            // kFail is returned.
            Element newCurve = curve;
            if (newCurve == null)
                return ResultStatus.kFail;

            // The single new id goes into a list because setElementsColor recolours a collection
            // of elements in the given view.
            elemIdList.Add(newCurve.Id);

            //change color
            setElementsColor(elemIdList, color, view);

            return ResultStatus.kOk;
        }

        public static ResultStatus addArcToProject(Arc arc, Colors color, ref Element curve)
        {
            // Defaults to a detail curve.
            return addArcToProject(arc, color, true, ref curve);
        }

        public static ResultStatus addEllipseToProject(Ellipse ellipse, Colors color, [MarshalAs(UnmanagedType.U1)] bool bDetailCurve, ref Element curve)
        {
            if (ellipse == null)
                return ResultStatus.kFail;

            // Follows the same steps as addArcToProject, with the plane taken from the ellipse's
            // normal and centre.
            Plane plane = Plane.CreateByNormalAndOrigin(ellipse.Normal, ellipse.Center);
            SketchPlane sketchPlane = SketchPlane.Create(RrxContext.currentContext().document(), plane);
            View view = RrxContext.currentContext().view();
            List<ElementId> elemIdList = new List<ElementId>();

            if (view == null)
                return ResultStatus.kFail;

            if (bDetailCurve)
                curve = RrxContext.currentContext().document().Create.NewDetailCurve(view, ellipse);
            else
                curve = RrxContext.currentContext().document().Create.NewModelCurve(ellipse, sketchPlane);

            Element newCurve = curve;
            if (newCurve == null)
                return ResultStatus.kFail;

            elemIdList.Add(newCurve.Id);

            //change color
            setElementsColor(elemIdList, color, view);

            return ResultStatus.kOk;
        }

        public static ResultStatus addEllipseToProject(Ellipse ellipse, Colors color, ref Element curve)
        {
            // Defaults to a detail curve.
            return addEllipseToProject(ellipse, color, true, ref curve);
        }

        public static ResultStatus addHermiteSplineToProject(HermiteSpline hermiteSpline, Colors color, ref Element curve)
        {
            ModelCurve newCurve;
            Plane plane = null;

            if (hermiteSpline == null)
                return ResultStatus.kFail;

            plane = null;
            View view = RrxContext.currentContext().view();
            List<ElementId> elemIdList = new List<ElementId>();

            IList<XYZ> pnts = hermiteSpline.ControlPoints;
            if (pnts == null)
                return ResultStatus.kFail;

            if (view == null)
                return ResultStatus.kFail;

            // The sketch plane comes from a plane fitted to the spline's control points, returned
            // through the ref argument; if it stays null the method returns kFail. Only a model
            // curve is created, never a detail curve.
            RrxGeometryUtils.getPlaneFromPoints(pnts, ref plane);

            if (plane == null)
                return ResultStatus.kFail;

            SketchPlane sketchPlane = SketchPlane.Create(RrxContext.currentContext().document(), plane);
            if (sketchPlane == null)
                return ResultStatus.kFail;

            //create new 3D line based on this plane
            newCurve = RrxContext.currentContext().document().Create.NewModelCurve(hermiteSpline, sketchPlane);
            // Assigned before the null check, as in the arc and ellipse helpers.
            curve = newCurve;

            if (newCurve == null)
                return ResultStatus.kFail;

            elemIdList.Add(newCurve.Id);

            //change color
            setElementsColor(elemIdList, color, view);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Draws every edge of every loop as a separate model curve, then groups the created curves
        /// and hands the group back through the ref argument.
        /// </summary>
        public static ResultStatus addFaceToProject(Face face, Colors color, ref Group group)
        {
            Curve curve = null;
            if (face == null)
                return ResultStatus.kFail;

            if (face.EdgeLoops == null)
                return ResultStatus.kFail;

			Element elem = null;
            
            List<ElementId> ids = new List<ElementId>();
            foreach (EdgeArray edgeArray in face.EdgeLoops)
            {
                if (edgeArray == null)
                    continue;
                foreach (Edge edge in edgeArray)
                {
                    if (edge == null)
                        continue;
                    curve = edge.AsCurve();
                    if (curve == null)
                        continue;
                    ResultStatus status;
                    // Lines go through addLineToProject with detail false; every other edge is
                    // cast to Arc, so an edge such as a spline casts to null, addArcToProject
                    // returns kFail and the edge is skipped.
                    if (curve.GetType() == typeof(Line))
                        status = addLineToProject(curve.GetEndPoint(0), curve.GetEndPoint(1), color, RrxContext.currentContext().view(), false, ref elem);
                    else
                        status = addArcToProject(curve as Arc, color, false, ref elem);
                    // elem is reused across edges, so the status check keeps a failed call from
                    // adding the previous edge's id again.
                    if (status == ResultStatus.kOk && elem != null)
                        ids.Add(elem.Id);
                }
            }
            // When no edge was drawn, no group is created, group is left unchanged and kOk is
            // still returned.
            if (ids.Count > 0)
            {
                Group newGroup = RrxContext.currentContext().document().Create.NewGroup(ids);
                group = newGroup;
                if (newGroup == null)
                    return ResultStatus.kFail;
            }
            return ResultStatus.kOk;
        }

        public static ResultStatus addFaceToProject(Face face, Colors color)
        {
            Group group = null;
            // Discards the created group.
            return addFaceToProject(face, color, ref group);
        }

        public static ResultStatus addBoundaryToProject(IList<IList<BoundarySegment>> boundary, Colors color)
        {
            if (boundary == null)
                return ResultStatus.kFail;

            foreach (IList<BoundarySegment> segmentList in boundary)
            {
                if (segmentList == null)
                    continue;

                foreach (BoundarySegment segment in segmentList)
                {
                    if (segment == null)
                        continue;

                    // Each segment is drawn as a straight line between its curve's endpoints, so
                    // an arc segment appears as its chord; per-segment results are ignored and kOk
                    // is returned whenever boundary is non-null.
                    Curve curve = segment.GetCurve();
					
					Element elem = null;
                    addLineToProject(curve.GetEndPoint(0), curve.GetEndPoint(1), color, RrxContext.currentContext().view(), false, ref elem);
                }
            }

            return ResultStatus.kOk;
        }

        public static ResultStatus addPlanarFaceToProject(CurveArray curves, Plane plane, Colors color, ref Group group)
        {
            if (curves == null)
                return ResultStatus.kFail;

            if (plane == null)
                return ResultStatus.kFail;

            // All curves are placed on the one sketch plane built from plane.
            SketchPlane sketchPlane = SketchPlane.Create(RrxContext.currentContext().document(), plane);
            List<ElementId> ElemIdsInGroup = new List<ElementId>();
            List<ElementId> ElemIds = new List<ElementId>();

            ModelCurveArray modelCurveArray = RrxContext.currentContext().document().Create.NewModelCurveArray(curves, sketchPlane);
            if (modelCurveArray != null)
            {
                foreach (ModelCurve curve in modelCurveArray)
                {
                    if (curve == null)
                        continue;

                    ElemIdsInGroup.Add(curve.Id);
                    ElemIds.Add(curve.Id);
                }
            }

            // The two id lists hold the same ids: one is recoloured in the current view and the
            // other becomes the group.
            setElementsColor(ElemIdsInGroup, color, RrxContext.currentContext().view());
            
			Group newGroup = RrxContext.currentContext().document().Create.NewGroup(ElemIds);
            group = newGroup;
			// Success depends only on the group being created; the group is handed to the caller
			// even when null.
			if (newGroup != null)
            	return ResultStatus.kOk;
			else
				return ResultStatus.kFail;

        }

        public static ResultStatus addPlanarFaceToProject(CurveArray curves, Plane plane, Colors color)
        {
            Group group = null;
            return addPlanarFaceToProject(curves, plane, color, ref group);
        }

        public static ResultStatus addPlanarFaceToProject(PlanarFace face, Colors color, ref Group group)
        {
            CurveArray curves = null;
            if (face == null)
                return ResultStatus.kFail;

            // getCurvesFromPlanarFace fills the CurveArray, and the using block disposes it after
            // the curves are drawn, on every return path.
            using (curves = new CurveArray())
            {
                if (face == null)
                    return ResultStatus.kFail;

                ResultStatus status;
                if ((status = getCurvesFromPlanarFace(face, curves)) != ResultStatus.kOk)
                    return status;

                // The drawing plane comes from the face's normal and origin, so the curves are
                // placed in the face's own plane.
                Plane facePlane = Plane.CreateByNormalAndOrigin(face.FaceNormal, face.Origin);

                if ((status = addPlanarFaceToProject(curves, facePlane, color, ref group)) != ResultStatus.kOk)
                    return status;
            }

            return ResultStatus.kOk;
        }

        public static ResultStatus addPlanarFaceToProject(PlanarFace face, Colors color)
        {
            Group group = null;
            return addPlanarFaceToProject(face, color, ref group);
        }

        /// <summary>
        /// Creates one model curve for each item of curves on a sketch plane built from plane,
        /// appending each new curve id to the caller's elemIdList and each sketch plane id to
        /// sketchPlaneIdList when one is given. Returns kNotFound for an empty array; failures on
        /// single curves are logged and skipped, so kOk is returned even when none were drawn.
        /// </summary>
        public static ResultStatus addCurvesToProject(View view, CurveArray curves, Plane plane, Colors color, List<ElementId> elemIdList, List<ElementId> sketchPlaneIdList)
        {
            if (curves == null)
                return ResultStatus.kFail;

            if (plane == null)
                return ResultStatus.kFail;

            if (elemIdList == null)
                return ResultStatus.kFail;

            if (curves.Size == 0)
                return ResultStatus.kNotFound;

            SketchPlane sketchPlane = SketchPlane.Create(RrxContext.currentContext().document(), plane);
            if (sketchPlane == null)
                return ResultStatus.kFail;

            if (sketchPlaneIdList != null)
                sketchPlaneIdList.Add(sketchPlane.Id);

            // list holds only the ids created in this call, so the later recolouring leaves ids
            // already in elemIdList untouched.
            List<ElementId> list = new List<ElementId>();
            foreach (Curve curve in curves)
            {
                try
                {
                    Element newCurve = RrxContext.currentContext().document().Create.NewModelCurve(curve, sketchPlane);
                    if (newCurve != null)
                    {
                        elemIdList.Add(newCurve.Id);
                        list.Add(newCurve.Id);
                    }
                }
                catch (Exception e)
                {
                    // When creation on the shared plane throws, a bound line is retried on a
                    // sketch plane of its own; other curve types are only logged and skipped.
                    dbgMessage(e.ToString());
                    try
                    {
                        if (
                            (curve.GetType() == typeof(Line)) &&
                            (curve.IsBound))
                        {
                            XYZ dir = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
                            if (dir == null)
                                continue;

                            XYZ dir2 = perpendicular(dir);
                            if (dir2 == null)
                                continue;

                            // normal is the cross product of the line direction with the vector
                            // from perpendicular(dir), so it is perpendicular to the line and the
                            // plane through the start point contains the whole line; for a line
                            // along X from (0,0,0), a dir2 along Y gives a normal along Z and the
                            // plane z = 0.
                            XYZ normal = dir.CrossProduct(dir2);
                            if (normal == null)
                                continue;

                            Plane newplane = Plane.CreateByNormalAndOrigin(normal, curve.GetEndPoint(0));
                            if (newplane == null)
                                continue;

                            SketchPlane newSketchPlane = SketchPlane.Create(RrxContext.currentContext().document(), newplane);
                            if (newSketchPlane == null)
                                continue;

                            Element newCurve = RrxContext.currentContext().document().Create.NewModelCurve(curve, newSketchPlane);
                            if (newCurve != null)
                            {
                                elemIdList.Add(newCurve.Id);
                                list.Add(newCurve.Id);
                            }

                            if (sketchPlaneIdList != null)
                                sketchPlaneIdList.Add(newSketchPlane.Id);
                        }
                    }
                    catch (Exception e2)
                    {
                        // A failure in the retry is logged as well, and the loop moves on to the
                        // next curve.
                        dbgMessage(e2.ToString());
                    }
                    continue;
                }
            }
            // Colour and a line weight of 4 are applied only when a view is available; the curves
            // are created either way.
            if (view != null)
                setElementsColorAndLineWeight(list, color, 4, view);

            return ResultStatus.kOk;

        }

        public static ResultStatus addCurvesToProject(CurveArray curves, Plane plane, Colors color, List<ElementId> elemIdList, List<ElementId> sketchPlaneIdList)
        {
            // Uses the current context view.
            return addCurvesToProject(RrxContext.currentContext().view(), curves, plane, color, elemIdList, sketchPlaneIdList);
        }

        public static ResultStatus addCurvesToProject(CurveArray curves, Plane plane, List<ElementId> elemIdList, List<ElementId> sketchPlaneIdList)
        {
            // Defaults the colour to magenta.
            return addCurvesToProject(RrxContext.currentContext().view(), curves, plane, Colors.kMagenta, elemIdList, sketchPlaneIdList);
        }

        public static ResultStatus addCurvesToProject(CurveArray curves, Plane plane, List<ElementId> elemIdList)
        {
            // Collects no sketch plane ids.
            return addCurvesToProject(curves, plane, elemIdList, null);
        }

        public static ResultStatus addCurvesToProject(CurveArrArray curves, Colors color)
        {
            Group group = null;
            // Forwards to the CurveArrArray overload that takes a group reference, and discards
            // the group.
            return addCurvesToProject(curves, color, ref group);
        }

        public static ResultStatus addCurvesToProject(CurveArrArray curves)
        {
            Group group = null;
            // Uses cyan as the colour and discards the group.
            return addCurvesToProject(curves, Colors.kCyan, ref group);
        }

#endregion
    }
}
