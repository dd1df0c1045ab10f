/*
 * Stores a quantity-ID marker's data on a Revit element through extensible storage, and places the
 * marker and its finish-material tags in plan views. setParameters writes the fields into an
 * entity of the getPersistencySchema schema via fillOutSchema. getParameters reads them back via
 * fillInSchema, then derives the leader position, plan view and finish surface type from the
 * element. Callers set State, and flushData acts on it: it creates a new finish-surface instance,
 * moves the existing one, recomputes and rewrites it, or deletes it. getTagLocation supplies the
 * default leader point and outward direction from the owning segment, the owning element's
 * location or its bounding box. Metre distances are turned into model lengths through the current
 * context's units.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxDataManagers;
using Jalranix.RrxGeometry;

namespace Jalranix.RrxData
{
    /// <summary>
    /// The COM Guid is the same value that getPersistencySchema uses as the extensible-storage
    /// schema GUID.
    /// </summary>
    [Guid("3D32ABC3-90A4-466e-B149-3A2C37CE6F30")]
    public class RrxQuantityIdData : RrxParametersData
    {
        #region Variable

        /// <summary>
        /// Stored as BackupID. IsValid needs it above zero. createNewMaterialTag shifts material
        /// tags sideways by the number of characters in its decimal form.
        /// </summary>
        private int mId;
        /// <summary>
        /// The element this ID belongs to. IsValid needs it to resolve, and getTagLocation takes
        /// the default position from its location or bounding box.
        /// </summary>
        private readonly RrxElementId mOwningElement = new RrxElementId();
        /// <summary>
        /// Room whose level gives the elevation that leader and tag drop to. Its boundary decides
        /// which side of a segment or wall the tag goes on.
        /// </summary>
        private readonly RrxElementId mOwningRoom = new RrxElementId();
        /// <summary>
        /// When set, it takes precedence over the owning element: its midpoint becomes the leader
        /// point and the perpendicular of start-to-end becomes the direction. It is stored as a
        /// type code plus three points, and type code 6 reads back as null.
        /// </summary>
        private RrxCurveCore mOwningSegment;
        /// <summary>
        /// Persisted as OwningUniqueId; reset sets it to -1.
        /// </summary>
        private int mnOwningUniqueId;
        /// <summary>
        /// Where the tag text sits. The placement code puts it 0.4 m from the leader along the
        /// outward direction, plus 0.015 m along Y.
        /// </summary>
        private XYZ mTagPosition;
        /// <summary>
        /// Not persisted. getParameters rebuilds it from the element's location point, and
        /// createNewMaterialTag mirrors tags through it.
        /// </summary>
        private XYZ mLeaderPosition;
        /// <summary>
        /// Not persisted. processExistingState applies it to the leader point only in the
        /// owning-element case, and reset sets it to identity.
        /// </summary>
        private Transform mTrans;
        private readonly RrxElementId mTagElement = new RrxElementId();
        /// <summary>
        /// Not persisted. setTagParameters replaces it only with an element that
        /// RrxUtil.isValidElement accepts.
        /// </summary>
        private readonly RrxElementId mTagType = new RrxElementId();
        /// <summary>
        /// The family type that createNewInstForTag instantiates. getParameters refills it from the
        /// element's own type.
        /// </summary>
        private readonly RrxElementId mFinishSurfaceSymbolType = new RrxElementId();
        /// <summary>
        /// Set by createNewMaterialTag and persisted as FinishMaterial.
        /// </summary>
        private readonly RrxElementId mFinishMaterialSymbolType = new RrxElementId();
        /// <summary>
        /// Plan view whose generating level gives the elevation of new instances. getParameters
        /// picks it by height; setTagParameters takes it as given.
        /// </summary>
        private readonly RrxElementId mPlanView = new RrxElementId();
        /// <summary>
        /// Pending action for flushData: -1 does nothing, 0 deletes, 1 repositions, 2 creates and 3
        /// updates. The value 4 makes IsValid false, so flushData deletes.
        /// </summary>
        private int mState;
        /// <summary>
        /// Holds RrxFinishMaterialData entries. flushData deletes their elements together with this
        /// object's element.
        /// </summary>
        private readonly Jalranix.RrxUtils.RrxArray mMaterialTags = new Jalranix.RrxUtils.RrxArray();
        private bool mbIsImported;
        private int mnRequestCount;

        #endregion

        #region Function

        /// <summary>
        /// Writes this object's data onto the element as an extensible-storage entity. Writing
        /// needs the schema's vendor write access, so without it nothing is stored and kNotExecutable
        /// is returned. The element is remembered before the try, so it is set even when writing
        /// fails.
        /// </summary>
        public override ResultStatus setParameters(Element elem)
        {
            // The element is remembered before anything else, so Element is set even when the
            // schema check or the write fails.
            this.Element = elem;
            try
            {
                // The first call also builds and registers the schema.
                Schema schema = RrxQuantityIdData.getPersistencySchema();
                if (schema == null || !schema.WriteAccessGranted())
                {
                    return ResultStatus.kNotExecutable;
                }
                Entity entity = null;
                // fillOutSchema replaces the null with a new entity of this schema.
                this.fillOutSchema(ref entity);
                if (entity != null)
                {
                    // SetEntity replaces any entity of the same schema already stored on the
                    // element.
                    elem.SetEntity(entity);
                }
            }
            catch (Exception)
            {
                // Any throw, for example from a misnamed field in fillOutSchema, becomes kError;
                // the element stays remembered.
                return ResultStatus.kError;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reads the stored entity back from the element, then derives the runtime-only fields:
        /// leader position, plan view and finish surface type. Returns kNotFound when the
        /// element has no valid entity for this schema. In that case the derived fields are left
        /// untouched.
        /// </summary>
        public override ResultStatus getParameters(Element elem)
        {
            ResultStatus result = ResultStatus.kOk;
            // Set before reading, so Element is remembered even when kNotFound is returned.
            this.Element = elem;
            try
            {
                Schema schema = RrxQuantityIdData.getPersistencySchema();
                // GetEntity returns an invalid entity rather than null when none is stored, which
                // is why IsValid is checked as well.
                Entity entity = elem.GetEntity(schema);
                if (entity != null && entity.IsValid())
                {
                    this.fillInSchema(entity);
                }
                else
                {
                    return ResultStatus.kNotFound;
                }
            }
            catch (Exception)
            {
            }
            // A read that throws part way is swallowed and falls through to here. Whatever fields
            // were filled before the throw are kept.
            XYZ xyz = null;
            // Only elements located by a point get a new leader position and plan view; for other
            // elements these keep their previous values.
            LocationPoint locationPoint = elem.Location as LocationPoint;
            View planView = null;
            if (locationPoint != null)
            {
                xyz = locationPoint.Point;
                this.mLeaderPosition = xyz;
                XYZ tagPosition;
                if ((tagPosition = this.mTagPosition) != null)
                {
                    // The stored tag height takes precedence over the element's own point when
                    // choosing the plan view, and the lookup's status becomes the result.
                    result = RrxUtil.getFirstFloorPlanViewByHeight(tagPosition.Z, ref planView);
                }
                else
                {
                    result = RrxUtil.getFirstFloorPlanViewByHeight(xyz.Z, ref planView);
                }
                this.mPlanView.setElement(planView);
            }
            // This runs even when the element has no location point.
            this.mFinishSurfaceSymbolType.setElement(RrxContext.currentContext().document().GetElement(elem.GetTypeId()));
            // Freshly loaded data starts in state 0. flushData treats 0 as "nothing pending": when
            // IsValid holds it returns kOk, and otherwise it deletes the tag element.
            this.mState = 0;
            // The result is kOk unless the plan-view lookup reported something else.
            return result;
        }

        /// <summary>
        /// Builds a new entity holding every stored field, the material tags as one entity each.
        /// Field names must match getPersistencySchema exactly, or GetField returns null and Set
        /// throws.
        /// </summary>
        public virtual void fillOutSchema(ref Entity entity)
        {
            Schema schema = RrxQuantityIdData.getPersistencySchema();
            entity = new Entity(schema);
            Field fieldVersion = schema.GetField("Version");
            Field fieldOwningElement = schema.GetField("OwningElement");
            Field fieldOwningRoom = schema.GetField("OwningRoom");
            Field fieldOwningSegmentType = schema.GetField("OwningSegmentType");
            Field fieldStartPt = schema.GetField("StartPt");
            Field fieldEndPt = schema.GetField("EndPt");
            Field fieldMidPt = schema.GetField("MidPt");
            Field fieldBackupId = schema.GetField("BackupID");
            Field fieldTagElement = schema.GetField("TagElement");
            Field fieldTagPosition = schema.GetField("TagPosition");
            Field fieldMaterialTags = schema.GetField("MaterialTags");
            Field fieldFinishMaterial = schema.GetField("FinishMaterial");
            Field fieldOwningUniqueId = schema.GetField("OwningUniqueId");
            // Version is always written as 108. fillInSchema reads it but does not act on it.
            entity.Set<int>(fieldVersion, 108);
            Entity subEntity = null;
            // Each element reference writes its own sub-entity. When it yields none, the field is
            // left unset on the new entity.
            this.mOwningElement.fillOutSchema(ref subEntity);
            if (subEntity != null)
            {
                entity.Set<Entity>(fieldOwningElement, subEntity);
            }
            subEntity = null;
            this.mOwningRoom.fillOutSchema(ref subEntity);
            if (subEntity != null)
            {
                entity.Set<Entity>(fieldOwningRoom, subEntity);
            }
            // Without a segment, the type kUndefined and three zero points are written.
            // fillInSchema rebuilds a segment for every type code except 6.
            RrxCurveType rrxCurveType = RrxCurveType.kUndefined;
            XYZ startPt = XYZ.Zero;
            XYZ endPt = XYZ.Zero;
            XYZ midPt = XYZ.Zero;
            if (this.OwningSegment != null)
            {
                rrxCurveType = this.OwningSegment.type;
                startPt = this.OwningSegment.startPoint;
                endPt = this.OwningSegment.endPoint;
                midPt = this.OwningSegment.midPoint;
            }
            entity.Set<int>(fieldOwningSegmentType, (int)rrxCurveType);
            entity.Set<XYZ>(fieldStartPt, startPt, UnitTypeId.Meters);
            entity.Set<XYZ>(fieldEndPt, endPt, UnitTypeId.Meters);
            entity.Set<XYZ>(fieldMidPt, midPt, UnitTypeId.Meters);
            // mId is persisted under the BackupID field name.
            entity.Set<int>(fieldBackupId, this.mId);
            subEntity = null;
            this.mTagElement.fillOutSchema(ref subEntity);
            if (subEntity != null)
            {
                entity.Set<Entity>(fieldTagElement, subEntity);
            }
            entity.Set<XYZ>(fieldTagPosition, this.mTagPosition, UnitTypeId.Meters);
            IList<Entity> materialTagEntities = new List<Entity>();
            // Entries that are not RrxFinishMaterialData, or that yield no sub-entity, are
            // skipped, so the stored list can be shorter than mMaterialTags.
            for (int index = 0; index < this.mMaterialTags.size(); index++)
            {
                subEntity = null;
                (this.mMaterialTags.getAt(index) as RrxFinishMaterialData)?.fillOutSchema(ref subEntity);
                if (subEntity != null)
                {
                    materialTagEntities.Add(subEntity);
                }
            }
            // An empty list is still written, so the field is always present.
            entity.Set<IList<Entity>>(fieldMaterialTags, materialTagEntities);
            subEntity = null;
            this.mFinishMaterialSymbolType.fillOutSchema(ref subEntity);
            if (subEntity != null)
            {
                entity.Set<Entity>(fieldFinishMaterial, subEntity);
            }
            entity.Set<int>(fieldOwningUniqueId, this.mnOwningUniqueId);
        }

        /// <summary>
        /// Copies an entity written by fillOutSchema back into the fields. It fills the four
        /// element references, rebuilds or clears the owning segment, and reads the id, tag
        /// position and owning unique id. Material-tag entities are appended to mMaterialTags,
        /// which is not cleared here.
        /// </summary>
        public virtual void fillInSchema(Entity entity)
        {
            Schema schema = RrxQuantityIdData.getPersistencySchema();
            Field fieldVersion = schema.GetField("Version");
            Field fieldOwningElement = schema.GetField("OwningElement");
            Field fieldOwningRoom = schema.GetField("OwningRoom");
            Field fieldOwningSegmentType = schema.GetField("OwningSegmentType");
            Field fieldStartPt = schema.GetField("StartPt");
            Field fieldEndPt = schema.GetField("EndPt");
            Field fieldMidPt = schema.GetField("MidPt");
            Field fieldBackupId = schema.GetField("BackupID");
            Field fieldTagElement = schema.GetField("TagElement");
            Field fieldTagPosition = schema.GetField("TagPosition");
            Field fieldMaterialTags = schema.GetField("MaterialTags");
            Field fieldFinishMaterial = schema.GetField("FinishMaterial");
            Field fieldOwningUniqueId = schema.GetField("OwningUniqueId");
            // The version is read but not compared, so any stored version is accepted.
            entity.Get<int>(fieldVersion);
            Entity owningElementEntity = entity.Get<Entity>(fieldOwningElement);
            this.mOwningElement.fillInSchema(owningElementEntity);
            Entity owningRoomEntity = entity.Get<Entity>(fieldOwningRoom);
            this.mOwningRoom.fillInSchema(owningRoomEntity);
            int segmentType = entity.Get<int>(fieldOwningSegmentType);
            XYZ startPt = entity.Get<XYZ>(fieldStartPt, UnitTypeId.Meters);
            XYZ endPt = entity.Get<XYZ>(fieldEndPt, UnitTypeId.Meters);
            XYZ midPt = entity.Get<XYZ>(fieldMidPt, UnitTypeId.Meters);
            // Type code 6 means there is no segment. Any other code rebuilds the segment from the
            // three stored points cast to RrxCurveType.
            if (segmentType != 6)
            {
                this.mOwningSegment = new RrxCurveCore(startPt, endPt, midPt, (RrxCurveType)segmentType);
            }
            else
            {
                this.mOwningSegment = null;
            }
            this.mId = entity.Get<int>(fieldBackupId);
            Entity tagElementEntity = entity.Get<Entity>(fieldTagElement);
            this.mTagElement.fillInSchema(tagElementEntity);
            this.mTagPosition = entity.Get<XYZ>(fieldTagPosition, UnitTypeId.Meters);
            // A missing list leaves mMaterialTags as it was.
            IList<Entity> list = entity.Get<IList<Entity>>(fieldMaterialTags);
            if (list != null)
            {
                foreach (Entity materialTagEntity in list)
                {
                    if (materialTagEntity != null)
                    {
                        RrxFinishMaterialData rrxFinishMaterialData = new RrxFinishMaterialData();
                        if (rrxFinishMaterialData != null)
                        {
                            rrxFinishMaterialData.fillInSchema(materialTagEntity);
                            // getDataId(0) is read as the owner type. Entries whose owner type is
                            // kInvalid are dropped and never reach mMaterialTags.
                            if (RrxFinishMaterialData.EOwnerType.kInvalid != (RrxFinishMaterialData.EOwnerType)rrxFinishMaterialData.getDataId(0))
                            {
                                this.mMaterialTags.add(rrxFinishMaterialData);
                            }
                        }
                    }
                }
            }
            Entity finishMaterialEntity = entity.Get<Entity>(fieldFinishMaterial);
            this.mFinishMaterialSymbolType.fillInSchema(finishMaterialEntity);
            this.mnOwningUniqueId = entity.Get<int>(fieldOwningUniqueId);
        }

        /// <summary>
        /// Returns the schema registered under this class's GUID and builds it on the first call.
        /// The RrxElementId and RrxFinishMaterialData schemas are requested first, because the
        /// Entity fields below name their GUIDs as sub-schemas. Lookup returns an already
        /// registered schema as is, so a changed field list takes effect only under a new GUID.
        /// </summary>
        public new static Schema getPersistencySchema()
        {
            // Ensures the element-reference sub-schema exists before the Entity fields point to
            // it.
            RrxElementId.getPersistencySchema();
            // Ensures the material-tag sub-schema exists before the MaterialTags array field
            // points to it.
            RrxFinishMaterialData.getPersistencySchema();
            Guid schemaGuid = new Guid("3D32ABC3-90A4-466e-B149-3A2C37CE6F30");
            // On every call after the first, the registered schema is returned here and the
            // builder code below is skipped.
            Schema schema = Schema.Lookup(schemaGuid);
            if (schema != null)
            {
                return schema;
            }
            SchemaBuilder schemaBuilder = new SchemaBuilder(schemaGuid);
            schemaBuilder.SetSchemaName("RrxQuantityIdData");
            // Anyone may read the data, but writes are limited to the vendor id and application
            // GUID set below. setParameters checks this through WriteAccessGranted.
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
            schemaBuilder.SetVendorId("JALRANIX");
            Guid applicationGuid = new Guid("01E82898-A3DA-4491-B71F-2A60AB9D3FAB");
            schemaBuilder.SetApplicationGUID(applicationGuid);
            // Field names are the strings that fillOutSchema and fillInSchema pass to GetField.
            FieldBuilder fieldBuilder = schemaBuilder.AddSimpleField("Version", typeof(int));
            fieldBuilder.SetDocumentation("Version of the structure");
            fieldBuilder = schemaBuilder.AddSimpleField("OwningElement", typeof(Entity));
            fieldBuilder.SetDocumentation("The owner of the ID");
            // OwningElement, OwningRoom, TagElement and FinishMaterial all use the RrxElementId
            // sub-schema.
            Guid schemaGUID = RrxElementId.getSchemaGUID();
            fieldBuilder.SetSubSchemaGUID(schemaGUID);
            fieldBuilder = schemaBuilder.AddSimpleField("OwningRoom", typeof(Entity));
            fieldBuilder.SetDocumentation("The owner room of the ID");
            Guid schemaGUID2 = RrxElementId.getSchemaGUID();
            fieldBuilder.SetSubSchemaGUID(schemaGUID2);
            fieldBuilder = schemaBuilder.AddSimpleField("OwningSegmentType", typeof(int));
            fieldBuilder.SetDocumentation("Owning segment type");
            fieldBuilder = schemaBuilder.AddSimpleField("StartPt", typeof(XYZ));
            // The Length spec on XYZ fields is what allows Set and Get to take a unit in
            // fillOutSchema and fillInSchema.
            fieldBuilder.SetSpec(SpecTypeId.Length);
            fieldBuilder.SetDocumentation("Owning segment start point");
            fieldBuilder = schemaBuilder.AddSimpleField("EndPt", typeof(XYZ));
            fieldBuilder.SetSpec(SpecTypeId.Length);
            fieldBuilder.SetDocumentation("Owning segment end point");
            fieldBuilder = schemaBuilder.AddSimpleField("MidPt", typeof(XYZ));
            fieldBuilder.SetSpec(SpecTypeId.Length);
            fieldBuilder.SetDocumentation("Owning segment middle point");
            fieldBuilder = schemaBuilder.AddSimpleField("BackupID", typeof(int));
            fieldBuilder.SetDocumentation("Backup");
            fieldBuilder = schemaBuilder.AddSimpleField("TagElement", typeof(Entity));
            fieldBuilder.SetDocumentation("Tag Element");
            Guid schemaGUID3 = RrxElementId.getSchemaGUID();
            fieldBuilder.SetSubSchemaGUID(schemaGUID3);
            fieldBuilder = schemaBuilder.AddSimpleField("TagPosition", typeof(XYZ));
            fieldBuilder.SetSpec(SpecTypeId.Length);
            fieldBuilder.SetDocumentation("Tag position");
            // An array field, so it is written and read as IList<Entity>.
            fieldBuilder = schemaBuilder.AddArrayField("MaterialTags", typeof(Entity));
            fieldBuilder.SetDocumentation("Material Tags");
            Guid schemaGUID4 = RrxFinishMaterialData.getSchemaGUID();
            fieldBuilder.SetSubSchemaGUID(schemaGUID4);
            fieldBuilder = schemaBuilder.AddSimpleField("FinishMaterial", typeof(Entity));
            fieldBuilder.SetDocumentation("Finish material");
            Guid schemaGUID5 = RrxElementId.getSchemaGUID();
            fieldBuilder.SetSubSchemaGUID(schemaGUID5);
            fieldBuilder = schemaBuilder.AddSimpleField("OwningUniqueId", typeof(int));
            fieldBuilder.SetDocumentation("OwningUniqueID");
            // Finish registers the schema, so the next Lookup finds it.
            return schemaBuilder.Finish();
        }

        /// <summary>
        /// Returns identity and ownership data to defaults: id 0, owning unique id -1, no segment,
        /// identity transform and an empty material-tag list. Tag and leader positions, tag type,
        /// symbol types, plan view, state and the imported flag are left as they are.
        /// </summary>
        public void reset()
        {
            this.mId = 0;
            this.mOwningElement.reset();
            this.mOwningRoom.reset();
            this.mOwningSegment = null;
            this.mnOwningUniqueId = -1;
            this.mTagElement.reset();
            this.mMaterialTags.op_Assign(null);
            this.mTrans = Transform.Identity;
            this.mMaterialTags.removeAll();
        }

        /// <summary>
        /// Stores the leader and tag positions plus the tag type, finish surface type and plan view
        /// used for placement. A missing tag position is computed from the leader. Example: with
        /// 0.3048 m per foot, a leader at (10, 5, 0) and direction +X gives a tag at about (11.312,
        /// 5.049, 0), since 0.4 m is about 1.312 ft and 0.015 m about 0.049 ft.
        /// </summary>
        public void setTagParameters(XYZ tagPosition, XYZ leaderPosition, FamilySymbol tagType, FamilySymbol finishSurfaceSymbolType, View planView)
        {
            XYZ direction = null;
            if (leaderPosition == null)
            {
                // direction is set only on this path. If a leader position is given but no
                // tag position, direction is still null when it is used below.
                this.getTagLocation(ref leaderPosition, ref direction);
            }
            // A leader position that was passed in is used as given, with no level drop or
            // adjustment.
            this.mLeaderPosition = leaderPosition;
            if (tagPosition != null)
            {
                this.mTagPosition = tagPosition;
            }
            else
            {
                double tagDistanceMeters = 0.4;
                double tagDistance = RrxContext.currentContext().units().convertMeterToFeetLength(tagDistanceMeters);
                // Places the tag 0.4 m out from the leader along the outward direction.
                this.mTagPosition = leaderPosition + direction * tagDistance;
                XYZ yOffset = new XYZ(0.0, RrxContext.currentContext().units().convertMeterToFeetLength(0.015), 0.0);
                this.mTagPosition = this.mTagPosition.Add(yOffset);
            }
            // An invalid tag type keeps the previous one, but the finish surface type and plan
            // view below are replaced even by null.
            if (RrxUtil.isValidElement(tagType))
            {
                this.mTagType.setElement(tagType);
            }
            this.mFinishSurfaceSymbolType.setElement(finishSurfaceSymbolType);
            this.mPlanView.setElement(planView);
        }

        /// <summary>
        /// Applies the pending state to the model. State -1: nothing to do. State 1: reposition the
        /// existing tag. State 2: create a new tag instance. State 3: recompute and write back,
        /// then go to state 1. A state-1 object without an element is promoted to state 2, so it
        /// gets created instead of being moved. Invalid data, or state 0, deletes the element and
        /// its material tags and returns kRemoved.
        /// </summary>
        public ResultStatus flushData(ref ElementId createdInst, ref ElementId inView)
        {
            Element element = this.Element;
            // Promotion happens before the validity test, so a valid state-1 object with no
            // element is created rather than moved.
            if (element == null && this.mState == 1)
            {
                this.mState = 2;
            }
            // State 0 and invalid data share the removal branch. A valid object in any state not
            // listed below returns kOk unchanged.
            if (this.mState != 0 && this.IsValid)
            {
                int state = this.mState;
                if (state == -1)
                {
                    return ResultStatus.kOk;
                }
                if (state == 1)
                {
                    return this.processExistingState(ref createdInst, ref inView);
                }
                if (state == 3)
                {
                    return this.processUpdateState();
                }
                if (state == 2)
                {
                    return this.createNewInstForTag(ref createdInst, ref inView);
                }
                return ResultStatus.kOk;
            }
            else
            {
                // With no element to delete, kInvalidInput is reported instead of kRemoved, and
                // the material tags are left alone.
                if (element == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                RrxUtil.deleteElement(element, false);
                // Deletes the material-tag elements too, so none remain without the marker they
                // belong to.
                RrxFinishMaterialData.deleteElements(this.mMaterialTags);
                return ResultStatus.kRemoved;
            }
        }

        /// <summary>
        /// Sets location to the curve's middle and direction to the unit perpendicular of its
        /// tangent there. A bound curve is evaluated at normalized parameter 0.5; an unbound curve
        /// is evaluated at raw parameter 0. A null curve changes neither output; a null derivative
        /// changes only location.
        /// </summary>
        private ResultStatus getTagLocation(Curve curve, ref XYZ location, ref XYZ direction)
        {
            Transform transform;
            if (curve == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (curve.IsBound)
            {
                location = curve.Evaluate(0.5, true);
                transform = curve.ComputeDerivatives(0.5, true);
            }
            else
            {
                location = curve.Evaluate(0.0, false);
                transform = curve.ComputeDerivatives(0.0, false);
            }
            if (transform == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // BasisX of the derivative transform is the tangent. perpendicular turns it into the
            // side direction, and Normalize makes it unit length.
            direction = RrxUtil.perpendicular(transform.BasisX).Normalize();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Computes the default leader point and outward direction, with Z moved to the owning
        /// room's level elevation, or 0 when there is no room or level. Point-located elements use
        /// their point and facing; curve-located ones use the curve's middle; others, or in-place
        /// ones, use their box centre in a temporary 3D view. A stored segment overrides the XY
        /// point and direction. Returns kNotImplementedYet without an owning element or a bounding
        /// box.
        /// </summary>
        public ResultStatus getTagLocation(ref XYZ location, ref XYZ direction)
        {
            Level level = null;
            Element owningElement = this.OwningElement;
            level = null;
            XYZ segmentMidPoint = null;
            XYZ segmentNormal = null;
            // The segment is read first, so it can override the element-based result in every
            // branch below.
            RrxCurveCore rrxCurveCore = this.mOwningSegment;
            if (rrxCurveCore != null)
            {
                segmentMidPoint = rrxCurveCore.midPoint;
                segmentNormal = rrxCurveCore.endPoint - rrxCurveCore.startPoint;
                // A segment of zero length yields no usable normal. segmentNormal then stays the raw zero
                // vector, so the checks below still see it as non-null and use it as the
                // direction.
                if (segmentNormal != null && segmentNormal.GetLength() > 0.0)
                {
                    // The perpendicular is flattened to XY before normalizing, so the direction
                    // lies in the plan.
                    segmentNormal = RrxUtil.perpendicular(segmentNormal);
                    segmentNormal = new XYZ(segmentNormal.X, segmentNormal.Y, 0.0);
                    segmentNormal = segmentNormal.Normalize();
                }
            }
            // Stays 0 when there is no owning room or its level cannot be found, so points then
            // drop to elevation 0.
            double levelElevation = 0.0;
            Element owningRoom = this.OwningRoom;
            if (owningRoom != null)
            {
                RrxUtil.getLevel(owningRoom, ref level);
                if (level != null)
                {
                    levelElevation = level.ProjectElevation;
                }
            }
            if (owningElement != null)
            {
                // In-place elements skip both location branches and fall through to the
                // bounding-box path.
                bool bInPlace = RrxUtil.isElementInPlace(owningElement);
                // Default direction when the element gives none of its own.
                direction = XYZ.BasisX;
                if (owningElement.Location != null)
                {
                    LocationPoint locationPoint = owningElement.Location as LocationPoint;
                    if (locationPoint != null && !bInPlace)
                    {
                        XYZ point = locationPoint.Point;
                        location = point;
                        // Moves only Z, onto the level. Example: a point at Z 12 with level
                        // elevation 10 gets an offset of -2 and ends at Z 10.
                        XYZ levelOffset = new XYZ(0.0, 0.0, levelElevation - point.Z);
                        location = location.Add(levelOffset);
                        // This is an exact type test, so classes derived from FamilyInstance keep
                        // BasisX as their direction.
                        if (owningElement.GetType() == typeof(FamilyInstance))
                        {
                            FamilyInstance familyInstance = owningElement as FamilyInstance;
                            if (familyInstance.FacingOrientation != null)
                            {
                                direction = familyInstance.FacingOrientation;
                            }
                        }
                        if (segmentMidPoint != null && segmentNormal != null)
                        {
                            location = new XYZ(segmentMidPoint.X, segmentMidPoint.Y, location.Z);
                            direction = segmentNormal;
                        }
                        // The manager may move location. It is given the line across the outward
                        // direction, which is the direction along the segment or face.
                        RrxQuantityIdManager.instance().resolveTagLocation(ref location, RrxUtil.perpendicular(direction), this);
                        return ResultStatus.kOk;
                    }
                    LocationCurve locationCurve = owningElement.Location as LocationCurve;
                    if (locationCurve != null && !bInPlace)
                    {
                        // The private overload supplies the curve's middle and its side direction.
                        this.getTagLocation(locationCurve.Curve, ref location, ref direction);
                        XYZ heightOffset = new XYZ(0.0, 0.0, levelElevation - location.Z);
                        location = location.Add(heightOffset);
                        if (segmentMidPoint != null && segmentNormal != null)
                        {
                            location = new XYZ(segmentMidPoint.X, segmentMidPoint.Y, location.Z);
                            direction = segmentNormal;
                        }
                        // If one unit step along the direction leaves the room, the direction is
                        // reversed so the tag points into the room.
                        if (this.mOwningRoom.getElementRoom() != null && !this.isPointInRoom(this.mOwningRoom.getElementRoom(), location + direction))
                        {
                            direction = -direction;
                        }
                        RrxQuantityIdManager.instance().resolveTagLocation(ref location, RrxUtil.perpendicular(direction), this);
                        return ResultStatus.kOk;
                    }
                }
                View view = null;
                // The bounding box is taken in a temporary 3D view. Without one, kInvalidInput is
                // returned.
                RrxViewsManager.instance().getTemporary3DView(ref view);
                if (view == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                BoundingBoxXYZ boundingBoxXYZ = owningElement.get_BoundingBox(view);
                if (boundingBoxXYZ != null)
                {
                    // Uses the box centre in XY at the level elevation. Example: a box from
                    // (0,0,0) to (4,2,3) gives (2, 1, levelElevation).
                    XYZ boxCentre = (boundingBoxXYZ.Min + boundingBoxXYZ.Max) / 2.0;
                    location = new XYZ(boxCentre.X, boxCentre.Y, levelElevation);
                    // For an opening, only the direction is taken from the host's curve. The
                    // location computed into hostLocation is discarded, so the box centre is kept.
                    if (owningElement.GetType() == typeof(Opening))
                    {
                        Opening opening = owningElement as Opening;
                        if (opening != null && opening.Host != null)
                        {
                            LocationCurve hostLocationCurve = opening.Host.Location as LocationCurve;
                            if (hostLocationCurve != null)
                            {
                                XYZ hostLocation = new XYZ();
                                this.getTagLocation(hostLocationCurve.Curve, ref hostLocation, ref direction);
                            }
                        }
                    }
                    // The segment override applies here too, keeping the box-based Z.
                    if (segmentMidPoint != null && segmentNormal != null)
                    {
                        location = new XYZ(segmentMidPoint.X, segmentMidPoint.Y, location.Z);
                        direction = segmentNormal;
                    }
                    RrxQuantityIdManager.instance().resolveTagLocation(ref location, RrxUtil.perpendicular(direction), this);
                    return ResultStatus.kOk;
                }
            }
            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Places one finish-material family instance beside the ID tag and adds it to
        /// materialTagData's tag list. nrOfMaterial stacks successive tags 0.1481 m apart along Y.
        /// Returns null when an input, the plan view or the new instance is missing. The finish
        /// material type is remembered as soon as the plan view is found.
        /// </summary>
        public Element createNewMaterialTag(RrxFinishMaterialData materialTagData, int nrOfMaterial, FamilySymbol finishMaterialSymbolType)
        {
            if (materialTagData == null)
            {
                return null;
            }
            if (finishMaterialSymbolType == null)
            {
                return null;
            }
            XYZ position = this.mTagPosition;
            // Sideways shifts chosen by the number of characters in mId's decimal form; any length
            // outside 3 to 7 gets no shift.
            double shift3Digits = RrxContext.currentContext().units().convertMeterToFeetLength(0.075);
            double shift4Digits = RrxContext.currentContext().units().convertMeterToFeetLength(0.2);
            double shift5Digits = RrxContext.currentContext().units().convertMeterToFeetLength(0.275);
            double shift6Digits = RrxContext.currentContext().units().convertMeterToFeetLength(0.35);
            double shift7Digits = RrxContext.currentContext().units().convertMeterToFeetLength(0.425);
            Face face = null;
            View planView;
            if ((planView = this.mPlanView.getElementView()) == null)
            {
                return null;
            }
            bool bTrueNorth = false;
            this.mFinishMaterialSymbolType.setElement(finishMaterialSymbolType);
            // A nonzero PLAN_VIEW_NORTH value is taken as a true-north view. That flips the Y sign
            // of the ID offset and rotates the new tag.
            Parameter parameter = planView.get_Parameter(BuiltInParameter.PLAN_VIEW_NORTH);
            if (parameter != null)
            {
                int northValue;
                if (parameter.AsInteger() == 0)
                {
                    northValue = 0;
                }
                else
                {
                    northValue = 1;
                }
                bTrueNorth = northValue != 0;
            }
            // Default step from the tag to the material tag. It is replaced by 0.22405 m when the
            // tag sits mostly above or below its leader.
            double distance = RrxContext.currentContext().units().convertMeterToFeetLength(0.375);
            // The tag's direction from its leader picks the layout: mostly horizontal shifts past
            // the ID text and 0.075 m in Y, mostly vertical keeps the position.
            XYZ direction = (this.mTagPosition - this.mLeaderPosition).Normalize();
            if (Math.Abs(direction.X) > Math.Abs(direction.Y))
            {
                // Example: mId 1234 has 4 characters, so shiftX is 0.2 m, negated when the tag
                // lies left of the leader.
                int length = this.mId.ToString().Length;
                double shiftX = 0.0;
                if (length == 3)
                {
                    shiftX = shift3Digits;
                }
                else if (length == 4)
                {
                    shiftX = shift4Digits;
                }
                else if (length == 5)
                {
                    shiftX = shift5Digits;
                }
                else if (length == 6)
                {
                    shiftX = shift6Digits;
                }
                else if (length == 7)
                {
                    shiftX = shift7Digits;
                }
                if (direction.X < 0.0)
                {
                    shiftX = shiftX * -1.0;
                }
                // ySign is +1 in project-north views and -1 in true-north views.
                int ySign = -1;
                if (!bTrueNorth)
                {
                    ySign = -ySign;
                }
                XYZ idShift = new XYZ(shiftX, RrxContext.currentContext().units().convertMeterToFeetLength(0.075) * ySign, 0.0);
                position = position.Add(idShift);
                // Only the X part is kept, so the step below is purely horizontal.
                direction = new XYZ(direction.X, 0.0, 0.0);
            }
            else
            {
                direction = new XYZ(0.0, direction.Y, 0.0);
                distance = RrxContext.currentContext().units().convertMeterToFeetLength(0.22405);
            }
            direction = direction.Normalize();
            // When the owning element is filling and one step from position leaves the material's
            // room, the tag is mirrored through the leader and the direction reversed. Example:
            // leader (0,0) and tag (1,0) give position (-1,0).
            if (RrxQuantityIdManager.instance().isFilling(this.OwningElement) && materialTagData.RoomId != null && materialTagData.RoomId.getElementRoom() != null && !this.isPointInRoom(materialTagData.RoomId.getElementRoom(), position + direction))
            {
                position = 2.0 * this.mLeaderPosition - this.mTagPosition;
                direction = -direction;
            }
            // Steps from the ID tag to the first material slot.
            position = position + direction * distance;
            if (nrOfMaterial > 0)
            {
                distance = RrxContext.currentContext().units().convertMeterToFeetLength(0.1481);
                // A direction within 0.001 rad of +Y stacks upward, any other downward, and
                // true-north views reverse that. Example: nrOfMaterial 2 moves 2 × 0.1481 m.
                if (direction.AngleTo(XYZ.BasisY) < 0.001)
                {
                    direction = XYZ.BasisY;
                }
                else
                {
                    direction = -XYZ.BasisY;
                }
                if (bTrueNorth)
                {
                    direction = -direction;
                }
                position = position + direction * distance * nrOfMaterial;
            }
            FamilyInstance familyInstance = null;
            if (face != null)
            {
                familyInstance = RrxUtil.createFaceBasedFamily(face, position, finishMaterialSymbolType);
            }
            else
            {
                // Z is set to the plan view's generating level elevation before placing the family
                // instance.
                position = new XYZ(position.X, position.Y, planView.GenLevel.Elevation);
                RrxUtil.createFamilyInstance(position, finishMaterialSymbolType, planView.GenLevel, StructuralType.NonStructural, ref familyInstance);
            }
            if (familyInstance == null)
            {
                return null;
            }
            if (bTrueNorth)
            {
                // Rotates about a vertical axis through the tag by the static angle. The angle
                // defaults to 0, so nothing turns until it is set.
                Line line = Line.CreateBound(position, position + XYZ.BasisZ);
                ElementTransformUtils.RotateElement(RrxContext.currentContext().document(), familyInstance.Id, line, RrxQuantityIdData.angleBetweenProjectNorthAndTrueNorth);
            }
            // The tag is recorded on the material data, so flushData's deleteElements can remove
            // it later.
            materialTagData.MaterialTags.add(familyInstance);
            return familyInstance;
        }

        #endregion

        #region Property

        public int Id
        {
            get { return mId; }
            set { mId = value; }
        }

        /// <summary>
        /// processExistingState reports the element as newly created only while this is null.
        /// </summary>
        public Element TagElement
        {
            get { return mTagElement.getElement(); }
            set { mTagElement.setElement(value); }
        }

        public Transform Trans
        {
            get { return mTrans; }
            set { mTrans = value; }
        }

        public Element OwningElement
        {
            get { return mOwningElement.getElement(); }
            set { mOwningElement.setElement(value); }
        }

        public ElementId OwningElementId
        {
            get { return mOwningElement.ElementId; }
        }

        public Element OwningRoom
        {
            get { return mOwningRoom.getElement(); }
            set { mOwningRoom.setElement(value); }
        }

        public RrxCurveCore OwningSegment
        {
            get { return mOwningSegment; }
            set { mOwningSegment = value; }
        }

        public int OwningUniqueId
        {
            get { return mnOwningUniqueId; }
            set { mnOwningUniqueId = value; }
        }

        /// <summary>
        /// Setting it selects what the next flushData call does.
        /// </summary>
        public int State
        {
            get { return mState; }
            set { mState = value; }
        }

        public Jalranix.RrxUtils.RrxArray MaterialTags
        {
            get { return mMaterialTags; }
        }

        /// <summary>
        /// Read-only outside the class. getParameters, setTagParameters and the state handlers set
        /// it.
        /// </summary>
        public XYZ LeaderPosition
        {
            get { return mLeaderPosition; }
        }

        public XYZ TagPosition
        {
            get { return mTagPosition; }
        }

        /// <summary>
        /// True only with a positive id, a resolvable owning element and a state other than 4. When
        /// false, flushData deletes the element.
        /// </summary>
        public bool IsValid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mId > 0 && OwningElement != null && mState != 4; }
        }

        /// <summary>
        /// Runtime flag only; it is not part of the stored entity.
        /// </summary>
        public bool IsImported
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbIsImported; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbIsImported = value; }
        }

        /// <summary>
        /// Runtime counter only; it is not part of the stored entity.
        /// </summary>
        public int RequestCount
        {
            get { return mnRequestCount; }
            set { mnRequestCount = value; }
        }

        /// <summary>
        /// Rotation in radians that createNewMaterialTag applies in true-north views. It is shared
        /// by every instance of the class.
        /// </summary>
        public static double angleBetweenProjectNorthAndTrueNorth = 0.0;

        #endregion

        #region Private Internal Function

        /// <summary>
        /// Creates the finish surface instance at the leader position, dropped onto the plan view's
        /// level, and reports it with the view. Every input must be set, or kNotExecutable is returned
        /// and nothing is created. The tag type is required here even though only the finish
        /// surface symbol is instantiated.
        /// </summary>
        private ResultStatus createNewInstForTag(ref ElementId createdInst, ref ElementId inView)
        {
            ResultStatus result = ResultStatus.kOk;
            FamilyInstance familyInstance = null;
            FamilySymbol elementFamilySymbol = this.mTagType.getElementFamilySymbol();
            FamilySymbol elementFamilySymbol2 = this.mFinishSurfaceSymbolType.getElementFamilySymbol();
            familyInstance = null;
            View elementView;
            if (this.mTagPosition != null && this.mLeaderPosition != null && elementFamilySymbol != null && (elementView = this.mPlanView.getElementView()) != null && elementFamilySymbol2 != null)
            {
                Face face = null;
                if (face == null)
                {
                    Level genLevel = elementView.GenLevel;
                    if (genLevel != null)
                    {
                        // The leader is dropped onto the level and kept there, so later placement
                        // uses the same point.
                        XYZ xyz = new XYZ(this.mLeaderPosition.X, this.mLeaderPosition.Y, genLevel.Elevation);
                        this.mLeaderPosition = xyz;
                        result = RrxUtil.createFamilyInstance(xyz, elementFamilySymbol2, genLevel, StructuralType.NonStructural, ref familyInstance);
                        if (result != ResultStatus.kOk)
                        {
                            // Any status other than kOk from creation becomes kFail.
                            return ResultStatus.kFail;
                        }
                    }
                }
                // Returns the new instance and the view it belongs in, so the caller can act on
                // both.
                createdInst = familyInstance.Id;
                inView = elementView.Id;
                return result;
            }
            result = ResultStatus.kNotExecutable;
            return result;
        }

        /// <summary>
        /// Recomputes the leader and tag positions and moves the existing marker there. A stored
        /// segment wins over the owning element. Unlike processUpdateState, it keeps the tag inside
        /// the owning room, applies mTrans and drops both points to the room's level. Returns the
        /// level lookup's status, or kOk without a room.
        /// </summary>
        private ResultStatus processExistingState(ref ElementId createdInst, ref ElementId inView)
        {
            XYZ direction = null;
            Level level = null;
            ResultStatus resultStatus = ResultStatus.kOk;
            direction = XYZ.BasisX;
            // Tag distance of 0.4 m, as in setTagParameters.
            double tagDistance = RrxContext.currentContext().units().convertMeterToFeetLength(0.4);
            Element element = this.Element;
            if (this.OwningSegment != null)
            {
                this.mLeaderPosition = this.OwningSegment.midPoint;
                direction = this.OwningSegment.endPoint - this.OwningSegment.startPoint;
                direction = RrxUtil.perpendicular(direction).Normalize();
                // If one unit step along the direction leaves the room, the direction is reversed
                // so the tag stays inside.
                if (this.mOwningRoom.getElementRoom() != null && !this.isPointInRoom(this.mOwningRoom.getElementRoom(), this.mLeaderPosition + direction))
                {
                    direction = -direction;
                }
                this.mTagPosition = this.mLeaderPosition + direction * tagDistance;
                XYZ yOffset = new XYZ(0.0, RrxContext.currentContext().units().convertMeterToFeetLength(0.015), 0.0);
                this.mTagPosition = this.mTagPosition.Add(yOffset);
            }
            else if (this.OwningElement != null)
            {
                this.getTagLocation(ref this.mLeaderPosition, ref direction);
                // mTrans is applied only in this owning-element branch, after getTagLocation and
                // before the tag offset.
                Transform trans = this.mTrans;
                if (trans != null)
                {
                    this.mLeaderPosition = trans.OfPoint(this.mLeaderPosition);
                }
                this.mTagPosition = this.mLeaderPosition + direction * tagDistance;
                XYZ yOffset = new XYZ(0.0, RrxContext.currentContext().units().convertMeterToFeetLength(0.015), 0.0);
                this.mTagPosition = this.mTagPosition.Add(yOffset);
            }
            Element owningRoom = this.OwningRoom;
            if (owningRoom != null)
            {
                level = null;
                resultStatus = RrxUtil.getLevel(owningRoom, ref level);
                if (level != null)
                {
                    // Example: level elevation 3.0 and leader Z 5.0 give a drop of -2.0, putting
                    // the leader at 3.0; the tag is dropped the same way.
                    XYZ leaderDrop = new XYZ(0.0, 0.0, level.ProjectElevation - this.mLeaderPosition.Z);
                    this.mLeaderPosition = this.mLeaderPosition.Add(leaderDrop);
                    XYZ tagDrop = new XYZ(0.0, 0.0, level.ProjectElevation - this.mTagPosition.Z);
                    this.mTagPosition = this.mTagPosition.Add(tagDrop);
                }
            }
            // Recomputed from the final points, so it includes the 0.015 m Y offset.
            direction = (this.mTagPosition - this.mLeaderPosition).Normalize();
            // Only the leader is handed over for adjustment; the tag position stays as computed.
            RrxQuantityIdManager.instance().resolveTagLocation(ref this.mLeaderPosition, RrxUtil.perpendicular(direction), this);
            View elementView = this.mPlanView.getElement() as View;
            RrxQuantityIdManager.instance().setQuantityIdPosition(element, elementView, this.mTagPosition, this.mLeaderPosition);
            // When the marker has no tag yet and the manager has a quantity ID family, the element
            // and view are reported, so the caller can tag them.
            if (this.TagElement == null && this.Element != null && RrxQuantityIdManager.instance().QuantityIdFamily != null)
            {
                createdInst = this.Element.Id;
                inView = elementView.Id;
            }
            return resultStatus;
        }

        /// <summary>
        /// Like processExistingState, but without the room check, the transform and the level drop.
        /// It recomputes the positions, moves the marker, writes the data back with setParameters
        /// and sets state 1, so the next flush moves instead of updating. setParameters' status is
        /// not passed on; this always returns kOk.
        /// </summary>
        private ResultStatus processUpdateState()
        {
            XYZ direction = null;
            direction = XYZ.BasisX;
            double tagDistance = RrxContext.currentContext().units().convertMeterToFeetLength(0.4);
            Element element = this.Element;
            if (this.OwningSegment != null)
            {
                this.mLeaderPosition = this.OwningSegment.midPoint;
                direction = this.OwningSegment.endPoint - this.OwningSegment.startPoint;
                direction = RrxUtil.perpendicular(direction).Normalize();
                this.mTagPosition = this.mLeaderPosition + direction * tagDistance;
                XYZ yOffset = new XYZ(0.0, RrxContext.currentContext().units().convertMeterToFeetLength(0.015), 0.0);
                this.mTagPosition = this.mTagPosition.Add(yOffset);
            }
            else if (this.OwningElement != null)
            {
                this.getTagLocation(ref this.mLeaderPosition, ref direction);
                this.mTagPosition = this.mLeaderPosition + direction * tagDistance;
                XYZ yOffset = new XYZ(0.0, RrxContext.currentContext().units().convertMeterToFeetLength(0.015), 0.0);
                this.mTagPosition = this.mTagPosition.Add(yOffset);
            }
            direction = (this.mTagPosition - this.mLeaderPosition).Normalize();
            RrxQuantityIdManager.instance().resolveTagLocation(ref this.mLeaderPosition, RrxUtil.perpendicular(direction), this);
            View elementView = this.mPlanView.getElement() as View;
            RrxQuantityIdManager.instance().setQuantityIdPosition(element, elementView, this.mTagPosition, this.mLeaderPosition);
            // Writes the new tag position into the element's entity.
            this.setParameters(this.Element);
            // After this, flushData handles the object as existing.
            this.State = 1;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns false for a null room or point, or when the room's boundary rings cannot be
        /// built. Otherwise it converts the point with XYZtoUV and tests it against the room's
        /// contour.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool isPointInRoom(Autodesk.Revit.DB.Architecture.Room room, XYZ point)
        {
            if (room == null)
            {
                return false;
            }
            if (point == null)
            {
                return false;
            }
            bool result = false;
            RrxGeRoomProfile rrxGeRoomProfile = new RrxGeRoomProfile();
            // Boundary segments are fetched with default SpatialElementBoundaryOptions.
            if (rrxGeRoomProfile.addRingsFrom(room.GetBoundarySegments(new SpatialElementBoundaryOptions())) == ResultStatus.kOk)
            {
                bool flag = result;

                if (rrxGeRoomProfile.isPointInsideContour2(RrxUtil.XYZtoUV(point)))
                    flag = true;

                result = flag;
            }
            // Disposes the profile on every path, including when building the rings fails.
            if (rrxGeRoomProfile != null)
            {
                ((IDisposable)rrxGeRoomProfile).Dispose();
            }
            return result;
        }

        #endregion


        #region Function

        /// <summary>
        /// Empty; Dispose calls it before releasing anything else.
        /// </summary>
        public void dx()
        {
        }

        /// <summary>
        /// With disposing true, it calls dx, then the base, then each owned member: material tags
        /// first and owning element last. Each step sits in the finally block of the one before, so
        /// a throw in one still lets the rest run. With disposing false, only the base is disposed.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.dx();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        try
                        {
                            IDisposable disposable = this.mMaterialTags;
                            if (disposable != null)
                            {
                                disposable.Dispose();
                            }
                        }
                        finally
                        {
                            try
                            {
                                IDisposable disposable2 = this.mPlanView;
                                if (disposable2 != null)
                                {
                                    disposable2.Dispose();
                                }
                            }
                            finally
                            {
                                try
                                {
                                    IDisposable disposable3 = this.mFinishMaterialSymbolType;
                                    if (disposable3 != null)
                                    {
                                        disposable3.Dispose();
                                    }
                                }
                                finally
                                {
                                    try
                                    {
                                        IDisposable disposable4 = this.mFinishSurfaceSymbolType;
                                        if (disposable4 != null)
                                        {
                                            disposable4.Dispose();
                                        }
                                    }
                                    finally
                                    {
                                        try
                                        {
                                            IDisposable disposable5 = this.mTagType;
                                            if (disposable5 != null)
                                            {
                                                disposable5.Dispose();
                                            }
                                        }
                                        finally
                                        {
                                            try
                                            {
                                                IDisposable disposable6 = this.mTagElement;
                                                if (disposable6 != null)
                                                {
                                                    disposable6.Dispose();
                                                }
                                            }
                                            finally
                                            {
                                                try
                                                {
                                                    IDisposable disposable7 = this.mOwningRoom;
                                                    if (disposable7 != null)
                                                    {
                                                        disposable7.Dispose();
                                                    }
                                                }
                                                finally
                                                {
                                                    IDisposable disposable8 = this.mOwningElement;
                                                    if (disposable8 != null)
                                                    {
                                                        disposable8.Dispose();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #endregion

        private static Schema msPersistencySchema = null;
    }
}
