/*
 * Holds an oriented plane n·p + d = 0 with a unit normal n, and keeps the normal, a point on the
 * plane, d and a matching Revit Plane together. The set overloads fill all four fields, negate
 * flips the orientation, reset clears them and isSet reports whether they are present. distanceTo
 * and project return 0 or null until a normal has been set. CompareTo orders planes by d and then
 * by normal, and counts a plane and its flipped copy as equal when d is nonzero.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxGeometry
{
    /// <summary>
    /// A plane class.
    /// </summary>
    public partial class RrxPlane : IComparable, IDisposable
    {
        private XYZ mNormal;
        private XYZ mOrigin;
        private Plane mPlane;
        private double mD;
        
        /// <summary>
        /// With a null normal or origin, the fields keep their default values of null and 0.0, and
        /// isSet returns false.
        /// </summary>
        public RrxPlane(XYZ normal, XYZ origin)
        {
            set(normal, origin);
        }

        public RrxPlane()
        {
            mNormal = null;
            mOrigin = null;
            mPlane = null;
            mD = 0.0;
        }

        public override String ToString()
        {
            String str;
            str = "RrxPlane: " + String.Format(", d: {0}", mD);

            return str;
        }

        public virtual int CompareTo(Object obj)
        {
            // An unset plane sorts first against anything, including another unset plane.
            if (mNormal == null)
            {
                return -1;
            }

            if (obj == null)
            {
                return 1;
            }

            RrxPlane other = obj as RrxPlane;
            if (other == null)
            {
                return 1;
            }

            int cmp = (int)RrxUtilDb.compare(mD, other.mD);    // Compare d values.
            if (cmp != 0)
            {
                // Differing d values may still describe the same plane facing the other way. For
                // example, n=(0,0,1), d=-5 and n=(0,0,-1), d=5 both describe z=5, so they compare
                // equal.
                if (RrxUtilDb.compare(-mD, other.mD) == CompareStatus.kEquals && RrxUtil.compare(-mNormal, other.mNormal) == CompareStatus.kEquals)
                {
                    return 0;
                }

                return cmp;
            }

            return (int)RrxUtil.compare(mNormal, other.mNormal);    // Compare normal directions
        }

        /// <summary>
        /// Define a plane using 3 points.
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="point3"></param>
        public void set(XYZ point1, XYZ point2, XYZ point3)
        {
            if (point1 != null && point2 != null && point3 != null)
            {
                // Point order sets the normal's direction. For example, (0,0,0), (1,0,0), (0,1,0)
                // give (0,0,1) and d=0, while swapping the last two points gives (0,0,-1).
                XYZ pt1 = point2 - point1;
                XYZ pt2 = point3 - point1;

                if (pt1 != null && pt2 != null)
                {
                    XYZ normal = pt1.CrossProduct(pt2);

                    if (normal != null)
                    {
                        set(normal, point1);
                    }
                }
            }
        }

        /// <summary>
        /// Define a plane by its normal and a point on it. The normal is kept at unit length, and d
        /// follows from the point: d = -n·origin. A null argument leaves the plane unchanged.
        /// </summary>
        public void set(XYZ normal, XYZ origin)
        {
            if (normal == null || origin == null)
            {
                return;
            }
            XYZ unitNormal = normal.Normalize();
            mNormal = unitNormal;
            mOrigin = origin;
            // Because n is unit length, n·p + d is the signed distance of p from the plane. For
            // example, normal (0,0,2) with origin (0,0,5) stores n=(0,0,1) and d=-5.
            mD = -unitNormal.DotProduct(origin);
            mPlane = Plane.CreateByNormalAndOrigin(unitNormal, origin);
        }

        /// <summary>
        /// Negate mNormal and mD.
        /// </summary>
        public void negate()
        {
            XYZ normal = mNormal;
            if (normal != null)
            {
                XYZ neg = normal.Negate();
                mNormal = neg;
                mD = -mD;

                // The Revit Plane is rebuilt only when one already existed. The origin is kept,
                // because flipping the plane does not move its points.
                if (mPlane != null)
                {
                    mPlane = Plane.CreateByNormalAndOrigin(neg, mOrigin);
                }
            }
        }

        /// <summary>
        /// Calculate distance from the point to the plane.
        /// </summary>
        /// <param name="point">Point to measure from.</param>
        /// <returns>Distance to the plane.</returns>
        public double distanceTo(XYZ point)
        {
            if (point == null)
            {
                return 0;
            }

            XYZ normal = mNormal;
            if (normal == null)
            {
                return 0;
            }

            double dot = normal.X * point.X + normal.Y * point.Y + normal.Z * point.Z;
            // Both values are the absolute value of the same quantity, so the result is |n·p + d|.
            // For plane z=5 (d=-5) and point (1,2,8), this gives |8-5| = 3.
            double len = Math.Abs(mD + dot);
            double negLen = Math.Abs(-dot - mD);

            return len < negLen ? len : negLen;
        }

        /// <summary>
        /// Gets projected point on mPlane from the input point.
        /// </summary>
        /// <param name="point"></param>
        /// <returns>Projected point.</returns>
        public XYZ project(XYZ point)
        {
            if (point == null)
            {
                return null;
            }

            XYZ normal = mNormal;
            if (normal == null)
            {
                return null;
            }

            // On the line through point along the normal, the point closest to mOrigin is where
            // that line meets the plane. For origin (0,0,5) and point (1,2,8), the parameter is
            // ((0,0,5)-(1,2,8))·(0,0,1) = -3, which gives (1,2,5).
            Line line = Line.CreateUnbound(point, normal);

            if (line != null)
            {
                IntersectionResult result = line.Project(mOrigin);
                if (result != null)
                {
                    return result.XYZPoint;
                }
            }

            return null;
        }

        public void reset()
        {
            mNormal = null;
            mOrigin = null;
            mPlane = null;
            mD = 0;
        }

        public Boolean isSet()
        {
            // All three of the plane, normal and origin must be present. A plane from the default
            // constructor, or one after reset, fails this check until set is called.
            if (mPlane == null)
            {
                return false;
            }

            if (mNormal == null)
            {
                return false;
            }

            if (mOrigin == null)
            {
                return false;
            }

            return true;
        }

        public XYZ Normal
        {
            get
            {
                return mNormal;
            }
        }

        public XYZ Origin
        {
            get
            {
                return mOrigin;
            }
        }

        public double D
        {
            get
            {
                return mD;
            }
        }

        public Plane Plane
        {
            get
            {
                return mPlane;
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
