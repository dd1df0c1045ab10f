/*
 * Links one Revit curve to a solid and to an array of exterior element ids. The solid and curve
 * are plain settable references, and only the id array is disposed.
 */
namespace Jalranix.BrxData
{
    using global::System;
    using global::System.Runtime.ExceptionServices;

    public class BrxCacheExteriorCurveData : IDisposable
    {
        private Autodesk.Revit.DB.Curve mCurve;
        private Jalranix.BrxGeometry.BrxSolid mBody;
        private readonly BrxElementIdArray mExteriorElements = new BrxElementIdArray();

        private void cleanup()
        {
        }

        public Autodesk.Revit.DB.Curve Curve
        {
            get => mCurve;
            set => mCurve = value;
        }

        public Jalranix.BrxGeometry.BrxSolid Body
        {
            get => mBody;
            set => mBody = value;
        }

        public BrxElementIdArray ExteriorElements => mExteriorElements;

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    cleanup();
                }
                finally
                {
                    // Runs even if cleanup throws. The curve and body fields are left untouched.
                    mExteriorElements.Dispose();
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
