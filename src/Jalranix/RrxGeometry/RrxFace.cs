using System;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxGeometry
{
    // encapsulation of a Revit CurveArray
    public class RrxFace : IComparable, IDisposable
    {
        /// <summary>
        /// The face owns this array and disposes it in Dispose.
        /// </summary>
        private readonly CurveArray mCurveArray = new CurveArray();   // bounding curves, end-to-end
        private XYZ mMidPoint;               // midpoint of 1st curve
        private double mdPerimeter;             // perimeter of face

        public RrxFace()
        {
        }

        /// <summary>A face bounded by copies of the curves; the midpoint and perimeter are taken from them.</summary>
        public RrxFace(CurveArray curves)
        {
            if (curves == null)
                return;
            foreach (Curve c in curves)
            {
                if (c == null)
                    continue;
                if (mMidPoint == null)
                    mMidPoint = c.Evaluate(0.5, true);
                mdPerimeter += c.Length;
                mCurveArray.Append(c.Clone());
            }
        }

        // destructor
        private void destroy()
        {
            // clearObject receives a local copy of the reference, so the field still holds the
            // array when Dispose disposes it in its finally block.
            Object obj = mCurveArray;
            RrxUtil.clearObject(ref obj);
        }

        // debug string
        public override string ToString()
        {
            return "RrxFace: ";
        }

        /// <summary>
        /// IComparable implementation
        /// </summary>
        /// <param name="obj">null returns greater</param>
        /// <returns></returns>
        public virtual int CompareTo(Object obj)
        {
            int nEqual;

            // A null argument, or one that is not an RrxFace, sorts this face after it.
            if (obj == null) return 1;

            RrxFace elem = obj as RrxFace;
            if (elem == null)
                return 1;

            // compare midpoints
            nEqual = (int)RrxUtil.compare(mMidPoint, elem.mMidPoint);
            // Midpoints decide first, then perimeters; the curve arrays are compared only when
            // both tie.
            if (nEqual != 0) return nEqual;

            // compare perimeters
            nEqual = (int)RrxUtilDb.compare(mdPerimeter, elem.mdPerimeter);
            if (nEqual != 0) return nEqual;

            // compare curve arrays
            return (int)RrxGeometryUtils.compare(mCurveArray, elem.mCurveArray);
        }

        /// <summary>
        /// Callers must not use this array after the face is disposed.
        /// </summary>
        public CurveArray CurveArray
        {
            get
            {
                return mCurveArray;
            }
        }

        /// <summary>
        /// destructor
        /// </summary>
        /// <param name="disposing"></param>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block disposes the curve array even if destroy throws.
                try
                {
                    destroy();
                }
                finally
                {
                    ((IDisposable)this.mCurveArray).Dispose();
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
