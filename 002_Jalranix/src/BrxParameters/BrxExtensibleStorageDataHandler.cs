#region Module Description
/////////////////////////////////////////////////////////////////////////////////////////
// .NET Class Jalranix.BrxParameters.BrxExtensibleStorageDataHandler
// The data handler interface holding extensible storage data.
/////////////////////////////////////////////////////////////////////////////////////////
#endregion

#region using directives
using System;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxData;

#endregion

namespace Jalranix.BrxParameters
{
    /// <summary>
    /// The BrxExtensibleStorageDataHandler provides an interface to access and handle the persistent data representation.
    /// A data handler is used for a logic level abstraction access to the data. The data handler can have different implementations.
    /// This interface provides an extensible storage based one.
    /// This handler opens up logical low level functions in order to have a fine grained control over data aggregation and ownership.
    /// In reality one still needs to create a data handler along with a data buffer, a data parameter definition and a parameters manager to have
    /// the proper functional context operating on a specific data item.
    /// </summary>
    /// <seealso cref="BrxIPersistency" />
    public partial class BrxExtensibleStorageDataHandler : BrxIPersistency, IDisposable
    {
        public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        /// <summary/>
        readonly BrxElementId mStorageElemId = new BrxElementId();
        /// <summary/>
        BrxIPersistency mData;
        /// <summary/>
        bool mbDataGetParameters;

        /// <summary>
        /// Gets the first storage element.
        /// </summary>
        public BrxElementId StorageElemId
        {
            get
            {
                return mStorageElemId;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the data was read or not.
        /// </summary>
        public bool DataGetParameters
        {
            // The bool is marshalled as a single byte for native callers.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbDataGetParameters;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mbDataGetParameters = value;
            }
        }

        /// <summary>
        /// Dispose the object. Internal method.
        /// </summary>
        /// <param name="disposing">A value to indicate if a disposing action is pending.</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // Dispose the storage element id
                    mStorageElemId.Dispose();
                }
            }
        }

        /// <summary>
        /// Disposes and frees unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put clean-up code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
