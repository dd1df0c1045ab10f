/*
 * Geometry helpers for Revit curves and solids, plus a point-keyed cache. getCurveLoops indexes
 * each curve by its two end points in a DrxMap, rebuilds loops through getLoop and sortCurves, and
 * appends them to the CurveArrArray it was given. joinCollinearLines makes its merged line through
 * createNewLine, so both leave the ref line null on failure.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.DrxData;
using DrxEnums = Jalranix.DrxEnums;
using DrxGeometry = Jalranix.DrxGeometry;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// The helpers DrxGeometryUtils calls.
    /// </summary>
    public partial class DrxGeometryUtils
    {
        /// <summary>The first solid of a geometry object (itself, or inside an element or instance).</summary>
        static Solid geometrySolid(GeometryObject pGeoObj)
        {
            // Depth first: a solid is returned as is, element and instance geometry is searched
            // recursively, and the first solid found wins; any other object, or null, gives null.
            if (pGeoObj is Solid solid)
                return solid;
            IEnumerable<GeometryObject> objects = null;
            if (pGeoObj is GeometryElement element)
                objects = element;
            else if (pGeoObj is GeometryInstance instance)
                objects = instance.GetInstanceGeometry();
            if (objects == null)
                return null;
            foreach (GeometryObject obj in objects)
            {
                Solid found = geometrySolid(obj);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>A bound line between the points; none (kInvalidData) when they coincide.</summary>
        public static DrxEnums.ResultStatus createNewLine(XYZ start, XYZ end, ref Line line)
        {
            // Cleared first so that every failure leaves the caller with null.
            line = null;
            if (start == null || end == null)
                return DrxEnums.ResultStatus.kInvalidInput;
            // Coinciding points, judged with DrxUtilDb.isEqual's tolerance, give kInvalidData
            // before CreateBound is reached.
            if (DrxUtilDb.isEqual(start.DistanceTo(end), 0.0))
                return DrxEnums.ResultStatus.kInvalidData;
            line = Line.CreateBound(start, end);
            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Two collinear lines that share an end point become one line between their other ends;
        /// otherwise newLine is null.
        /// </summary>
        static DrxEnums.ResultStatus joinCollinearLines(Line line1, Line line2, ref Line newLine)
        {
            newLine = null;
            if (line1 == null || line2 == null)
                return DrxEnums.ResultStatus.kInvalidInput;
            bool bCollinear = false;
            // The status of this call is ignored; only the flag it sets decides.
            isCurvesCollinear(line1, line2, ref bCollinear);
            if (!bCollinear)
                return DrxEnums.ResultStatus.kNotImplementable;
            // The first pair of equal ends decides: line1 (0,0,0)-(1,0,0) and line2
            // (1,0,0)-(3,0,0) match at i=1, j=0, giving (0,0,0)-(3,0,0). If one line is the other
            // reversed, the remaining ends coincide and createNewLine returns kInvalidData.
            for (int i = 0; i < 2; i++)
                for (int j = 0; j < 2; j++)
                    if (equalPoints(line1.GetEndPoint(i), line2.GetEndPoint(j)))
                        return createNewLine(line1.GetEndPoint(1 - i), line2.GetEndPoint(1 - j), ref newLine);
            return DrxEnums.ResultStatus.kNotFound;
        }

        /// <summary>
        /// Joins the curves of all arrays into closed loops by their shared end points (through
        /// getLoop's curve map) and puts the loops in place of the arrays. Curves whose info (in
        /// infoArray, in the order of the curves) is 2 or -2 are bridges. With bKeepOpenLoops false
        /// only closed loops are kept.
        /// </summary>
        public static DrxEnums.ResultStatus getCurveLoops(CurveArrArray curves, bool bConsiderBridges, bool bKeepOpenLoops, List<int> infoArray)
        {
            if (curves == null)
                return DrxEnums.ResultStatus.kInvalidInput;
            // Each distinct end point is a key whose value is a DrxArray of the curves ending
            // there, which getLoop walks.
            DrxMap curveMap = new DrxMap();
            List<DrxGeometry.DrxCurve> all = new List<DrxGeometry.DrxCurve>();
            foreach (CurveArray arr in curves)
                foreach (Curve curve in arr)
                {
                    if (curve == null)
                        continue;
                    DrxGeometry.DrxCurve dc = new DrxGeometry.DrxCurve(curve);
                    // The index counts only non-null curves, so nulls use no infoArray slot;
                    // without a matching entry the info is 1.
                    dc.Info = infoArray != null && all.Count < infoArray.Count ? infoArray[all.Count] : 1;
                    all.Add(dc);
                    for (int e = 0; e < 2; e++)
                    {
                        DrxGeometry.DrxPoint p = new DrxGeometry.DrxPoint(curve.GetEndPoint(e));
                        int index = 0;
                        // For a known point the curve joins that key's list and the duplicate
                        // point object is disposed.
                        if (curveMap.find(p, ref index))
                        {
                            (curveMap.Values[index] as DrxArray).add(dc);
                            p.Dispose();
                        }
                        else
                        {
                            DrxArray list = new DrxArray();
                            list.add(dc);
                            curveMap.add(p, list);
                        }
                    }
                }
            // The input arrays go to DrxUtil.clearObject before the loops are appended to this
            // same object.
            object cleared = curves;
            DrxUtil.clearObject(ref cleared);
            foreach (DrxGeometry.DrxCurve dc in all)
            {
                // Info zero or below never starts a loop; with bConsiderBridges, neither does info
                // 2.
                if (dc.Info <= 0 || (bConsiderBridges && Math.Abs(dc.Info) == 2))
                    continue;
                DrxGeometry.DrxPoint start = curveMap.get(new DrxGeometry.DrxPoint(dc.Curve.GetEndPoint(0))) as DrxGeometry.DrxPoint;
                if (start == null)
                    continue;
                CurveArray loop = new CurveArray();
                getLoop(start, curveMap, loop, bConsiderBridges);
                if (loop.Size == 0)
                    continue;
                CurveArray sorted = loop;
                double tol = 0.0;
                // Closed means one curve, sortCurves returning kOk (only tried for two or more
                // curves), or the unsorted loop's first start equal to its last end; the sorted
                // array is what is appended.
                bool closed = loop.Size < 2 || sortCurves(ref sorted, ref tol) == DrxEnums.ResultStatus.kOk ||
                              equalPoints(loop.get_Item(0).GetEndPoint(0), loop.get_Item(loop.Size - 1).GetEndPoint(1));
                if (closed || bKeepOpenLoops)
                    curves.Append(sorted);
            }
            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>Replaces every curve of the arrays by its transformed copy.</summary>
        public static DrxEnums.ResultStatus transformCurves(CurveArrArray curves, Transform transform)
        {
            if (curves == null || transform == null)
                return DrxEnums.ResultStatus.kInvalidInput;
            foreach (CurveArray arr in curves)
                transformCurves(arr, transform);
            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Null entries stay; each other curve is replaced by its CreateTransformed copy at the
        /// same index.
        /// </summary>
        public static DrxEnums.ResultStatus transformCurves(CurveArray curves, Transform transform)
        {
            if (curves == null || transform == null)
                return DrxEnums.ResultStatus.kInvalidInput;
            for (int i = 0; i < curves.Size; i++)
                if (curves.get_Item(i) != null)
                    curves.set_Item(i, curves.get_Item(i).CreateTransformed(transform));
            return DrxEnums.ResultStatus.kOk;
        }
    }

    /// <summary>
    /// The point cache joinCollinearCurves keeps: points (equal within the length tolerance)
    /// sorted by X, Y, Z, each with a value.
    /// </summary>
    class DrxSortedPointMap : IDisposable
    {
        /// <summary>
        /// Parallel lists: the value at index i belongs to the point at index i.
        /// </summary>
        readonly List<XYZ> mPoints = new List<XYZ>();
        readonly List<object> mValues = new List<object>();

        public int size() { return mPoints.Count; }

        public DrxEnums.ResultStatus getAt(int index, ref XYZ point, ref object value)
        {
            // Out of range, both refs keep their previous values.
            if (index < 0 || index >= mPoints.Count)
                return DrxEnums.ResultStatus.kInvalidInput;
            point = mPoints[index];
            value = mValues[index];
            return DrxEnums.ResultStatus.kOk;
        }

        public object getAt(XYZ point)
        {
            // Returns the first value whose point compares equal; null means no match or a stored
            // null.
            for (int i = 0; i < mPoints.Count; i++)
                if (DrxUtil.compare(mPoints[i], point) == DrxEnums.CompareStatus.kEquals)
                    return mValues[i];
            return null;
        }

        public void insertSorted(XYZ point, object value)
        {
            int i = 0;
            // Inserts before the first point not comparing smaller, so an equal point goes ahead
            // of existing equal ones and duplicates are kept.
            while (i < mPoints.Count && DrxUtil.compare(mPoints[i], point) == DrxEnums.CompareStatus.kSmaller)
                i++;
            mPoints.Insert(i, point);
            mValues.Insert(i, value);
        }

        public void Dispose()
        {
            mPoints.Clear();
            mValues.Clear();
        }
    }
}
