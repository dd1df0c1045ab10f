#region Revit References
using System;
using Autodesk.Revit.DB;
using Jalranix.BrxUtils;
using Jalranix.BrxData;
using System.Runtime.InteropServices;
#endregion

namespace Jalranix.BrxGeometry
{
    /// <summary>
    /// A class representing an AutoCAD Building Series loop, that is, a closed CurveArray.
    /// </summary>
    [Guid("A0DD85C2-96F6-49C2-B9B1-96BEAAA99389")]
    public partial class BrxLoop : IComparable, BrxIPersistency, IDisposable
    {
        public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        private CurveArray mCurveArray;
        private XYZ mMidPoint;
        private double mdPerimeter;
        private int mnInfo;

        /// <summary>
        /// Constructs a BrxLoop object which represents an AutoCAD Building Series loop (CurveArray).
        /// </summary>
        /// <param name="curveArray">The closed curve array.</param>
        public BrxLoop(CurveArray curveArray)
        {
            // Initialize member variables
            mdPerimeter = 0.0;
            mMidPoint = null;

            // A null or empty array leaves the loop with no curves, a zero perimeter and a null
            // mid point.
            if ((curveArray != null) && (curveArray.Size > 0))
            {
                // Calculate the perimeter of the loop
                mdPerimeter = BrxGeometryUtils.getLength(curveArray);

                // Calculate the barycentric center radially from the average of all vertices
                mMidPoint = XYZ.Zero;
                int pointCount = 0;
                foreach (Curve c in curveArray)
                {
                    if (c == null)
                    {
                        continue;
                    }
                    mMidPoint += c.GetEndPoint(0);
                    mMidPoint += c.GetEndPoint(1);
                    pointCount += 2;
                }
                // If every curve is null, pointCount is 0 and the division gives non-finite
                // coordinates.
                mMidPoint /= pointCount;

                mCurveArray = new CurveArray();
                // The curves are copied so that later changes to the caller's array do not change
                // this loop.
                BrxUtil.copy(ref mCurveArray, curveArray);
            }

            mnInfo = 0;
        }

        /// <summary>
        /// Constructs a BrxLoop object which represents an AutoCAD Building Series loop (CurveArray).
        /// </summary>
        public BrxLoop()
        {
            mdPerimeter = 0.0;
            mMidPoint = null;
            mCurveArray = null;
            mnInfo = 0;
        }

        /// <summary>
        /// Dispose the object. Internal method.
        /// </summary>
        /// <param name="disposing">A value to indicate if a disposing action is pending.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                //Clean up
                if (mCurveArray != null)
                {
                    Object tmp = mCurveArray;
                    BrxUtil.clearObject(ref tmp);
                }
            }
        }

        /// <summary>
        /// Returns the current state of BrxLoop in string form.
        /// </summary>
        /// <returns>A string which represents a dump of the BrxLoop state.</returns>
        public override string ToString()
        {
            return "BrxLoop: ";
        }

        /// <summary>
        /// IDisposable interface implementation. Frees unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put clean-up code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }



        #region IComparable implementation

        /// <summary>
        /// Compares 2 BrxLoop objects. Implementation of the IComparable interface.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Among two objects compared, -1 if this one is smaller, 0 if equivalent, and 1 if obj is smaller.</returns>
        public virtual int CompareTo(System.Object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            BrxLoop brxLoop = obj as BrxLoop;
            if (brxLoop == null)
            {
                return 1;
            }

            int iDiff = (int)BrxUtil.compare(mMidPoint, brxLoop.mMidPoint);
            if (iDiff != 0)
            {
                return iDiff;
            }

            iDiff = (int)BrxUtilDb.compare(mdPerimeter, brxLoop.mdPerimeter);
            if (iDiff != 0)
            {
                return iDiff;
            }

            return (int)BrxGeometryUtils.compare(mCurveArray, brxLoop.mCurveArray);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the AutoCAD Building Series CurveArray (closed loop)
        /// </summary>
        public CurveArray CurveArray
        {
            get { return mCurveArray; }
        }

        /// <summary>
        /// Gets/Sets the application defined loop information
        /// </summary>
        public int Info
        {
            get { return mnInfo; }
            set { mnInfo = value; }
        }

        #endregion
    }
}
