/*
 * Keeps one room sub-area: its outline profile, the lines or profile group behind it, sign,
 * accountability factor, type, reduction settings and the areas that follow from them. Data
 * arrives through getParameters, getRoomDataParameters, initFromManualSelection or
 * initFromProfile. validateData rebuilds a manual outline from its lines and, when the area
 * changed, calls computeReducedAreas. That method either scales the unfinished area by the room's
 * reduction factor or offsets the profile, uniformly or per edge, into mProfileWithFixedReduction
 * and takes the areas from that. Offset results are cached, so a changed outline must reset the
 * caches first. Other methods fill and read the sub-area's row in the room edit dialog grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;
using Units = Jalranix.DrxEnums.Units;
using Autodesk.Revit.DB.Architecture;

using Jalranix.DrxData;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Jalranix.DrxUtils;
using Jalranix.DrxGeometry;

#pragma warning disable 1591



using Jalranix.PrilavelData;

namespace Jalranix.DrxData
{
    /// <summary>
    /// Gives the class a fixed GUID through the interop Guid attribute, so the type's identity
    /// stays the same across builds.
    /// </summary>
    [Guid("759AC3A2-725D-4c4b-B789-2AD6E5CF6243")]
    public class DrxSubRoomData : DrxRoomBaseData, DrxIDataProperties
    {
        /// <summary>
        /// One shared instance holding the field defaults below. Because it is static and mutable,
        /// any change made through it is seen by every user of the field.
        /// </summary>
        public static DrxSubRoomData mDefaultData = new DrxSubRoomData();

        /// <summary>
        /// Bit indices into mOverrideFlags, which is built with kSize as its argument; kSize is not
        /// a flag itself. getParameters sets the kFactor bit when the data comes from an import.
        /// </summary>
        public enum EOverrides
        {
            kInvalid = -1,
            kFactor = 0,
            kHeightComputable = 1,
            kSize = 2
        }

        /// <summary>
        /// Height classes kept as an int in mnOtherData, kNone (-1) by default. The grid treats 10
        /// to 13 as having a height class: k0_1mHeight shows the lower-height text and the other
        /// three the higher-height text. The dialog can set k0_1mHeight from any of them, but sets
        /// k2_nmHeight only from k0_1mHeight.
        /// </summary>
        public enum SubRoomUnderRoofType
        {
            kNone = -1,
            k0_1mHeight = 10,
            k1_2mHeight = 11,
            k2_nmHeight = 12,
            k1_nmHeight = 13
        }

        /// <summary>
        /// Ids of the grid columns, passed as ints when the properties are created. kPropertyGroup
        /// names the row's group rather than a column, and createProperties adds columns only from
        /// kName to kType. After kName the values count on from 1, so kType is 10 and kSize is 11.
        /// </summary>
        public enum EProperty
        {
            kInvalid = -1,
            kPropertyGroup = 0,
            kName,
            kSign,
            kFactor,
            kReduction,
            kHeight,
            kLArea,
            kRArea,
            kUArea,
            kIgnore,
            kType,
            kSize
        }

        /// <summary>
        /// Whether the sub-area adds to or is taken from the room; kNone is the default. Only kNo
        /// flips the sign of a fixed offset in computeReducedAreas, so kNone behaves like kYes
        /// there.
        /// </summary>
        private YesNo mSignPositive = YesNo.kNone;
        /// <summary>
        /// Percentage of the area that counts as living area; computeReducedAreas divides it by
        /// 100. The 0 to 100 range is enforced only by the Accountability setter, not by
        /// getParameters or copyFrom, which assign directly.
        /// </summary>
        private int mAccountability = 100;
        private int mDim = 1;
        /// <summary>
        /// A SubRoomUnderRoofType value stored as an int, shown and edited in the grid's height
        /// column.
        /// </summary>
        private int mnOtherData = (int)SubRoomUnderRoofType.kNone;
        private YesNo mHeightComputable = YesNo.kNone;
        /// <summary>
        /// Id of the room element the sub-area belongs to; the grid code looks up the room's data
        /// through it.
        /// </summary>
        private readonly DrxElementId mRoom = new DrxElementId();
        /// <summary>
        /// The sub-area outline as one or more rings; area, perimeter, the per-edge list and both
        /// reduced profiles are derived from it.
        /// </summary>
        private readonly DrxGeProfile mProfile = new DrxGeProfile();
        /// <summary>
        /// Ids of the boundary lines. validateData rebuilds a manual area's outline from them and
        /// drops deleted ones for the other types.
        /// </summary>
        private readonly DrxElementIdArray mElements = new DrxElementIdArray();
        /// <summary>
        /// Types of the elements in mElements, recomputed whenever the lines are set from a
        /// selection or from stored room data.
        /// </summary>
        private readonly DrxElementIdArray mElementTypes = new DrxElementIdArray();
        /// <summary>
        /// Id of a profile group. While it still resolves, the reduction offsets first group the
        /// rings into nested profiles, and tags are placed from the profile rather than from the
        /// first line.
        /// </summary>
        private readonly DrxElementId mProfileGroup = new DrxElementId();
        private Modify mModify = Modify.kNone;
        /// <summary>
        /// Dissection data arrays, exposed through properties and disposed with this object.
        /// </summary>
        private readonly DrxDisectionDataArray mDisectionDatas = new DrxDisectionDataArray();
        private readonly DrxDisectionDataArray mDisectionDatasWithReduction = new DrxDisectionDataArray();
        /// <summary>
        /// Defaults to kSubArea; the type decides how validateData treats the lines and which grid
        /// cells can be edited.
        /// </summary>
        private SubRoomType mSubRoomType = SubRoomType.kSubArea;
        private YesNo mIgnore = YesNo.kNo;
        /// <summary>
        /// The profile after the fixed or per-edge offset. After a failed offset it holds a copy of
        /// mProfile while mProfileWithFixedReductionFailed stays set.
        /// </summary>
        private readonly DrxGeProfile mProfileWithFixedReduction = new DrxGeProfile();
        /// <summary>
        /// Uniform offset of this sub-area, used when the room reduces by sub-areas without
        /// per-edge values; also the seed for every entry of mByEdgesReduction.
        /// </summary>
        private double mdFixedReduction = 0.0f;
        /// <summary>
        /// Set when an offset yields no usable profile; takeFixedReductionAreas then counts the
        /// reduced area as 0.
        /// </summary>
        private bool mProfileWithFixedReductionFailed = false;
        internal double mdLastFixedReductionApplied = double.NaN;   // NaN is sure to be recalculated by the next applying
        /// <summary>
        /// Chooses per-edge offsets instead of mdFixedReduction, but only while the room's
        /// reduction type is kFixedBySubareas.
        /// </summary>
        private bool mbIsReductionByEdges = false;
        /// <summary>
        /// One offset per segment, ring after ring in mProfile order;
        /// initByEdgesReductionFromProfile refills it with mdFixedReduction.
        /// </summary>
        private readonly List<double> mByEdgesReduction = new List<double>();
        /// <summary>
        /// The per-edge offsets last applied, compared value by value to skip rebuilding the
        /// reduced profile; validateData clears it when the outline changes.
        /// </summary>
        internal readonly List<double> mLastByEdgesReductionApplied = new List<double>();
        /// <summary>
        /// Data id, -1 until set. CompareTo orders sub-areas by it and also matches it against a
        /// boxed int.
        /// </summary>
        private int mnID = -1;
        /// <summary>
        /// Per-sub-area override bits indexed by EOverrides; getParameters hands its Bits to the
        /// room manager by ref.
        /// </summary>
        private readonly DrxBitFlag mOverrideFlags = new DrxBitFlag((uint)EOverrides.kSize);

        /// <summary>
        /// Fill internal data members with extracted info from DRX storage
        /// </summary>
        /// <param name="context">
        /// DRX persistency context, containing informations 
        /// related to DRX Storage layer.  
        /// </param>
        /// <returns>
        /// Result status of operation  
        /// </returns>
        /// <summary>
        /// Whether the subarea takes its outline from a profile group that is still in the
        /// document.
        /// </summary>
        public bool isProfileGroupUsed()
        {
            // Both checks are needed. A non-null id whose element no longer resolves also counts
            // as unused, and callers then take the line-based paths instead.
            return !mProfileGroup.isNull() && mProfileGroup.getElement() != null;
        }

        /// <summary>
        /// Reads the sub-area either from a room's buffer or, for element parameter contexts,
        /// through the room manager, which fills most fields by ref. Any other context type returns
        /// kOk and leaves the data unchanged.
        /// </summary>
        public override ResultStatus getParameters(DrxPersistencyContext context)
        {
            // From a buffer (a room's manual sub-areas, kept with the room): what setParameters
            // writes there; the profile and areas come from the lines when the room is computed.
            Jalranix.DrxParameters.DrxParameterBufferData buffer = context?.BufferData;
            if (buffer != null)
            {
                int subRoomType = 0, signPositive = 0, ignore = 0;
                ElementArray lines = new ElementArray();
                // The reads must follow the order in which setParameters writes them: name, type,
                // sign, factor, ignore, lines. Each read runs only while the previous ones
                // succeeded. The locals start at 0, so after a failure the later enum fields are
                // set from 0.
                ResultStatus status = buffer.getParameter(ref mName);
                if (status == ResultStatus.kOk) status = buffer.getParameter(ref subRoomType);
                if (status == ResultStatus.kOk) status = buffer.getParameter(ref signPositive);
                if (status == ResultStatus.kOk) status = buffer.getParameter(ref mAccountability);
                if (status == ResultStatus.kOk) status = buffer.getParameter(ref ignore);
                if (status == ResultStatus.kOk) status = buffer.getParameter(ref lines);
                mSubRoomType = (SubRoomType)subRoomType;
                mSignPositive = (YesNo)signPositive;
                mIgnore = (YesNo)ignore;
                // The line ids are replaced, not merged.
                mElements.clear();
                mElements.add(lines);
                // In the buffer case the context element is the owning room, so it becomes the
                // sub-area's room.
                mRoom.setElement(context.Element);
                return status;
            }
            ResultStatus result;
            Autodesk.Revit.DB.Element elementRoom = null;
            Autodesk.Revit.DB.Element elementProfileGroup = null;

            elementProfileGroup = null;
            elementRoom = null;

            ElementArray elements = null;

            result = ResultStatus.kOk;

            // A null context reaches this point because context?.BufferData is null for it, and it
            // is refused here.
            if (context == null)
            {
                return ResultStatus.kFail;
            }

            // Only element parameter reads, plain or from an import, go to the room manager.
            if ((context.Type == PersistencyType.kElementParameters) || (context.Type == PersistencyType.kElementParametersImport))
            {
                elementRoom = null;
                elementProfileGroup = null;
                using (elements = new ElementArray())
                {
                    Element parentElement = context.Element;
                    DrxAreaCalculationOptionsData options = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
                    base.Element = parentElement;   // To identify the Room by a cloudPoint inside the subArea in the method
                    // The area calculation options travel to the room manager in AdditionalData.
                    context.AdditionalData = options;
                    byte[] tmp = mOverrideFlags.Bits;
                    // The manager fills name, areas, sign, factor, flags, lines, profile group,
                    // type, height class, room, profile and both reduction settings in one call.
                    result = DrxRoomManager.instance().getSubRoomDataParameters(context, ref mName, ref mLivingArea, ref mUnfinishedArea, ref mRealArea,
                        ref mCircumference, ref mSignPositive, ref mAccountability, ref mHeightComputable, elements, ref elementProfileGroup, ref mSubRoomType, ref mIgnore,
                        ref mnOtherData, ref elementRoom, mProfile, ref mdFixedReduction, ref mUnfinishedFixedReductionArea, ref mbIsReductionByEdges, mByEdgesReduction, ref tmp, mElementTypes, mScheduleElementId);
                    mRoom.setElement(elementRoom);
                    // Without a group the id is reset, so a group from earlier data does not
                    // linger and keep isProfileGroupUsed true.
                    if (elementProfileGroup == null)
                        mProfileGroup.reset();
                    else
                        mProfileGroup.setElement(elementProfileGroup);

                    mElements.clear();
                    mElements.add(elements);
                    // Data from an import marks the factor as overridden.
                    if (context.Type == PersistencyType.kElementParametersImport)
                    {
                        mOverrideFlags.setFlag((uint)EOverrides.kFactor, true);
                    }
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a fresh instance with default values, not a copy; clone is the copying path.
        /// </summary>
        public override object createNew()
        {
            return new DrxSubRoomData();
        }

        /// <summary>
        /// The export to schedule (kSchedule, the calculation type's sub-area step): the
        /// sub-area's row. In a buffer (a room's manual sub-areas, kept with the room): name,
        /// type, sign, factor, whether it is ignored and its lines, as getParameters reads them.
        /// </summary>
        public override ResultStatus setParameters(DrxPersistencyContext context)
        {
            if (context != null && context.Type == PersistencyType.kSchedule)
            {
                // The sub-area's row of the area schedules (the Sub Room type of the area schedule
                // tag), keyed by its room's id, with its name and areas.
                Element tag = null;
                // Writes the sub-area's schedule row and hands back its tag, then stores the name
                // on that tag. The status returned is that of the export.
                ResultStatus status = exportToSchedule(context as DrxSurfacePersistencyContext, AreaBookExportToSchedule.kSubroomData,
                    AreaBookScheduleTagType.kSubArea, Parameters.kABSubareaID, Parameters.kABRoomLevel, ref tag);
                Jalranix.DrxParameters.DrxParametersManager.instance().setParameter(tag, Parameters.kABSubareaName, mName ?? string.Empty);
                return status;
            }
            Jalranix.DrxParameters.DrxParameterBufferData buffer = context?.BufferData;
            // When the context is neither a schedule nor a buffer, the base class handles it.
            if (buffer == null)
                return base.setParameters(context);
            using (ElementArray lines = new ElementArray())
            {
                // The ids become elements so the buffer stores the lines themselves; getParameters
                // reads them back in the same order.
                mElements.convertToElementArray(lines);
                buffer.addParameter(mName ?? string.Empty);
                buffer.addParameter((int)mSubRoomType);
                buffer.addParameter((int)mSignPositive);
                buffer.addParameter(mAccountability);
                buffer.addParameter((int)mIgnore);
                return buffer.addParameter(lines);
            }
        }

        /// <summary>
        /// Copies data from given object
        /// </summary>
        /// <param name="data">
        /// Data that to be used as the base for copy 
        /// </param>
        public override void copyFrom(DrxParametersData data)
        {

            // Any other data type is ignored entirely, base data included.
            DrxSubRoomData subData = data as DrxSubRoomData;
            if (subData != null)
            {
                base.copyFrom(data);

                // mnID, mOverrideFlags, the reduced profile, its failure flag and both offset
                // caches are not copied. A copy therefore starts with empty caches and an empty
                // reduced profile.
                mSignPositive = subData.mSignPositive;
                mAccountability = subData.mAccountability;
                mHeightComputable = subData.mHeightComputable;
                mRoom.setElement(subData.mRoom);                  //memberwise      
                mModify = subData.mModify;
                mDim = subData.mDim;
                mSubRoomType = subData.mSubRoomType;
                mnOtherData = subData.mnOtherData;
                mIgnore = subData.mIgnore;
                mProfileGroup.setElement(subData.mProfileGroup);  //memberwise      
                mdFixedReduction = subData.mdFixedReduction;
                mbIsReductionByEdges = subData.mbIsReductionByEdges;
                mByEdgesReduction.Clear();
                // The per-edge list is copied by value, so the two objects do not share it.
                mByEdgesReduction.AddRange(subData.mByEdgesReduction); //memberwise      

                mElements.Clear();
                // The outline's rings are replaced by the source's rings.
                mProfile.removeAllRings();
                mProfile.addRingsFrom(subData.mProfile);
                mElements.clear();
                mElements.add(subData.mElements);         //memberwise      
                mElementTypes.clear();
                mElementTypes.add(subData.mElementTypes);    //memberwise
            }
        }

        /// <summary>
        /// Hook for subclasses; here a modified property needs no reaction.
        /// </summary>
        public virtual ResultStatus onPropertyModified(DrxPropertyBase propertyModified)
        {
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Retrieves stored DataId related from stored info in DrxObjectFactories object 
        /// </summary>
        /// <param name="context">
        /// Initializers for object created, used in this case to locate object 
        /// in static list of given type  
        /// </param>
        /// <returns>
        /// DataID of object in object factory array – its index  
        /// </returns>    
        public override object getDataId(int context)
        {
            return mnID;
        }

        /// <summary>
        /// Sets the data id
        /// </summary>
        /// <param name="newID">the new data id</param>
        public void setDataId(int newID)
        {
            mnID = newID;
        }

        /// <summary>
        /// A context of -3 uses the base ordering; every other context orders by data id.
        /// </summary>
        public override int CompareTo(object obj, int context)
        {
            if (context == -3)
            {
                return base.CompareTo(obj);
            }
            else
            {
                return CompareTo(obj);
            }
        }

        public override int CompareTo(object obj)
        {
            // -10 marks an object that can't be compared, and places this instance before it.
            if (obj == null)
            {
                return -10;
            }

            DrxSubRoomData subRoom = obj as DrxSubRoomData;
            if (subRoom != null)
            {
                // Example: ids 3 and 8 give a negative result, so id 3 sorts first.
                return mnID.CompareTo(subRoom.mnID);
            }
            else
            {
                // A boxed int is compared with the id, so a plain id can be matched against
                // sub-areas.
                if (obj.GetType() == typeof(int))
                {
                    int inum = (int)obj;

                    return mnID.CompareTo(inum);
                }
                else
                {
                    return -10;
                }
            }
        }

        /// <summary>
        /// Builds a manual sub-area from the lines the user picked and the ring they form; name,
        /// lines and room must be non-null. The sign is set to kNo. For a Room element, the areas
        /// are then checked and computed through validateData with the room's data.
        /// </summary>
        public ResultStatus initFromManualSelection(DrxGeRing ring, ElementArray elements, string subRoomName, Element room)
        {
            ResultStatus stat;

            if (elements == null)
            {
                return ResultStatus.kFail;
            }

            if (subRoomName == null)
            {
                return ResultStatus.kFail;
            }

            if (room == null)
            {
                return ResultStatus.kFail;
            }

            mName = subRoomName;

            mElements.Clear();
            mElements.add(elements);
            mElementTypes.clear();
            // Element types follow the new lines.
            DrxUtil.getElementTypes(mElements, mElementTypes);

            // The ring is added to mProfile. A failed add stops here, with the name and lines
            // already set.
            stat = mProfile.addRing(ring);

            if (stat != ResultStatus.kOk)
            {
                return stat;
            }

            // Per-edge offsets need one entry per segment, so they are seeded only after the ring
            // is in place. This call always returns kOk.
            stat = initByEdgesReductionFromProfile();

            mCircumference = mProfile.Perimeter;
            mSignPositive = YesNo.kNo;
            mSubRoomType = SubRoomType.kManualArea;

            mRoom.setElement(room);

            using (DrxAreaCalculationContext context = new DrxAreaCalculationContext())
            {
                PrilavelRoomData roomdata = null;

                // Only a Room element gets its data looked up. For any other element the result is
                // the kOk from above, and the areas are left as they were.
                Room roomElem = room as Room;
                if (roomElem != null)
                {
                    DrxRoomManager.instance().getRoomData(roomElem, ref roomdata);
                    using (DrxAreaCalculationContext tmpContext = new DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
                    {
                        tmpContext.Room = roomdata;
                        // validateData rebuilds the outline from the lines and, when its area
                        // differs from mUnfinishedArea, computes the areas against this room data.
                        stat = validateData(tmpContext);
                    }
                }
            }
            return stat;
        }

        /// <summary>
        /// Sets up a generated sub-area from a profile and a type, with no lines. Its unfinished,
        /// living and real areas all equal the profile area, with no reduction or factor applied.
        /// </summary>
        public ResultStatus initFromProfile(DrxGeProfile profile, SubRoomType type)
        {
            DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (profile == null)
            {
                return ResultStatus.kFail;
            }

            // Only roof, stair and niche types get a default name from the resources. Other types
            // keep mName, as does every type when the resources are missing.
            if (resourceManager != null)
            {
                if (type == SubRoomType.kHeightUnderRoofArea)
                {
                    mName = resourceManager.getString("StrHeightUnderRoofSubArea");
                }
                else if (type == SubRoomType.kHeightUnderStairArea)
                {
                    mName = resourceManager.getString("StrHeightUnderStairSubArea");
                }
                else if (type == SubRoomType.kNicheArea)
                {
                    mName = resourceManager.getString("StrNicheSubArea");
                }
            }

            mSubRoomType = type;

            ResultStatus stat;
            // The rings are added to mProfile; on failure the type is already set.
            stat = mProfile.addRingsFrom(profile);
            if (stat != ResultStatus.kOk)
            {
                return stat;
            }

            // Its status is not used; it is always kOk.
            stat = initByEdgesReductionFromProfile();

            mCircumference = mProfile.Perimeter;
            // Without lines, a non-manual sub-area makes validateData return kInvalidData.
            mElements.Clear();
            mElementTypes.clear();

            mUnfinishedArea = mProfile.Area;
            mLivingArea = mProfile.Area;
            mRealArea = mUnfinishedArea;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Places a new tag of the given type on the level, in yellow, with a leader ending at the
        /// pick point, and stores the tag as this data's Element.
        /// </summary>
        public ResultStatus createTag(AnnotationSymbolType subRoomTagType, Level level)
        {
            XYZ pick = null;
            AnnotationSymbol tag = null;

            if (subRoomTagType == null)
            {
                return ResultStatus.kFail;
            }

            if (level == null)
            {
                return ResultStatus.kFail;
            }

            // With a live profile group the pick point is a point inside the profile. Otherwise it
            // is the middle of the first line's bounding box in the level's active plan view. Both
            // put the point at the level's elevation.
            if (isProfileGroupUsed() && mProfile.RingCount > 0)
            {
                UV pointInProfile = mProfile.pointInsideProfile();
                pick = DrxContext.currentContext().application().Create.NewXYZ(pointInProfile.U, pointInProfile.V, level.Elevation);
            }
            else if (mElements.Size > 0)
            {
                ViewPlan planView = null;
                DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData.LevelPlanViewData.getActiveViewPlanForLevel(level, ref planView);

                BoundingBoxXYZ bb = mElements[0].get_BoundingBox(planView);
                pick = DrxUtil.midPoint(bb.Min, bb.Max);
                pick = new XYZ(pick.X, pick.Y, level.Elevation);
            }

            // A tag that could not be created fails the call.
            DrxElementFactory.instance().newInstance(pick, subRoomTagType, level, Colors.kYellow, ref tag);

            if (tag == null)
            {
                return ResultStatus.kFail;
            }

            base.Element = tag as Element;

            // The leader is added once the tag exists, and its end is set to the pick point so the
            // tag points into the sub-area.
            tag.addLeader();

            IList<Leader> leaders = tag.GetLeaders();
            if (leaders != null && leaders.Count > 0)
            {
                leaders[0].End = pick;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Moves only the leader end of the existing tag to a fresh point in the sub-area; the
        /// tag's own location is read but not changed.
        /// </summary>
        public ResultStatus positionTag(View planView)
        {
            XYZ pick;
            if (planView == null)
            {
                return ResultStatus.kFail;
            }

            // A null Element passes the cast as null and fails below; any other non-tag type
            // throws on the cast.
            AnnotationSymbol tag = (AnnotationSymbol)Element;
            if (tag == null)
            {
                return ResultStatus.kFail;
            }

            LocationPoint loc = (LocationPoint)tag.Location;
            if (loc == null)
            {
                return ResultStatus.kFail;
            }

            if (isProfileGroupUsed() && mProfile.RingCount > 0)
            {
                // The tag's current position is passed to pointInsideProfile, and the point is set
                // at the view level's elevation.
                UV pointInProfile = mProfile.pointInsideProfile(DrxUtil.XYZtoUV(loc.Point));
                pick = DrxContext.currentContext().application().Create.NewXYZ(pointInProfile.U, pointInProfile.V, planView.GenLevel.Elevation);
            }
            else
            {
                // The line path uses the first line's box in this view and that line's own level,
                // falling back to the view's level.
                BoundingBoxXYZ bb = mElements[0].get_BoundingBox(planView);
                pick = DrxUtil.midPoint(bb.Min, bb.Max);
                Level level = null;
                DrxUtil.getLevel(mElements[0], ref level);
                if (null == level)
                    level = planView.GenLevel;
                pick = new XYZ(pick.X, pick.Y, level.Elevation);
            }

            IList<Leader> leaders = tag.GetLeaders();
            if (leaders != null && leaders.Count > 0)
            {
                leaders[0].End = pick;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Checks the sub-area's lines and, for a manual area, rebuilds the outline from them.
        /// Returns kInvalidData when no valid line is left, or when the lines do not form exactly
        /// one closed, valid ring.
        /// </summary>
        public ResultStatus validateData(DrxAreaCalculationContext context)
        {
            ResultStatus stat;
            // Non-manual sub-areas only drop deleted lines; their profile and areas are not
            // touched here.
            if (mSubRoomType != SubRoomType.kManualArea)
            {
                if (mElements.Size > 0)
                {
                    using (ElementArray convertedElements = new ElementArray())
                    {
                        stat = mElements.convertToElementArray(convertedElements);
                        mElements.Clear();

                        // Elements should be checked here for deleted user does not find out it after the recalculation
                        foreach (Element element in convertedElements)
                        {
                            if (DrxUtil.isValidElement(element))
                            {
                                mElements.Append(element);
                            }
                        }

                        // If some lines survive, the conversion status stands; if none survive,
                        // the result is kInvalidData.
                        stat = ((mElements.Size != 0) ? stat : ResultStatus.kInvalidData);
                        return stat;
                    }
                }
                else
                {
                    return ResultStatus.kInvalidData;
                }
            }
            else
            {
                if (mElements.Size == 0)
                {
                    return ResultStatus.kInvalidData;
                }

                DrxGeRing ring = null;
                List<ElementArray> arrout = new List<ElementArray>();
                List<DrxGeRing> ringsout = new List<DrxGeRing>();
                using (ElementArray arrtmp = new ElementArray())
                {
                    stat = mElements.convertToElementArray(arrtmp);
                    // Contour detection must succeed and find exactly one ring, so two separate
                    // closed loops are rejected just like an open one.
                    if (DrxContourDetectionManager.instance().filterCurveCountours(arrtmp, arrout, ringsout) != ResultStatus.kOk)
                        return ResultStatus.kInvalidData;

                    // Take into account only CLOSED and valid profiles!!!!
                    if (ringsout.Count == 1 && ringsout[0].isClosed() && ringsout[0].isValidRing())
                    {
                        ring = ringsout[0];
                    }

                    // The conversion status is checked only after detection, so a failed
                    // conversion still returns its own status.
                    if (stat != ResultStatus.kOk)
                    {
                        return stat;
                    }
                    if (ring == null)
                    {
                        return ResultStatus.kInvalidData;
                    }
                    else
                    {
                        // An outline whose area compares equal to mUnfinishedArea keeps the
                        // current profile and areas, even if its shape moved.
                        if (DrxUtilDb.compare(ring.Area, mUnfinishedArea) != CompareStatus.kEquals)
                        {
                            // Counts the old segments to know whether the per-edge list still fits
                            // the new outline.
                            int lenPrevs = 0;

                            for (int iRing = 0; iRing < mProfile.RingCount; ++iRing)
                                lenPrevs += mProfile.ring(iRing).SegmentCount;

                            mProfile.removeAllRings();
                            stat = mProfile.addRing(ring);
                            // The reduced profile of the old outline is built again for the new one.
                            mdLastFixedReductionApplied = double.NaN;
                            mLastByEdgesReductionApplied.Clear();

                            // Example: a 4-segment outline becomes a 5-segment one, so the
                            // per-edge list is refilled with five copies of mdFixedReduction and
                            // the old per-edge values are lost. With the same count they are kept,
                            // edge for edge.
                            if (lenPrevs != mByEdgesReduction.Count)
                                stat = initByEdgesReductionFromProfile();

                            mCircumference = mProfile.Perimeter;
                            
                            mUnfinishedArea = mProfile.Area;

                            // The areas are recomputed last, from the new unfinished area and the
                            // room in the context.
                            computeReducedAreas(context);
                        }
                    }
                    return stat;
                }
            }
        }

        /// <summary>
        /// The real and living areas of the subarea's profile (its unfinished area) under the
        /// room's reduction and the subarea's accountability.
        /// </summary>
        public void computeReducedAreas(DrxAreaCalculationContext context)
        {
            // Example: a factor of 80 gives 0.8.
            double accEnt = mAccountability / 100.0;

            // Two fixed-offset cases go to the else branch: a global fixed reduction, and
            // by-sub-area reduction without per-edge values. Everything else stays here.
            // By-sub-area reduction with per-edge values offsets each edge; other reduction types
            // scale the area by a factor. context.Room must be set.
            if (context.Room.ReductionData.ReductionType != RoomReductionType.kFixedGlobal && (context.Room.ReductionData.ReductionType != RoomReductionType.kFixedBySubareas || mbIsReductionByEdges))
            {
                if (context.Room.ReductionData.ReductionType == RoomReductionType.kFixedBySubareas && mbIsReductionByEdges)
                {
                    createProfileWithByEdgesReduction(mByEdgesReduction);
                    takeFixedReductionAreas(accEnt);
                }
                else
                {
                    // Example: 20 m² unfinished, a reduction of 0.97 and a factor of 50 give a
                    // real area of 19.4 and a living area of 9.7.
                    double reduction = context.Room.ReductionData.getReduction(this);
                    double uArea = mUnfinishedArea;
                    mRealArea = uArea * reduction;
                    mLivingArea = uArea * accEnt * reduction;
                }
            }
            else
            {
                double offset;

                // The global value wins for a global reduction; otherwise this sub-area's own
                // offset is used.
                if (context.Room.ReductionData.ReductionType == RoomReductionType.kFixedGlobal)
                    offset = context.Room.ReductionData.FixedReductionGlobal;
                else
                    offset = mdFixedReduction;

                // A negative sub-area takes the opposite offset, so 0.05 becomes -0.05. kNone is
                // treated as positive.
                if (SignPositive == YesNo.kNo)
                    offset = offset * -1;

                // The reduced profile is rebuilt only if the offset differs from the last one
                // applied.
                createProfileWithFixedReduction(offset);
                takeFixedReductionAreas(accEnt);
            }
        }

        // The areas of the profile with its fixed reduction; a failed offset counts as an area
        // of 0, not as the unreduced area.
        private void takeFixedReductionAreas(double accEnt)
        {
            double profileWithFixedReductionArea = mProfileWithFixedReductionFailed ? 0.0 : Math.Abs(mProfileWithFixedReduction.Area);
            mUnfinishedFixedReductionArea = profileWithFixedReductionArea;
            mRealArea = profileWithFixedReductionArea;
            // Example: a reduced area of 12.5 with a factor of 80 gives a real area of 12.5 and a
            // living area of 10.
            mLivingArea = profileWithFixedReductionArea * accEnt;
        }

        /// <summary>
        /// Copies through copyFrom, so the copy has id -1, empty caches and no reduced profile
        /// until its areas are computed.
        /// </summary>
        public DrxSubRoomData clone()
        {
            DrxSubRoomData instance = new DrxSubRoomData();

            if (instance == null)
                return null;

            instance.copyFrom(this);

            return instance;
        }

        #region Reduction helpers

        /// <summary>
        /// Offsets mProfile by dOffset into mProfileWithFixedReduction and sets
        /// mUnfinishedFixedReductionArea from the result. Outer rings move by -dOffset. With a live
        /// profile group, the inner rings of each nested profile move by +dOffset.
        /// </summary>
        public ResultStatus createProfileWithFixedReduction(double dOffset)
        {
            // Don't re-create the same reduced profile

            ResultStatus resStatus = ResultStatus.kOk;
            // NaN means nothing has been applied yet. An equal offset returns kOk and keeps the
            // previous profile and area, so callers that change mProfile reset
            // mdLastFixedReductionApplied to NaN first, as validateData does.
            if (!double.IsNaN(mdLastFixedReductionApplied) && DrxUtilDb.compare(dOffset, mdLastFixedReductionApplied) == CompareStatus.kEquals)
                return resStatus;

            mProfileWithFixedReductionFailed = false;
            mProfileWithFixedReduction.removeAllRings();

            // With a zero offset or no rings, the reduced profile is an unreduced copy.
            if (DrxUtilDb.compare(dOffset, 0.0) != CompareStatus.kEquals && mProfile.RingCount > 0)
            {
                if (isProfileGroupUsed())
                {
                    // Create profiles of Rings
                    // Creates this profiles in correct nesting order.

                    List<DrxGeProfile> profiles = new List<DrxGeProfile>();
                    // Each ring after the first joins the first profile holding a ring that
                    // contains a point of it, or whose point it contains; otherwise it starts a
                    // new profile. Example: an outline, a hole in it and a separate island give
                    // two profiles.
                    DrxGeProfile profile = new DrxGeProfile();
                    profile.addRing(mProfile[0]);
                    profiles.Add(profile);

                    for (int iRingOut = 1; iRingOut < mProfile.RingCount; ++iRingOut)
                    {
                        bool added = false;
                        foreach (DrxGeProfile curProfile in profiles)
                        {
                            for (int iRing = 0; iRing < curProfile.RingCount; ++iRing)
                            {
                                if (curProfile[iRing].isPointInsideRing(mProfile[iRingOut].pointInsideRing()) || mProfile[iRingOut].isPointInsideRing(curProfile[iRing].pointInsideRing()))
                                {
                                    curProfile.addRing(mProfile[iRingOut]);
                                    added = true;
                                    break;
                                }
                            }
                            if (added)
                                break;
                        }
                        if (added)
                            continue;

                        profile = new DrxGeProfile();
                        profile.addRing(mProfile[iRingOut]);
                        profiles.Add(profile);
                    }

                    foreach (DrxGeProfile curProfile in profiles)
                    {
                        // Calculate OutRing
                        double maxArea = .0;
                        // The outer ring of each profile is the one with the largest absolute
                        // area. Ties keep the first, and a profile whose rings all have zero area
                        // uses ring 0.
                        int outRingIndex = -1;
                        int outRingNo = 0;

                        for (int iRingOut = 0; iRingOut < curProfile.RingCount; ++iRingOut)
                        {
                            if (Math.Abs(curProfile[iRingOut].Area) > maxArea)
                            {
                                maxArea = Math.Abs(curProfile[iRingOut].Area);
                                outRingNo = iRingOut;
                            }
                        }

                        // Create for Profile
                        maxArea = .0;

                        for (int iRing = 0; iRing < curProfile.RingCount; ++iRing)
                        {
                            List<DrxGeRing> offsetRings = null;

                            // The outer ring moves by -dOffset and the inner ones by +dOffset.
                            if (iRing == outRingNo)
                                resStatus = curProfile[iRing].offset_Uniform(dOffset * -1.0, ref offsetRings);
                            else
                                resStatus = curProfile[iRing].offset_Uniform(dOffset, ref offsetRings);

                            // A ring whose offset fails adds nothing; only the last offset's
                            // status is returned.
                            if (resStatus == ResultStatus.kOk)
                            {
                                foreach (DrxGeRing ring in offsetRings)
                                {
                                    mProfileWithFixedReduction.addRing(ring);

                                    // Records which source ring produced the largest result ring.
                                    if (Math.Abs(ring.Area) > maxArea)
                                    {
                                        maxArea = Math.Abs(ring.Area);
                                        outRingIndex = iRing;
                                    }
                                }
                            }
                        }

                        // If the largest result does not come from the outer ring, the whole
                        // result is dropped and the remaining profiles are skipped. Example: the
                        // outer ring's offset fails and only a hole yields a ring, so the index
                        // points at the hole.
                        if (outRingIndex != outRingNo)
                        {
                            mProfileWithFixedReduction.removeAllRings();

                            mProfileWithFixedReductionFailed = true;

                            break;
                        }
                    }
                }
                else
                {
                    // Without a group every ring moves by -dOffset, holes included. Any failed
                    // offset marks the whole result as failed, while the other rings are still
                    // added.
                    for (int iRing = 0; iRing < mProfile.RingCount; ++iRing)
                    {
                        List<DrxGeRing> offsetRings = null;
                        resStatus = mProfile[iRing].offset_Uniform(dOffset * -1.0, ref offsetRings);

                        if (resStatus == ResultStatus.kOk)
                        {
                            foreach (DrxGeRing ring in offsetRings)
                            {
                                mProfileWithFixedReduction.addRing(ring);
                            }
                        }
                        else
                        {
                            mProfileWithFixedReductionFailed = true;
                        }
                    }
                }
            }
            else
            {
                mProfileWithFixedReduction.addRingsFrom(mProfile);
            }


            // The offset is remembered even when it failed, so the same offset is not tried again.
            mdLastFixedReductionApplied = dOffset;


            // On failure the area is 0 and the reduced profile falls back to a copy of mProfile.
            // This keeps an outline to show, while the failure flag tells takeFixedReductionAreas
            // to count 0.
            if (mProfileWithFixedReductionFailed)
            {
                mUnfinishedFixedReductionArea = 0;
                mProfileWithFixedReduction.removeAllRings();
                mProfileWithFixedReduction.addRingsFrom(mProfile);
            }
            else
            {
                mUnfinishedFixedReductionArea = Math.Abs(mProfileWithFixedReduction.Area);
            }


            return resStatus;
        }


        /// <summary>
        /// Per-edge counterpart of createProfileWithFixedReduction: dOffsets holds one value per
        /// segment across all rings. Outer rings use the negated values and, with a live profile
        /// group, inner rings use the values as given.
        /// </summary>
        public ResultStatus createProfileWithByEdgesReduction(List<double> dOffsets)
        {
            ResultStatus resStatus = ResultStatus.kOk;

            // Don't re-create the same reduced profile

            List<double> lEdgesOffsets = new List<double>();
            List<double> lClockwiseOffsets = new List<double>();

            lEdgesOffsets.AddRange(dOffsets);

            for (int iEdgeOffset = 0; iEdgeOffset < dOffsets.Count; ++iEdgeOffset)
            {
                lClockwiseOffsets.Add(dOffsets[iEdgeOffset] * -1.0);
            }

            // Skips the rebuild when the count and every value match the last call. Two empty
            // lists count as matching, so an empty dOffsets returns here at once and leaves the
            // reduced profile as it was.
            bool allTheSame = dOffsets.Count == mLastByEdgesReductionApplied.Count;
            for (int idEdge = 0; idEdge < dOffsets.Count; ++idEdge)
            {
                if (!allTheSame)
                    break;
                allTheSame = DrxUtilDb.compare(dOffsets[idEdge], mLastByEdgesReductionApplied[idEdge]) == CompareStatus.kEquals;
            }

            if (allTheSame)
                return resStatus;

            mProfileWithFixedReductionFailed = false;
            mProfileWithFixedReduction.removeAllRings();

            // With no rings or no offsets, the reduced profile is an unreduced copy.
            if (mProfile.RingCount > 0 && dOffsets.Count > 0)
            {
                if (isProfileGroupUsed())
                {
                    // Create profiles of Rings
                    // Creates this profiles in correct nesting order.

                    List<DrxGeProfile> profiles = new List<DrxGeProfile>();
                    // Same nesting and outer-ring choice as in the uniform case.
                    DrxGeProfile profile = new DrxGeProfile();
                    profile.addRing(mProfile[0]);
                    profiles.Add(profile);

                    for (int iRingOut = 1; iRingOut < mProfile.RingCount; ++iRingOut)
                    {
                        bool added = false;
                        foreach (DrxGeProfile curProfile in profiles)
                        {
                            for (int iRing = 0; iRing < curProfile.RingCount; ++iRing)
                            {
                                if (curProfile[iRing].isPointInsideRing(mProfile[iRingOut].pointInsideRing()) || mProfile[iRingOut].isPointInsideRing(curProfile[iRing].pointInsideRing()))
                                {
                                    curProfile.addRing(mProfile[iRingOut]);
                                    added = true;
                                    break;
                                }
                            }
                            if (added)
                                break;
                        }
                        if (added)
                            continue;

                        profile = new DrxGeProfile();
                        profile.addRing(mProfile[iRingOut]);
                        profiles.Add(profile);
                    }

                    foreach (DrxGeProfile curProfile in profiles)
                    {
                        // Calculate OutRing
                        double maxArea = .0;
                        int outRingIndex = -1;
                        int outRingNo = 0;

                        for (int iRingOut = 0; iRingOut < curProfile.RingCount; ++iRingOut)
                        {
                            if (Math.Abs(curProfile[iRingOut].Area) > maxArea)
                            {
                                maxArea = Math.Abs(curProfile[iRingOut].Area);
                                outRingNo = iRingOut;
                            }
                        }

                        // Create for Profile
                        maxArea = .0;

                        for (int iRing = 0; iRing < curProfile.RingCount; ++iRing)
                        {
                            List<DrxGeRing> offsetRings = null;

                            // The outer ring takes the negated list and the others the list as
                            // given; each list is read from its front.
                            if (iRing == outRingNo)
                                resStatus = curProfile[iRing].offset_NonUniform(lClockwiseOffsets, ref offsetRings);
                            else
                                resStatus = curProfile[iRing].offset_NonUniform(lEdgesOffsets, ref offsetRings);

                            {
                                // Both lists drop the ring's SegmentCount entries, or all that
                                // remain if fewer, whichever list the ring used, so the next ring
                                // starts at its own first offset. Example: rings of 4 and 3
                                // segments with 7 offsets: the first ring takes entries 0 to 3,
                                // the second 4 to 6.
                                int rangeToRemove;

                                if (curProfile[iRing].SegmentCount < lClockwiseOffsets.Count)
                                    rangeToRemove = curProfile[iRing].SegmentCount;
                                else
                                    rangeToRemove = lClockwiseOffsets.Count;
                                if( lClockwiseOffsets.Count > 0 )
                                    lClockwiseOffsets.RemoveRange(0, rangeToRemove);

                                if (curProfile[iRing].SegmentCount < lEdgesOffsets.Count)
                                    rangeToRemove = curProfile[iRing].SegmentCount;
                                else
                                    rangeToRemove = lEdgesOffsets.Count;
                                if( lEdgesOffsets.Count > 0 )
                                    lEdgesOffsets.RemoveRange(0, rangeToRemove);
                            }

                            if (resStatus == ResultStatus.kOk)
                            {
                                foreach (DrxGeRing ring in offsetRings)
                                {
                                    mProfileWithFixedReduction.addRing(ring);

                                    if (Math.Abs(ring.Area) > maxArea)
                                    {
                                        maxArea = Math.Abs(ring.Area);
                                        outRingIndex = iRing;
                                    }
                                }
                            }
                        }

                        // As in the uniform case, a largest ring that does not come from the outer
                        // ring drops the result and stops.
                        if (outRingIndex != outRingNo)
                        {
                            mProfileWithFixedReduction.removeAllRings();

                            mProfileWithFixedReductionFailed = true;

                            break;
                        }
                    }
                }
                else
                {
                    // Without a group all rings use the negated offsets, each consuming its
                    // SegmentCount entries; a failed ring marks the result as failed.
                    for (int iRing = 0; iRing < mProfile.RingCount; ++iRing)
                    {
                        List<DrxGeRing> offsetRings = null;
                        resStatus = mProfile[iRing].offset_NonUniform(lClockwiseOffsets, ref offsetRings);
                        lClockwiseOffsets.RemoveRange(0, mProfile[iRing].SegmentCount);

                        if (resStatus == ResultStatus.kOk)
                        {
                            foreach (DrxGeRing ring in offsetRings)
                            {
                               mProfileWithFixedReduction.addRing(ring);
                            }
                        }
                        else
                        {
                            mProfileWithFixedReductionFailed = true;
                        }
                    }
                }
            }
            else
            {
                mProfileWithFixedReduction.addRingsFrom(mProfile);
            }

            // The offsets are remembered as given, not negated, since the next call compares them
            // with dOffsets.
            mLastByEdgesReductionApplied.Clear();
            mLastByEdgesReductionApplied.AddRange(dOffsets);


            // On failure the area is 0 and the unreduced outline is kept for display, as in the
            // uniform case.
            if (mProfileWithFixedReductionFailed)
            {
                mUnfinishedFixedReductionArea = 0;
                mProfileWithFixedReduction.removeAllRings();
                mProfileWithFixedReduction.addRingsFrom(mProfile);
            }
            else
            {
                mUnfinishedFixedReductionArea = Math.Abs(mProfileWithFixedReduction.Area);
            }
            return resStatus;
        }

        #endregion

        #region Data import/export


        /// <summary>
        /// Reads a room's stored data through the room manager. The manager fills both the room's
        /// out parameters (dissection group, tag, reduction type, schedule ids) and this object's
        /// fields. The status returned is that of getElementTypes, computed after the lines are
        /// set.
        /// </summary>
        public ResultStatus getRoomDataParameters(DrxPersistencyContext context, ElementArray subRoomElements, ref Element dissectionGroup, ref RoomTag  roomTag, DrxElementMap oldRoomTagTypes, ref int reductionType, DrxElementId scheduleElementId, DrxElementId scheduleElementIdFloorArea, DrxElementIdArray roomHostGroupIds)
        {
            ElementArray profileElements = null;
            Element roomElem = null;
            using (profileElements = new ElementArray())
            {
                Element profileGroup = null;
                roomElem = null;

                ResultStatus result = DrxRoomManager.instance().getRoomDataParameters(context, subRoomElements, ref dissectionGroup, 
                                ref roomTag, oldRoomTagTypes, scheduleElementId, scheduleElementIdFloorArea, roomHostGroupIds, ref mName, ref mLivingArea, ref mUnfinishedArea, ref mRealArea,
                                ref mCircumference, ref mSignPositive, ref mAccountability, ref mHeightComputable, profileElements, ref profileGroup,
                                ref mSubRoomType, ref mIgnore, ref mnOtherData, ref roomElem, mProfile, ref mdFixedReduction,
                                ref mUnfinishedFixedReductionArea, ref mbIsReductionByEdges, mByEdgesReduction, ref reductionType, mScheduleElementId);


                // Room and profile group are set only when found; unlike getParameters, a missing
                // group keeps the current id.
                if (roomElem != null)
                    mRoom.setElement(roomElem);
                if (profileGroup != null)
                    mProfileGroup.setElement(profileGroup);
                mElements.clear();
                mElements.add(profileElements);
                mElementTypes.clear();
                result = DrxUtil.getElementTypes(mElements, mElementTypes);

                return result;
            }
        }


        #endregion

        #region Properties

        public YesNo SignPositive
        {
            set { mSignPositive = value; }
            get { return mSignPositive; }
        }

        public int Accountability
        {
            // Values outside 0 to 100 are dropped silently; setting 150 leaves the factor
            // unchanged.
            set { if (value >= 0 && value <= 100) { mAccountability = value; } }
            get { return mAccountability; }
        }

        public YesNo HeightComputable
        {
            set { mHeightComputable = value; }
            get { return mHeightComputable; }
        }

        public Element Room
        {
            // A null id gives null without asking for the element.
            get { if (mRoom.ElementId != null) return mRoom.getElement(); return null; }
            set { mRoom.setElement(value); }
        }

        public Modify Modify
        {
            set { mModify = value; }
            get { return mModify; }
        }

        public SubRoomType SubRoomType
        {
            set { mSubRoomType = value; }
            get { return mSubRoomType; }
        }

        public int OtherData
        {
            set { mnOtherData = value; }
            get { return mnOtherData; }
        }

        public YesNo Ignore
        {
            set { mIgnore = value; }
            get { return mIgnore; }
        }

        public Element ProfileGroup
        {
            get { if (mProfileGroup.ElementId != null) return mProfileGroup.getElement(); return null; }
            set { mProfileGroup.setElement(value); }
        }

        /// <summary>
        /// Returns the held id object itself, so changes made to it change this sub-area.
        /// </summary>
        public DrxElementId ProfileGroupId
        {
            get { return mProfileGroup; }
        }

        public double FixedReduction
        {
            set { mdFixedReduction = value; }
            get { return mdFixedReduction; }
        }

        public bool IsReductionByEdges
        {
            set { mbIsReductionByEdges = value; }
            get { return mbIsReductionByEdges; }
        }

        /// <summary>
        /// Returns the live list. Edits change the offsets used next time, and the value comparison
        /// against the cache notices them.
        /// </summary>
        public List<double> ByEdgesReduction
        {
            get { return mByEdgesReduction; }
        }

        public DrxElementIdArray Elements
        {
            get { return mElements; }
        }

        public DrxElementIdArray ElementTypes
        {
            get { return mElementTypes; }
        }

        public bool ProfileWithFixedReductionFailed
        {
            get { return mProfileWithFixedReductionFailed; }
        }

        public DrxGeProfile ProfileWithFixedReduction
        {
            get { return mProfileWithFixedReduction; }
        }

        public DrxGeProfile Profile
        {
            get { return mProfile; }
        }

        public DrxDisectionDataArray DisectionDatas
        {
            get { return mDisectionDatas; }
        }

        public DrxDisectionDataArray DisectionDatasWithReduction
        {
            get { return mDisectionDatasWithReduction; }
        }

        /// <summary>
        /// Same field as getDataId and setDataId.
        /// </summary>
        public int ID
        {
            get { return mnID; }
            set { mnID = value; }
        }

        public DrxBitFlag OverrideFlags
        {
            get { return mOverrideFlags; }
        }

        #endregion

        #region Sub-area grid of the room edit dialog

        // One row a sub-area, its columns in EProperty order.

        /// <summary>
        /// The sub-area's height class as the grid shows it: under the lower height (k0_1mHeight)
        /// or above it (k2_nmHeight); other sub-areas have none.
        /// </summary>
        private static DrxArray heightTexts()
        {
            // Order matters: index 0 is the lower-height text and index 1 the higher one, matching
            // the texts setDataToDialog and getDataFromDialog compare with. A missing text becomes
            // an empty entry.
            DrxArray heights = new DrxArray(false, true, -1);
            heights.add(DrxAreasPrompt.getTextForHeightLess(false) ?? "");
            heights.add(DrxAreasPrompt.getTextForHeightMore(false) ?? "");
            return heights;
        }

        /// <summary>
        /// Yes comes before No; getDataFromDialog maps only the Yes text to kYes.
        /// </summary>
        private static DrxArray signTexts()
        {
            DrxArray signs = new DrxArray(false, true, -1);
            signs.add(DrxUiConvertAreas.signYesNoToString(YesNo.kYes));
            signs.add(DrxUiConvertAreas.signYesNoToString(YesNo.kNo));
            return signs;
        }

        /// <summary>
        /// Adds the grid columns under the sub-area group in EProperty order. The context menu is
        /// added only when a grid view is present. A null context or null properties gives
        /// kInvalidInput.
        /// </summary>
        public virtual ResultStatus createProperties(DrxPropertiesContext context)
        {
            if (context == null || context.Properties == null)
                return ResultStatus.kInvalidInput;
            DrxPropertyArrayArray propertiesArray = context.Properties;
            if (propertiesArray.DataGridView != null)
                createContextMenu(propertiesArray);

            DrxPropertyArray propertyArray = null;
            // Columns are found later by their localized names, so those names must match here and
            // in the read and update methods.
            propertiesArray.createPropertyArray(ref propertyArray, getPropertyName(EProperty.kPropertyGroup), 0);
            if (propertyArray == null)
                return ResultStatus.kFail;
            DrxPropertyString.createProperty(getPropertyName(EProperty.kName), propertyArray, (int)EProperty.kName, false);
            DrxPropertyStringList.createProperty(getPropertyName(EProperty.kSign), propertyArray, (int)EProperty.kSign, signTexts(), false);
            DrxPropertyInteger.createProperty(getPropertyName(EProperty.kFactor), propertyArray, (int)EProperty.kFactor, false);
            // The reduction column shows text with a button.
            DrxPropertyStringButton.createProperty(getPropertyName(EProperty.kReduction), propertyArray, (int)EProperty.kReduction, "...", false);
            DrxPropertyStringList.createProperty(getPropertyName(EProperty.kHeight), propertyArray, (int)EProperty.kHeight, heightTexts(), false);
            DrxPropertyFloat.createProperty(getPropertyName(EProperty.kLArea), propertyArray, (int)EProperty.kLArea, Units.kArea, false);
            DrxPropertyFloat.createProperty(getPropertyName(EProperty.kRArea), propertyArray, (int)EProperty.kRArea, Units.kArea, false);
            DrxPropertyFloat.createProperty(getPropertyName(EProperty.kUArea), propertyArray, (int)EProperty.kUArea, Units.kArea, false);
            DrxPropertyCheckBox.createProperty(getPropertyName(EProperty.kIgnore), propertyArray, (int)EProperty.kIgnore, false);
            DrxPropertyString.createProperty(getPropertyName(EProperty.kType), propertyArray, (int)EProperty.kType, false);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Fills the row from this object; the room's data is looked up through mRoom to build the
        /// reduction text.
        /// </summary>
        public virtual ResultStatus setDataToDialog(DrxPropertiesContext context)
        {
            if (context == null || context.Properties == null)
                return ResultStatus.kInvalidInput;
            DrxPropertyArrayArray propertiesArray = context.Properties;
            bool add = context.Add;
            DrxPropertyArray propertyArray = null;
            propertiesArray.getPropertyArray(ref propertyArray, getPropertyName(EProperty.kPropertyGroup));
            if (propertyArray == null)
                return ResultStatus.kFail;

            PrilavelRoomData roomData = null;
            DrxRoomManager.instance().getRoomData(mRoom.getElement() as Room, ref roomData);

            propertiesArray.beginSetingData(this, add);
            using (DrxPropertyParameters parameters = new DrxPropertyParameters())
            {
                parameters.setStringValue(Name, add, getPropertyReadOnly(EProperty.kName, false), false);
                DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kName), propertyArray, parameters);

                parameters.setStringValue(DrxUiConvertAreas.signYesNoToString(SignPositive), add, getPropertyReadOnly(EProperty.kSign, false), false);
                DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kSign), propertyArray, parameters);

                parameters.setIntValue(Accountability, add, getPropertyReadOnly(EProperty.kFactor, false), false, null);
                DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kFactor), propertyArray, parameters);

                bool readOnly = true, textBtnEnabled = false;
                string reduction = getReductionText(roomData, false, ref readOnly, ref textBtnEnabled);
                parameters.setStringValue(reduction ?? "", add, readOnly, false);
                DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kReduction), propertyArray, parameters);

                // Only height classes 10 to 13 show a text; other sub-areas get an empty,
                // read-only height cell.
                bool hasHeight = mnOtherData >= (int)SubRoomUnderRoofType.k0_1mHeight && mnOtherData <= (int)SubRoomUnderRoofType.k1_nmHeight;
                string height = !hasHeight ? "" : (mnOtherData == (int)SubRoomUnderRoofType.k0_1mHeight ? DrxAreasPrompt.getTextForHeightLess(false) : DrxAreasPrompt.getTextForHeightMore(false));
                parameters.setStringValue(height ?? "", add, !hasHeight || getPropertyReadOnly(EProperty.kHeight, false), false);
                DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kHeight), propertyArray, parameters);

                // The three areas are always read-only, since they come from the calculation.
                parameters.setFloatValue(LivingArea, add, true, false, null);
                DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kLArea), propertyArray, parameters);
                parameters.setFloatValue(RealArea, add, true, false, null);
                DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kRArea), propertyArray, parameters);
                parameters.setFloatValue(UnfinishedArea, add, true, false, null);
                DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kUArea), propertyArray, parameters);

                parameters.setValue(Ignore == YesNo.kYes, add, getPropertyReadOnly(EProperty.kIgnore, false), false, null);
                DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kIgnore), propertyArray, parameters);

                // The type is shown as text and is read-only.
                parameters.setStringValue(DrxUiConvertAreas.subareaTypeToString(mSubRoomType, true) ?? "", add, true, false);
                DrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kType), propertyArray, parameters);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reads the edited cells back; a cell that can't be read keeps the current value.
        /// Reduction, areas and type are not read back.
        /// </summary>
        public virtual ResultStatus getDataFromDialog(DrxPropertiesContext context)
        {
            if (context == null || context.Properties == null)
                return ResultStatus.kInvalidInput;
            DrxPropertyArrayArray propertiesArray = context.Properties;
            propertiesArray.beginGettingData(this);
            DrxPropertyArray propertyArray = null;
            propertiesArray.getPropertyArray(ref propertyArray, getPropertyName(EProperty.kPropertyGroup));
            if (propertyArray == null)
                return ResultStatus.kNotFound;

            string text = null;
            if (DrxPropertyString.getPropertyValue(ref text, getPropertyName(EProperty.kName), propertyArray) == ResultStatus.kOk)
                Name = text;
            // Any text other than the Yes text becomes kNo, so a kNone sign is stored as kNo once
            // the row is read.
            if (DrxPropertyStringList.getPropertyValue(ref text, getPropertyName(EProperty.kSign), propertyArray) == ResultStatus.kOk)
                SignPositive = text == DrxUiConvertAreas.signYesNoToString(YesNo.kYes) ? YesNo.kYes : YesNo.kNo;
            int factor = 0;
            // The factor goes through the Accountability setter, so a value outside 0 to 100 is
            // dropped.
            if (DrxPropertyInteger.getPropertyValue(ref factor, getPropertyName(EProperty.kFactor), propertyArray) == ResultStatus.kOk)
                Accountability = factor;
            // The height changes only for sub-areas that have a height class. Example: a
            // k1_2mHeight area set to the lower text becomes k0_1mHeight. Set to the higher text
            // it stays k1_2mHeight, since only k0_1mHeight switches to k2_nmHeight.
            if (mnOtherData >= (int)SubRoomUnderRoofType.k0_1mHeight && mnOtherData <= (int)SubRoomUnderRoofType.k1_nmHeight
                && DrxPropertyStringList.getPropertyValue(ref text, getPropertyName(EProperty.kHeight), propertyArray) == ResultStatus.kOk)
            {
                if (text == DrxAreasPrompt.getTextForHeightLess(false))
                    mnOtherData = (int)SubRoomUnderRoofType.k0_1mHeight;
                else if (text == DrxAreasPrompt.getTextForHeightMore(false) && mnOtherData == (int)SubRoomUnderRoofType.k0_1mHeight)
                    mnOtherData = (int)SubRoomUnderRoofType.k2_nmHeight;
            }
            bool ignore = false;
            if (DrxPropertyCheckBox.getPropertyValue(ref ignore, getPropertyName(EProperty.kIgnore), propertyArray) == ResultStatus.kOk)
                Ignore = ignore ? YesNo.kYes : YesNo.kNo;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Refreshes which cells of the sub-area's row can be edited (after the Ignore, factor or
        /// height of the row changed), as DrxRoomGroupSubRoomData does for its rows.
        /// </summary>
        public ResultStatus updateGridRow(DrxPropertyArrayArray propertyArrayArray)
        {
            if (propertyArrayArray == null)
                return ResultStatus.kInvalidInput;
            DrxPropertyArray propertyArray = null;
            ResultStatus result = propertyArrayArray.getPropertyArray(ref propertyArray, getPropertyName(EProperty.kPropertyGroup));
            if (propertyArray == null)
                return ResultStatus.kInvalidInput;
            DrxUiPropertyGridView grid = propertyArrayArray.DataGridView as DrxUiPropertyGridView;
            if (grid == null)
                return ResultStatus.kInvalidInput;
            // Only these six columns can be editable; the areas and type stay as created.
            foreach (EProperty prop in new[] { EProperty.kName, EProperty.kSign, EProperty.kFactor, EProperty.kReduction, EProperty.kHeight, EProperty.kIgnore })
            {
                DrxPropertyBase property = propertyArray.get(getPropertyName(prop)) as DrxPropertyBase;
                if (property != null)
                    grid.setStatus(property, PropertyStatus.kUiReadOnly, getPropertyReadOnly(prop, false));
            }
            // The status is that of finding the row's group.
            return result;
        }

        #endregion

        #region Private stuff

        /// <summary>
        /// Builds the reduction cell text and reports whether the cell can be edited and whether
        /// its button is on. Only a room reducing by sub-areas gets sub-area texts; otherwise the
        /// text names a global reduction or no reduction, and the cell is locked.
        /// </summary>
        private string getReductionText(PrilavelRoomData roomData, bool forSchedule, ref bool readOnly, ref bool textBtnEnabled)
        {
            string reductionText = null;

            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
            if (resMgr == null)
            {
                return reductionText;
            }

            // Without room data the text defaults to the global reduction.
            bool isGlobalReduction = true;
            if (roomData != null)
            {
                bool isGlobalReductionByEdges = RoomReductionType.kFixedBySubareas == roomData.ReductionData.ReductionType;
                isGlobalReduction = RoomReductionType.kFixedGlobal == roomData.ReductionData.ReductionType;
                if (isGlobalReductionByEdges)
                {
                    if (mbIsReductionByEdges)
                    {
                        if (!forSchedule)
                        {
                            if (ByEdgesReduction.Count > 0)
                            {
                                double reduction = ByEdgesReduction[0];

                                // Per-edge values that are all equal show as one sub-area offset;
                                // any difference shows as by-edges. Example: 0.05, 0.05, 0.05
                                // shows the by-sub-area text with 0.05 as a length, while 0.05,
                                // 0.10 shows the by-edges text. The comparison is exact.
                                for (int i = 1; i < ByEdgesReduction.Count; ++i)
                                {
                                    if (reduction != ByEdgesReduction[i])
                                    {
                                        reductionText = resMgr.getString("Button_ByEdges");
                                        break;
                                    }
                                }

                                if (reductionText == null)
                                {
                                    string reductionByEdgesTxt = null;
                                    DrxUtilDb.unitConverter.toString(Units.kLength, reduction, ref reductionByEdgesTxt);
                                    reductionText = string.Format(resMgr.getString("Button_BySubarea"), reductionByEdgesTxt);
                                }
                            }
                            else
                            {
                                reductionText = resMgr.getString("Button_ByEdges");
                            }
                        }
                        else
                        {
                            // For schedules the output manager formats the text.
                            DrxOutputManager manager = DrxOutputManager.instance();
                            reductionText = manager.reduction2StringForSubarea(this);
                        }
                    }
                    else
                    {
                        // Without per-edge values the sub-area's own uniform offset is shown.
                        string reductionByEdgesTxt = null;
                        DrxUtilDb.unitConverter.toString(Units.kLength, mdFixedReduction, ref reductionByEdgesTxt);
                        reductionText = string.Format(resMgr.getString("Button_BySubarea"), reductionByEdgesTxt);
                    }

                    readOnly = getPropertyReadOnly(EProperty.kReduction, false);  // Editable only in Properties Dialog
                    textBtnEnabled = true;
                    return reductionText;
                }
            }

            if (isGlobalReduction)
                reductionText = resMgr.getString("DLG_FIXED_REDUCTION_GLOBAL");
            else
                reductionText = resMgr.getString("DLG_FIXED_REDUCTION_NONE");

            readOnly = true;
            textBtnEnabled = false;

            return reductionText;

        }

        #endregion

        #region UI Support

        /// <summary>
        /// Tells whether a column is read-only (true) or editable (false) for this row. bForRead
        /// lifts the lock that an ignored sub-area puts on its name, factor, height, sign and
        /// reduction.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool getPropertyReadOnly(EProperty prop, [MarshalAs(UnmanagedType.U1)] bool bForRead)
        {
            PrilavelRoomData roomData = null;
            // Ignore is editable for every type except kSubArea; for kSubArea it falls through to
            // true.
            if (prop == EProperty.kIgnore)
            {
                if (mSubRoomType != SubRoomType.kSubArea)
                {
                    return false;
                }
            }

            // Sign is editable only for types other than kSubArea. Example: an ignored manual area
            // keeps its Ignore cell editable while its name is locked.
            if (bForRead || this.Ignore != YesNo.kYes)
            {
                if (prop == EProperty.kName)
                {
                    return false;
                }
                else if (prop == EProperty.kSign)
                {
                    if (mSubRoomType != SubRoomType.kSubArea)
                    {
                        return false;
                    }
                }
                else if (prop == EProperty.kFactor)
                {
                    return false;
                }
                else if (prop == EProperty.kHeight)
                {
                    return false;
                }
            }

            // The room's data is looked up on every call that gets this far.
            bool is_global_reduction_by_edges = false;
            Room room = this.mRoom.getElement() as Room;
            roomData = null;
            DrxRoomManager.instance().getRoomData(room, ref roomData);
            if (room != null && roomData != null)
                is_global_reduction_by_edges = RoomReductionType.kFixedBySubareas == roomData.ReductionData.ReductionType;

            // Reduction is editable only when the room reduces by sub-areas and the row is either
            // not ignored or read with bForRead. Areas and type always end as read-only.
            if (prop == EProperty.kReduction && is_global_reduction_by_edges)
            {
                // allow edit in the dialog
                if (bForRead || this.Ignore != YesNo.kYes)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gives the localized column names. Without the resource manager every name is empty, so
        /// the lookups by name in the grid methods can't tell the columns apart. kInvalid and kSize
        /// give an empty name.
        /// </summary>
        public static string getPropertyName(EProperty prop)
        {
            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
            if (resMgr == null)
            {
                return "";
            }

            if (prop == EProperty.kPropertyGroup)
            {
                return resMgr.getString("RoomSubareas_PropGroup");
            }
            else if (prop == EProperty.kName)
            {
                return resMgr.getString("RoomSubareas_Name");
            }
            else if (prop == EProperty.kSign)
            {
                return resMgr.getString("RoomSubareas_Sign");
            }
            else if (prop == EProperty.kFactor)
            {
                return resMgr.getString("RoomSubareas_Factor");
            }
            else if (prop == EProperty.kReduction)
            {
                return resMgr.getString("RoomSubareas_Reduction");
            }
            else if (prop == EProperty.kHeight)
            {
                return resMgr.getString("RoomSubareas_Height");
            }
            else if (prop == EProperty.kLArea)
            {
                return resMgr.getString("RoomSubareas_LArea");
            }
            else if (prop == EProperty.kRArea)
            {
                DrxAreaCalculationOptionsData options = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
                // The real-area label uses another resource key when the options' CurrentStandard
                // is 153.
                if (options != null && options.CurrentStandard == 153)
                    return resMgr.getString("RoomSubareas_RAreaDIN277-2016");
                else
                    return resMgr.getString("RoomSubareas_RArea");
            }
            else if (prop == EProperty.kUArea)
            {
                return resMgr.getString("RoomSubareas_UArea");
            }
            else if (prop == EProperty.kIgnore)
            {
                return resMgr.getString("RoomSubareas_Ignore");
            }
            else if (prop == EProperty.kType)
            {
                return resMgr.getString("RoomSubareas_Type");
            }
            return "";
        }

        /// <summary>
        /// Replaces the grid's context menu with add, delete, highlight and delete-overrides items.
        /// Fails when the grid, the area-calculation resources or the grid's DrxIUiContextMenu
        /// interface are missing.
        /// </summary>
        public ResultStatus createContextMenu(DrxPropertyArrayArray propertyArrayArray)
        {
            DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            DrxResourceManager resMgrUi = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);

            if (propertyArrayArray == null)
            {
                return ResultStatus.kFail;
            }

            if (propertyArrayArray.DataGridView == null)
            {
                return ResultStatus.kFail;
            }

            if (resMgr == null)
            {
                return ResultStatus.kFail;
            }

            DrxIUiContextMenu dataGridView = propertyArrayArray.DataGridView as DrxIUiContextMenu;
            if (dataGridView == null)
            {
                return ResultStatus.kFail;
            }

            System.Windows.Forms.ContextMenuStrip menu = new System.Windows.Forms.ContextMenuStrip();
            if (menu == null)
            {
                return ResultStatus.kFail;
            }

            DrxUiMenuItem.addMenuItem(menu, dataGridView, resMgr.getString("MenuItem_AddManualSubareas"), MenuItems.kAdd, true);
            DrxUiMenuItem.addMenuItem(menu, dataGridView, resMgr.getString("MenuItem_DeleteManualSubareas"), MenuItems.kDelete, true);
            DrxUiMenuItem.addMenuItem(menu, dataGridView, resMgr.getString("MenuItem_Highlight"), MenuItems.kHighlight);

            // This item's text comes from the base module's resources; the others come from the
            // area-calculation module.
            DrxUiMenuItem.addMenuItem(menu, dataGridView, resMgrUi.getString("MenuItem_DeleteSubareaOverrides"), MenuItems.kDeleteOverrides, true);

            propertyArrayArray.DataGridView.ContextMenuStrip = menu;
            return ResultStatus.kOk;
        }

        #endregion

        /// <summary>
        /// Rebuilds the per-edge list with one copy of mdFixedReduction per segment, ring by ring,
        /// replacing any per-edge values. Example: rings of 4 and 3 segments with an offset of 0.05
        /// give seven entries of 0.05. Always returns kOk.
        /// </summary>
        public ResultStatus initByEdgesReductionFromProfile()
        {
            mByEdgesReduction.Clear();
            for (int iRing = 0; iRing < mProfile.RingCount; ++iRing)
            {
                DrxGeRing ring = mProfile.ring(iRing);
                if (ring != null)
                {
                    for (int iReductEntry = ring.SegmentCount; iReductEntry > 0; --iReductEntry)
                        mByEdgesReduction.Add(mdFixedReduction);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// With disposing true, the base is disposed first and the owned members in finally, so
        /// they are released even if the base throws. On the finalizer path only the base runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    mOverrideFlags.Dispose();
                    mProfileWithFixedReduction.Dispose();
                    mDisectionDatasWithReduction.Dispose();
                    mDisectionDatas.Dispose();
                    mProfileGroup.Dispose();
                    mElementTypes.Dispose();
                    mElements.Dispose();
                    mProfile.Dispose();
                    mRoom.Dispose();
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
