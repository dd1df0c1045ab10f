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
using Jalranix.BrxDataManagers;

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
        public BrxExtensibleStorageDataHandler()
        {
        }

        /// <summary>
        /// A handler that reads and writes data through extensible storage.
        /// </summary>
        public BrxExtensibleStorageDataHandler(BrxIPersistency data)
        {
            mData = data;
        }

        /// <summary>
        /// Reads the data from its storage element: the one read or written last, else the one
        /// whose entity names the context's element as its parent. kNotFound when there is none.
        /// </summary>
        public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            if (context == null || mData == null)
                return ResultStatus.kInvalidInput;

            Element storageElem = mStorageElemId.getElement() ?? BrxExtensibleStorageManager.instance().findEntity(context.Element);
            if (storageElem == null)
                return ResultStatus.kNotFound;
            mStorageElemId.setElement(storageElem);

            using (BrxExtensibleStorageBufferData bufferData = new BrxExtensibleStorageBufferData())
            {
                int version = 0;
                bufferData.beginGetParametersES(storageElem);
                ResultStatus res = bufferData.beginGetParameters(ref version);
                context.BufferData = bufferData;
                if (res == ResultStatus.kOk)
                    res = mData.getParameters(context);
                if (res == ResultStatus.kOk)
                    res = bufferData.endGetParameters();
                context.BufferData = null;
                mbDataGetParameters = true;
                return res;
            }
        }

        /// <summary>
        /// Writes the data to its storage element (see getParameters); a new one names the
        /// context's element as its parent, so that a later run finds it.
        /// </summary>
        public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            if (context == null || mData == null)
                return ResultStatus.kInvalidInput;

            Element storageElem = mStorageElemId.getElement() ?? BrxExtensibleStorageManager.instance().findEntity(context.Element);
            Element nextStorageElem = null;
            if (storageElem == null && context.Element != null)
                BrxExtensibleStorageManager.instance().createEntity(context.Element.Id, ref storageElem, new byte[0], 0, false, ref nextStorageElem);

            using (BrxExtensibleStorageBufferData bufferData = new BrxExtensibleStorageBufferData())
            {
                bufferData.StorageElem = storageElem;
                bufferData.beginSetParameters(1);
                context.BufferData = bufferData;
                ResultStatus res = mData.setParameters(context);
                context.BufferData = null;
                bufferData.endSetParameters();
                bufferData.endSetParametersES(ref storageElem);
                mStorageElemId.setElement(bufferData.StorageElem);
                return res;
            }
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
