using System;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// The shared distance, point and vector tolerances. A new instance saves the shared values
    /// and sets new ones; disposing it writes the saved values back, so a using block sets a
    /// tolerance for its scope.
    /// </summary>
    public class DrxTolerance : IDisposable
    {
        private static DrxTolerance mTolerance = null;

        private double mDistance;
        private double mPoint;
        private double mVector;

        public DrxTolerance(double distance, double point, double vector)
        {
            op_Assign(tolerance());
            mTolerance.mDistance = distance;
            mTolerance.mPoint = point;
            mTolerance.mVector = vector;
        }

        public DrxTolerance(double tol)
            : this(tol, tol, tol)
        {
        }

        private DrxTolerance()
        {
            mDistance = 1E-06;
            mPoint = 1E-06;
            mVector = 1E-06;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void op_Assign(DrxTolerance tol)
        {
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

        public static DrxTolerance tolerance()
        {
            if (mTolerance == null)
            {
                mTolerance = new DrxTolerance();
            }
            return mTolerance;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                mTolerance.op_Assign(this);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
