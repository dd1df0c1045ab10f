/*
 * Wraps a Revit XYZ as an RrxIData item, with an integer info value and a cached length from
 * (0,0,0) that the Point setter keeps matched to the point. Points compare by coordinates through
 * RrxUtil.compare. Under context 3 they compare by cached length first and then by coordinates,
 * inside an RrxTolerance scope. The static helpers copy line endpoints from a CurveArray into an
 * RrxArray and compare two such arrays point by point.
 */
using Autodesk.Revit.DB;

using System;
using System.Windows;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxGeometry
{
    /// <summary>
    /// A geometry point class.
    /// </summary>
    public class RrxPoint : RrxIData, IDisposable
    {
        private XYZ mPoint;
        private int mInfo;
        private double mdDistance;             // Distance from (0,0,0)

        /// <summary>
        /// this() first sets the point to (0,0,0) and info to 0; the assignment here then replaces
        /// the point and recomputes its distance.
        /// </summary>
        public RrxPoint(XYZ pt)
        :this()
        {
            Point = pt;
        }

        public RrxPoint()
        {
            mInfo = 0;

            // Set point to 0,0,0
            Point = new XYZ(0, 0, 0);
        }

        #region RrxIdata members
        public virtual int CompareTo(Object obj, int context)
        {
            // Tolerance check context
            if (context == 3)
            {
                // The cached lengths are compared before the coordinates. Points with different
                // lengths, such as (3,4,0) at 5 and (0,0,4) at 4, are therefore ordered by length
                // alone.
                using (RrxTolerance tol = new RrxTolerance(0.003))
                {
                    if ((obj as RrxPoint) == null)
                    {
                        return 1;
                    }

                    CompareStatus status;

                    RrxPoint other = obj as RrxPoint;

                    status = RrxUtilDb.compare(mdDistance, other.mdDistance);
                    if (status != CompareStatus.kEquals)
                    {
                        return (int)status;
                    }

                    status = RrxUtil.compare(mPoint, other.mPoint);
                    return (int)status;
                }
            }

            // Any context other than 3 compares by coordinates only.
            return CompareTo(obj);
        }

        public virtual int CompareTo(object obj)
        {
            RrxPoint other = obj as RrxPoint;
            if (other != null)
            {
                return (int)RrxUtil.compare(mPoint, other.mPoint);
            }

            // A bare XYZ is also accepted; any other object, or null, makes this point compare
            // greater.
            XYZ xyz = obj as XYZ;
            if (xyz == null)
            {
                return 1;
            }

            return (int)RrxUtil.compare(mPoint, xyz);
        }

        public virtual object getDataId(int context)
        {
            // The underlying XYZ itself serves as the id, whatever the context.
            return mPoint;
        }

        public virtual object createNew()
        {
            return null;
        }

        public virtual void copyFrom(object obj, int context)
        {
        }

        public int getInfo()
        {
            return mInfo;
        }

        public void setInfo(int i)
        {
            mInfo = i;
        }
        #endregion

        /// <summary>
        /// Add points in a CurveArray to RrxArray.
        /// </summary>
        /// <param name="array">Reference to an RrxArray obj.</param>
        /// <param name="curves">Autodesk.Revit.DB.CurveArray obj.</param>
        /// <returns>ResultStatus: rsOK. If fails, returns a different ResultStatus.</returns>
        public static ResultStatus add(RrxArray array, CurveArray curves)
        {
            if (array == null || curves == null)
            {
                return ResultStatus.kNullReference;
            }

            foreach (Curve curve in curves)
            {
                if (curve == null)
                {
                    continue;
                }

                // The test checks the exact runtime type, so only Line curves pass. The first
                // curve of another type stops the loop, and points from earlier lines stay in the
                // array.
                if (curve.GetType() != typeof(Line))
                {
                    return ResultStatus.kInvalidInput;
                }

                // Each line contributes its start point and then its end point.
                RrxPoint start = new RrxPoint(curve.GetEndPoint(0));
                if (start != null)
                {
                    array.add(start);
                }

                RrxPoint end = new RrxPoint(curve.GetEndPoint(1));
                if (end != null)
                {
                    array.add(end);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Compare two RrxArray objects.
        /// </summary>
        public static int compare(RrxArray array, RrxArray otherArray)
        {
            if (array == null)
            {
                return -1;
            }

            if (otherArray == null)
            {
                return 1;
            }

            // Arrays of different sizes are ordered by size alone. Equal sizes, including two
            // empty arrays, start the result at 0.
            int nCurSize = array.size();
            int nCompare = nCurSize.CompareTo(otherArray.size());
            if (nCompare != 0)
            {
                return nCompare;
            }

            for (int i = 0; i < nCurSize; i++)
            {
                // Positions where either entry is not an RrxPoint are skipped, and the first
                // nonzero point comparison decides the result.
                RrxPoint curPt = array.getAt(i) as RrxPoint;
                if (curPt == null)
                {
                    continue;
                }

                RrxPoint otherPt = otherArray.getAt(i) as RrxPoint;
                if (otherPt == null)
                {
                    continue;
                }

                nCompare = curPt.CompareTo(otherPt);
                if (nCompare != 0)
                {
                    break;
                }
            }

            return nCompare;
        }

        public XYZ Point
        {
            get
            {
                return mPoint;
            }

            set
            {
                mPoint = value;
                // The context-3 comparison relies on this cached length, so it is refreshed on
                // every assignment; a null point stores 0.
                mdDistance = value != null ? value.GetLength() : 0;
            }
        }

        public double Distance
        {
            get
            {
                return mdDistance;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
