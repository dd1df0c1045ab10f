/*
 * Wraps one Revit Solid and builds, combines and queries it. The extrude overloads reduce rings,
 * profiles and boundary-segment loops to curve arrays, tessellate those into a point list shifted
 * by a Z offset, and pass the list to the point-list overload; several loops are extruded one at a
 * time and united into this solid. Apart from op_Assign clearing the field first, each replacement
 * of the solid goes through setSolid, which drops the cached face array and resets the cached
 * bounding box so both are rebuilt lazily. A solid counts as valid when it is non-null with volume
 * above 1E-06.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;
using Jalranix.DrxUtils;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Jalranix.PrilavelGeometry
{
    /// <summary>
    /// Вспомогательный класс для работы с солидом
    /// </summary>
    public partial class PrilavelSolid : IDisposable
    {
        /// <summary>
        /// May be null; then Volume is 0, getSolidFaces returns null and most operations return
        /// kInvalidInput.
        /// </summary>
        private Autodesk.Revit.DB.Solid mSolid;

        /// <summary>
        /// Cache for getSolidFaces; setSolid clears it whenever the solid changes.
        /// </summary>
        private FaceArray mFaceArray;

        /// <summary>
        /// Filled lazily by BoundingBox and reset by setSolid; the same instance is kept for the
        /// object's lifetime and disposed with it.
        /// </summary>
        private readonly DrxBoundingBoxXYZ mBoundingBox = new DrxBoundingBoxXYZ();
        public DrxBoundingBoxXYZ BoundingBox
        {
            get
            {
                // RangeX.Init is the filled flag for the whole box. A null solid or one without
                // edges leaves it unset, so the scan is retried on every read and an unfilled box
                // is returned.
                if (!mBoundingBox.RangeX.Init)
                {
                    mBoundingBox.reset();
                    Autodesk.Revit.DB.Solid solid = mSolid;
                    if (solid != null)
                    {
                        EdgeArray edges = solid.Edges;
                        if (edges != null)
                        {
                            foreach (Autodesk.Revit.DB.Edge edge in edges)
                            {
                                if (edge == null)
                                {
                                    continue;
                                }
                                // Every point of the edge's tessellation is added, so a curved
                                // edge's bulge between its ends lies in the box too.
                                foreach (XYZ point in edge.Tessellate())
                                {
                                    mBoundingBox.add(point);
                                }
                            }
                        }
                    }
                }
                return mBoundingBox;
            }
        }
        /// <summary>
        /// Вычисляет и возвращает объем
        /// </summary>
        public double Volume
        {
            get
            {
                Autodesk.Revit.DB.Solid solid = mSolid;
                if (solid != null)
                {
                    return solid.Volume;
                }
                return 0.0;
            }
        }
        /// <summary>
        /// Уничтожить объект
        /// Если true - объект только что создан и его можно уничтожить локально
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only the bounding box is released, in finally so it happens even if cleanup throws;
            // the wrapped solid is not disposed here, and with disposing false nothing is done.
            if (disposing)
            {
                try
                {
                    cleanup();
                    return;
                }
                finally
                {
                    mBoundingBox.Dispose();
                }
            }
        }

        private void cleanup()
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Присвоение
        /// </summary>
        public ResultStatus op_Assign(PrilavelSolid solid)
        {
            // On either rejection this solid is left as it was.
            if (solid == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (solid.mSolid == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The current solid is disposed before copySolid runs, so a null copy leaves this
            // object with no solid and a kInvalidInput result.
            if (mSolid != null)
            {
                mSolid?.Dispose();
                mSolid = null;
            }
            setSolid(copySolid(solid.mSolid));
            ResultStatus resultStatus;
            if (!(mSolid == null))
            {
                resultStatus = ResultStatus.kOk;
            }
            else
            {
                resultStatus = ResultStatus.kInvalidInput;
            }
            return resultStatus;
        }
        /// <summary>
        /// Возвращает солид
        /// </summary>
        public Autodesk.Revit.DB.Solid getSolid()
        {
            return mSolid;
        }
        /// <summary>
        /// Логические операции между солидами
        /// </summary>
        public ResultStatus boolOper(PrilavelSolid solid, DrxBoolOperType boolOper)
        {
            Autodesk.Revit.DB.Solid result;
            ResultStatus resultStatus = ResultStatus.kOk;
            result = null;
            // All three checks run before anything changes, so rejected input leaves this solid
            // intact.
            if (solid == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (solid.mSolid == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (mSolid == null)
            {
                return ResultStatus.kInvalidInput;
            }
            try
            {
                // The enum value is cast directly, so DrxBoolOperType must keep the same
                // numbering as BooleanOperationsType.
                result = BooleanOperationsUtils.ExecuteBooleanOperation(mSolid, solid.mSolid, (BooleanOperationsType)boolOper);
            }
            catch (Exception)
            {
                // A thrown exception is reported as kFail; result stays null, so this solid is
                // kept.
                resultStatus = ResultStatus.kFail;
            }
            // The previous solid is replaced without being disposed. A null result without an
            // exception leaves the solid as it was and still returns kOk.
            if (result != null)
            {
                setSolid(result);
            }
            return resultStatus;
        }
        /// <summary>
        /// Объединяет два солида
        /// </summary>
        public static ResultStatus boolOperUnite(ref PrilavelSolid solidToModify, PrilavelSolid solidToUnite)
        {
            Autodesk.Revit.DB.Solid solid;
            ResultStatus resultStatus = ResultStatus.kOk;
            // With nothing to modify, the reference itself is taken over, so both variables then
            // point to one PrilavelSolid (or to null if solidToUnite is null).
            if (solidToModify == null)
            {
                solidToModify = solidToUnite;
                return ResultStatus.kOk;
            }
            // A solid to unite that is null or has volume of at most 1E-06 is refused before
            // solidToModify is touched.
            if (!isValid(solidToUnite))
            {
                return ResultStatus.kInvalidData;
            }
            // An empty or degenerate target takes the result of copySolid on the other solid
            // instead of a union.
            if (!isValid(solidToModify))
            {
                solidToModify.setSolid(copySolid(solidToUnite.mSolid));
                return resultStatus;
            }
            solid = null;
            try
            {
                solid = BooleanOperationsUtils.ExecuteBooleanOperation(solidToModify.mSolid, solidToUnite.mSolid, BooleanOperationsType.Union);
            }
            catch (Exception)
            {
                resultStatus = ResultStatus.kFail;
            }
            // A union whose volume is at most 1E-06 is discarded and the target kept; the status
            // is still kOk unless the operation threw.
            if (solid != null && DrxUtilDb.isBigger(solid.Volume, 1E-06))
            {
                solidToModify.setSolid(solid);
            }
            return resultStatus;
        }
        /// <summary>
        /// Заменяет солид
        /// </summary>
        public void setSolid(Autodesk.Revit.DB.Solid solid)
        {
            // Both caches are dropped, to be rebuilt by getSolidFaces and BoundingBox on next use;
            // the old solid is not disposed here.
            mSolid = solid;
            mFaceArray = null;
            mBoundingBox.reset();
        }
        /// <summary>
        /// Пересечение солида с линией (ломаной линией)
        /// </summary>
        public ResultStatus intersectWithCurve(Autodesk.Revit.DB.Curve curve, ref XYZ point1, ref XYZ point2)
        {
            // Holds the separation of point1 and point2 once both are set; it grows as the pair is
            // widened.
            double distance = 0.0;
            FaceArray faceArray = getSolidFaces();
            // Faces are null whenever mSolid is null. On any kInvalidInput return, point1 and
            // point2 keep their incoming values.
            if (faceArray == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (curve == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (mSolid == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // With no hit both outputs stay null and with one hit only point1 is set; either way
            // the method returns kOk.
            point1 = null;
            point2 = null;
            foreach (Autodesk.Revit.DB.Face face in faceArray)
            {
                if (face == null)
                {
                    continue;
                }
                IntersectionResultArray intersectionResultArray = null;
                face.Intersect(curve, out intersectionResultArray);
                if (intersectionResultArray == null)
                {
                    continue;
                }
                foreach (IntersectionResult intersectionResult in intersectionResultArray)
                {
                    if (intersectionResult == null || intersectionResult.XYZPoint == null)
                    {
                        continue;
                    }
                    XYZ intersection = intersectionResult.XYZPoint;
                    if (point1 == null)
                    {
                        point1 = intersection;
                    }
                    else if (point2 == null)
                    {
                        point2 = intersection;
                        distance = point1.DistanceTo(intersection);
                    }
                    else
                    {
                        // A third or later hit replaces one end when its distances to the ends sum
                        // to more than their separation, keeping the end it is farther from.
                        // Example along a line: ends at 0 and 10; a hit at 15 gives 15 + 5 > 10
                        // and 15 > 5, so point2 becomes 15 and distance 15; a hit at 5 gives 5 +
                        // 5, not bigger, and is ignored.
                        double distance1 = point1.DistanceTo(intersection);
                        double distance2 = point2.DistanceTo(intersection);
                        if (DrxUtilDb.isBigger(distance1 + distance2, distance))
                        {
                            if (DrxUtilDb.isBigger(distance1, distance2))
                            {
                                distance = distance1;
                                point2 = intersection;
                            }
                            else
                            {
                                distance = distance2;
                                point1 = intersection;
                            }
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Строит солид путем выдавливания кольца на бесконечную высоту по указанному направлению
        /// </summary>
        public ResultStatus extrude(DrxGeRing ring, Autodesk.Revit.DB.XYZ extrusionVector, double elevation)
        {
            CurveArray curveArray = new CurveArray();
            if (ring == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (curveArray == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The ring fills the array; a status other than kOk is passed straight back and
            // nothing is built.
            ResultStatus resultStatus = ring.getCurves(curveArray);
            if (resultStatus != ResultStatus.kOk)
            {
                return resultStatus;
            }
            return extrude(curveArray, extrusionVector, elevation, true, false);
        }
        /// <summary>
        /// Строит солид путем выдавливания профиля (ломаного) кольца на бесконечную высоту по указанному направлению
        /// </summary>
        public ResultStatus extrude(DrxGeProfile profile, Autodesk.Revit.DB.XYZ extrusionVector, double elevation)
        {
            CurveArrArray curveArrArray = new CurveArrArray();
            if (profile == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (curveArrArray == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ResultStatus resultStatus = profile.getCurves(curveArrArray);
            if (resultStatus != ResultStatus.kOk)
            {
                return resultStatus;
            }
            return extrude(curveArrArray, extrusionVector, elevation, true, false);
        }
        /// <summary>
        /// Строит солид путем выдавливания профиля (ломаного) кольца на бесконечную высоту по указанному направлению
        /// </summary>
        public ResultStatus extrude(CurveArrArray arr, Autodesk.Revit.DB.XYZ extrusionVector, double zOffset)
        {
            return extrude(arr, extrusionVector, zOffset, true, false);
        }
        /// <summary>
        /// Строит солид путем выдавливания граней
        /// </summary>
        public ResultStatus extrude(List<XYZ> xyzArray, XYZ extrusionVector)
        {
            return extrude(xyzArray, extrusionVector, true);
        }
        /// <summary>
        /// Строит солид путем выдавливания граней
        /// </summary>
        public ResultStatus extrude(CurveArray arr, Autodesk.Revit.DB.XYZ extrusionVector, double zOffset, [MarshalAs(UnmanagedType.U1)] bool bTransformVerticalGeometry, [MarshalAs(UnmanagedType.U1)] bool bDoNotTesselate)
        {
            List<XYZ> xyzArray = new List<XYZ>();
            bool bReversed = false;
            if (arr == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Direction is judged from the first two curves only: when the first starts where the
            // second ends, every curve's tessellation is reversed below.
            if (arr.Size > 1)
            {
                Autodesk.Revit.DB.Curve first = arr[0];
                Autodesk.Revit.DB.Curve second = arr[1];
                bReversed = (DrxUtil.compare(first.GetEndPoint(0), second.GetEndPoint(1)) == CompareStatus.kEquals);
            }
            foreach (Autodesk.Revit.DB.Curve curve in arr)
            {
                if (curve == null)
                {
                    continue;
                }
                IList<XYZ> list = curve.Tessellate();
                if (list == null || list.Count == 0)
                {
                    continue;
                }
                if (bReversed)
                {
                    // Reverses in place by moving the current last item to index last - num.
                    // Example [a, b, c]: num 2 moves c to 0 giving [c, a, b]; num 1 moves b to 1
                    // giving [c, b, a]; num 0 puts a back at 2.
                    int last = list.Count - 1;
                    for (int num = last; num >= 0; num--)
                    {
                        XYZ item = list[last];
                        if (item != null)
                        {
                            list.RemoveAt(last);
                            list.Insert(last - num, item);
                        }
                    }
                }
                foreach (XYZ point in list)
                {
                    if (point == null)
                    {
                        continue;
                    }
                    // Only Z is shifted; each point then goes through appendUnique with a 1E-06
                    // tolerance into the list the point-list extrude receives.
                    XYZ shiftedPoint = new XYZ(point.X, point.Y, point.Z + zOffset);
                    DrxUtil.appendUnique(shiftedPoint, xyzArray, 1E-06);
                }
                object oTo = list;
                DrxUtil.clearObject(ref oTo);
                if (list is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }
            ResultStatus resultStatus = extrude(xyzArray, extrusionVector, bTransformVerticalGeometry);
            object oTo2 = xyzArray;
            DrxUtil.clearObject(ref oTo2);
            return resultStatus;
        }
        /// <summary>
        /// Строит солид путем выдавливания кольца на бесконечную высоту по указанному направлению
        /// </summary>
        public ResultStatus extrude(CurveArray arr, Autodesk.Revit.DB.XYZ extrusionVector, double zOffset)
        {
            return extrude(arr, extrusionVector, zOffset, true, false);
        }
        /// <summary>
        /// Строит солид путем выдавливания граней
        /// </summary>
        public ResultStatus extrude(IList<IList<BoundarySegment>> bsaa, XYZ extrusionVector, double zOffset)
        {
            ResultStatus resultStatus = ResultStatus.kOk;
            // Each loop is extruded into its own temporary solid and merged into this one. The
            // status returned is that of the last non-null loop, so an empty list returns kOk with
            // the solid unchanged.
            foreach (IList<BoundarySegment> current in bsaa)
            {
                if (current == null)
                {
                    continue;
                }
                // The union fails on an empty solid, so while this solid is empty the loop's
                // extrusion is taken over as a copy instead.
                using (PrilavelSolid prilavelSolid = new PrilavelSolid())
                {
                    resultStatus = prilavelSolid.extrude(current, extrusionVector, zOffset);
                    if (resultStatus == ResultStatus.kOk)
                    {
                        resultStatus = (mSolid == null) ? op_Assign(prilavelSolid) : boolOper(prilavelSolid, DrxBoolOperType.kBoolOperUnite);
                    }
                }
            }
            return resultStatus;
        }
        /// <summary>
        /// Строит солид путем выдавливания граней
        /// </summary>
        public ResultStatus extrude(IList<BoundarySegment> bsa, XYZ extrusionVector, double zOffset)
        {
            using (CurveArray curveArray = new CurveArray())
            {
                // Null segments and segments without a curve are skipped; the rest keep their
                // order, which the direction check of the CurveArray overload depends on.
                foreach (BoundarySegment current in bsa)
                {
                    if (current != null)
                    {
                        Autodesk.Revit.DB.Curve curve = current.GetCurve();
                        if (curve != null)
                        {
                            curveArray.Append(curve);
                        }
                    }
                }
                return extrude(curveArray, extrusionVector, zOffset, true, false);
            }
        }
        public FaceArray getSolidFaces()
        {
            Autodesk.Revit.DB.Solid solid = mSolid;
            if (solid == null)
            {
                return null;
            }
            // Faces are read from the solid once and reused until setSolid clears the cache.
            if (mFaceArray == null)
            {
                mFaceArray = solid.Faces;
            }
            return mFaceArray;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        /// <summary>
        /// Проверка солида
        /// </summary>
        public static bool isValid(Autodesk.Revit.DB.Solid solid)
        {
            if (solid == null)
            {
                return false;
            }
            // The volume must be strictly above 1E-06 as judged by DrxUtilDb.isBigger, so a
            // zero-volume solid is invalid.
            return DrxUtilDb.isBigger(solid.Volume, 1E-06);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        /// <summary>
        /// Проверка солида
        /// </summary>
        public static bool isValid(PrilavelSolid solid)
        {
            if (solid == null)
            {
                return false;
            }
            double volume;
            // A wrapper without a solid counts as volume 0 and so is invalid.
            Autodesk.Revit.DB.Solid revitSolid = solid.mSolid;
            if (revitSolid != null)
            {
                volume = revitSolid.Volume;
            }
            else
            {
                volume = 0.0;
            }
            return DrxUtilDb.isBigger(volume, 1E-06);
        }
    }
}
