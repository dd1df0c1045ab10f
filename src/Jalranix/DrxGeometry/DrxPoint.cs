/*
 * Wraps an XYZ as a DrxIData item and caches its distance from the origin so that a collection can
 * order points by that distance. The Point setter keeps the point and the cached distance in step.
 * CompareTo orders by coordinates alone, while CompareTo with context 3 orders by distance first
 * and falls back to coordinates. getDataId hands out the point itself as the key.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxGeometry
{
    public class DrxPoint : DrxIData, IDisposable
    {
        public DrxPoint(XYZ pt)
        {
            Point = pt;
        }

        public DrxPoint()
        {
            mInfo = 0;
            Point = XYZ.Zero;
        }

        public virtual int CompareTo(object obj, int context)
        {
            if (context == 3)
            {
                DrxPoint point = obj as DrxPoint;
                // Both comparisons run while a DrxTolerance of 0.003 is alive; the using block
                // disposes it on every return path, including the null case.
                using (DrxTolerance tol = new DrxTolerance(0.003))
                {
                    if (point == null)
                    {
                        return 1;
                    }

                    // Distance decides first: (3,4,0) at 5 against (0,0,6) at 6 is settled without
                    // comparing coordinates, and only equal distances reach DrxUtil.compare.
                    CompareStatus comp = DrxUtilDb.compare(mdDistance, point.mdDistance);
                    if (comp != CompareStatus.kEquals)
                    {
                        return (int)comp;
                    }

                    comp = DrxUtil.compare(mPoint, point.mPoint);

                    return (int)comp;
                }
            }
            // Every other context uses the plain coordinate ordering.
            return CompareTo(obj);
        }

        public virtual int CompareTo(object obj)
        {
            DrxPoint point = obj as DrxPoint;
            if (point != null)
            {
                return (int)DrxUtil.compare(mPoint, point.mPoint);
            }

            // A bare XYZ is accepted too; anything else sorts before this point because 1 is
            // returned.
            XYZ pt = obj as XYZ;
            if (pt == null)
            {
                return 1;
            }

            return (int)DrxUtil.compare(mPoint, pt);
        }

        /// <summary>
        /// The context is ignored; the point object itself serves as the id.
        /// </summary>
        public virtual object getDataId(int context)
        {
            return mPoint;
        }

        public virtual object createNew()
        {
            return null;
        }

        public virtual void copyFrom(object obj, int context)
        {}

        public int getInfo()
        {
            return mInfo;
        }

        public void setInfo(int i)
        {
            mInfo = i;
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
                // A null point leaves the cached distance at 0, the same as the origin, so in
                // context 3 it ties with the origin on distance.
                if (value != null)
                {
                    mdDistance = value.GetLength();
                }
                else
                {
                    mdDistance = 0;
                }
            }
        }

        public double Distance
        {
            get
            {
                return mdDistance;
            }
        }

        #region " Private and Protected Methods "

        private XYZ mPoint;
        private int mInfo;
        private double mdDistance;

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                
            }
            else
            {
                
            }
        }

        #endregion

        #region " IDisposable Implementation "

        public void Dispose()
        {
            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
