/*
 * Holds a room's area-calculation data on top of DrxRoomBaseData: its category, number, reduction
 * settings, sub-rooms, linked element ids and heights under the roof. getParameters loads it from
 * the room element, either from the ACL element parameters or from the XML-type ACI parameters,
 * and then restores manual sub-areas from an extended-data buffer; setParameters writes the edited
 * values back or exports a schedule row. computeArea rebuilds the main sub-room from the room's
 * boundary and sums every counted sub-room into the room totals, while
 * createProfilesWithFixedReduction and computeHeightUnderRoofData build the derived profiles. The
 * last region builds, fills and reads back either the room edit dialog page or a net floor area
 * row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;

// Internal
using Jalranix.DrxEnums;
using System.Drawing;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.DrxDataManagers;
using System.Runtime.InteropServices;
using Jalranix.DrxParameters;
using Jalranix.DrxUtils;
using Jalranix.DrxGeometry;

using Jalranix.DrxData;
using Jalranix.DrxData.DrxProperties;

namespace Jalranix.PrilavelData
{
    /// <summary>
    /// Class that represents room AEC objects.
    /// </summary>
#pragma warning disable 1591
    [Guid("63A222C1-6821-45f4-A1DD-5FB3762E9FDB")]
    public class PrilavelRoomData : DrxRoomBaseData, DrxIDataProperties
    {
        // Static members shared by all instances
        static PrilavelRoomData mDefaultRoomData = null;

        /// <summary>
        /// Category of the room; the constructor always gives it an instance, and the setter,
        /// copies and the read-error reset copy into that instance rather than replacing it.
        /// </summary>
        private DrxRoomCategoryData mCategoryData;
        private string mNumber;
        /// <summary>
        /// Ids of room groups, filled by the sub-room read; copyFrom and copyProperties clear them
        /// and then add the source's ids.
        /// </summary>
        private readonly DrxElementIdArray mRoomGroupIds = new DrxElementIdArray();
        /// <summary>
        /// Reduction settings; being readonly, reads, copies and dialog edits all change this one
        /// object.
        /// </summary>
        private readonly PrilavelRoomReductionData mReductionData = new PrilavelRoomReductionData();
        /// <summary>
        /// Sub-room data; getParameters, Accountability and computeHeightUnderRoofData treat the
        /// entry at index 0 as the main sub-room.
        /// </summary>
        private readonly DrxSubRoomDataArray mSubRoomDatas = new DrxSubRoomDataArray();
        /// <summary>
        /// Element ids of the sub-room elements, emptied and refilled as a whole each time the
        /// sub-rooms are read or copied.
        /// </summary>
        private readonly DrxElementIdArray mSubRoomElements = new DrxElementIdArray();
        /// <summary>
        /// Height-under-roof records, appended by computeHeightUnderRoofData and cleared by
        /// computeArea when the context asks for an update.
        /// </summary>
        private readonly DrxHeightUnderRoofDataArray mHeightUnderRoofDataArray = new DrxHeightUnderRoofDataArray();
        /// <summary>
        /// copyFrom shares the source's bitmap instance instead of copying it.
        /// </summary>
        private System.Drawing.Bitmap mBitmap;
        private System.Drawing.Bitmap mBitmapWithReduction;
        /// <summary>
        /// Dissection group element, set from the element the sub-room read returns and reset when
        /// none is returned.
        /// </summary>
        private readonly DrxElementId mDissectionGroup = new DrxElementId();
        /// <summary>
        /// Old room tag types, filled by the sub-room read and taken over in copies through
        /// op_Assign.
        /// </summary>
        private readonly DrxElementMap mOldRoomTagTypes = new DrxElementMap();
        private readonly DrxElementId mRoomTag = new DrxElementId();
        /// <summary>
        /// ID that getDataId returns for every context; only setDataId changes it.
        /// </summary>
        private int mnID;
        private YesNo mUseSelection;
        /// <summary>
        /// Schedule element id for the floor area, filled by the sub-room read next to the
        /// inherited mScheduleElementId; copies take over only its element id.
        /// </summary>
        private readonly DrxElementId mScheduleElementId4FloorArea = new DrxElementId();

        /// <summary>
        /// A room's data with the room category of the current standard.
        /// </summary>
        public PrilavelRoomData()
        {
            // createInstance may yield null; a default-constructed category is then used, so
            // mCategoryData is never null after construction.
            mCategoryData = DrxRoomCategoryData.createInstance() ?? new DrxRoomCategoryData();
        }

        /// <summary>
        /// Mirrored property changed.
        /// </summary>
        /// <param name="propertyModified">Mirrored property changed.</param>
        public virtual ResultStatus onPropertyModified(DrxPropertyBase propertyModified)
        {
            // A modified mirrored property causes no change here and is always reported as
            // success.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Gets ID of this object in context given.
        /// </summary>
        /// <param name="context">Context that ID should be relative to.</param>
        /// <returns>ID in given context.</returns>
        public override object getDataId(int context)
        {
            // The context argument is not looked at: the same ID comes back in every context.
            return mnID;
        }

        /// <summary>
        /// Sets ID of this object in context given.
        /// </summary>
        /// <param name="newID">ID that will be set.</param>
        public void setDataId(int newID)
        {
            mnID = newID;
        }

        /// <summary>
        /// Read the information to object implementing the PrilavelParameters base class
        /// </summary>
        /// <param name="context">Context from which the information should be read</param>
        /// <returns>The status of the operation</returns>
        public override ResultStatus getParameters(DrxPersistencyContext context)
        {
            // Rooms whose stored version parameter is below this value have their proportional
            // reduction rescaled once it has been read.
            const int bugVersion = 102;
            ResultStatus eResult = ResultStatus.kOk;
            Autodesk.Revit.DB.Element elem;
            bool readerror = false;
            ElementArray subRoomDatas = null;
            string name;

            Autodesk.Revit.DB.Element element = null;

            RoomTag roomTag = null;

            elem = null;

            subRoomDatas = null;
            element = null;
            roomTag = null;

            Parameter param;
            int version = 0;
            int removeRoomLineUseSelection = -1;

            eResult = ResultStatus.kOk;
            const int invalidRoomReductionType = -1;

            name = null;
            readerror = false;

            // A null context ends the read at once with kNullReference, before any field is
            // touched.
            if (context == null)
                return ResultStatus.kNullReference;

            // ACL element-parameter path: the room's own values are read first, then the category,
            // the reduction and the sub-rooms, and a failed reduction read falls back to default
            // category values.
            if (context.Type == PersistencyType.kElementParameters)
            {
                removeRoomLineUseSelection = -1;
                version = 0;
                // Despite its name, this local receives the room's accountability parameter and is
                // written to Accountability at the end of the branch.
                int reductionType = 0;
                elem = context.Element as Autodesk.Revit.DB.Element;

                // version starts at 0, so it counts as older than bugVersion unless getParameter
                // writes a newer value into it.
                DrxParametersManager.instance().getParameter(elem, Parameters.kParACLRoomVersion, ref version);

                // The base element is set before the parts below read from the same element.
                base.Element = elem;
                // Called before index 0 of the sub-room array is taken as the main sub-room
                // further down.
                mSubRoomDatas.checkMainArea(true);

                // The number comes from the built-in room number; a missing parameter leaves the
                // earlier number in place.
                param = elem.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                if (param != null)
                {
                    mNumber = param.AsString();
                }

                // Stored totals and circumference go straight into the inherited fields;
                // computeArea overwrites them the next time it runs.
                DrxParametersManager.instance().getParameter(elem, Parameters.kParACLRoomLivingArea, ref mLivingArea);
                DrxParametersManager.instance().getParameter(elem, Parameters.kParACLRoomUnfinishedArea, ref mUnfinishedArea);
                DrxParametersManager.instance().getParameter(elem, Parameters.kParACLRoomRealArea, ref mRealArea);
                DrxParametersManager.instance().getParameter(elem, Parameters.kParACLRoomCircumference, ref mCircumference);
                DrxParametersManager.instance().getParameter(elem, Parameters.kParACLRoomAccountability, ref reductionType);

                // The category reads its own parameters from the same context; its status is not
                // checked.
                mCategoryData.getParameters(context);

                // PrilavelRoomReductionData.getParameters returns kEmptyString when the stored
                // reduction type name is empty, after setting the type to kNone; that marks a read
                // error, handled after the sub-rooms are read.
                eResult = mReductionData.getParameters(context);
                if (eResult == ResultStatus.kEmptyString)
                {
                    readerror = true;
                }
                // The scaling runs on the value just read. Example: 0.15 becomes 15.
                if (version < bugVersion)
                {

                    // old DB used number in [0,1]; the new DB should use percents ([0,100])
                    mReductionData.ProportionalReduction = mReductionData.ProportionalReduction * 100;
                }
                DrxSubRoomData mainSubroom = null;

                // With no sub-rooms the status becomes kEmptyString, but the branch goes on, so
                // the error reset and the Accountability write below still run; the setter then
                // has no sub-room to write to.
                if (mSubRoomDatas.size() > 0)
                {
                    mainSubroom = mSubRoomDatas.getAt(0) as DrxSubRoomData;
                }
                else
                {
                    eResult = ResultStatus.kEmptyString;
                }

                if (mainSubroom != null)
                {
                    // The temporary array only lives for this block; its ids are added to
                    // mSubRoomElements before it is disposed.
                    using (subRoomDatas = new ElementArray())
                    {
                        element = null;
                        roomTag = null;
                        // One call loads the sub-rooms and hands back, through its ref and array
                        // arguments, the dissection group element, the room tag, the old tag
                        // types, the schedule ids and the room group ids; its status replaces
                        // eResult.
                        eResult = mainSubroom.getRoomDataParameters(context, subRoomDatas, ref element, ref roomTag, mOldRoomTagTypes, ref removeRoomLineUseSelection, mScheduleElementId, mScheduleElementId4FloorArea, mRoomGroupIds);

                        // A main sub-room left without a room after the read is tied to this
                        // room's element.
                        if (mainSubroom.Room == null)
                            mainSubroom.Room = elem;

                        mSubRoomElements.clear();
                        mSubRoomElements.add(subRoomDatas);

                        if (element != null)
                            mDissectionGroup.setElement(element);
                        else mDissectionGroup.reset();

                        // Unlike the XML branch, the tag id is set even when the read returned no
                        // tag.
                        mRoomTag.setElement(roomTag);
                    }
                }

                // parameter read error, reset to default and save new version
                if (readerror == true)
                {
                    // The category name is saved and restored around the copy, so a reset keeps
                    // the room's category name but takes every other category value from the
                    // defaults.
                    name = mCategoryData.Name;
                    mCategoryData.copyFrom(DrxRoomCategoryData.getDefaultData(), -1);
                    mCategoryData.Name = name;

                    // On a read error the accountability just read is dropped: the first
                    // sub-room's current value is taken and written back unchanged below. Example:
                    // stored 50, sub-room 100, so it stays 100.
                    reductionType = Accountability;
                    mReductionData.ReductionType = RoomReductionType.kNone;
                    eResult = ResultStatus.kEmptyString;
                }

                // Without a read error, the stored accountability is pushed to the first sub-room
                // here.
                Accountability = reductionType;
            }
            else if (context.Type == PersistencyType.kXML)
            {
                // nReductionTypeId starts at the invalid marker; the sub-room read may set it to a
                // numeric reduction type, used when the stored type name cannot be resolved.
                int nAccountability = 0, nReductionTypeId = invalidRoomReductionType;
                elem = context.Element as Autodesk.Revit.DB.Element;
                // As in the element path, the base element and the main-area check come before
                // anything else reads the room.
                base.Element = elem;
                mSubRoomDatas.checkMainArea(true);

                param = elem.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                if (param != null)
                {
                    mNumber = param.AsString();
                }
                // The room's name, as its number (the outputs list the rooms by both).
                param = elem.get_Parameter(BuiltInParameter.ROOM_NAME);
                if (param != null)
                {
                    mName = param.AsString();
                }

                // The XML path reads the ACI parameters instead of the ACL ones used by the
                // element path.
                DrxParametersManager.instance().getParameter(elem, Parameters.kParACIRoomLivingArea, ref mLivingArea);
                DrxParametersManager.instance().getParameter(elem, Parameters.kParACIRoomUnfinishedArea, ref mUnfinishedArea);
                DrxAreaCalculationOptionsData options = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
                Parameters areaType = Parameters.kParACIRoomRealArea;
                if (options != null)
                {
                    if (options.CurrentStandard == (int)AreaCalculationStandard.kInternational)
                    {
                        areaType = Parameters.kParACIRoomRealArea;
                    }
                }
                DrxParametersManager.instance().getParameter(elem, areaType, ref mRealArea);
                DrxParametersManager.instance().getParameter(elem, Parameters.kParACIRoomCircumference, ref mCircumference);
                // A missing accountability value (kEmptyString) counts as a read error, in
                // addition to a failed reduction read below.
                if (DrxParametersManager.instance().getParameter(elem, Parameters.kParACIRoomAccountability, ref nAccountability) ==
                    ResultStatus.kEmptyString) readerror = true;
                DrxParametersManager.instance().getParameter(elem, Parameters.kParACLRoomReductionType, ref name);

                // The category's read status is not checked here either.
                mCategoryData.getParameters(context);

                // An empty reduction type name again marks a read error, and the type is left at
                // kNone by the reduction data.
                eResult = mReductionData.getParameters(context);
                if (eResult == ResultStatus.kEmptyString)
                {
                    readerror = true;
                }
                DrxSubRoomData mainSubRoom = null;

                if (mSubRoomDatas.size() > 0)
                {
                    mainSubRoom = mSubRoomDatas.getAt(0) as DrxSubRoomData;
                }
                else
                {
                    // No sub-rooms gives kEmptyString, and the reset and manual sub-area read
                    // below still run.
                    eResult = ResultStatus.kEmptyString;
                }

                if (mainSubRoom != null)
                {
                    using (subRoomDatas = new ElementArray())
                    {
                        element = null;
                        roomTag = null;
                        // Here the ref argument is nReductionTypeId, the numeric fallback for the
                        // reduction type.
                        eResult = mainSubRoom.getRoomDataParameters(context, subRoomDatas, ref element, ref roomTag, mOldRoomTagTypes, ref nReductionTypeId, mScheduleElementId, mScheduleElementId4FloorArea, mRoomGroupIds);

                        if (mainSubRoom.Room == null)
                            mainSubRoom.Room = elem;

                        mSubRoomElements.clear();
                        mSubRoomElements.add(subRoomDatas); // returns false, if size is 0

                        if (element != null)
                            mDissectionGroup.setElement(element);
                        else mDissectionGroup.reset();

                        // The tag id only changes when a tag was read, so an earlier tag survives
                        // a read that finds none.
                        if (roomTag != null)
                            mRoomTag.setElement(roomTag);

                        // A type name that did not resolve to a type (kInvalid) is replaced by the
                        // numeric id from the sub-room read, if one was supplied. Example: an
                        // unmatched name with a numeric id of a known type gives that type.
                        if (mReductionData.ReductionType == RoomReductionType.kInvalid &&
                            nReductionTypeId != invalidRoomReductionType)
                            mReductionData.ReductionType = (RoomReductionType)nReductionTypeId;
                    }
                }

                // parameter read error, reset to default and save new version
                if ((int)mReductionData.ReductionType == invalidRoomReductionType || readerror == true)
                {
                    // The same reset as in the element path, also taken when the reduction type's
                    // integer value equals the -1 marker, so the numeric fallback could not supply
                    // a type either.
                    name = mCategoryData.Name;
                    mCategoryData.copyFrom(DrxRoomCategoryData.getDefaultData(), -1);
                    mCategoryData.Name = name;
                    nAccountability = Accountability;
                    mReductionData.ReductionType = RoomReductionType.kNone;
                    eResult = ResultStatus.kEmptyString;
                }

                // On a read error this writes back the first sub-room's own value; otherwise it
                // stores the value read above.
                Accountability = nAccountability;
                // Manual sub-areas are appended after the sub-rooms read above, so they take the
                // next data ids.
                manualSubRooms(context, false);
            }

            return eResult;
        }

        /// <summary>
        /// The room's manual sub-areas, kept in its extended data parameter
        /// (kParACIRoomExtendedData), each written and read by itself in the buffer: read after
        /// the main area, written with the room.
        /// </summary>
        private ResultStatus manualSubRooms(DrxPersistencyContext context, bool write)
        {
            // The extended-data definition is looked up for both directions; the buffer reads and
            // writes the room element through it.
            DrxParameterDefinitionShared definition = null;
            DrxParametersManager.instance().getParameterDefinition(Parameters.kParACIRoomExtendedData, ref definition);
            using (DrxParameterBufferData buffer = new DrxParameterBufferData())
            using (DrxPersistencyContext bufferContext = new DrxPersistencyContext(PersistencyType.kElementParameters))
            {
                // Temporary array of the manual sub-rooms, holding either those to write or those
                // read back.
                DrxSubRoomDataArray manual = new DrxSubRoomDataArray();
                // The inner context carries the room element, so each sub-room is serialised
                // against the same element.
                bufferContext.Element = context.Element;
                int version = 0;
                if (write)
                {
                    // Only sub-rooms of type kManualArea are collected; the main area and all
                    // other types are left out.
                    for (int i = 0; i < mSubRoomDatas.size(); i++)
                    {
                        if (mSubRoomDatas.getAt(i) is DrxSubRoomData subRoom && subRoom.SubRoomType == SubRoomType.kManualArea)
                            manual.add(subRoom);
                    }
                    // A single parameter, the whole array, goes between begin and end;
                    // endSetParameters stores the buffer on the element, and its status is
                    // returned.
                    buffer.beginSetParameters(1);
                    buffer.addParameter(manual, bufferContext);
                    return buffer.endSetParameters(context.Element, definition);
                }
                // A buffer that cannot be opened or holds nothing is not an error: nothing is
                // added and kOk is returned.
                if (buffer.beginGetParameters(context.Element, definition, ref version) != ResultStatus.kOk || buffer.Length == 0)
                    return ResultStatus.kOk;
                buffer.getParameter(manual, bufferContext);
                for (int i = 0; i < manual.size(); i++)
                {
                    DrxSubRoomData subRoom = (DrxSubRoomData)manual.getAt(i);
                    // Each restored sub-room's id is the array size before it is added, so the ids
                    // follow on: with only the main sub-room at id 0, two manual areas get 1 and
                    // 2.
                    subRoom.setDataId(mSubRoomDatas.size());
                    mSubRoomDatas.add(subRoom);
                }
                return buffer.endGetParameters();
            }
        }

        /// <summary>
        /// Copy complete structure with deep copy.
        /// </summary>
        /// <param name="data">Source data for copying.</param>
        public override void copyFrom(DrxParametersData data)
        {
            PrilavelRoomData otherData = data as PrilavelRoomData;
            if (otherData != null)
            {
                // Copying is skipped entirely unless the source is a PrilavelRoomData.
                base.copyFrom(data);

                // The source category is copied into this room's own category instance.
                mCategoryData.copyFrom(otherData.mCategoryData, -1);
                mNumber = otherData.mNumber;
                mReductionData.copyFrom(otherData.mReductionData);

                // Sub-rooms are deep-copied through the array's own copyFrom.
                mSubRoomDatas.copyFrom(otherData.mSubRoomDatas, -1);

                // Emptied before adding, so no ids from before the copy remain.
                mSubRoomElements.Clear();
                mSubRoomElements.add(otherData.mSubRoomElements);
                // Heights under the roof are copied too; BitmapWithReduction is not taken over.
                mHeightUnderRoofDataArray.copyFrom(otherData.mHeightUnderRoofDataArray);

                // copy the shallow references as well as for the room element itself (it just does copy the reference, not the room data:
                mBitmap = otherData.mBitmap;

                // this copy performs a shallow copy as well:
                mScheduleElementId4FloorArea.setElement(otherData.mScheduleElementId4FloorArea.ElementId);

                // The element is resolved from the source id and set if it still resolves;
                // otherwise the dissection group is reset.
                Autodesk.Revit.DB.Element dissectionGroup = otherData.mDissectionGroup.getElement();
                if (dissectionGroup != null)
                    mDissectionGroup.setElement(dissectionGroup);
                else mDissectionGroup.reset();

                mOldRoomTagTypes.op_Assign(otherData.mOldRoomTagTypes);

                // The tag is set from the source's id object.
                mRoomTag.setElement(otherData.mRoomTag);

                mRoomGroupIds.Clear();
                mRoomGroupIds.add(otherData.mRoomGroupIds);
            }
        }

        /// <summary>
        /// Returns default values for room params
        /// </summary>
        /// <returns>Room data copy</returns>
        public static PrilavelRoomData getDefaultData()
        {
            // The shared default is built lazily on the first call; the shared instance itself is
            // returned, not a copy, so changes made through it reach every later caller.
            if (mDefaultRoomData == null)
                mDefaultRoomData = new PrilavelRoomData();

            return mDefaultRoomData;
        }

        /// <summary>
        /// Sets new room data to data used in operations for setting defaults.
        /// </summary>
        /// <param name="data">The new default room data.</param>
        static public void setDefaultData(PrilavelRoomData data)
        {
            // Null is accepted; the next getDefaultData call then builds a fresh default.
            mDefaultRoomData = data;
        }

        /// <summary>
        /// Copies properties from given object while keeping unique identifiers intact.
        /// </summary>
        /// <param name="data">Object containing data to copy.</param>
        public void copyProperties(PrilavelRoomData data)
        {
            // The base part is copied first; the room-specific part is only copied from a non-null
            // source.
            base.copyFrom(data);

            if (data != null)
            {
                // Unlike copyFrom, this leaves sub-rooms, sub-room elements, bitmaps, dissection
                // group, room tag and heights under the roof as they are.
                mCategoryData.copyFrom(data.CategoryData, -1);
                mReductionData.copyFrom(data.ReductionData);
                mNumber = data.mNumber;

                mOldRoomTagTypes.op_Assign(data.mOldRoomTagTypes);

                // this copy performs a shallow copy:
                mScheduleElementId4FloorArea.setElement(data.mScheduleElementId4FloorArea.ElementId);

                mRoomGroupIds.Clear();
                mRoomGroupIds.add(data.mRoomGroupIds);
            }
        }

        /// <summary>
        /// Compute the profile under roof
        /// </summary>
        /// <param name="room">The room for which we create the profile</param>
        /// <param name="profile">The profile under roof (this is the profile measured at the height line)</param>
        /// <param name="mainSubroomProfile">the main subroom profile at its level</param>
        /// <param name="dHeightLine">the height in direction of the measure height</param>
        /// <param name="repType">the representation type</param>
        /// <param name="heightLines">the height lines of subrooms</param>
        /// <returns>Completion status of the operation.</returns>
        public ResultStatus computeHeightUnderRoofData(Room room, DrxGeProfile profile, DrxGeProfile mainSubroomProfile,
            double dHeightLine, DrxHeightUnderRoofRepData.HeightUnderRoofRepTypes repType, CurveArray heightLines)
        {
            // Each null argument returns kNullReference before anything is built.
            if (room == null)
                return ResultStatus.kNullReference;
            if (profile == null)
                return ResultStatus.kNullReference;
            if (mainSubroomProfile == null)
                return ResultStatus.kNullReference;
            if (heightLines == null)
                return ResultStatus.kNullReference;

            // The record is filled before the main-area check, but it is only appended once that
            // check passes.
            DrxHeightUnderRoofData data = new DrxHeightUnderRoofData();

            data.Area = profile.Area;
            data.MeasuredHeight = dHeightLine;
            data.RepType = repType;
            data.Profile = profile;
            data.Profile.makeAllExteriorRingsNonVoid();

            // No sub-rooms, or a first sub-room that is not the main area, gives kEmptyString with
            // nothing appended.
            if (mSubRoomDatas.size() == 0)
                return ResultStatus.kEmptyString;

            DrxSubRoomData subRoom = mSubRoomDatas.getAt(0) as DrxSubRoomData;
            if (subRoom == null || subRoom.SubRoomType != SubRoomType.kMainArea)
                return ResultStatus.kEmptyString;

            data.BottomProfile = mainSubroomProfile;
            if (data.BottomProfile == null)
                return ResultStatus.kNullReference;
            data.BottomProfile.makeAllExteriorRingsNonVoid();

            data.HeightLines = heightLines;

            // Appended, not replaced: repeated calls add records until computeArea clears the
            // array on an update.
            mHeightUnderRoofDataArray.Add(data);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// The room's areas summed from its subareas: the main area is the room's outline, its
        /// real and living areas under the room's reduction and accountability; each further
        /// subarea (not ignored) adds with its sign. A room group in the context adds the room's
        /// areas.
        /// </summary>
        public override ResultStatus computeArea(DrxAreaCalculationContext context)
        {
            if (context == null)
                return ResultStatus.kNullReference;
            // The element must be a Revit Room and a main sub-room must be found; otherwise
            // kInvalidData is returned with nothing changed.
            Room room = Element as Room;
            DrxSubRoomData mainSubRoom = mSubRoomDatas.checkMainArea(true);
            if (room == null || mainSubRoom == null)
                return ResultStatus.kInvalidData;
            // The context is pointed at this room before the sub-room calculations that receive
            // it.
            context.Room = this;
            // Heights under the roof are gathered anew on an update (computeHeightUnderRoofData
            // appends): the ones of an earlier computation are dropped.
            if (context.UpdateHeightUnderRoof == YesNo.kYes)
                mHeightUnderRoofDataArray.Clear();

            // The main profile is emptied and rebuilt from the room's current boundary segments,
            // using the shared boundary options.
            mainSubRoom.Profile.removeAllRings();
            ResultStatus status = mainSubRoom.Profile.addRingsFrom(room.GetBoundarySegments(DrxGeometryUtils.getSpatialElementBoundaryOptions()));
            // The reduced profile of the old outline is built again for the new one.
            mainSubRoom.mdLastFixedReductionApplied = double.NaN;
            mainSubRoom.mLastByEdgesReductionApplied.Clear();
            // The status is checked after the caches are cleared, so a failed boundary read leaves
            // an emptied profile and cleared caches, with the totals unchanged.
            if (status != ResultStatus.kOk)
                return status;
            // The outline's arcs, added as their tessellation, are measured as arcs.
            mainSubRoom.Profile.untessellate();
            // The absolute value keeps the area positive whatever the ring orientation; the
            // circumference is the perimeter after untessellation.
            mainSubRoom.UnfinishedArea = Math.Abs(mainSubRoom.Profile.Area);
            mainSubRoom.Circumference = mainSubRoom.Profile.Perimeter;
            // The main sub-room's reduced areas are computed from its fresh unfinished area before
            // the sums below.
            mainSubRoom.computeReducedAreas(context);

            // The totals restart at zero, so every run sums anew rather than adding to earlier
            // results.
            mLivingArea = mUnfinishedArea = mUnfinishedFixedReductionArea = mRealArea = 0.0;
            // The standard's rules on sub-areas, asked per sub-area of the main-subroom
            // algorithm's custom algorithms (under the German standards a sub-area at or below
            // the minimum area is ignored when the option is on).
            DrxAlgorithmStandard rules = null;
            // rules may stay null; the ?. call below then skips the minimum-area check.
            DrxAreaCalculationManager.instance().createAlgorithm(ref rules, (int)AlgorithmType.kMainSubRoom);
            for (int i = 0; i < mSubRoomDatas.size(); ++i)
            {
                DrxSubRoomData subRoom = mSubRoomDatas.getAt(i) as DrxSubRoomData;
                if (subRoom == null)
                    continue;
                // Manual areas other than the main one are validated before their areas are used.
                if (subRoom != mainSubRoom && subRoom.SubRoomType == SubRoomType.kManualArea)
                    subRoom.validateData(context);
                // The main sub-room is passed to the rules as kMainArea, whatever type it has
                // stored.
                DrxAlgorithmContextData rule = new DrxAlgorithmContextData { mdValue = subRoom.UnfinishedArea, mSubRoomType = subRoom == mainSubRoom ? SubRoomType.kMainArea : subRoom.SubRoomType };
                rules?.process(ProcessType.kIgnoreSubRoomAreaMin, rule);
                if (subRoom.Ignore == YesNo.kYes || rule.mbIgnore)
                    continue;
                // Example: a main area of 20 m² and a manual area of 5 m² with SignPositive kNo
                // give an unfinished total of 20 − 5 = 15; an ignored sub-room adds nothing.
                double sign = subRoom.SignPositive == YesNo.kNo ? -1.0 : 1.0;
                mLivingArea += sign * subRoom.LivingArea;
                mUnfinishedArea += sign * subRoom.UnfinishedArea;
                mUnfinishedFixedReductionArea += sign * subRoom.UnfinishedFixedReductionArea;
                mRealArea += sign * subRoom.RealArea;
            }
            // The circumference is the main sub-room's alone, not a sum.
            mCircumference = mainSubRoom.Circumference;
            // Only when the context carries a room group are the finished totals added to it.
            context.RoomGroupData?.addArea(context.AreaCalculationType, this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Clones this object  (reference counted).
        /// </summary>
        /// <returns>The new copy.</returns>
        public PrilavelRoomData clone()
        {
            // A fresh instance filled by copyFrom, so the bitmap is shared with this one and
            // BitmapWithReduction is not taken over.
            PrilavelRoomData data = new PrilavelRoomData();

            data.copyFrom(this);

            return data;
        }

        /// <summary>
        /// Resets the profiles.
        /// </summary>
        public override void reset()
        {
            // The base part is reset before the sub-rooms.
            base.reset();

            int index = 0;
            DrxSubRoomData subroom;
            int n = mSubRoomDatas.size();
            // Each sub-room is reset on its own; entries that are not DrxSubRoomData are
            // skipped.
            for (; index < n; index++)
            {
                subroom = mSubRoomDatas.getAt(index) as DrxSubRoomData;

                if (subroom != null)
                    subroom.reset();
            }
        }

        /// <summary>
        /// Creates new profile(s).
        /// </summary>
        public ResultStatus createProfilesWithFixedReduction()
        {
            // Only the two fixed reduction types build profiles; any other type returns kOk with
            // no change.
            if (mReductionData.ReductionType == RoomReductionType.kFixedGlobal ||
                mReductionData.ReductionType == RoomReductionType.kFixedBySubareas)
            {
                DrxSubRoomData subRoom;
                List<double> byEdgesReduction = new List<double>();

                for (int i = 0; i < mSubRoomDatas.size(); ++i)
                {
                    subRoom = mSubRoomDatas.getAt(i) as DrxSubRoomData;

                    if (subRoom != null)
                    {
                        // The by-edges reduction applies only under kFixedBySubareas to a sub-room
                        // flagged IsReductionByEdges; under kFixedGlobal every sub-room takes the
                        // global value.
                        if (RoomReductionType.kFixedGlobal != mReductionData.ReductionType
                            && subRoom.IsReductionByEdges)
                        {
                            // Reduction by edges
                            byEdgesReduction.Clear();
                            // The list is refilled for each sub-room, so the negation below works
                            // on a copy of the values and leaves the sub-room's stored ones as
                            // they are.
                            byEdgesReduction.AddRange(subRoom.ByEdgesReduction);

                            // Example: edge reductions 0.015 and 0.02 on a sub-room with
                            // SignPositive kNo become -0.015 and -0.02.
                            if (subRoom.SignPositive == YesNo.kNo)
                            {
                                for (int j = 0; j < byEdgesReduction.Count; ++j)
                                    byEdgesReduction[j] = byEdgesReduction[j] * -1;
                            }

                            subRoom.createProfileWithByEdgesReduction(byEdgesReduction);
                        }
                        else
                        {
                            // Fixed reduction
                            double dReduction;
                            if (RoomReductionType.kFixedGlobal == mReductionData.ReductionType)
                                dReduction = mReductionData.FixedReductionGlobal;
                            else dReduction = subRoom.FixedReduction;

                            // A sub-room with SignPositive kNo gets the reduction with reversed
                            // sign, e.g. a global 0.015 becomes -0.015.
                            if (subRoom.SignPositive == YesNo.kNo)
                                dReduction = dReduction * -1.0;

                            subRoom.createProfileWithFixedReduction(dReduction);
                        }
                    }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns true if proeprty is read only. 
        /// </summary>
        /// <param name="prop">Property item.</param>
        /// <returns>Always true.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool getPropertyReadOnly(int prop)
        {
            // Every property id gets true.
            return true;
        }

        /// <summary>
        /// Releases the owned element ids, maps and arrays.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The base part is disposed first inside try, and the finally still disposes the owned
            // ids, maps and arrays if that throws; the finalizer path only reaches the base.
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    mScheduleElementId4FloorArea.Dispose();
                    mRoomTag.Dispose();
                    mOldRoomTagTypes.Dispose();
                    mDissectionGroup.Dispose();
                    mHeightUnderRoofDataArray.Dispose();
                    mSubRoomElements.Dispose();
                    mSubRoomDatas.Dispose();
                    mReductionData.Dispose();
                    mRoomGroupIds.Dispose();
                }
            }
            else
                base.Dispose(false);
        }

        #region Properties
        public DrxRoomCategoryData CategoryData
        {
            get { return mCategoryData; }
            set
            {
                // The setter copies into the existing category rather than keeping the passed
                // reference, then pushes the category's accountability to the first sub-room.
                mCategoryData.copyFrom(value, -1);
                Accountability = mCategoryData.Accountability;
            }
        }

        /// <summary>
        /// Gets or sets the accountability value of the first subroom.
        /// </summary>
        /// <remarks>
        /// Gets subroom accountability value as int or 100 if subroom doesn't exist. Sets subroom accountability to a given value if subroom exists.
        /// </remarks>
        /// <returns>
        /// Gets subroom's accountability value as int.
        /// </returns>
        /// <param name="value">
        /// Determines subroom's accountability value. Can be RoomType_NOT_ACCOUNTABLE, RoomType_PROPORTIONAL_REDUCTION, RoomType_FIXED_REDUCTION.
        /// </param>
        public int Accountability
        {
            set
            {
                // With no DrxSubRoomData at index 0 the setter does nothing.
                if (mSubRoomDatas.size() > 0)
                {
                    DrxSubRoomData tmp = mSubRoomDatas.getAt(0) as DrxSubRoomData;
                    if (tmp != null)
                    {
                        tmp.Accountability = value;
                    }
                }
            }
            get
            {
                if (mSubRoomDatas.size() > 0)
                {
                    DrxSubRoomData tmp = mSubRoomDatas.getAt(0) as DrxSubRoomData;
                    if (tmp != null)
                    {
                        return tmp.Accountability;
                    }
                }
                // With no first sub-room the getter reports 100.
                return 100;
            }
        }
        public string Number
        {
            get { return mNumber; }
            set { mNumber = value; }
        }
        public System.Drawing.Bitmap Bitmap
        {
            get { return mBitmap; }
            set { mBitmap = value; }
        }
        public System.Drawing.Bitmap BitmapWithReduction
        {
            get { return mBitmapWithReduction; }
            set { mBitmapWithReduction = value; }
        }

        /// <summary>
        /// The id object itself is returned, so changes made through it change this room.
        /// </summary>
        public DrxElementId DissectionGroup
        {
            get { return mDissectionGroup; }
        }

        public RoomTag RoomTag
        {
            // The tag is resolved through the id object; the setter stores only the tag's id.
            get { return mRoomTag.getElementRoomTag(); }
            set { mRoomTag.setElement(value); }
        }

        public DrxElementIdArray SubRoomElements
        {
            get { return mSubRoomElements; }
        }

        public DrxElementId ScheduleElementId4FloorArea
        {
            get { return mScheduleElementId4FloorArea; }
        }

        public YesNo UseSelection
        {
            get { return mUseSelection; }
            set { mUseSelection = value; }
        }

        public DrxSubRoomDataArray SubRoomDatas
        {
            get { return mSubRoomDatas; }
        }

        public DrxHeightUnderRoofDataArray HeightUnderRoofDataArray
        {
            get { return mHeightUnderRoofDataArray; }
        }

        public PrilavelRoomReductionData ReductionData
        {
            get { return mReductionData; }
        }

        public DrxElementMap OldRoomTagTypes
        {
            get { return mOldRoomTagTypes; }
        }

        public DrxElementIdArray RoomGroupIds
        {
            get { return mRoomGroupIds; }
        }

        #endregion Properties

        /// <summary>
        /// Writes the room's edited data back to the room as the schema context reads it (see
        /// getParameters): number, areas, circumference, accountability, category and reduction.
        /// </summary>
        public override ResultStatus setParameters(DrxPersistencyContext context)
        {
            // A null context returns kNullReference with nothing written.
            if (context == null)
                return ResultStatus.kNullReference;
            // Schedule context: exportToSchedule writes the row and returns the tag element, which
            // then gets the name and number, empty when null; only the export status is returned.
            if (context.Type == PersistencyType.kSchedule)
            {
                // The room's row of the area schedules: its tag gets its name and number too.
                Element tag = null;
                // A context that is not a DrxSurfacePersistencyContext reaches exportToSchedule as
                // null.
                ResultStatus status = exportToSchedule(context as DrxSurfacePersistencyContext, AreaBookExportToSchedule.kRoomData,
                    AreaBookScheduleTagType.kRoom, Parameters.kABRoomID, Parameters.kABRoomLevel, ref tag);
                DrxParametersManager.instance().setParameter(tag, Parameters.kABRoomName, mName ?? string.Empty);
                DrxParametersManager.instance().setParameter(tag, Parameters.kABRoomNumber, mNumber ?? string.Empty);
                return status;
            }
            // Apart from the schedule, only the XML type writes; any other type does nothing and
            // reports kOk.
            if (context.Type != PersistencyType.kXML)
                return ResultStatus.kOk;
            Element room = context.Element;
            if (room == null)
                return ResultStatus.kNullReference;

            Parameter number = room.get_Parameter(BuiltInParameter.ROOM_NUMBER);
            // A null number is not written, so the number already on the room stays.
            if (number != null && mNumber != null)
                number.Set(mNumber);
            DrxParametersManager.instance().setParameter(room, Parameters.kParACIRoomLivingArea, mLivingArea);
            DrxParametersManager.instance().setParameter(room, Parameters.kParACIRoomUnfinishedArea, mUnfinishedArea);
            DrxParametersManager.instance().setParameter(room, Parameters.kParACIRoomRealArea, mRealArea);
            DrxParametersManager.instance().setParameter(room, Parameters.kParACIRoomCircumference, mCircumference);
            // This writes the first sub-room's accountability, or 100 when there is none.
            DrxParametersManager.instance().setParameter(room, Parameters.kParACIRoomAccountability, Accountability);
            mCategoryData.setParameters(context);
            // Manual sub-areas go into the extended data before the reduction is written; only the
            // reduction's status is returned.
            manualSubRooms(context, true);
            return mReductionData.setParameters(context);
        }

        #region Properties of the room edit dialog

        // The room's page of the room edit dialog: the groups Room (type, factor, room group),
        // Reduction (type, proportional, fixed) and Comments, the category adding its comments
        // and the standard's rows. The choices come from the dialog's context.

        private static string uiString(DrxUi.DrxUiStringResources.EStrings key)
        {
            return DrxUi.DrxUiStringResources.getString(key);
        }

        // A row of the floor area dialog's net floor areas (any context but the room edit one)
        // shows the room's level, number, name and area in the net floor area group, the category
        // adding its comment; its name and comment are edited.

        private static bool isNetFloorArea(DrxPropertiesContext context)
        {
            // Probes for the net floor area group; when it is found, context.Type is switched to
            // kDlgNFA as a side effect, so callers get both the answer and the dialog type.
            DrxPropertyArray nfa = null;
            context.Properties.getPropertyArray(ref nfa, uiString(DrxUi.DrxUiStringResources.EStrings.kNFAPropertyGroup));
            if (nfa != null)
                context.Type = (int)ParametersType.kDlgNFA;
            return nfa != null;
        }

        public virtual ResultStatus createProperties(DrxPropertiesContext context)
        {
            // A missing context or property set gives kInvalidInput.
            if (context == null || context.Properties == null)
                return ResultStatus.kInvalidInput;
            DrxPropertiesContextRoomEdit roomEdit = context as DrxPropertiesContextRoomEdit;
            DrxPropertyArrayArray properties = context.Properties;
            // Any context that is not a room edit context gets the net floor area group, with
            // level, number, name and area at indices 0 to 3.
            if (roomEdit == null)
            {
                context.Type = (int)ParametersType.kDlgNFA;
                DrxPropertyArray nfa = null;
                properties.createPropertyArray(ref nfa, uiString(DrxUi.DrxUiStringResources.EStrings.kNFAPropertyGroup), 0);
                if (nfa == null)
                    return ResultStatus.kFail;
                DrxPropertyString.createProperty(uiString(DrxUi.DrxUiStringResources.EStrings.kNFALevel), nfa, 0, false);
                DrxPropertyString.createProperty(uiString(DrxUi.DrxUiStringResources.EStrings.kNFANumber), nfa, 1, false);
                DrxPropertyString.createProperty(uiString(DrxUi.DrxUiStringResources.EStrings.kNFAName), nfa, 2, false);
                DrxPropertyString.createProperty(uiString(DrxUi.DrxUiStringResources.EStrings.kNFANFA), nfa, 3, false);
                // The category adds its properties in both layouts; a missing category leaves only
                // the room's rows.
                return CategoryData != null ? CategoryData.createProperties(context) : ResultStatus.kOk;
            }
            context.Type = (int)ParametersType.kDlgRoomEdit;

            DrxPropertyArray room = null;
            properties.createPropertyArray(ref room, uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditCatRoom), 0);
            if (room == null)
                return ResultStatus.kFail;
            // When the context offers no choices, an empty DrxArray gives an empty list instead of
            // null.
            DrxPropertyStringList.createProperty(uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropRoomType), room, 0, roomEdit?.Type ?? new DrxArray(), false);
            DrxPropertyList.createProperty(uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropRoomFactor), room, 1, roomEdit?.Accountability ?? new DrxArray(), false);
            DrxPropertyString.createProperty(uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropRoomGroupName), room, 2, false);

            DrxPropertyArray reduction = null;
            properties.createPropertyArray(ref reduction, uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditCatReduction), 1);
            if (reduction == null)
                return ResultStatus.kFail;
            DrxPropertyStringList.createProperty(uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropReductionType), reduction, 0, roomEdit?.ReductionTypes ?? new DrxArray(), false);
            DrxPropertyList.createProperty(uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropReductionProp), reduction, 1, roomEdit?.ReductionProp ?? new DrxArray(), false);
            DrxPropertyStringList.createProperty(uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropReductionFixed), reduction, 2, roomEdit?.ReductionFixed ?? new DrxArray(), false);

            DrxPropertyArray comments = null;
            properties.createPropertyArray(ref comments, uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditCatComments), 2);

            return CategoryData != null ? CategoryData.createProperties(context) : ResultStatus.kOk;
        }

        public virtual ResultStatus setDataToDialog(DrxPropertiesContext context)
        {
            if (context == null || context.Properties == null)
                return ResultStatus.kInvalidInput;
            DrxPropertyArrayArray properties = context.Properties;
            // The Add flag from the context is passed to every value set below.
            bool add = context.Add;
            properties.beginSetingData(this, add);
            using (DrxPropertyParameters parameters = new DrxPropertyParameters())
            {
                // The layout is chosen by whether the dialog holds the net floor area group, not
                // by the context class as in createProperties.
                if (isNetFloorArea(context))
                {
                    DrxPropertyArray nfa = null;
                    properties.getPropertyArray(ref nfa, uiString(DrxUi.DrxUiStringResources.EStrings.kNFAPropertyGroup));
                    // The level comes from the room's LevelId; with no element or level its text
                    // is empty.
                    Element level = Element != null ? Element.Document.GetElement(Element.LevelId) : null;
                    string area = null;
                    // The real area is formatted in area units; a null result is shown as empty
                    // text.
                    DrxUtilDb.unitConverter.toString(Jalranix.DrxEnums.Units.kArea, mRealArea, ref area);
                    // Each row pairs a label with its text; the name row shows the category name,
                    // not the room's own name.
                    string[,] values = { { uiString(DrxUi.DrxUiStringResources.EStrings.kNFALevel), level != null ? level.Name : "" },
                        { uiString(DrxUi.DrxUiStringResources.EStrings.kNFANumber), Number ?? "" },
                        { uiString(DrxUi.DrxUiStringResources.EStrings.kNFAName), CategoryData != null ? CategoryData.Name : "" },
                        { uiString(DrxUi.DrxUiStringResources.EStrings.kNFANFA), area ?? "" } };
                    for (int i = 0; i < 4; i++)
                    {
                        // Only the name is edited here.
                        parameters.setStringValue(values[i, 1], add, i != 2, false);
                        DrxPropertyBase.setPropertyValue(values[i, 0], nfa, parameters);
                    }
                    return CategoryData != null ? CategoryData.setDataToDialog(context) : ResultStatus.kOk;
                }
                // The room edit layout fills the room group, then the reduction group, then the
                // category's rows.
                context.Type = (int)ParametersType.kDlgRoomEdit;
                DrxPropertyArray room = null;
                properties.getPropertyArray(ref room, uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditCatRoom));
                if (room != null)
                {
                    parameters.setStringValue(CategoryData != null ? CategoryData.Category : "", add, false, false);
                    DrxPropertyBase.setPropertyValue(uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropRoomType), room, parameters);
                    parameters.setValue(Accountability, add, false, false, null);
                    DrxPropertyBase.setPropertyValue(uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropRoomFactor), room, parameters);
                    // The room group name is shown but cannot be edited, like every other row
                    // passing true here.
                    parameters.setStringValue(CategoryData != null ? CategoryData.RoomGroupName : "", add, true, false);
                    DrxPropertyBase.setPropertyValue(uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropRoomGroupName), room, parameters);
                }

                DrxPropertyArray reduction = null;
                properties.getPropertyArray(ref reduction, uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditCatReduction));
                if (reduction != null)
                {
                    // Only the value of the reduction type chosen can be edited.
                    RoomReductionType type = ReductionData.ReductionType;
                    parameters.setStringValue(PrilavelRoomReductionData.getReductionNameFromType(type) ?? "", add, false, false);
                    DrxPropertyBase.setPropertyValue(uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropReductionType), reduction, parameters);
                    // The proportional value can be edited only under kProportional and the global
                    // fixed text only under kFixedGlobal; kFixedBySubareas leaves both rows fixed.
                    parameters.setValue(ReductionData.ProportionalReduction, add, type != RoomReductionType.kProportional, false, null);
                    DrxPropertyBase.setPropertyValue(uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropReductionProp), reduction, parameters);
                    string fixedText = null;
                    // The global fixed reduction is shown as a length string through the unit
                    // converter.
                    DrxUtilDb.unitConverter.toString(Jalranix.DrxEnums.Units.kLength, ReductionData.FixedReductionGlobal, ref fixedText);
                    parameters.setStringValue(fixedText ?? "", add, type != RoomReductionType.kFixedGlobal, false);
                    DrxPropertyBase.setPropertyValue(uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropReductionFixed), reduction, parameters);
                }
            }
            return CategoryData != null ? CategoryData.setDataToDialog(context) : ResultStatus.kOk;
        }

        public virtual ResultStatus getDataFromDialog(DrxPropertiesContext context)
        {
            if (context == null || context.Properties == null)
                return ResultStatus.kInvalidInput;
            DrxPropertyArrayArray properties = context.Properties;
            // Reading starts with beginGettingData for this room, before any property is read.
            properties.beginGettingData(this);
            // In the net floor area layout only the category reads its values back; the room's own
            // fields stay as they are.
            if (isNetFloorArea(context))
                return CategoryData != null ? CategoryData.getDataFromDialog(context) : ResultStatus.kOk;
            context.Type = (int)ParametersType.kDlgRoomEdit;
            string text = null;
            object value = null;

            DrxPropertyArray room = null;
            properties.getPropertyArray(ref room, uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditCatRoom));
            if (room != null)
            {
                // Each field changes only when its property reads with kOk; otherwise the previous
                // value stays.
                if (CategoryData != null && DrxPropertyStringList.getPropertyValue(ref text, uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropRoomType), room) == ResultStatus.kOk)
                    CategoryData.Category = text;
                if (DrxPropertyList.getPropertyValue(ref value, uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropRoomFactor), room) == ResultStatus.kOk)
                    Accountability = Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
            }

            DrxPropertyArray reduction = null;
            properties.getPropertyArray(ref reduction, uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditCatReduction));
            if (reduction != null)
            {
                if (DrxPropertyStringList.getPropertyValue(ref text, uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropReductionType), reduction) == ResultStatus.kOk)
                    ReductionData.ReductionType = PrilavelRoomReductionData.getReductionTypeFromName(text);
                if (DrxPropertyList.getPropertyValue(ref value, uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropReductionProp), reduction) == ResultStatus.kOk)
                    ReductionData.ProportionalReduction = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                double fixedReduction = 0.0;
                // The global fixed reduction changes only when both the read and the length
                // parsing succeed; otherwise the previous value stays.
                if (DrxPropertyStringList.getPropertyValue(ref text, uiString(DrxUi.DrxUiStringResources.EStrings.kRoomEditPropReductionFixed), reduction) == ResultStatus.kOk
                    && DrxUtilDb.unitConverter.fromString(Jalranix.DrxEnums.Units.kLength, text, ref fixedReduction) == ResultStatus.kOk)
                    ReductionData.FixedReductionGlobal = fixedReduction;
            }
            // The category reads back its own rows last, and its status is the result.
            return CategoryData != null ? CategoryData.getDataFromDialog(context) : ResultStatus.kOk;
        }

        #endregion
    }
#pragma warning restore 1591
}
