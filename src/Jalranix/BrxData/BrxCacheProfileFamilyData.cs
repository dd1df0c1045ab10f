/*
 * Caches a profile as a CurveArrArray together with a length and a height. The curve container is
 * created with the object and exposed only through a getter, so callers fill it in place.
 * Disposing runs denit and then disposes the container in a finally block, so the container is
 * released even if denit throws.
 */
using System;

using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
    using bool_t = System.Boolean;

    public class BrxCacheProfileFamilyData : IDisposable
    {
        void denit()
        {
        }

        public CurveArrArray ProfileCurves { get { return mProfileCurves; } }

        public double Length { get { return mdLength; } set { mdLength = value; } }

        public double Height { get { return mdHeight; } set { mdHeight = value; } }

        protected virtual void Dispose(bool_t disposing)
        {
            if (disposing)
            {
                try
                {
                    denit();
                }
                finally
                {
                    mProfileCurves.Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private readonly CurveArrArray mProfileCurves = new CurveArrArray();

        private double mdLength;

        private double mdHeight;
    }
}
