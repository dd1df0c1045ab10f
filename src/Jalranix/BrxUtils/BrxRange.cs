using System;
using System.Linq;
using Autodesk.Revit.DB;

using Jalranix.BrxEnums;

namespace Jalranix.BrxUtils
{
    public class BrxRange : System.IDisposable
    {
        /// <summary>
        /// Stays false until the first value is added, so the first value sets both ends.
        /// </summary>
        private bool mbInit;
        private double mdMin;
        private double mdMax;

        public BrxRange()
        {
            // A new range is empty, with both ends at 0 and mbInit false.
            reset();
        }

        #region Methods

        /// <summary>
        /// Release managed objects.
        /// </summary>
        private void release()
        {
        }

        /// <summary>
        /// Dispose unamanged and managed objects.
        /// </summary>
        /// <param name="disposing">true when called from Dispose</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                release();
            }
        }

        /// <summary>
        /// Dispose this range.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Return true if the given range intersects this range.
        /// </summary>
        /// <param name="min">minimum value in range</param>
        /// <param name="max">the maxium value in the range</param>
        /// <returns>bool</returns>
        public bool intersect(double min, double max)
        {
            if (!mbInit)
            {
                return false;
            }
            // include max point of other range being near min of this range
            if (BrxUtilDb.isBigger(mdMin, max))
            {
                return false;
            }
            // include min point of other range being near max of this range
            if (BrxUtilDb.isSmaller(mdMax, min))
            {
                return false;
            }
            // An empty range intersects nothing; the other range is given by its two ends only.
            return true;
        }

        /// <summary>
        /// Return true if the given range intersects this and sets the intersecting range.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="intersectionRange"></param>
        /// <returns>bool</returns>
        public bool intersect(BrxRange value, ref BrxRange intersectionRange)
        {
            if (value == null ||
                !intersect(value.mdMin, value.mdMax))
            {
                return false;
            }

            // A new range object is assigned to the ref argument; the object the caller passed in
            // is not reused.
            var intersectingRange = new BrxRange();
            intersectionRange = intersectingRange;
            if (intersectionRange == null)
            {
                return false;
            }

            // The overlap is the larger of the two minimums up to the smaller of the two maximums,
            // e.g. [0, 10] and [5, 20] give [5, 10].
            double dMin = Math.Max(mdMin, value.mdMin);
            intersectionRange.mdMin = dMin;
            double dMax = Math.Min(mdMax, value.mdMax);
            intersectionRange.mdMax = dMax;
            intersectionRange.mbInit = true;
            return true;
        }

        /// <summary>
        /// Return true if the given range intersects this range.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>bool</returns>
        public bool intersect(BrxRange value)
        {
            if (value == null)
            {
                return false;
            }
            return intersect(value.mdMin, value.mdMax);
        }

        /// <summary>
        /// Return true if this range contains the value argument.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>bool</returns>
        public bool contains(double value)
        {
            // A single value is treated as a zero-length range, so the tolerance also applies to
            // containment.
            return intersect(value, value);
        }

        /// <summary>
        /// Add a value into the range.
        /// </summary>
        /// <param name="value"></param>
        public void add(double value)
        {
            if (!mbInit)
            {
                mdMin = value;
                mdMax = value;
                mbInit = true;
                return;
            }
            // The else-if is enough once the range holds a value, because one value cannot be
            // below min and above max at the same time.
            if (BrxUtilDb.isSmaller(value, mdMin))
            {
                mdMin = value;
            }
            else if (BrxUtilDb.isBigger(value, mdMax))
            {
                mdMax = value;
            }
        }

        /// <summary>
        /// Add a range value into the range.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>ResultStatus</returns>
        public ResultStatus add(BrxRange value)
        {
            if (value == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // An empty range adds nothing; otherwise only its two ends are merged.
            if (!value.mbInit)
            {
                return ResultStatus.kOk;
            }
            add(value.mdMin);
            add(value.mdMax);
            return (ResultStatus.kOk);
        }

        /// <summary>
        /// Reset the range.
        /// </summary>
        public void reset()
        {
            mbInit = false;
            mdMin = mdMax = 0.0;
        }

        /// <summary>
        /// Scale the range by a multiple of factor.
        /// </summary>
        /// <param name="factor"></param>
        public void scale(double factor)
        {
            double dMax = mdMax;
            double dMin = mdMin;
            // Scales about the midpoint, e.g. [2, 6] scaled by 2 has midpoint 4 and becomes [0,
            // 8].
            double dMid = (dMin + dMax) * 0.5;
            double dMult = (dMid - dMin) * factor;
            dMin = dMid - dMult;
            mdMin = dMin;
            mdMax = ((dMax - dMid) * factor) + dMid;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get/have the range minimum value.
        /// </summary>
        public double Min
        {
            get { return (mdMin); }
            // The setters do not set mbInit or check that min stays at or below max.
            set { mdMin = value; }
        }

        /// <summary>
        /// Get/have the range maximum value.
        /// </summary>
        public double Max
        {
            get { return (mdMax); }
            set { mdMax = value; }
        }

        public bool Init
        {
            get { return (mbInit); }
            set { mbInit = value; }
        }

        /// <summary>
        /// Get the distance of the range expressed by the maximum value minus the minimum value.
        /// </summary>
        public double Distance
        {
            // Negative when the range is inverted and 0 when it is empty.
            get { return (mdMax - mdMin); }
        }

        /// <summary>
        /// Get the middle of the range expressed by the 1/2 (maximum value plus the minimum value).
        /// </summary>
        public double Middle
        {
            get { return ((mdMin + mdMax) * 0.5); }
        }

        #endregion
    }
}
