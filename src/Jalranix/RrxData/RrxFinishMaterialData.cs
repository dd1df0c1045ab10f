/*
 * Stores, compares and persists one finish-material record: the material tag element ids attached
 * to an owner, where the owner kind decides which key fields identify it. Static helpers search,
 * gather, count and delete these records inside an RrxArray, and CompareTo acts as the key that
 * find matches against. Persistence uses Revit extensible storage: getPersistencySchema looks up
 * or builds the schema, fillOutSchema writes an Entity, and fillInSchema reads one back by the
 * same field names. Dispose passes disposal on to the two element ids and the tag array.
 */
using System;

using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Jalranix.RrxData
{
    public class RrxFinishMaterialData : RrxIData, RrxIPersistency, IDisposable
    {
        /// <summary>
        /// The numeric values are what the OwnerType storage field holds, and CompareTo orders
        /// records of different kinds by them, so a kElement (0) record sorts before a kFilling (3)
        /// record.
        /// </summary>
        public enum EOwnerType
        {
            kInvalid = -1,
            kElement = 0,
            kARQData = 1,
            kSubareaNumerical = 2,
            kFilling = 3,
        };

        /// <summary>
        /// Shared static instance built with default field values; since it is a public mutable
        /// field, a change made through it is seen by every user of the field.
        /// </summary>
        public static RrxFinishMaterialData mDefaultData = new RrxFinishMaterialData();

        /// <summary>
        /// Ids of the tag elements owned by this record; deleteElements removes those elements, and
        /// the static helpers gather or count them.
        /// </summary>
        private readonly RrxElementIdArray mMaterialTags = new RrxElementIdArray();

        /// <summary>
        /// Selects which of the key fields below CompareTo looks at.
        /// </summary>
        private EOwnerType mOwnerType;

        private readonly RrxElementId mElementId = new RrxElementId();

        private readonly RrxElementId mRoomId = new RrxElementId();

        /// <summary>
        /// Key field only for kSubareaNumerical owners.
        /// </summary>
        private int mnOwningUniqueId;

        /// <summary>
        /// Last tie-breaker for kFilling owners, after the element id and the room id.
        /// </summary>
        private int mnOwningFillingFaceId;

        /// <summary>
        /// Not part of the comparison key; countPrecedingMaterialTags compares it with a caller's
        /// index, and it is persisted as Index.
        /// </summary>
        private int mnIndex;

        /// <summary>
        /// Only context -1 performs a real comparison; any other context returns the fixed value
        /// -10 without inspecting obj.
        /// </summary>
        public virtual int CompareTo(object obj, int context)
        {
            if (context == -1)
                return CompareTo(obj);
            else
                return -10;
        }

        /// <summary>
        /// Orders first by owner kind, then by the key fields that kind uses: kARQData records all
        /// compare equal, kSubareaNumerical compares the owning unique id, kElement the element id,
        /// and kFilling the element id, then the room id, then the filling face id. For example,
        /// two kFilling records with equal element and room ids and face ids 4 and 7 give a
        /// negative result from the first. An obj that is null or of another class yields 1.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            int nCompare;
            RrxFinishMaterialData rrxFinishMaterialData = obj as RrxFinishMaterialData;
            if (rrxFinishMaterialData == null)
                return 1;
            else
            {
                var ownerType = this.mOwnerType;
                if (ownerType != rrxFinishMaterialData.mOwnerType)
                    return ((int)ownerType).CompareTo((int)rrxFinishMaterialData.mOwnerType);
                if (ownerType == RrxFinishMaterialData.EOwnerType.kARQData)
                    return 0;
                if (ownerType == RrxFinishMaterialData.EOwnerType.kSubareaNumerical)
                {
                    return this.mnOwningUniqueId.CompareTo(rrxFinishMaterialData.mnOwningUniqueId);
                }

                // The element id comparison is computed once here and shared by the kElement and
                // kFilling branches.
                nCompare = this.mElementId.CompareTo(rrxFinishMaterialData.mElementId);
                if (this.mOwnerType == RrxFinishMaterialData.EOwnerType.kElement)
                    return nCompare;
                if (this.mOwnerType == RrxFinishMaterialData.EOwnerType.kFilling)
                {
                    if (nCompare != 0)
                        return nCompare;
                    nCompare = this.mRoomId.CompareTo(rrxFinishMaterialData.mRoomId);
                    if (nCompare != 0)
                        return nCompare;
                    return this.mnOwningFillingFaceId.CompareTo(rrxFinishMaterialData.mnOwningFillingFaceId);
                }
                return -1;
            }
        }

        /// <summary>
        /// Returns the owner kind, boxed, as the record's identifier.
        /// </summary>
        public virtual object getDataId(int context)
        {
            return this.mOwnerType; ;
        }

        public virtual object createNew()
        {
            return new RrxFinishMaterialData();
        }

        public virtual ResultStatus getParameters(RrxPersistencyContext context)
        {
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus setParameters(RrxPersistencyContext context)
        {
            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Copies every field, including the index. The readonly id members cannot be reassigned,
        /// so they are updated in place through setElement, and the tag list is cleared before the
        /// other record's tags are appended, so old tags do not linger. An obj of another type
        /// leaves this record unchanged.
        /// </summary>
        public virtual void copyFrom(object obj, int context)
        {

            var other = obj as RrxFinishMaterialData;
            if (other == null)
                return;
            mOwnerType = other.mOwnerType;
            mElementId.setElement(other.mElementId);
            mRoomId.setElement(other.mRoomId);
            mnOwningUniqueId = other.mnOwningUniqueId;
            mnOwningFillingFaceId = other.mnOwningFillingFaceId;
            mnIndex = other.mnIndex;
            mMaterialTags.Clear();
            mMaterialTags.add(other.mMaterialTags);
        }

        /// <summary>
        /// Always replaces entity with a fresh one on this schema; whatever entity the caller
        /// passed in is discarded.
        /// </summary>
        public virtual void fillOutSchema(ref Entity entity)
        {
            var schema = getPersistencySchema();
            entity = new Entity(schema);
            var elementIdField = schema.GetField("ElementID");
            var roomIdField = schema.GetField("RoomID");
            var materialTagsField = schema.GetField("MaterialTags");
            var ownerTypeField = schema.GetField("OwnerType");
            var owningUIDField = schema.GetField("OwningUID");
            var indexField = schema.GetField("Index");
            var owningUFIDField = schema.GetField("OwningUFID");
            // The same local is reset to null before each child call, so a child that sets nothing
            // cannot carry the previous child's entity into the wrong field; a null child result
            // leaves that sub-entity field unset.
            Entity elementEntity = null;
            mElementId.fillOutSchema(ref elementEntity);
            if (elementEntity != null)
                entity.Set<Entity>(elementIdField, elementEntity);
            elementEntity = null;
            mRoomId.fillOutSchema(ref elementEntity);
            if (elementEntity != null)
                entity.Set<Entity>(roomIdField, elementEntity);
            elementEntity = null;
            mMaterialTags.fillOutSchema(ref elementEntity);
            if (elementEntity != null)
                entity.Set<Entity>(materialTagsField, elementEntity);
            // The owner type is stored as its enum number, so kFilling is stored as 3.
            entity.Set<int>(ownerTypeField, (int)mOwnerType);
            entity.Set<int>(owningUIDField, mnOwningUniqueId);
            entity.Set<int>(indexField, mnIndex);
            entity.Set<int>(owningUFIDField, mnOwningFillingFaceId);
        }

        /// <summary>
        /// Reads back each field that fillOutSchema writes, using the same field names; the int
        /// stored in OwnerType is cast directly to EOwnerType.
        /// </summary>
        public virtual void fillInSchema(Entity entity)
        {
            var persistencySchema = getPersistencySchema();
            Field elementIdField = persistencySchema.GetField("ElementID");
            var roomIdField = persistencySchema.GetField("RoomID");
            var materialTagsField = persistencySchema.GetField("MaterialTags");
            var ownerTypeField = persistencySchema.GetField("OwnerType");
            var owningUIDField = persistencySchema.GetField("OwningUID");
            var indexField = persistencySchema.GetField("Index");
            var owningUFIDField = persistencySchema.GetField("OwningUFID");
            Entity elementEntity = entity.Get<Entity>(elementIdField);
            this.mElementId.fillInSchema(elementEntity);
            Entity roomEntity = entity.Get<Entity>(roomIdField);
            mRoomId.fillInSchema(roomEntity);
            Entity materialTagsEntity = entity.Get<Entity>(materialTagsField);
            mMaterialTags.fillInSchema(materialTagsEntity);
            mOwnerType = (EOwnerType)entity.Get<int>(ownerTypeField);
            mnOwningUniqueId = entity.Get<int>(owningUIDField);
            mnIndex = entity.Get<int>(indexField);
            mnOwningFillingFaceId = entity.Get<int>(owningUFIDField);
        }

        /// <summary>
        /// Looks the schema up by its fixed GUID and builds it only when none is registered yet, so
        /// repeated calls reuse one schema.
        /// </summary>
        public static Schema getPersistencySchema()
        {
            // These calls run first for their side effect, ahead of this schema naming their GUIDs
            // as sub-schemas.
            RrxElementId.getPersistencySchema();
            RrxElementIdArray.getPersistencySchema();
            Schema schemaByGuid = Schema.Lookup(getSchemaGUID());
            if (schemaByGuid != null)
                return schemaByGuid;
            var schemaBuilder = new SchemaBuilder(getSchemaGUID());
            schemaBuilder.SetSchemaName("RrxFinishMaterialData");
            // Anyone may read the stored data, but writing is limited to the vendor id set below.
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
            schemaBuilder.SetVendorId("JALRANIX");
            Guid realm = new Guid("01E82898-A3DA-4491-B71F-2A60AB9D3FAB");
            schemaBuilder.SetApplicationGUID(realm);
            // Field names here must match the strings passed to GetField in fillOutSchema and
            // fillInSchema; ElementID and RoomID share the element id sub-schema, while
            // MaterialTags uses the id array sub-schema.
            var fieldBuilder = schemaBuilder.AddSimpleField("ElementID", typeof(Entity));
            fieldBuilder.SetDocumentation("element ID");
            Guid guid = RrxElementId.getSchemaGUID();
            fieldBuilder.SetSubSchemaGUID(guid);
            var fieldBuilder2 = schemaBuilder.AddSimpleField("RoomID", typeof(Entity));
            fieldBuilder2.SetDocumentation("room ID");
            Guid guid2 = RrxElementId.getSchemaGUID();
            fieldBuilder2.SetSubSchemaGUID(guid2);
            var fieldBuilder3 = schemaBuilder.AddSimpleField("MaterialTags", typeof(Entity));
            fieldBuilder3.SetDocumentation("Material tags");
            Guid guid3 = RrxElementIdArray.getSchemaGUID();
            fieldBuilder3.SetSubSchemaGUID(guid3);
            var fieldBuilder4 = schemaBuilder.AddSimpleField("OwnerType", typeof(int));
            fieldBuilder4.SetDocumentation("Type of owner");
            var fieldBuilder5 = schemaBuilder.AddSimpleField("OwningUID", typeof(int));
            fieldBuilder5.SetDocumentation("UID");
            var fieldBuilder6 = schemaBuilder.AddSimpleField("OwningUFID", typeof(int));
            fieldBuilder6.SetDocumentation("UFID");
            var fieldBuilder7 = schemaBuilder.AddSimpleField("Index", typeof(int));
            fieldBuilder7.SetDocumentation("Index");
            return schemaBuilder.Finish();
        }

        /// <summary>
        /// Fixed identity of the stored data; entities already saved in documents are found only
        /// under this GUID.
        /// </summary>
        public static Guid getSchemaGUID()
        {
            var guid = new Guid("E647F546-5EEA-43ef-9523-D36BB25DCB70");
            return guid;
        }

        /// <summary>
        /// Builds a temporary key from the owner fields and looks it up in arr, using CompareTo. A
        /// match is written to data; a miss leaves data untouched and returns
        /// kNotFound.
        /// </summary>
        public static ResultStatus getMaterialTagData(RrxArray arr, EOwnerType type, Element element, Element elementRoom, int owningUniqueId, int owningFillingFaceId, ref RrxFinishMaterialData data)
        {
            RrxFinishMaterialData rrxFinishMaterialData = null;
            ResultStatus resultStatus;
            int value;
            // The temporary key is disposed when the block ends, including on the early return.
            using (var d = new RrxFinishMaterialData())
            {
                value = -1;
                if (arr == null)
                    return ResultStatus.kInvalidInput;
                // Only the fields that CompareTo uses for the given type matter: for kElement only
                // element is compared, so elementRoom and the two ids can hold anything.
                d.mOwnerType = type;
                d.mElementId.setElement(element);
                d.mRoomId.setElement(elementRoom);
                d.mnOwningUniqueId = owningUniqueId;
                d.mnOwningFillingFaceId = owningFillingFaceId;
                // On a match, value holds the position of the found item. If that item is not of
                // this class, data becomes null while kFound is still returned.
                if (arr.find(d, ref value))
                {
                    data = arr.getAt(value) as RrxFinishMaterialData;
                    resultStatus = ResultStatus.kFound;
                }
                else
                    resultStatus = ResultStatus.kNotFound;
            }
            return resultStatus;
        }

        /// <summary>
        /// Walks the array from the last item to the first and deletes the tag elements of each
        /// finish record, skipping items of other types. The status returned comes from the last
        /// deletion done, which is the record at the lowest index, or kOk if the array holds no
        /// such record.
        /// </summary>
        public static ResultStatus deleteElements(RrxArray arr)
        {
            ResultStatus resultStatus = ResultStatus.kOk;
            if (arr == null)
                return ResultStatus.kInvalidInput;
            for (int i = arr.size() - 1; i >= 0; i--)
            {
                if (arr.getAt(i) is RrxFinishMaterialData rrxFinishMaterialData)
                {
                    resultStatus = RrxUtil.deleteElements(rrxFinishMaterialData.mMaterialTags, true);
                }
            }
            return resultStatus;
        }

        /// <summary>
        /// Deletes only this record's tag elements and passes the status through.
        /// </summary>
        public ResultStatus deleteElements()
        {
            return RrxUtil.deleteElements(this.mMaterialTags, true);
        }

        /// <summary>
        /// Returns the live list, so callers change this record's tags directly.
        /// </summary>
        public RrxElementIdArray MaterialTags
        {
            get
            {
                return this.mMaterialTags;
            }
        }

        public RrxElementId ElementId
        {
            get
            {
                return this.mElementId;
            }
        }

        public RrxElementId RoomId
        {
            get
            {
                return this.mRoomId;
            }
        }

        public EOwnerType OwnerType
        {
            get
            {
                return this.mOwnerType;
            }
            set
            {
                this.mOwnerType = value;
            }
        }

        public int OwningUniqueId
        {
            get
            {
                return this.mnOwningUniqueId;
            }
            set
            {
                this.mnOwningUniqueId = value;
            }
        }

        public int OwningFillingFaceId
        {
            get
            {
                return this.mnOwningFillingFaceId;
            }
            set
            {
                this.mnOwningFillingFaceId = value;
            }
        }

        public int Index
        {
            get
            {
                return this.mnIndex;
            }
            set
            {
                this.mnIndex = value;
            }
        }

        /// <summary>
        /// Appends the tags of every finish record to elementIdArray without clearing it; because
        /// the loop runs backwards, tags of later items are appended first.
        /// </summary>
        public static ResultStatus getElements(RrxArray arr, RrxElementIdArray elementIdArray)
        {
            if (arr == null)
                return ResultStatus.kInvalidInput;
            if (elementIdArray == null)
                return ResultStatus.kInvalidInput;
            for (int i = arr.size() - 1; i >= 0; --i)
            {
                if (arr.getAt(i) is RrxFinishMaterialData rrxFinishMaterialData)
                    elementIdArray.add(rrxFinishMaterialData.mMaterialTags);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Sums the tag counts of records whose Index is below currentIndex, whatever their
        /// position in the array. Example: records with Index 0 holding 2 tags, Index 1 holding 3
        /// and Index 2 holding 1, with currentIndex 2, give 5. A null array gives 0.
        /// </summary>
        public static int countPrecedingMaterialTags(RrxArray arr, int currentIndex)
        {
            int num = 0;
            if (arr == null)
                return 0;
            for (int i = arr.size() - 1; i >= 0; --i)
            {
                if (arr.getAt(i) is RrxFinishMaterialData rrxFinishMaterialData)
                {
                    if (rrxFinishMaterialData.mnIndex < currentIndex)
                    {
                        RrxElementIdArray rrxElementIdArray = rrxFinishMaterialData.mMaterialTags;
                        num += rrxElementIdArray.Size;
                    }
                }
            }
            return num;
        }

        public void releaseResources()
        {
        }

        /// <summary>
        /// The nested try/finally blocks make sure the element id and the tag array are still
        /// disposed if disposing an earlier member throws; with false nothing is touched.
        /// </summary>
        protected virtual void Dispose(bool flag)
        {
            if (flag)
            {
                try
                {
                    ((IDisposable)mRoomId).Dispose();
                }
                finally
                {
                    try
                    {
                        ((IDisposable)mElementId).Dispose();
                    }
                    finally
                    {
                        ((IDisposable)mMaterialTags).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the managed cleanup, then suppresses finalization for this object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
