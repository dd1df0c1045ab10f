/*
 * Holds one shared set of distance, point and vector tolerances and lets a caller override them
 * for a scope. Constructing an instance saves the current shared values into it and writes the new
 * values into the shared one, and disposing it copies the saved values back. Nested overrides
 * restore correctly only when disposed in reverse order of creation, as with using blocks.
 */
using System;

namespace Jalranix.RrxUtils
{
    /// <summary>
    /// This is singleton class
    /// </summary>
    public class RrxTolerance : IDisposable
    {
        private static RrxTolerance mTolerance = null;

        private double mDistance;
        private double mPoint;
        private double mVector;

        public RrxTolerance(double distance, double point, double vector)
        {
            // Saves the shared values into this instance before they are overwritten, so Dispose
            // can put them back.
            op_Assign(tolerance());
            mTolerance.mDistance = distance;
            mTolerance.mPoint = point;
            mTolerance.mVector = vector;
        }

        public RrxTolerance(ValueType tol)
        {
            double value = 1E-06;
            // Null falls back to 1E-06; a boxed value that is not a double, such as an int, throws
            // InvalidCastException on unboxing.
            if (tol != null)
                value = (double)tol;
            op_Assign(tolerance());
            mTolerance.mDistance = value;
            mTolerance.mPoint = value;
            mTolerance.mVector = value;
        }

        private RrxTolerance() 
        {
            mDistance = 1E-06;
            mPoint = 1E-06;
            mVector = 1E-06;
        }
        private void ey()
        {
            mTolerance.op_Assign(this);
        }

        public void op_Assign(RrxTolerance tol)
        {
            // Assigning an instance to itself copies nothing.
            if (this != tol) 
            {
                mDistance = tol.mDistance;
                mPoint = tol.mPoint;
                mVector = tol.mVector;
            }
        }

        public double distanceTolerance() { return mDistance; }
        public double pointTolerance() { return mPoint; }
        public double vectorTolerance() { return mVector; }

        /// <summary>
        /// Static Methods
        /// </summary>
        /// <returns></returns>
        public static RrxTolerance tolerance()
        {
            // Created on first use with 1E-06 for all three tolerances.
            if (mTolerance == null)
            {
                mTolerance = new RrxTolerance();
            }

            return mTolerance;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Writes the values saved at construction back into the shared instance.
                mTolerance.op_Assign(this);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);            
        }

        #endregion
    }
}
