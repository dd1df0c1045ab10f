/*
 * Static helpers for a Revit add-in, in three groups. The first finds an element's dependents
 * through a delete that is rolled back, and counts geometry instances. The second orders arrays,
 * parameter data, elements, documents, curves and points, returning CompareStatus. The third is a
 * string set difference plus drawing helpers that add lines, arcs, ellipses, point markers, faces
 * and room boundaries to the document and color them. The document and view come from
 * BrxContext.currentContext(), and element creation goes through Document.Create, which Revit only
 * accepts inside an open transaction. Throughout the comparers, a null first argument gives the
 * numeric value 0 when both are null and -1 (~0) when only the second is non-null; a non-null
 * first against a null second gives kBigger.
 */
namespace Jalranix.BrxUtils
{
    using Jalranix;
    using Jalranix.BrxApplication;
    using Jalranix.BrxData;
    using Jalranix.BrxDataManagers;
    using Jalranix.BrxEnums;
    using Autodesk.Revit.DB;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public partial class BrxUtil : BrxUtilDb
    {
        /// <summary>
        /// Returns the ids Revit would remove if the element were deleted, which covers the element
        /// itself and everything that depends on it. Returns null for a null element.
        /// </summary>
        public static ICollection<ElementId> getAllElementReferences(Element inputElement)
        {
            ICollection<ElementId> result = null;
            if (inputElement == null)
            {
                return null;
            }
            // The subtransaction is created with a rollback disposition, so disposing it at the
            // end of the using block undoes the delete and the model is left unchanged.
            using (BrxScopedSubtransaction transaction = new BrxScopedSubtransaction(TransactionDisposition.Rollback))
            {
                if ((SubTransaction) transaction == null)
                {
                    return result;
                }
                try
                {
                    // Document.Delete returns the ids of every element it removed, including
                    // dependents. An ApplicationException thrown here is swallowed, so the method
                    // then returns null.
                    return BrxContext.currentContext().document().Delete(inputElement.Id);
                }
                catch (ApplicationException)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Counts only GeometryInstance objects at the top level of the element's geometry, using
        /// the shared geometry options from BrxBodyManager. Instances nested inside those instances
        /// are not descended into.
        /// </summary>
        public static int getElementGeometryInstanceCountFirstDepthLevel(Element inputElement)
        {
            Options options = BrxBodyManager.instance().getGeometryOptions();
            GeometryElement geometry = inputElement.get_Geometry(options);
            int count = 0;
            // The type test also fails when get_Geometry returns null, so an element without
            // geometry yields 0.
            if (geometry is GeometryElement)
            {
                IEnumerator<GeometryObject> enumerator = geometry.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current is GeometryInstance)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Example: (0,0,0) and (2,4,6) give (1,2,3).
        /// </summary>
        public static XYZ midPoint(XYZ point1, XYZ point2) => 
            ((point1 + point2) * 0.5);

        /// <summary>
        /// The array length decides first, whatever the contents: [9] vs [1,1] is kSmaller. For
        /// equal lengths the first differing entry decides through the double overload, so [1,2] vs
        /// [1,3] returns compare(2,3).
        /// </summary>
        public static CompareStatus compare(BrxDoubleArray arr1, BrxDoubleArray arr2)
        {
            if (arr1 == null)
            {
                int result = 0;
                if (arr2 != null)
                {
                    result = ~result;
                }
                return (CompareStatus) result;
            }
            if (arr2 == null)
            {
                return CompareStatus.kBigger;
            }
            if (arr1.Count > arr2.Count)
            {
                return CompareStatus.kBigger;
            }
            if (arr2.Count > arr1.Count)
            {
                return CompareStatus.kSmaller;
            }
            int index = 0;
            int count = arr1.Count;
            while (index < count)
            {
                CompareStatus status = compare(arr1[index], arr2[index]);
                if (status != CompareStatus.kEquals)
                {
                    return status;
                }
                index++;
            }
            return CompareStatus.kEquals;
        }

        /// <summary>
        /// Parameter data is ordered only by the integer value of its ElementId.
        /// </summary>
        public static CompareStatus compare(BrxParametersData x, BrxParametersData y)
        {
            if (x != null)
            {
                return ((y != null) ? compare(x.ElementId.IntegerValue, y.ElementId.IntegerValue) : CompareStatus.kBigger);
            }
            int result = 0;
            if (y != null)
            {
                result = ~result;
            }
            return (CompareStatus) result;
        }

        /// <summary>
        /// Dispatches on y's runtime type: an int or an ElementId is compared against x's id value
        /// directly. Any other type becomes null through the "as Element" cast, so a non-null x
        /// then compares as kBigger.
        /// </summary>
        public static CompareStatus compare(Element x, object y)
        {
            if (y != null)
            {
                if (y.GetType() == typeof(int))
                {
                    return compare(x.Id.IntegerValue, (int) y);
                }
                if (y.GetType() == typeof(ElementId))
                {
                    return compare(x.Id.IntegerValue, (y as ElementId).IntegerValue);
                }
            }
            return compare(x, y as Element);
        }

        /// <summary>
        /// Delegates to BrxDocumentId.CompareTo and casts its integer result to CompareStatus. The
        /// id wrapper is disposed before returning.
        /// </summary>
        public static CompareStatus compare(Document x, Document y)
        {
            if (x != null)
            {
                CompareStatus status;
                if (y == null)
                {
                    return CompareStatus.kBigger;
                }
                using (BrxDocumentId id = new BrxDocumentId(x))
                {
                    status = (CompareStatus) id.CompareTo(y);
                }
                return status;
            }
            int result = 0;
            if (y != null)
            {
                result = ~result;
            }
            return (CompareStatus) result;
        }

        public static CompareStatus compare(Element x, Element y)
        {
            if (x != null)
            {
                return ((y != null) ? compare(x.Id.IntegerValue, y.Id.IntegerValue) : CompareStatus.kBigger);
            }
            int result = 0;
            if (y != null)
            {
                result = ~result;
            }
            return (CompareStatus) result;
        }

        /// <summary>
        /// Curves are ordered by length first, then by endpoints, then by runtime type GUID. After
        /// that, Lines are equal, Arcs go on to a geometric check, and any other curve type gives
        /// kInvalid.
        /// </summary>
        public static CompareStatus compare(Curve c1, Curve c2)
        {
            int guidResult;
            if (c1 == null)
            {
                int result = 0;
                if (c2 != null)
                {
                    result = ~result;
                }
                return (CompareStatus) result;
            }
            if (c2 == null)
            {
                return CompareStatus.kBigger;
            }
            CompareStatus status = compare(c1.Length, c2.Length);
            if (status != CompareStatus.kEquals)
            {
                return status;
            }
            int start1 = 0;
            int end1 = 1;
            int start2 = 0;
            int end2 = 1;
            // Each curve's endpoints are reordered so the smaller one by the XYZ ordering comes
            // first. A line from (1,0,0) to (0,0,0) and one from (0,0,0) to (1,0,0) therefore
            // compare equal, whatever their direction.
            if (compare(c1.GetEndPoint(0), c1.GetEndPoint(1)) == CompareStatus.kBigger)
            {
                start1 = 1;
                end1 = 0;
            }
            if (compare(c2.GetEndPoint(0), c2.GetEndPoint(1)) == CompareStatus.kBigger)
            {
                start2 = 1;
                end2 = 0;
            }
            if ((status = compare(c1.GetEndPoint(start1), c2.GetEndPoint(start2))) != CompareStatus.kEquals)
            {
                return status;
            }
            if ((status = compare(c1.GetEndPoint(end1), c2.GetEndPoint(end2))) != CompareStatus.kEquals)
            {
                return status;
            }
            // Guid.CompareTo returns -1, 0 or 1, and that value is cast directly to CompareStatus.
            Guid secondTypeGuid = c2.GetType().GUID;
            Guid firstTypeGuid = c1.GetType().GUID;
            if ((guidResult = firstTypeGuid.CompareTo(secondTypeGuid)) != 0)
            {
                return (CompareStatus) guidResult;
            }
            // At this point the lengths and endpoints already match, which is enough to make two
            // Lines the same.
            if (c1.GetType() == typeof(Line))
            {
                return CompareStatus.kEquals;
            }
            if (c1.GetType() != typeof(Arc))
            {
                return CompareStatus.kInvalid;
            }
            Arc arc = c1 as Arc;
            Arc arc2 = c2 as Arc;
            if (arc == null)
            {
                int arcResult = 0;
                if (arc2 != null)
                {
                    arcResult = ~arcResult;
                }
                return (CompareStatus) arcResult;
            }
            if (arc2 == null)
            {
                return CompareStatus.kBigger;
            }
            if ((status = compare(arc.Radius, arc2.Radius)) != CompareStatus.kEquals)
            {
                return status;
            }
            if ((status = compare(arc.Center, arc2.Center)) != CompareStatus.kEquals)
            {
                return status;
            }
            // Normals that are exact opposites count as a match. With (0,0,1) and (0,0,-1), the
            // first test fails but the negated test succeeds, so the comparison moves on.
            if (((status = compare(arc.Normal, arc2.Normal)) != CompareStatus.kEquals) && (compare(arc.Normal, arc2.Normal.Negate()) != CompareStatus.kEquals))
            {
                return status;
            }
            // The midpoint is taken at normalized parameter 0.5. Arcs with the same ends, radius,
            // center and plane can still differ in which side they sweep, and the midpoint
            // separates them.
            XYZ midPoint = arc.Evaluate(0.5, true);
            XYZ otherMidPoint = arc2.Evaluate(0.5, true);
            if (midPoint == null)
            {
                int pointResult = 0;
                if (otherMidPoint != null)
                {
                    pointResult = ~pointResult;
                }
                return (CompareStatus) pointResult;
            }
            if (otherMidPoint == null)
            {
                return CompareStatus.kBigger;
            }
            return compare(midPoint, otherMidPoint);
        }

        /// <summary>
        /// Lexicographic by coordinate: U decides first, then V. Each coordinate goes through the
        /// double overload.
        /// </summary>
        public static CompareStatus compare(UV p1, UV p2)
        {
            int index = 0;
            while (index < 2)
            {
                CompareStatus status = compare(p1[index], p2[index]);
                if (status != CompareStatus.kEquals)
                {
                    return status;
                }
                index++;
            }
            return CompareStatus.kEquals;
        }

        /// <summary>
        /// Lexicographic by X, then Y, then Z. For example, (1,5,0) vs (1,2,9) is decided by
        /// compare(5,2).
        /// </summary>
        public static CompareStatus compare(XYZ p1, XYZ p2)
        {
            int index = 0;
            while (index < 3)
            {
                CompareStatus status = compare(p1[index], p2[index]);
                if (status != CompareStatus.kEquals)
                {
                    return status;
                }
                index++;
            }
            return CompareStatus.kEquals;
        }

        /// <summary>
        /// Absolute tolerance of 1e-6: 5e-7 counts as zero, -2e-6 does not.
        /// </summary>
        public static bool isZero(double inputValue) => 
            (Math.Abs(inputValue) < 1E-06);

        /// <summary>
        /// Returns the entries of strsToCutFrom that do not occur in strs, keeping their order and
        /// any repeats. Example: strs {"b","a"} and strsToCutFrom {"a","c","c"} give {"c","c"}.
        /// Either argument being null gives null.
        /// </summary>
        public static BrxStringArray difference(string[] strs, string[] strsToCutFrom)
        {
            if (strs == null)
            {
                return null;
            }
            if (strsToCutFrom == null)
            {
                return null;
            }
            // Sorting is needed for BinarySearch and is done in place, so the caller's strs array
            // ends up reordered.
            Array.Sort<string>(strs);
            BrxStringArray result = new BrxStringArray();
            int index = 0;
            int length = strsToCutFrom.Length;
            while (index < length)
            {
                string str = strsToCutFrom[index];
                // Null entries in strsToCutFrom are skipped rather than searched for.
                if ((str != null) && (Array.BinarySearch<string>(strs, str) < 0))
                {
                    result.Add(str);
                }
                index++;
            }
            return result;
        }

        /// <summary>
        /// Forwards to the overload that takes one more flag, passing false.
        /// </summary>
        public static ResultStatus addLineToProject(XYZ point1, XYZ point2, Colors color, View planView, bool detail, ref Element curve) => 
            addLineToProject(point1, point2, color, planView, detail, false, ref curve);

        /// <summary>
        /// Draws a marker as an X of two model lines plus a full circle of radius 1 in the XY
        /// plane, then groups the created curves. For point (5,5,0), the lines run (4,4,0)-(6,6,0)
        /// and (4,6,0)-(6,4,0). Returns kOk whatever the individual draws produced.
        /// </summary>
        public static ResultStatus addPointToProject(XYZ point, Colors color)
        {
            Element element = null;
            List<ElementId> elementIds = new List<ElementId>();
            if (point == null)
            {
                return ResultStatus.kNullReference;
            }
            addLineToProject(((point - XYZ.BasisX) - XYZ.BasisY), ((point + XYZ.BasisX) + XYZ.BasisY), color, BrxContext.currentContext().view(), false, ref element);
            if (element != null)
            {
                elementIds.Add(element.Id);
            }
            addLineToProject(((point - XYZ.BasisX) + XYZ.BasisY), ((point + XYZ.BasisX) - XYZ.BasisY), color, BrxContext.currentContext().view(), false, ref element);
            if (element != null)
            {
                elementIds.Add(element.Id);
            }
            // The sweep runs from 0 to 2π radians, which makes the arc a closed circle.
            Arc arc = Arc.Create(point, 1.0, 0.0, 6.2831853071795862, XYZ.BasisX, XYZ.BasisY);
            if (arc != null)
            {
                addArcToProject(arc, color, ref element);
                if (element != null)
                {
                    elementIds.Add(element.Id);
                }
            }
            if (elementIds.Count > 0)
            {
                BrxContext.currentContext().document().Create.NewGroup(elementIds);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Creates either a detail curve in the current view or a model curve on a new sketch plane
        /// through the arc's center with the arc's normal. It then colors the curve in the current
        /// view. A missing current view gives kNullReference even for a model curve.
        /// </summary>
        public static ResultStatus addArcToProject(Arc arc, Colors color, bool bDetailCurve, ref Element curve)
        {
            if (arc == null)
            {
                return ResultStatus.kNullReference;
            }
            Plane geomPlane = Plane.CreateByNormalAndOrigin(arc.Normal, arc.Center);
            SketchPlane plane2 = SketchPlane.Create(BrxContext.currentContext().document(), geomPlane);
            View view = BrxContext.currentContext().view();
            List<ElementId> elementIds = new List<ElementId>();
            if (view == null)
            {
                return ResultStatus.kNullReference;
            }
            curve = !bDetailCurve ? BrxContext.currentContext().document().Create.NewModelCurve(arc, plane2) : BrxContext.currentContext().document().Create.NewDetailCurve(view, arc);
            Element element = curve;
            if (element == null)
            {
                return ResultStatus.kNullReference;
            }
            elementIds.Add(element.Id);
            setElementsColor(elementIds, color, BrxContext.currentContext().view());
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Defaults to a model curve. The ellipse overload below defaults to a detail curve
        /// instead.
        /// </summary>
        public static ResultStatus addArcToProject(Arc arc, Colors color, ref Element curve) => 
            addArcToProject(arc, color, false, ref curve);

        /// <summary>
        /// Revit's three-point Arc.Create treats the third point as a point the arc passes through.
        /// addFaceToProject passes an edge midpoint in that position. The sketch-plane normal is
        /// the cross product of the two chords from that point, so the three points must not be
        /// collinear.
        /// </summary>
        public static ResultStatus addArcToProject(XYZ start, XYZ end, XYZ center, Colors color, View planView, bool detail, ref Element curve)
        {
            if (start == null)
            {
                return ResultStatus.kNullReference;
            }
            if (end == null)
            {
                return ResultStatus.kNullReference;
            }
            if (center == null)
            {
                return ResultStatus.kNullReference;
            }
            XYZ xdir = (end - center).Normalize();
            XYZ v = (start - center).Normalize();
            Plane geomPlane = Plane.CreateByNormalAndOrigin(xdir.CrossProduct(v), center);
            SketchPlane plane2 = SketchPlane.Create(BrxContext.currentContext().document(), geomPlane);
            Arc geomCurve = Arc.Create(start, end, center);
            if (detail)
            {
                curve = BrxContext.currentContext().document().Create.NewDetailCurve(planView, geomCurve);
            }
            else
            {
                curve = BrxContext.currentContext().document().Create.NewModelCurve(geomCurve, plane2);
            }
            // The curve is colored in planView only when drawing a detail curve with a planView
            // supplied; in every other case the context's current view is used.
            View view = (detail && planView != null) ? planView : BrxContext.currentContext().view();
            setElementColor(curve, color, view);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Same flow as the Arc overload: a sketch plane from the ellipse's normal and center, then
        /// a detail or model curve, then coloring in the current view.
        /// </summary>
        public static ResultStatus addEllipseToProject(Ellipse ellipse, Colors color, bool bDetailCurve, ref Element curve)
        {
            if (ellipse == null)
            {
                return ResultStatus.kNullReference;
            }
            Plane geomPlane = Plane.CreateByNormalAndOrigin(ellipse.Normal, ellipse.Center);
            SketchPlane plane2 = SketchPlane.Create(BrxContext.currentContext().document(), geomPlane);
            View view = BrxContext.currentContext().view();
            List<ElementId> elementIds = new List<ElementId>();
            if (view == null)
            {
                return ResultStatus.kNullReference;
            }
            if (bDetailCurve)
            {
                curve = BrxContext.currentContext().document().Create.NewDetailCurve(view, ellipse);
            }
            else
            {
                curve = BrxContext.currentContext().document().Create.NewModelCurve(ellipse, plane2);
            }
            Element element = curve;
            if (element == null)
            {
                return ResultStatus.kNullReference;
            }
            elementIds.Add(element.Id);
            setElementsColor(elementIds, color, BrxContext.currentContext().view());
            return ResultStatus.kOk;
        }

        public static ResultStatus addEllipseToProject(Ellipse ellipse, Colors color, ref Element curve) => 
            addEllipseToProject(ellipse, color, true, ref curve);

        /// <summary>
        /// Redraws every edge of every loop as a model curve in the current view, but does not
        /// group them. Curved edges become an arc through their start, end and midpoint, so other
        /// curve kinds are approximated by an arc.
        /// </summary>
        public static ResultStatus addFaceToProject(Face face, Colors color)
        {
            Element element = null;
            if (face == null)
            {
                return ResultStatus.kNullReference;
            }
            if (face.EdgeLoops == null)
            {
                return ResultStatus.kNullReference;
            }
            foreach (EdgeArray loop in face.EdgeLoops)
            {
                if (loop != null)
                {
                    foreach (Edge edge in loop)
                    {
                        // Evaluate takes a normalized parameter here, so 0, 1 and 0.5 are the
                        // start, end and middle of the edge.
                        XYZ a = edge.Evaluate(0.0);
                        XYZ end = edge.Evaluate(1.0);
                        XYZ p = edge.Evaluate(0.5);
                        if (edge == null)
                        {
                            continue;
                        }
                        // If the edge is straight, the chord and the start-to-mid vector are
                        // parallel and the angle is 0. For a unit quarter circle from (1,0,0) to
                        // (0,1,0), the two vectors point at -45° and about -67.5°. That is roughly
                        // 0.39 rad, above the 0.01 threshold, so an arc is drawn.
                        if ((a - end).AngleTo(a - p) > 0.01)
                        {
                            addArcToProject(a, end, p, color, BrxContext.currentContext().view(), false, ref element);
                        }
                        else
                        {
                            addLineToProject(a, end, color, BrxContext.currentContext().view(), false, ref element);
                            continue;
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Draws each boundary segment as a straight model line between its endpoints, so curved
        /// segments appear as chords. Null lists, segments and curves are skipped.
        /// </summary>
        public static ResultStatus addBoundaryToProject(IList<IList<BoundarySegment>> boundary, Colors color)
        {
            if (boundary == null)
            {
                return ResultStatus.kNullReference;
            }
            Element curve = null;
            foreach (IList<BoundarySegment> list in boundary)
            {
                if (list != null)
                {
                    foreach (BoundarySegment segment in list)
                    {
                        if (segment != null)
                        {
                            Curve geomCurve = segment.GetCurve();
                            if (geomCurve == null)
                            {
                                continue;
                            }
                            addLineToProject(geomCurve.GetEndPoint(0), geomCurve.GetEndPoint(1), color, BrxContext.currentContext().view(), false, ref curve);
                            continue;
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Creates model curves for all the curves on a sketch plane built from the plane, colors
        /// them and groups them. Every created id is also appended to the caller's ids list.
        /// Returns kOk only if the group was created.
        /// </summary>
        public static ResultStatus addPlanarFaceToProject(CurveArray curves, Plane plane, Colors color, List<ElementId> ids)
        {
            if (curves == null)
            {
                return ResultStatus.kNullReference;
            }
            if (plane == null)
            {
                return ResultStatus.kNullReference;
            }
            SketchPlane plane2 = SketchPlane.Create(BrxContext.currentContext().document(), plane);
            List<ElementId> elementIds = new List<ElementId>();
            if (ids == null)
            {
                return ResultStatus.kNullReference;
            }
            ModelCurveArray array = BrxContext.currentContext().document().Create.NewModelCurveArray(curves, plane2);
            if (array != null)
            {
                foreach (ModelCurve curve in array)
                {
                    if (curve == null)
                    {
                        continue;
                    }
                    ids.Add(curve.Id);
                    elementIds.Add(curve.Id);
                    continue;
                }
            }
            setElementsColor(elementIds, color, BrxContext.currentContext().view());
            return (BrxContext.currentContext().document().Create.NewGroup(elementIds) != null) ? ResultStatus.kOk : ResultStatus.kNullReference;
        }

        /// <summary>
        /// The face's boundary curves are collected by getCurvesFromPlanarFace and drawn on the
        /// face's own plane, built from its normal and origin. Any failure status from either step
        /// is returned as is, and the collected ids are discarded.
        /// </summary>
        public static ResultStatus addPlanarFaceToProject(PlanarFace face, Colors color)
        {
            if (face == null)
            {
                return ResultStatus.kNullReference;
            }
            using (CurveArray geomCurves = new CurveArray())
            {
                List<ElementId> ids = new List<ElementId>();
                ResultStatus status;
                if ((status = getCurvesFromPlanarFace(face, geomCurves)) != ResultStatus.kOk)
                {
                    return status;
                }
                Plane plane = Plane.CreateByNormalAndOrigin(face.FaceNormal, face.Origin);
                if ((status = addPlanarFaceToProject(geomCurves, plane, color, ids)) != ResultStatus.kOk)
                {
                    return status;
                }
            }
            return ResultStatus.kOk;
        }
    }
}
