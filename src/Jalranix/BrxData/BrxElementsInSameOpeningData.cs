/*
 * Holds one host element, the ids of the elements sharing an opening with it, a shared solid and a
 * second "free" solid. It can also hold an array of host bodies with one slot per sharing element.
 * CompareTo orders these records, and AddHostetBodyAt creates the body array on its first call and
 * fills it slot by slot. Dispose drops the array reference, then disposes the free solid, the
 * shared solid and the host id in nested finally blocks, so each release is still attempted when
 * an earlier one throws.
 */
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace Jalranix.BrxData
{
    public class BrxElementsInSameOpeningData : IComparable, IDisposable
    {
        /// <summary>
        /// Orders by host id first; within a host, entries whose shared solids match in centroid,
        /// volume and area within 1e-7 compare equal, otherwise the smaller volume, then the
        /// smaller area, then the smaller centroid (X, Y, Z), sorts first.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            // A null or a foreign object sorts before this entry, so the method returns 1.
            if (obj == null)
            {
                return 1;
            }
            BrxElementsInSameOpeningData brxElementsInSameOpeningData = obj as BrxElementsInSameOpeningData;
            if (brxElementsInSameOpeningData == null)
            {
                return 1;
            }
            int hostComparison = this.mHostElementId.ElementId.Compare(brxElementsInSameOpeningData.mHostElementId.ElementId);
            if (hostComparison != 0)
            {
                return hostComparison;
            }
            // For example, volumes of 2.0 and 2.00000005 differ by -5e-8, which is inside the
            // tolerance. If the centroids and areas are also that close, the two entries compare
            // equal.
            double centroidDistance = this.mSharedSolid.Centroid.DistanceTo(brxElementsInSameOpeningData.mSharedSolid.Centroid);
            double volumeDifference = this.mSharedSolid.Volume - brxElementsInSameOpeningData.mSharedSolid.Volume;
            double areaDifference = this.mSharedSolid.SurfaceArea - brxElementsInSameOpeningData.mSharedSolid.SurfaceArea;
            if (centroidDistance < 1.0E-07 && System.Math.Abs(volumeDifference) < 1.0E-07 && System.Math.Abs(areaDifference) < 1.0E-07)
            {
                return 0;
            }
            // The tolerance applies only to the equality test above. Past it, even a volume
            // difference of 1e-9 decides the order, and the smaller volume returns -1.
            if (volumeDifference < 0.0)
            {
                return -1;
            }
            if (volumeDifference > 0.0)
            {
                return 1;
            }
            if (areaDifference < 0.0)
            {
                return -1;
            }
            if (areaDifference > 0.0)
            {
                return 1;
            }
            // Equal volume and area: the centroids, which differ here, decide the order, so each
            // of two such entries sorts on its own side of the other.
            var centroid = this.mSharedSolid.Centroid;
            var otherCentroid = brxElementsInSameOpeningData.mSharedSolid.Centroid;
            if (centroid.X != otherCentroid.X)
            {
                return centroid.X.CompareTo(otherCentroid.X);
            }
            if (centroid.Y != otherCentroid.Y)
            {
                return centroid.Y.CompareTo(otherCentroid.Y);
            }
            return centroid.Z.CompareTo(otherCentroid.Z);
        }
        /// <summary>
        /// The array is sized once, from mSharingElements.Count at the time of the first call, and
        /// sharing elements added later do not grow it. With 3 sharing elements, indices 0 to 2 are
        /// stored and index 3 returns kInvalidInput. If the list was empty at that first call,
        /// every index is rejected.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus AddHostetBodyAt(Jalranix.BrxGeometry.BrxSolid pSolid, int iIndex)
        {
            if (mHostBodiesWithoutAnElement == null)
            {
                mHostBodiesWithoutAnElement = new Jalranix.BrxGeometry.BrxSolid[mSharingElements.Count];
            }
            Jalranix.BrxGeometry.BrxSolid[] array = mHostBodiesWithoutAnElement;
            if (array == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            if (iIndex >= array.Length)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            array.SetValue(pSolid, iIndex);
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
        /// <summary>
        /// Only the array reference is dropped. The solids stored in the array are not disposed
        /// here.
        /// </summary>
        private void Parts_Close()
        {
            if (mHostBodiesWithoutAnElement != null)
            {
                mHostBodiesWithoutAnElement = null;
            }
        }
#region Public properties
        public BrxElementId HostElementId
        {
            get { return mHostElementId; }
        }
        /// <summary>
        /// Nothing in this class adds to this list. Callers fill it through this getter, and its
        /// count at the first AddHostetBodyAt call fixes the size of the body array.
        /// </summary>
        public List<Autodesk.Revit.DB.ElementId> SharingElements
        {
            get { return mSharingElements; }
        }
        public Jalranix.BrxGeometry.BrxSolid[] HostBodiesWithoutAnElement
        {
            get { return mHostBodiesWithoutAnElement; }
        }
        public Jalranix.BrxGeometry.BrxSolid SharedSolid
        {
            get { return mSharedSolid; }
        }
        public Jalranix.BrxGeometry.BrxSolid SharedSolidFree
        {
            get { return mSharedSolidFree; }
        }
        public bool HasCommonElements
        {
            get { return mHasCommonElements; }
            set { mHasCommonElements = value; }
        }
        public bool SpecialCase
        {
            get { return mSpecialCase; }
            set { mSpecialCase = value; }
        }
#endregion
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Parts_Close runs first, and each later release sits in a finally block, so a
                // throw in one step still lets the remaining objects be disposed.
                try
                {
                    Parts_Close();
                }
                finally
                {
                    try
                    {
                        mSharedSolidFree.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            mSharedSolid.Dispose();
                        }
                        finally
                        {
                            mHostElementId.Dispose();
                        }
                    }
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected readonly BrxElementId mHostElementId = new BrxElementId();
        protected readonly List<Autodesk.Revit.DB.ElementId> mSharingElements = new List<Autodesk.Revit.DB.ElementId>();
        protected Jalranix.BrxGeometry.BrxSolid[] mHostBodiesWithoutAnElement;
        /// <summary>
        /// The shared solid is created with the object and never replaced. CompareTo reads its
        /// centroid, volume and surface area.
        /// </summary>
        protected readonly Jalranix.BrxGeometry.BrxSolid mSharedSolid = new Jalranix.BrxGeometry.BrxSolid();
        protected readonly Jalranix.BrxGeometry.BrxSolid mSharedSolidFree = new Jalranix.BrxGeometry.BrxSolid();
        protected bool mHasCommonElements;
        protected bool mSpecialCase;
    }
}
