/*
 * Records a pair of element ids, a wall T element and its owner, plus an optional body. Instances
 * order by the T id and then by the owner id. The static contains helpers search arrays of these
 * records: one by the T element alone, the other by the pair in either order. Dispose releases the
 * body and both ids.
 */
using System;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using System.Runtime.ExceptionServices;

namespace Jalranix.RrxData
{
    public class RrxWallTData : IComparable, IDisposable
    {
        /// <summary>
        /// Creates the member containers.
        /// </summary>
        public RrxWallTData()
        {
            // Both ids are created here and never replaced. Callers fill them in place through
            // setElement, either by way of the WallTId and WallOwnerTId getters or as the pair
            // lookup does.
            mWallTId = new RrxElementId();
            mWallOwnerTId = new RrxElementId();
        }

        private readonly RrxElementId mWallTId;
        private readonly RrxElementId mWallOwnerTId;

        private RrxBody mBody;

        /// <summary>
        /// The nested finally blocks dispose the owner id and the T id even if disposing the body
        /// throws. mBody is cleared so that a later call skips it.
        /// </summary>
        protected virtual void Dispose(Boolean bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                    if(mBody != null)
                    {
                        mBody.Dispose();
                        mBody = null;
                    }
                }
                finally
                {
                    try
                    {
                        mWallOwnerTId.Dispose();
                    }
                    finally
                    {
                        mWallTId.Dispose();
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A null obj sorts before this record. Only the exact type compares both ids. Subclasses
        /// and other objects, such as an Element, are compared against the owner id alone.
        /// </summary>
        public virtual int CompareTo(Object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            // compare with other wall t data
            if (obj.GetType() == typeof(RrxWallTData))
            {
                int iCompare = this.mWallTId.CompareTo(((RrxWallTData)obj).mWallTId);
                if (iCompare == 0)
                {
                    iCompare = this.mWallOwnerTId.CompareTo(((RrxWallTData)obj).mWallOwnerTId);
                }

                return iCompare;
            }

            return this.mWallOwnerTId.CompareTo(obj);
        }

        /// <summary>
        /// Checks whether the array contains wall T data for <paramref name="elementT"/>.
        /// </summary>
        public static Boolean contains(Element elementT, RrxArray arr)
        {
            Boolean bContainsT = false;

            if (elementT == null)
            {
                return false;
            }
            if (arr == null)
            {
                return false;
            }

            int iSize = arr.size();
            // Compares only the T id. The scan stops with false at the first entry that is not
            // wall T data, even if a later entry would match. A match ends the loop by setting i
            // to iSize.
            for (int i = 0; i < iSize; ++i)
            {
                RrxWallTData pAreaTData = arr.getAt(i) as RrxWallTData;
                if (pAreaTData == null)
                {
                    return false;
                }

                if (pAreaTData.mWallTId.CompareTo(elementT) == 0)
                {
                    bContainsT = true;
                    i = iSize;
                }
            }

            return bContainsT;
        }

        public static Boolean contains(Element elementT, Element elementTOwner, RrxArray arr)
        {
            if (elementT == null)
            {
                return false;
            }
            if (elementTOwner == null)
            {
                return false;
            }
            if (arr == null)
            {
                return false;
            }

            {
                // The probe is looked up twice, as (T, owner) and then swapped, so a pair stored
                // in either order is found.
                RrxWallTData pAreaTData = new RrxWallTData();
                if (pAreaTData == null)
                {
                    return false;
                }

                pAreaTData.mWallTId.setElement(elementT);
                pAreaTData.mWallOwnerTId.setElement(elementTOwner);
                if (arr.find(pAreaTData) == true)
                {
                    return true;
                }

                pAreaTData.mWallTId.setElement(elementTOwner);
                pAreaTData.mWallOwnerTId.setElement(elementT);
                if (arr.find(pAreaTData) == true)
                {
                    return true;
                }
            }

            return false;
        }

        public RrxElementId WallTId
        {
            get { return mWallTId; }
        }

        public RrxElementId WallOwnerTId
        {
            get { return mWallOwnerTId; }
        }

        /// <summary>
        /// May be null. The setter does not dispose a previous body. Dispose releases only the body
        /// assigned at that time.
        /// </summary>
        public RrxBody Body
        {
            get { return mBody; }
            set { mBody = value; }
        }
    }
}
