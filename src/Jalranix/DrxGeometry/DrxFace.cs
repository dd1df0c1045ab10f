/*
 * Holds a closed outline of curves with a cached mid point and perimeter, which gives faces an
 * ordering and a way to release their outline. CompareTo ranks faces by mid point, then perimeter,
 * then the curve arrays themselves, and Dispose empties and then disposes the owned CurveArray.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Jalranix.DrxUtils;

namespace Jalranix.DrxGeometry
{
    public partial class DrxFace : IComparable, IDisposable
    {
        public override string ToString()
        {
            return "DrxFace: ";
        }

        public virtual int CompareTo(object obj)
        {
            // Null, or anything that is not a DrxFace, sorts before this face because 1 is
            // returned.
            if (obj == null)
            {
                return 1;
            }
            DrxFace b = obj as DrxFace;
            if (b == null)
            {
                return 1;
            }

            // Each key is used only when the ones before it compare equal; two faces with equal
            // mid points and perimeters fall through to comparing their curves.
            int result = (int)DrxUtil.compare(mMidPoint, b.mMidPoint);
            if (result != 0)
            {
                return result;
            }

            result = (int)DrxUtilDb.compare(mdPerimeter, b.mdPerimeter);
            if (result != 0)
            {
                return result;
            }

            return (int)DrxGeometryUtils.compare(mCurveArray, b.mCurveArray);
        }

        public CurveArray CurveArray
        {
            get
            {
                return mCurveArray;
            }
        }

        #region " Private or Protected Methods "

        private readonly CurveArray mCurveArray = new CurveArray();
        private XYZ mMidPoint;
        private double mdPerimeter;

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The array is cleared before it is disposed, and the finally makes sure it is
                    // disposed even if clearing throws.
                    object curveArray = mCurveArray;
                    DrxUtil.clearObject(ref curveArray);
                }
                finally
                {
                    mCurveArray.Dispose();
                }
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
