/*
 * A one-dimensional interval with a flag saying whether it holds any value yet; it starts empty,
 * grows through Include and answers overlap tests using DrxUtilDb's tolerant comparisons.
 */
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    public class DrxRange : System.IDisposable
    {
        public DrxRange()
        {
            reset();
        }

        public void op_Assign(DrxRange range)
        {
            if (range != null)
            {
                mbInit = range.mbInit;
                mdMin  = range.mdMin;
                mdMax  = range.mdMax;
            }
        }

        public bool intersect(double min, double max)
        {
            bool bIntersect = true;
            // Uninitialised ranges never intersect; touching ends count, so [0,5] and [5,8]
            // intersect because neither isBigger(0,8) nor isSmaller(5,5) holds.
            if (!mbInit || DrxUtilDb.isBigger(mdMin, max) || DrxUtilDb.isSmaller(mdMax, min))
                bIntersect = false;
            return bIntersect;
        }

        public bool intersect(DrxRange value, ref DrxRange intersectionRange)
        {
            if (value == null || !intersect(value.mdMin, value.mdMax))
                return false;

            // The output is replaced only after the overlap test passes.
            DrxRange outRange = new DrxRange();
            intersectionRange = outRange;
            if (outRange == null)
                return false;

            // The overlap runs from the larger minimum to the smaller maximum: [0,5] with [3,8]
            // gives [3,5].
            double min = System.Math.Max(mdMin, value.mdMin);
            intersectionRange.mdMin = min;
            double max = System.Math.Min(mdMax, value.mdMax);
            intersectionRange.mdMax = max;
            intersectionRange.mbInit = true;

            return true;
        }

        public bool intersect(DrxRange value)
        {
            if (value == null)
                return false;
            else
                return intersect(value.mdMin, value.mdMax);
        }

        public bool contains(double value)
        {
            // A value counts as inside when it is within tolerance of either bound.
            return intersect(value, value);
        }

        public void Include(double value)
        {
            // The first value sets both bounds; later ones only move a bound they pass beyond
            // tolerance, so 4, 2, 7 give [2,7].
            if (!mbInit)
            {
                mdMin = value;
                mdMax = value;
                mbInit = true;
            }
            else if (DrxUtilDb.isSmaller(value, mdMin))
            {
                mdMin = value;
            }
            else if (DrxUtilDb.isBigger(value, mdMax))
            {
                mdMax = value;
            }
        }

        public ResultStatus Include(DrxRange value)
        {
            // Null returns kAlreadyInList and an empty range returns kOk; neither changes this
            // range.
            if (value == null)
                return ResultStatus.kAlreadyInList;

            if (!value.mbInit)
                return ResultStatus.kOk;
            Include(value.mdMin);
            Include(value.mdMax);
            return ResultStatus.kOk;
        }

        public void scale(double dValue)
        {
            // Widens both ends by dValue, so [2,7] with 1 becomes [1,8]; an uninitialised range is
            // left alone.
            if (mbInit)
            {
                mdMin = mdMin - dValue;
                mdMax = mdMax + dValue;
            }
        }

        public void reset()
        {
            mbInit = false;
            mdMin = 0.0;
            mdMax = 0.0;
        }

        public double Min
        {
            get => mdMin;
            // Setting Min or Max does not set Init, so intersect still fails until Init is set
            // true.
            set => mdMin = value;
        }

        public double Max
        {
            get => mdMax;
            set => mdMax = value;
        }

        public bool Init
        {
            get => mbInit;
            set => mbInit = value;
        }

        /// <summary>
        /// Distance and Middle ignore Init, so a reset range gives 0 for both.
        /// </summary>
        public double Distance => mdMax - mdMin;

        public double Middle => (mdMin + mdMax) * 0.5;

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            System.GC.SuppressFinalize(this);
        }

        private void ReleaseResources()
        {
        }

        private bool mbInit;

        private double mdMin;

        private double mdMax;
    }
}
