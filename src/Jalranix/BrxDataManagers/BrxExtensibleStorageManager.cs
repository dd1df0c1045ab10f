#region DESCRIPTION

/////////////////////////////////////////////////////////////////////////////////////////
// DESCRIPTION
// The BrxExtensibleStorageManager is a data manager for extensible storage specific operations
/////////////////////////////////////////////////////////////////////////////////////////
#endregion

#region using directives
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;

// REVIT INCLUDES
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Jalranix.BrxData;
using Jalranix.BrxEnums;

#endregion
namespace Jalranix.BrxDataManagers
{
    // ****************
    // ***** CLASS ****
    // ****************
    /// <summary>
    /// The <see cref="BrxExtensibleStorageManager"/>  data manager primarily manages and accesses extensible storage entities
    /// The extensible storage manager is used for direct data access from the buffer object
    /// </summary>
    public class BrxExtensibleStorageManager : IDisposable
    {

        /// <summary/>
        protected Schema mSchema;

        // ************************
        // ***** INITIALIZATION ***
        // ************************
        /// <summary>
        /// Initializes the internal extensible storage schema object
        /// </summary>
        public BrxExtensibleStorageManager()
        {
            mSchema = null;
        }

        /// <summary>
        /// Dispose the object. Internal method.
        /// </summary>
        /// <param name="disposing">A value to indicate if a disposing action is pending.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        // ************************
        // **** PUBLIC METHODS ****
        // ************************
        /// <summary>
        /// Create an extensible storage schema
        /// </summary>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus createSchema()
        {
            // The schema is cached, so it is looked up or built only once per manager.
            if (mSchema != null)
            {
                return ResultStatus.kOk;
            }
            // Find existing schema in case it was already created
            Guid schemaGuid = new Guid("F1FBE36F-6A8D-4A78-858C-72919DA0A0EC");
            // A document may already hold this schema, and building it a second time with the same
            // GUID would fail. So an existing schema is looked up first.
            mSchema = Schema.Lookup(schemaGuid);
            if (mSchema != null)
            {
                return ResultStatus.kOk;
            }

            // Create a new schema for this extensible storage
            Guid newSchemaGuid = new Guid("F1FBE36F-6A8D-4A78-858C-72919DA0A0EC");
            var newSchema = new SchemaBuilder(newSchemaGuid);
            if (newSchema == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Set default schema. Allow Read access to all clients, and Write access to clients from the same vendor
            newSchema.SetReadAccessLevel(AccessLevel.Public);
            // Any client can read the data, but only clients with the same vendor id can write it.
            newSchema.SetWriteAccessLevel(AccessLevel.Vendor);

            // Make sure that the information is delivered to end-user 
            // so it is visible in Schema Editor
            newSchema.SetVendorId("JALRANIX");

            // Set schema names
            newSchema.SetSchemaName("JALRANIXBuildingbook");

            // Create fields

            // parent element field
            FieldBuilder parentElemIdField = newSchema.AddSimpleField("ParentElementId", typeof(Autodesk.Revit.DB.ElementId));
            if (parentElemIdField == null)
            {
                return ResultStatus.kInvalidInput;
            }
            parentElemIdField.SetDocumentation("Revit ElementId to the logical scheme hierarchy parent data.");

            // Next data storage field

            FieldBuilder nextStorageDataField = newSchema.AddSimpleField("NextDataStorage", typeof(Autodesk.Revit.DB.ElementId));
            if (nextStorageDataField == null)
            {
                return ResultStatus.kInvalidInput;
            }
            nextStorageDataField.SetDocumentation("Revit ElementId to the next data storage element.");

            // Data field

            FieldBuilder dataField = newSchema.AddArrayField("Data", typeof(Byte));
            if (dataField == null)
            {
                return ResultStatus.kInvalidInput;
            }
            dataField.SetDocumentation("Byte array data");

            mSchema = newSchema.Finish();

            return ResultStatus.kOk;
        }


        /// <summary>
        /// Create an extensible storage entity
        /// </summary>
        /// <param name="parentElemId">The logical parent <see cref="ElementId"/></param>
        /// <param name="storageElem">The <see cref="Element"/> to store the data to</param>
        /// <param name="bytes">The byte array storing the encoded data</param>
        /// <param name="nByteSize">Thr size of the byte array</param>
        /// <param name="bAddNextStorageElement">Add an additional storage element used for large buffer data which needs to be tripped over multiple <see cref="Element"/></param>
        /// <param name="nextStorageElement">Optional an additional storage <see cref="Element"/> to access</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus createEntity(ElementId parentElemId, ref Element storageElem, byte[] bytes, int nByteSize, [MarshalAs(UnmanagedType.U1)] bool bAddNextStorageElement, ref Element nextStorageElement)
        {
            Entity entity = null;

            if (bytes == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (mSchema == null)
            {
                createSchema();
            }

            Schema schema = mSchema;
            if (schema == null)
            {
                return ResultStatus.kInvalidInput;
            }

            bool bNewEntity = false;

            if (storageElem != null)
            {
                // An existing valid entity is reused. This keeps its NextDataStorage link, so an
                // element already in the chain is overwritten in place.
                entity = storageElem.GetEntity(schema);
                if (entity != null && !entity.IsValid())
                {
                    entity = null;
                }
            }

            if (entity == null)
            {
                // Create a new one
                entity = new Entity(mSchema);
                bNewEntity = true;
                if (entity == null)
                {
                    return ResultStatus.kInvalidInput;
                }
            }

            // Start writing
            if (parentElemId != null)
            {
                var parentField = mSchema.GetField("ParentElementId");
                if (parentField != null)
                {
                    entity.Set(parentField, parentElemId);
                }
            }

            var dataField = mSchema.GetField("Data");
            if (dataField != null)
            {
                List<byte> v = new List<byte>();
                if (v != null)
                {
                    // Resize the array for the output bytes
                    Array.Resize(ref bytes, nByteSize);
                    v.AddRange(bytes);
                    entity.Set<IList<byte>>(dataField, v);
                }
            }

            var nextStorageDataField = mSchema.GetField("NextDataStorage");
            if (nextStorageDataField != null)
            {
                // An existing next link is kept when it is still there, so rewriting a chain
                // reuses its elements instead of adding new ones.
                nextStorageElement = null;
                if (!bNewEntity)
                {

                    var elem2Id = entity.Get<ElementId>(nextStorageDataField);
                    if (elem2Id != null)
                    {
                        nextStorageElement = BrxElementId.getElement(elem2Id);
                    }
                }
                if (bAddNextStorageElement == true)
                {
                    if (nextStorageElement == null)
                    {
                        // A new DataStorage element is created in the current context document to
                        // carry the next part. Creating it needs an open transaction.
                        var dataStorage = DataStorage.Create(BrxContext.currentContext().document());

                        nextStorageElement = dataStorage;
                        if (dataStorage != null)
                        {
                            entity.Set(nextStorageDataField, dataStorage.Id);
                        }
                    }
                }
                else
                {
                    // When no next element is wanted, any chain left over from a longer earlier
                    // write is deleted.
                    deleteEntity(nextStorageElement);
                }
            }

            // Create the data storage element if it is not existing
            if (storageElem == null)
            {
                var elem = DataStorage.Create(BrxContext.currentContext().document());
                storageElem = elem;
                if (elem == null)
                {
                    return ResultStatus.kInvalidInput;
                }
            }

            // Write to the storage element
            storageElem.SetEntity(entity);

            return ResultStatus.kOk;

        }

        /// <summary>
        /// Get an extensible storage entity
        /// </summary>
        /// <param name="storageElem">The <see cref="Element"/> to get the data from</param>
        /// <param name="bytes">The byte array reading the encoded data</param>
        /// <param name="nextStorageElement">Optional an additional storage <see cref="Element"/> to access</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus getEntity(Element storageElem, ref byte[] bytes, ref Element nextStorageElement)
        {
            if (storageElem == null)
            {
                return ResultStatus.kInvalidInput;

            }

            if (mSchema == null)
            {
                createSchema();
            }

            Schema schema = mSchema;
            if (schema == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // If the element has no entity for this schema, InvalidParameter is returned and bytes
            // is left unchanged.
            Entity entity = storageElem.GetEntity(schema);
            if (entity == null || !entity.IsValid())
            {
                return ResultStatus.kInvalidInput;
            }

            nextStorageElement = null;

            var dataField = mSchema.GetField("Data");
            if (dataField != null)
            {
                var dataListV = entity.Get<IList<byte>>(dataField);
                if (dataListV != null)
                {
                    // Resize creates the array when bytes is null, or fits it to the stored
                    // length.
                    Array.Resize(ref bytes, dataListV.Count);
                    dataListV.CopyTo(bytes, 0);

                }
            }

            var nextStorageDataField = mSchema.GetField("NextDataStorage");
            if (nextStorageDataField != null)
            {
                var elem2Id = entity.Get<ElementId>(nextStorageDataField);
                if (elem2Id != null)
                {
                    nextStorageElement = BrxElementId.getElement(elem2Id);
                }
            }

            return ResultStatus.kOk;
        }


        /// <summary>
        /// Find the first storage element of a chain: the one whose entity names the given element
        /// as its logical parent
        /// </summary>
        /// <param name="parentElem">The logical parent <see cref="Element"/></param>
        /// <returns>The storage <see cref="Element"/>, or null when there is none</returns>
        public Element findEntity(Element parentElem)
        {
            if (parentElem == null)
            {
                return null;
            }
            if (mSchema == null)
            {
                createSchema();
            }
            if (mSchema == null)
            {
                return null;
            }
            foreach (Element storageElem in new FilteredElementCollector(parentElem.Document).OfClass(typeof(DataStorage)))
            {
                Entity entity = storageElem.GetEntity(mSchema);
                if (entity != null && entity.IsValid() && entity.Get<ElementId>("ParentElementId") == parentElem.Id)
                {
                    return storageElem;
                }
            }
            return null;
        }
        /// <summary>
        /// Go thru the element chain and delete all elements in this chain
        /// </summary>
        /// <param name="storageElem">The <see cref="Element"/> to delete</param>
        /// <returns>A <see cref="ResultStatus"/>.Succeeded or error code.</returns>
        public ResultStatus deleteEntity(Element storageElem)
        {
            if (mSchema == null)
            {
                createSchema();
            }

            Schema schema = mSchema;
            if (schema == null)
            {
                return ResultStatus.kInvalidInput;
            }

            var nextStorageDataField = mSchema.GetField("NextDataStorage");
            if (nextStorageDataField == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (storageElem != null)
            {
                do
                {
                    // The next id is read before the element is deleted, because it cannot be read
                    // once the element is gone.
                    var elem = storageElem;
                    storageElem = null;

                    Entity entity = elem.GetEntity(mSchema);
                    if (entity != null)
                    {

                        if (!entity.IsValid())
                        {
                            entity = null;
                        }
                        if (entity != null)
                        {
                            var elem2Id = entity.Get<ElementId>(nextStorageDataField);
                            if (elem2Id != null)
                            {
                                storageElem = BrxElementId.getElement(elem2Id);
                            }
                            else
                            {
                                storageElem = null;
                            }
                        }
                    }
                    // The element itself is always deleted, even when it has no valid entity; such
                    // an element ends the chain.
                    BrxUtil.deleteElement(elem);
                }
                while (storageElem != null);
            }
            return ResultStatus.kOk;
        }

        /// <summary/>
        private static BrxExtensibleStorageManager mInstance = null;

        /// <summary>
        /// Get the singleton instance off this extensible storage manager
        /// </summary>
        /// <returns>A reference to the extensible storage manager</returns>
        public static BrxExtensibleStorageManager instance()
        {
            // This is a lazy singleton and is not thread-safe. Revit API calls run on one thread.
            if (mInstance == null)
            {
                mInstance = new BrxExtensibleStorageManager();
                if (mInstance == null)
                {
                    return null;
                }
            }

            return mInstance;
        }

        // Public implementation of Dispose pattern call open.
        /// <summary>
        /// Disposes and frees unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        // Public implementation of Dispose pattern call close.

    }
}
