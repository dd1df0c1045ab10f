/*
 * Base for object data that each own one DrxHandle, created with the object and disposed with it.
 * Identity comes from that handle's Guid: ordering, comparison with handles or bare Guids, and the
 * data id all read it. The persistency and lookup methods return kNotImplementedYet, and createNew
 * and copyFrom do nothing, unless a subclass overrides them.
 */
namespace Jalranix.DrxData {
    using System;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// DrxObjectData.
    /// </summary>
    public abstract partial class DrxObjectData : DrxIData, DrxIPersistency, System.IDisposable {
        
        /// <summary>
        /// The handle of this object data.
        /// </summary>
        protected readonly DrxHandle mHandle;
        
        /// <summary>
        /// Every object data owns a fresh handle.
        /// </summary>
        protected DrxObjectData() {
            // The handle is not a reference and starts with an empty Guid, so getHandle().isNull()
            // stays true until something such as setNewId gives it an id.
            this.mHandle = new DrxHandle(false);
        }
        
        private void destroy() {
        }
        
        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // The handle is disposed even if destroy throws.
            if (disposing) {
                try {
                    this.destroy();
                } finally {
                    ((System.IDisposable)(this.mHandle)).Dispose();
                }
            }
        }
        /// <summary>
        /// The context is ignored; every ordering uses the handle's Guid.
        /// </summary>
        public virtual int CompareTo(object obj, int context) {
            return this.CompareTo(obj);
        }
        
        /// <summary>
        /// Orders object data by their handles.
        /// </summary>
        public virtual int CompareTo(object obj) {
            DrxObjectData other = (obj as DrxObjectData);
            if ((other != null)) {
                return this.mHandle.CompareTo(other.mHandle);
            }
            // Anything that is not object data goes to DrxHandle.CompareTo, so a DrxHandle or a
            // bare Guid is compared with this handle's id, and any other type gives 1.
            return this.mHandle.CompareTo(obj);
        }
        
        /// <summary>
        /// Unlike DrxHandle, this base writes or reads nothing, not even the handle's id.
        /// </summary>
        public virtual Jalranix.DrxEnums.ResultStatus getParameters(DrxPersistencyContext context) {
            return Jalranix.DrxEnums.ResultStatus.kNotImplementedYet;
        }
        
        public virtual Jalranix.DrxEnums.ResultStatus setParameters(DrxPersistencyContext context) {
            return Jalranix.DrxEnums.ResultStatus.kNotImplementedYet;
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
        
        public virtual Jalranix.DrxEnums.ResultStatus getData(ref System.Guid guid, ref DrxObjectData data) {
            return Jalranix.DrxEnums.ResultStatus.kNotImplementedYet;
        }
        
        /// <summary>
        /// Returns the owned handle itself, so calling setNewId or reset on it changes this
        /// object's id and ordering.
        /// </summary>
        public DrxHandle getHandle() {
            return this.mHandle;
        }
        
        
        /// <summary>
        /// The handle returned by getHandle is disposed along with this object.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
