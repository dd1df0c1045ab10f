namespace Jalranix.RrxData {
    using System;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// RrxObjectData.
    /// </summary>
    public abstract partial class RrxObjectData : RrxIData, RrxIPersistency, System.IDisposable {
        
        /// <summary>
        /// The handle of this object data.
        /// </summary>
        protected readonly RrxHandle mHandle;
        
        /// <summary>
        /// The handles of the object data referencing this one.
        /// </summary>
        protected readonly RrxHandleArray mReferencesToMe;
        
        /// <summary>
        /// Every object data owns a fresh handle, which leads to it, and an empty list of the
        /// handles referring to it.
        /// </summary>
        protected RrxObjectData() {
            this.mHandle = new RrxHandle(false);
            this.mHandle.ObjectData = this;
            this.mReferencesToMe = new RrxHandleArray();
        }
        
        private void destroy() {
        }
        
        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // The nested finally blocks make sure the back-reference list and then the handle are
            // disposed even if destroy or an earlier Dispose throws. The handle is always disposed
            // last.
            if (disposing) {
                try {
                    this.destroy();
                } finally {
                    try {
                        ((System.IDisposable)(this.mReferencesToMe)).Dispose();
                    }
                    finally {
                        ((System.IDisposable)(this.mHandle)).Dispose();
                    }
                }
            }
        }
        
        public virtual int CompareTo(object obj, int context) {
            return this.CompareTo(obj);
        }
        
        /// <summary>
        /// Orders object data by their handles.
        /// </summary>
        public virtual int CompareTo(object obj) {
            RrxObjectData other = (obj as RrxObjectData);
            if ((other != null)) {
                return this.mHandle.CompareTo(other.mHandle);
            }
            return this.mHandle.CompareTo(obj);
        }
        
        public virtual Jalranix.RrxEnums.ResultStatus getParameters(RrxPersistencyContext context) {
            return Jalranix.RrxEnums.ResultStatus.kNotImplementedYet;
        }
        
        public virtual Jalranix.RrxEnums.ResultStatus setParameters(RrxPersistencyContext context) {
            return Jalranix.RrxEnums.ResultStatus.kNotImplementedYet;
        }
        
        public virtual object getDataId(int context) {
            // The id is this object's handle Guid, boxed as object.
            return this.mHandle.Id;
        }
        
        public virtual object createNew() {
            return null;
        }
        
        public virtual void copyFrom(object obj, int context) {
        }
        
        public virtual Jalranix.RrxEnums.ResultStatus getData(ref System.Guid guid, ref RrxObjectData data) {
            return Jalranix.RrxEnums.ResultStatus.kNotImplementedYet;
        }
        
        /// <summary>
        /// setReference.
        /// </summary>
        /// <param name="ownedHandle"></param>
        /// <param name="objectData"></param>
        public Jalranix.RrxEnums.ResultStatus setReference(RrxHandle ownedHandle, RrxObjectData objectData) {
            // A null handle or null target returns EwwError and changes nothing.
            if ((ownedHandle == null)) {
                return Jalranix.RrxEnums.ResultStatus.kError;
            }
            if ((objectData == null)) {
                return Jalranix.RrxEnums.ResultStatus.kError;
            }
            // A self-reference is refused: if ownedHandle is this object's own handle or
            // objectData is this object, EwwAlreadyExist is returned and no list changes.
            if ((!object.ReferenceEquals(this.mHandle, ownedHandle) 
                        && !object.ReferenceEquals(this, objectData))) {
                // An empty handle refers to nothing, so there is no old back-reference to remove.
                if ((ownedHandle.isNull() == false)) {
                    if ((ownedHandle.ObjectData == null)) {
                        return Jalranix.RrxEnums.ResultStatus.kError;
                    }
                    RrxHandleArray ownedReferences = ownedHandle.ObjectData.mReferencesToMe;
                    if ((ownedReferences == null)) {
                        return Jalranix.RrxEnums.ResultStatus.kError;
                    }
                    // This object is removed from the old target's back-references before it is
                    // added to the new one, so it stays listed only under its current target.
                    ownedReferences.remove(this.mHandle);
                }
                RrxHandleArray referencesToMe = objectData.mReferencesToMe;
                // Failing here returns after the removal above, so the old back-reference is
                // already gone.
                if ((referencesToMe == null)) {
                    return Jalranix.RrxEnums.ResultStatus.kError;
                }
                referencesToMe.add(this.mHandle);
                // The owned handle now leads to the new target, so a later call unlinks from it.
                ownedHandle.setHandle(objectData.mHandle);
                return Jalranix.RrxEnums.ResultStatus.kOk;
            }
            return Jalranix.RrxEnums.ResultStatus.kAlreadyInList;
        }
        
        public RrxHandle getHandle() {
            return this.mHandle;
        }
        
        protected RrxHandleArray getReferencesToMe() {
            return this.mReferencesToMe;
        }
        
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
