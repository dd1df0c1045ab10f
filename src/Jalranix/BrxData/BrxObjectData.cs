using System;
using System.Linq;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Abstract class for object data maintained through graphical database
    /// </summary>
    public abstract partial class BrxObjectData : BrxIData, BrxIPersistency, IDisposable
    {
        public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Orders object data by their handles.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            BrxObjectData other = obj as BrxObjectData;
            if (other != null)
            {
                return mHandle.CompareTo(other.mHandle);
            }
            return mHandle.CompareTo(obj);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        protected BrxObjectData() : base()
        {
            // Every object data owns a fresh handle and an empty list of handles that refer to it;
            // both are readonly and are released together in Dispose.
            mHandle = new BrxHandle(false);
            mReferencesToMe = new BrxHandleArray();
        }

        /// <summary>
        /// Generic comparator
        /// </summary>
        /// <param name="obj">The object to compare</param>
        /// <param name="context">The comparison context</param>
        /// <returns>
        /// iSame(0): The objects is the same
        /// iGreater(1): The current object is greater than the compared one
        /// iLess(-1): The current object is less than the compared one
        /// </returns>
        public virtual int CompareTo(object obj, int context)
        {
            // The context is ignored here; comparison falls through to the single-argument
            // CompareTo supplied by the derived class.
            return CompareTo(obj);
        }

        /// <summary>
        /// Get the object data id
        /// </summary>
        /// <param name="context">The context where the id is used in</param>
        /// <returns>The id</returns>
        public virtual object getDataId(int context)
        {
            // The default id is the handle's id; derived classes may return a different key, such
            // as a name.
            return mHandle.Id;
        }

        /// <summary>
        /// Create a new data object, mainly used for clone() and copyFrom()
        /// </summary>
        /// <param name="newDataType">The creation type as per BrxEnums.NewDataType</param>
        /// <returns>The new object or null if failed</returns>
        public virtual object createNew(NewDataType newDataType)
        {
            // Returning null makes clone-style callers give up; derived classes must override to
            // support copying.
            return null;
        }

        /// <summary>
        /// Copy from the given object
        /// </summary>
        /// <param name="obj">The object to copy from</param>
        /// <param name="context">The copy context</param>
        public virtual void copyFrom(object obj, int context)
        {
        }

        /// <summary>
        /// Get the object data associated with the given GUID
        /// </summary>
        /// <param name="guid">The GUID associated</param>
        /// <param name="data">The data object to return</param>
        /// <returns>
        /// rsOk(0): OK
        /// rsNotSupported(10): Function is not supported in current class
        /// </returns>
        public virtual ResultStatus getData(ref Guid guid, ref BrxObjectData data)
        {
            // The base class holds no GUID-keyed data, so callers must check for rsNotSupported
            // rather than rsOk.
            return ResultStatus.kNotImplementable;
        }

        /// <summary>
        /// Set an owned object
        /// </summary>
        /// <param name="ownedHandle">The handle to the owned object</param>
        /// <param name="objectData">The owned object</param>
        /// <returns>
        /// rsOk(0): OK
        /// rsInvalidInput(3): An argument is not valid, e.g. null
        /// rsFailedToUpdateReference(5): Failed to update reference
        /// </returns>
        public ResultStatus setReference(BrxHandle ownedHandle, BrxObjectData objectData)
        {
            // Both arguments are required; null for either is reported as invalid input, not as a
            // reference failure.
            if (null == ownedHandle)
            {
                return ResultStatus.kInvalidInput;
            }
            if (null == objectData)
            {
                return ResultStatus.kInvalidInput;
            }
            // An object may not reference itself, either by passing its own handle or its own
            // data.
            if (object.ReferenceEquals(mHandle, ownedHandle) || object.ReferenceEquals(this, objectData))
            {
                return ResultStatus.kFail;
            }
            // A non-null handle means this object already referenced something; its back-reference
            // to us is dropped first so that it does not keep a stale entry.
            if (!ownedHandle.isNull())
            {
                // A handle that is set but has no object data cannot be unlinked, so the whole
                // update is refused before anything is changed.
                if (null == ownedHandle.ObjectData)
                {
                    return ResultStatus.kInvalidInput;
                }
                BrxHandleArray array = ownedHandle.ObjectData.mReferencesToMe;
                if (null == array)
                {
                    return ResultStatus.kInvalidInput;
                }
                array.remove(mHandle);
            }
            // The new target records our handle in its list of referrers. The old link is already
            // removed at this point, so a failure here leaves no link at all.
            BrxHandleArray handleArray = objectData.mReferencesToMe;
            if (null == handleArray)
            {
                return ResultStatus.kInvalidInput;
            }
            // The handle is added through its IComparable form, which is the element type the
            // handle array stores.
            IComparable comparable = mHandle;
            handleArray.add(comparable);
            // The owned handle now leads to the new target, so a later call unlinks from it.
            ownedHandle.setHandle(objectData.mHandle);
            ownedHandle.ObjectData = objectData;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Get the handle of object data
        /// </summary>
        /// <returns>The data’s handle</returns>
        public BrxHandle getHandle()
        {
            return mHandle;
        }

        /// <summary>
        /// Get the references to current object
        /// </summary>
        /// <returns>The references to the current object</returns>
        protected BrxHandleArray getReferencesToMe()
        {
            return mReferencesToMe;
        }

        /// <summary>
        /// Methods to release current object, releases members and self
        /// </summary>
        /// <param name="isDisposing">Releases members if true</param>
        protected virtual void Dispose(bool isDisposing)
        {
            // Members are released only on an explicit Dispose. The finally block makes sure the
            // handle is released even if releasing the reference list throws.
            if (isDisposing)
            {
                try
                {
                    mReferencesToMe.Dispose();
                }
                finally
                {
                    mHandle.Dispose();
                }
            }
        }

        /// <summary>
        /// Release this object and its members
        /// </summary>
        public void Dispose()
        {
            // Suppressing finalization after an explicit release avoids a second release pass.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each database data item has a handle
        /// </summary>
        protected readonly BrxHandle mHandle;
        /// <summary>
        /// The database data items may be used by other database data items
        /// </summary>
        protected readonly BrxHandleArray mReferencesToMe;
    }
}
