/*
 * Identifies an object data by a Guid and holds a direct link to that object data. A handle starts
 * with Guid.Empty, which isNull treats as empty, until setNewId gives it a random id or setHandle
 * copies another handle's id and data. Handles compare by id alone. copyFrom copies all four
 * fields, while setHandle and op_Assign copy only the id and the object data.
 */
namespace Jalranix.RrxData {
    using System;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// RrxHandle - The handle associated with an RrxObjectData,
    /// used to access the object data from other elements.
    /// </summary>
    /// <remarks>
    /// Contains a unique id, the id of the corresponding object data
    /// and the object data itself.
    /// </remarks>
    public partial class RrxHandle : RrxIData, RrxIPersistency, System.IDisposable {
        
        /// <summary>
        /// Set by the constructor and copied only by copyFrom; setHandle leaves it unchanged.
        /// ToString shows it.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)] 
        private bool mbIsReference;
        
        private System.Guid mId;
        
        /// <summary>
        /// In this class it is written only by copyFrom and read only by ToString.
        /// </summary>
        private System.Guid mObjectDataId;
        
        private RrxObjectData mObjectData;
        
        public RrxHandle([MarshalAs(UnmanagedType.U1)] bool bReference) {
            this.mbIsReference = bReference;
            this.mObjectData = null;
            this.mId = System.Guid.Empty;
        }
        
        private void destroy() {
        }
        
        public RrxObjectData ObjectData {
            get {
                return this.mObjectData;
            }
            set {
                this.mObjectData = value;
            }
        }
        
        /// <summary>
        /// The Guid is returned boxed as a ValueType.
        /// </summary>
        public System.ValueType Id {
            get {
                return this.mId;
            }
        }
        
        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.destroy();
            }
        }
        
        public virtual int CompareTo(object obj, int context) {
            return this.CompareTo(obj);
        }
        
        /// <summary>
        /// Orders handles by their Guid; a bare Guid is compared with this handle's id.
        /// </summary>
        public virtual int CompareTo(object obj) {
            RrxHandle other = (obj as RrxHandle);
            if ((other != null)) {
                return this.mId.CompareTo(other.mId);
            }
            if ((obj is System.Guid)) {
                return this.mId.CompareTo((System.Guid)obj);
            }
            // Anything that is neither a handle nor a Guid, including null, sorts after this
            // handle, so equals(null) is false.
            return 1;
        }
        
        public virtual Jalranix.RrxEnums.ResultStatus getParameters(RrxPersistencyContext context) {
            return Jalranix.RrxEnums.ResultStatus.kNotImplementedYet;
        }
        
        public virtual Jalranix.RrxEnums.ResultStatus setParameters(RrxPersistencyContext context) {
            return Jalranix.RrxEnums.ResultStatus.kNotImplementedYet;
        }
        
        public virtual object getDataId(int context) {
            return this.mId;
        }
        
        public virtual object createNew() {
            return null;
        }
        
        public virtual void copyFrom(object obj, int context) {
            RrxHandle other = (obj as RrxHandle);
            if ((other == null)) {
                return;
            }
            this.mbIsReference = other.mbIsReference;
            this.mId = other.mId;
            this.mObjectDataId = other.mObjectDataId;
            this.mObjectData = other.mObjectData;
        }
        
        /// <summary>
        /// RrxHandle.operator.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public RrxHandle op_Assign(RrxHandle data) {
            // Copies only what setHandle copies, then returns this handle so calls can be chained.
            this.setHandle(data);
            return this;
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isNull() {
            // Stays true until setNewId or setHandle gives the handle a non-empty id; reset makes
            // it true again.
            return (this.mId == System.Guid.Empty);
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public bool equals(RrxHandle handle) {
            return (this.CompareTo(handle) == 0);
        }
        
        /// <summary>
        /// A null handle leaves this one unchanged; mObjectDataId and mbIsReference are kept.
        /// </summary>
        public void setHandle(RrxHandle handle) {
            if ((handle == null)) {
                return;
            }
            this.mId = handle.mId;
            this.mObjectData = handle.mObjectData;
        }
        
        /// <summary>
        /// Only the id is cleared; ObjectData still points to the same object.
        /// </summary>
        public void reset() {
            this.mId = System.Guid.Empty;
        }
        
        /// <summary>
        /// Sets this to refer to a new data item
        /// </summary>
        public void setNewId() {
            System.Guid newId = System.Guid.NewGuid();
            this.mId = newId;
        }
        
        public override string ToString() {
            // The lines are separated by a literal "\n", whatever the platform's newline is.
            return string.Format("Id: {0}\nObjectDataId: {1}\nIsReference: {2}", this.mId, this.mObjectDataId, this.mbIsReference);
        }
        
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
