/*
 * Models a room surface as an array of face records owned by a room quantity record, and most
 * operations here run over those faces. Dialog transfer, schedule persistency, highlighting,
 * processing, validation, area totals and parameter listing each walk mFaceArray and forward work
 * to each RrxFaceData, often after base-class work. The non-area update path merges a stored
 * surface into this recalculated one in three steps: it copies flagged fields, pairs faces by
 * element id and nearest area, and then may recompute the area. exportToSchedule writes room,
 * level, project, link and quantity-id values onto a schedule element. Dispose empties the faces,
 * then disposes the base, then disposes the array itself.
 */
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxParameters;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using Autodesk.Revit.DB.Architecture;

namespace Jalranix.RrxData
{
    /// <summary>
    /// A surface made of faces: mFaceArray holds RrxFaceData entries, and most loops below cast
    /// each entry and skip any that is not a face.
    /// </summary>
    public class RrxSurfaceData : RrxSurfaceBaseData, RrxIDataProperties
    {
        /// <summary>
        /// Creates the member containers.
        /// </summary>
        public RrxSurfaceData()
        {
            // The array is created once per instance and never replaced, so copyFrom fills it in
            // place rather than assigning a new one.
            mFaceArray = new RrxFaceDataArray();
        }

        #region Data

        /// <summary>
        /// Owning room quantity record: getOwnerRoomQuantityData returns it, and its Room and
        /// LinkInstance feed validateFaceData, setQuantityId and exportToSchedule. setQuantityId
        /// fails while it is null.
        /// </summary>
        protected RrxRoomQuantityData mParentData;
        /// <summary>
        /// Readonly container of this surface's faces; copyFrom refills it, releaseFaceArray
        /// empties it, and Dispose disposes it last.
        /// </summary>
        protected readonly RrxFaceDataArray mFaceArray;
        /// <summary>
        /// Transform of this surface; update hands its inverse to the face merge, and copyFrom
        /// gives each copy its own Transform instance.
        /// </summary>
        protected Transform mEcsTransform;

        #endregion

        #region Public interface

        public RrxRoomQuantityData ParentData
        {
            get
            {
                return mParentData;
            }
            set
            {
                mParentData = value;
            }
        }

        public RrxFaceDataArray FaceArray
        {
            get
            {
                return mFaceArray;
            }
        }

        public Transform EcsTransform
        {
            get
            {
                return mEcsTransform;
            }
            set
            {
                mEcsTransform = value;
            }
        }

        /// <summary>
        /// Returns a fresh, empty surface with its own face array; nothing is copied from this
        /// instance.
        /// </summary>
        public override Object createNew()
        {
            return new RrxSurfaceData();
        }

        /// <summary>
        /// RrxIPersistency: the export to the schedule goes on to the faces.
        /// </summary>
        public override ResultStatus setParameters(RrxPersistencyContext context)
        {
            // Only schedule persistency is passed on to the faces; a null context and every other
            // persistency type go to the base class.
            if (context == null || context.Type != PersistencyType.kSchedule)
                return base.setParameters(context);
            return mFaceArray.setParameters(context);
        }

        public override ResultStatus createProperties(
            RrxPropertyArrayArray properties
        )
        {
            // This surface adds no properties of its own, so the call always succeeds.
            return ResultStatus.kOk;
        }

        public override ResultStatus setDataToDialog(
            RrxPropertyArrayArray properties,
            [MarshalAs(UnmanagedType.U1)] bool bAdd
        )
        {
            // Writes this surface's group (base values plus the edit entry) when the group exists,
            // then lets every face write its own entries into the same collection.
            using (
                RrxPropertyParameters parameters =
                new RrxPropertyParameters()
                )
            {
                if (properties == null)
                {
                    // A null collection fails before any face is visited.
                    return ResultStatus.kFail;
                }
                RrxPropertyArray propArray = null;
                // The group is found by getPropertyGroupName, which returns null here. When no
                // group matches, this surface's own values are skipped, but the faces below are
                // still written.
                properties.getPropertyArray(ref propArray,
                      getPropertyGroupName());
                if (propArray != null)
                {
                    // Call base class method
                    base.setDataToDialog(propArray, bAdd);
                    // Prepares an empty RrxArray value with bAdd before it is attached to the
                    // surface edit property below.
                    parameters.setValue(new RrxArray(), bAdd, true, true, null);
                    RrxPropertyBase.setPropertyValue(
                        RrxUiStringResources.getString(
                        RrxUiStringResources.EStrings.kSurface_PropEdit),
                        propArray,
                        parameters);
                }
                for (
                    int index = 0,
                        size = mFaceArray.size();
                    index < size;
                    index++
                )
                {
                    RrxFaceData faceData = mFaceArray.getAt(
                        index) as RrxFaceData;
                    if (faceData != null)
                    {
                        // Each face is re-pointed at this surface before it writes its values, so
                        // faces copied or loaded elsewhere report this surface as parent.
                        faceData.ParentData = this;
                        faceData.setDataToDialog(properties, bAdd);
                    }
                }
            }

            return ResultStatus.kOk;
        }

        public override ResultStatus getDataFromDialog(
            RrxPropertyArrayArray properties
        )
        {
            // Reads back only this surface's group; faces are not asked for their dialog values
            // here.
            using (
                RrxPropertyParameters parameters =
                new RrxPropertyParameters()
                )
            {
                if (properties == null)
                {
                    return ResultStatus.kFail;
                }
                RrxPropertyArray propArray = null;
                properties.getPropertyArray(ref propArray,
                    getPropertyGroupName());
                if (propArray == null)
                {
                    // A missing group is not treated as an error: nothing is read and the call
                    // reports kOk.
                    return ResultStatus.kOk;
                }
                // Call base class method.
                base.getDataFromDialog(propArray);
            }

            return ResultStatus.kOk;
        }

        public override ResultStatus onPropertyModified(
            RrxPropertyBase propertyModified
        )
        {
            // No property change is handled at this level; every call reports kNotImplementable.
            return ResultStatus.kNotImplementable;
        }

        public override ResultStatus highlight(Object obj)
        {
            // Highlighting needs a selection object with a highlight context; anything else fails
            // without touching the faces.
            RrxSelectionData selection = obj as RrxSelectionData;
            if (selection == null)
            {
                return ResultStatus.kFail;
            }

            RrxHighlightContext context = selection.HighlightContext;
            if (context == null)
            {
                return ResultStatus.kFail;
            }

            // When face counting is off and a room is selected, a surface already marked as
            // highlighted is skipped once, and the mark is cleared. The next room-level call
            // therefore highlights it again.
            if (!context.CountFacesForHighlightEnabled
                && selection.IsRoom
                && AlreadyHighlighted)
            {
                AlreadyHighlighted = false;
                return ResultStatus.kOk;
            }

            // Faces are highlighted only when the context asks for elements, and each face
            // receives the same selection object.
            if (context.HighlightElements)
            {
                int index = 0;
                for (
                    int size = FaceArray.size();
                    index < size;
                    index++
                )
                {
                    (FaceArray.getAt(index) as RrxFaceData).highlight(obj);
                }
            }
            return ResultStatus.kOk;
        }

        public override ResultStatus process(
            ProcessType processType,
            Object data
        )
        {
            // Process types not listed in the switch leave this value untouched and return
            // kNotImplementable.
            ResultStatus resultStatus = ResultStatus.kNotImplementable;

            switch (processType)
            {
                case ProcessType.kUpdateHeightReduction:
                case ProcessType.kAdjustQuantityParameters:
                case ProcessType.kUpdate:
                    {
                        // kUpdate and kUpdateHeightReduction run the base processing first;
                        // kAdjustQuantityParameters skips it and starts from kOk.
                        if (processType != ProcessType.kAdjustQuantityParameters)
                        {
                            resultStatus = base.process(processType, data);
                        }
                        RrxFaceData faceData;
                        RrxMap map = null;

                        if (processType == ProcessType.kAdjustQuantityParameters)
                        {
                            resultStatus = ResultStatus.kOk;
                            // Adjusting quantity parameters requires the data to be an RrxMap, and
                            // any other data fails before the faces are processed.
                            map = data as RrxMap;
                            if (map == null)
                            {
                                return ResultStatus.kFail;
                            }
                        }
                        for (
                            int index = 0,
                                size = mFaceArray.size();
                            index < size;
                            index++
                        )
                        {
                            faceData = mFaceArray.getAt(index) as RrxFaceData;
                            if (faceData != null)
                            {
                                if (processType ==
                                    ProcessType.kAdjustQuantityParameters)
                                {
                                    // Each face is registered in the map with this surface's face
                                    // array as its value before the face processes the same data.
                                    map.add(faceData, mFaceArray);
                                }

                                // Each face's status overwrites the previous one, so the method
                                // returns the last non-null face's status. For example, faces
                                // returning kOk, kFail, kOk yield kOk. With no faces the status
                                // stays as the base result (or kOk when adjusting).
                                resultStatus = faceData.process(
                                    processType, data);
                            }
                        }
                        break;
                    }
                case ProcessType.kIsValid:
                    {
                        // Validity checks are not done here; kIsValid always reports
                        // kNotImplementable.
                        return ResultStatus.kNotImplementable;
                    }
            }

            return resultStatus;
        }

        public override void copyFrom(
            Object obj,
            int context
        )
        {
            RrxSurfaceData surfaceData = obj as RrxSurfaceData;
            // Context -3 copies only base-class data, and obj need not be a surface for it. For
            // other contexts, an obj that is not an RrxSurfaceData leaves this instance unchanged.
            if (context == -3)
            {
                base.copyFrom(obj, -3);
            }
            else if (surfaceData != null)
            {
                base.copyFrom(obj, context);
                // The parent reference is shared, not copied, so both surfaces point at the same
                // room quantity record.
                mParentData = surfaceData.mParentData;
                // The parent is set on the array before the copy, and the faces are then copied
                // with context -1 into the existing array.
                mFaceArray.ParentData = this;
                mFaceArray.copyFrom(surfaceData.mFaceArray,
                    -1);
                // A separate Transform is built from the source, so later changes to the source's
                // transform do not reach this copy.
                mEcsTransform = surfaceData.mEcsTransform != null
                    ? new Transform(surfaceData.mEcsTransform)
                    : null;
            }
        }

        public virtual MaterialType getMaterialType()
        {
            // Returns kInvalid here.
            return MaterialType.kInvalid;
        }

        public virtual RoomSurfaceType getRoomSurfaceType()
        {
            // Returns kInvalid here; the result feeds the schedule subcategory and quantity type
            // and is passed to base.setQuantityId.
            return RoomSurfaceType.kInvalid;
        }

        public ResultStatus updateArea()
        {
            using (
                RrxIntIntId faceId = new RrxIntIntId(0, 0)
                )
            {
                ResultStatus resultStatus = ResultStatus.kOk;
                // The area is reset before the Ignore check, so an ignored surface reports an area
                // of 0.
                mdArea = 0;
                if (Ignore)
                {
                    return ResultStatus.kOk;
                }
                RrxFaceData faceData;
                for (
                    int index = 0,
                        size = mFaceArray.size();
                    index < size;
                    index++
                )
                {
                    faceData = mFaceArray.getAt(index) as RrxFaceData;
                    if (faceData != null && !faceData.Ignore)
                    {
                        // Each non-ignored face recomputes its own area before it is added. For
                        // example, faces of 12.5 and 7.5 plus an ignored face of 4 give 20. The
                        // returned status is that of the last face recomputed.
                        resultStatus = faceData.updateArea();
                        mdArea += faceData.Area;
                    }
                }
                return resultStatus;
            }
        }

        public virtual ResultStatus update(
            RrxSurfaceData surfaceData,
            [MarshalAs(UnmanagedType.U1)]
            bool bUpdateArea,
            RrxMap surfaceMap
        )
        {
            ResultStatus resultStatus = ResultStatus.kOk;
            // With bUpdateArea set, only the area is recomputed from the current faces, and
            // surfaceData is neither checked nor used.
            if (!bUpdateArea)
            {
                if (surfaceData == null)
                {
                    return ResultStatus.kFail;
                }
                // Description and Ignore are taken from the stored surface only when that surface
                // marks them as modified; otherwise this surface keeps its own values.
                if (surfaceData[RoomSurfaceModifiedFields.kFirst])
                {
                    msDescription = surfaceData.msDescription;
                }
                if (surfaceData[RoomSurfaceModifiedFields.kIgnore])
                {
                    mbIgnore = surfaceData.mbIgnore;
                }
                // Make sure to update modified fields AFTER they are all copied over
                mModifiedMembers.op_Assign(surfaceData.mModifiedMembers);

                // The override flag is always taken from the stored surface, but the materials are
                // copied only when that flag is set, so unmodified surfaces keep their
                // recalculated materials.
                bool hasMaterialsOverride = surfaceData.mbHasMaterialsDataOverride;
                mbHasMaterialsDataOverride = hasMaterialsOverride;

                if (hasMaterialsOverride)
                {
                    mMaterialsData.copyFrom(surfaceData.mMaterialsData);
                }

                Transform ecsInverse = null;
                Transform ecsInverseTo = null;
                try
                {
                    // Inverse throws for a transform that cannot be inverted. The catch then
                    // clears both inverses, so the face merge never gets one inverse without the
                    // other.
                    ecsInverse = mEcsTransform != null ? mEcsTransform.Inverse : null;
                    ecsInverseTo = surfaceData.mEcsTransform != null ? surfaceData.mEcsTransform.Inverse : null;
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                {
                    ecsInverse = null;
                    ecsInverseTo = null;
                }

                // This surface's faces are the targets and the stored surface's faces are the
                // sources.
                resultStatus = update(mFaceArray, surfaceData.mFaceArray,
                    ecsInverse, ecsInverseTo, bUpdateArea, surfaceMap);
                // The area is recomputed after the merge only while the calculation manager
                // reports an update in progress; otherwise it keeps its previous value.
                if (RrxRoomQuantityCalculationManager.instance().UpdateInProgress)
                {
                    updateArea();
                }
            }
            else
            {
                updateArea();
            }
            return resultStatus;
        }

        /// <summary>
        /// Finds in faceArray the face that faceData stands for: a face of the same element, the
        /// one with the nearest area when there are several. The transforms are those of the two
        /// surfaces; faces are matched in their own coordinates, so they are not needed here.
        /// </summary>
        public ResultStatus findSurfaceDataToUpdate(RrxFaceData faceData, RrxArray faceArray, Transform ecs, Transform ecsInverse, ref RrxSurfaceBaseData found)
        {
            found = null;
            if (faceData == null || faceArray == null)
                return ResultStatus.kFail;
            // Starting at MaxValue makes the first matching candidate win. The strict comparison
            // keeps the earliest of equally close faces. For example, for area 10 with
            // same-element candidates of 9.5 and 10.2, the 10.2 face is chosen (difference 0.2).
            double best = double.MaxValue;
            for (int index = 0; index < faceArray.size(); index++)
            {
                RrxFaceData candidate = faceArray.getAt(index) as RrxFaceData;
                // A missing element on either side never matches, so a face without an element
                // always yields kNotFound.
                if (candidate == null || candidate.Element == null || faceData.Element == null
                    || candidate.Element.Id != faceData.Element.Id)
                    continue;
                double difference = Math.Abs(candidate.Area - faceData.Area);
                if (difference < best)
                {
                    best = difference;
                    found = candidate;
                }
            }
            return found == null ? ResultStatus.kNotFound : ResultStatus.kOk;
        }

        /// <summary>
        /// Merges the stored faces (arrayFrom) into the recalculated ones (arrayTo): each stored
        /// face updates the face it stands for. Only the status of the last face is returned.
        /// </summary>
        public ResultStatus update(RrxArray arrayTo, RrxArray arrayFrom, Transform ecsInverse, Transform ecsInverseTo, bool bUpdateArea, RrxMap surfaceMap)
        {
            if (arrayTo == null || arrayFrom == null)
                return ResultStatus.kFail;
            ResultStatus status = ResultStatus.kOk;
            // Stored faces without a match are dropped, and recalculated faces that no stored face
            // matches keep their own values. Two stored faces can match, and update, the same
            // target.
            for (int index = 0; index < arrayFrom.size(); index++)
            {
                RrxFaceData faceFrom = arrayFrom.getAt(index) as RrxFaceData;
                if (faceFrom == null)
                    continue;
                RrxSurfaceBaseData found = null;
                // The matcher ignores the transforms, so their order here does not change which
                // face is chosen. When nothing matches, the status stays kOk.
                if (findSurfaceDataToUpdate(faceFrom, arrayTo, ecsInverseTo, ecsInverse, ref found) == ResultStatus.kOk)
                    status = ((RrxFaceData)found).update(faceFrom, bUpdateArea, true, surfaceMap);
            }
            return status;
        }

        public ResultStatus validateFaceData(
            RrxFaceData faceDataFrom,
            RrxSurfaceData surfaceDataTo,
            Transform ecsTo,
            ref RrxFaceData faceDataTo
        )
        {
            // All three inputs must be present, even though the matcher itself does not use ecsTo.
            if (faceDataFrom == null)
            {
                return ResultStatus.kFail;
            }
            if (surfaceDataTo == null)
            {
                return ResultStatus.kFail;
            }
            if (ecsTo == null)
            {
                return ResultStatus.kFail;
            }

            RrxSurfaceBaseData baseData = null;

            // Looks up the face in surfaceDataTo that stands for faceDataFrom, using the same
            // element-id and nearest-area rule as update.
            ResultStatus resultStatus = surfaceDataTo.findSurfaceDataToUpdate(
                faceDataFrom,
                surfaceDataTo.mFaceArray,
                ecsTo,
                surfaceDataTo.EcsTransform.Inverse,
                ref baseData
                );

            // faceDataTo is assigned before the status check, so callers get null when no face
            // matched. That case still returns kOk with faceDataFrom unchanged.
            faceDataTo = baseData as RrxFaceData;
            if (resultStatus == ResultStatus.kOk)
            {
                // The matched face's area becomes both the area and the area without reduction of
                // the source face.
                double area = faceDataTo.Area;
                faceDataFrom.Area = area;
                faceDataFrom.AreaWoReduction = area;
                // Copy over space reduction values
                faceDataFrom.copyFrom(faceDataTo, -6);

                RrxSurfaceSubareaData subareaFrom = faceDataFrom.getSubAreaAutomaticMain();
                if (subareaFrom == null)
                {
                    return ResultStatus.kFail;
                }
                // The main automatic subarea is given the same area, so face and subarea totals
                // agree before reductions are copied into it.
                subareaFrom.Area = area;
                subareaFrom.AreaWoReduction = area;
                // Clear but add the override list
                faceDataFrom.OriginalMaterials.Clear();
                faceDataFrom.OriginalMaterials.add(faceDataTo.OriginalMaterials);
                // Copy materials
                if (!faceDataFrom.HasMaterialsDataOverride)
                {
                    faceDataFrom.MaterialsData.copyFrom(faceDataTo.MaterialsData);
                }

                RrxSurfaceSubareaData subareaTo = faceDataTo.getSubAreaAutomaticMain();
                if (subareaTo == null)
                {
                    return ResultStatus.kFail;
                }
                // Subarea reduction values are copied only after both main subareas are known to
                // exist; a missing one on either side fails the call.
                subareaFrom.copyFrom(subareaTo, -6);

                // Update the quantity id's for the subareas
                for (
                    int index = faceDataFrom.Subareas.size() - 1;
                    index >= 0;
                    index--
                )
                {
                    // Each numerical subarea requests a quantity id from the manager, keyed by its
                    // ID, this surface's element and the parent room.
                    subareaFrom =
                        faceDataFrom.Subareas.getAt(index) as RrxSurfaceSubareaData;
                    if (subareaFrom != null
                        &&
                        subareaFrom.Type ==
                        SurfaceType.kSubAreaNumerical)
                    {
                        RrxQuantityIdData quantityId = null;
                        RrxQuantityIdManager.instance().getQuantityId(
                            subareaFrom.ID,
                            Element,
                            ParentData.Room,
                            ref quantityId);
                    }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Validates each face of the surface; the status is the last face's.
        /// </summary>
        public override ResultStatus validateData()
        {
            ResultStatus status = ResultStatus.kOk;
            // A surface without an owning room fails before any face is validated; with no faces
            // the result is kOk.
            if (getOwnerRoomQuantityData() == null)
                return ResultStatus.kFail;
            for (int row = 0, count = mFaceArray.size(); row < count; ++row)
            {
                RrxFaceData faceData = mFaceArray.getAt(row) as RrxFaceData;
                if (faceData != null)
                    status = faceData.validateData();
            }
            return status;
        }

        public override ResultStatus adjustQuantityParameters()
        {
            // The base status is not checked; every face is adjusted, and the method always
            // reports kOk.
            base.adjustQuantityParameters();

            int size = mFaceArray.size();
            for (int index = 0; index < size; index++)
            {
                RrxFaceData faceData = mFaceArray.getAt(index) as RrxFaceData;
                if (faceData != null)
                {
                    faceData.adjustQuantityParameters();
                }
            }
            return ResultStatus.kOk;
        }

        public override RrxRoomQuantityData getOwnerRoomQuantityData()
        {
            // Returns mParentData unchanged, so the owner is null until a parent is assigned.
            RrxRoomQuantityData data = mParentData;
            if (data == null)
            {
                return null;
            }
            return data;
        }

        public override RrxSurfaceData getOwnerSurfaceData()
        {
            // A surface is its own owner surface; exportToSchedule relies on this for the surface
            // name and types.
            return this;
        }

        public ResultStatus createContextMenu(
            RrxPropertyArrayArray propertyArrayArray
        )
        {
            // Builds a new context menu on each call and attaches it to the grid, replacing any
            // menu already there.
            RrxResourceManager resourceManager =
                RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
            bool bRowDeletable = true;

            if (propertyArrayArray == null)
            {
                return ResultStatus.kFail;
            }
            if (propertyArrayArray.DataGridView == null)
            {
                return ResultStatus.kFail;
            }
            if (resourceManager == null)
            {
                return ResultStatus.kFail;
            }
            RrxIUiContextMenu contextMenu =
                propertyArrayArray.DataGridView as RrxIUiContextMenu;
            if (contextMenu == null)
            {
                return ResultStatus.kFail;
            }
            ContextMenuStrip contextMenuStripNew = new ContextMenuStrip();
            if (contextMenuStripNew == null)
            {
                return ResultStatus.kFail;
            }

            // Add, delete and delete-overrides are enabled from the edited calculation style's
            // Updated flag. Highlight is added without that flag.
            bRowDeletable =
                RrxRoomQuantityCalculationManager.instance()
                    .EditedRoomQuantityCalculationStyle.Updated;

            RrxUiMenuItem.addMenuItem(contextMenuStripNew, contextMenu,
                resourceManager.getString("MenuItem_AddRowSelectElements"),
                MenuItems.kAdd, bRowDeletable,
                propertyArrayArray.getImageForIndex(13));
            RrxUiMenuItem.addMenuItem(contextMenuStripNew, contextMenu,
                resourceManager.getString("MenuItem_DeleteRow"),
                MenuItems.kDelete,
                bRowDeletable,
                propertyArrayArray.getImageForIndex(4));

            RrxUiMenuItem.addMenuItem(contextMenuStripNew, contextMenu,
              resourceManager.getString("MenuItem_Highlight"),
              MenuItems.kHighlight,
              propertyArrayArray.getImageForIndex(0));

            RrxUiMenuItem.addMenuItem(contextMenuStripNew, contextMenu,
              resourceManager.getString("MenuItem_DeleteOverrides"),
              MenuItems.kDeleteOverrides,
              bRowDeletable,
             propertyArrayArray.getImageForIndex(5));
            propertyArrayArray.DataGridView.ContextMenuStrip =
                contextMenuStripNew;

            return ResultStatus.kOk;
        }

        public void listAllParameters(RrxStreamWriterText stream)
        {
            if (stream == null)
            {
                return;
            }

            // Writes a named block: base parameters first, then, for each face, a line "item[i]:
            // description" followed by that face's own listing. A null stream writes nothing.
            stream.writeBlockStart("RrxSurfaceData");

            base.listAllParameters(stream);

            for (
                int index = 0,
                    size = mFaceArray.size();
                index < size;
                index++
            )
            {
                var faceData = mFaceArray.getAt(index) as RrxFaceData;
                if (faceData != null)
                {
                    stream.writeLine(string.Format("item[{0}]: {1}", index, faceData.Description));

                    faceData.listAllParameters(stream);
                }
            }

            stream.writeBlockEnd("RrxSurfaceData");
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool useFaceArray()
        {
            // Returns false here.
            return false;
        }

        public ResultStatus exportToSchedule(Element exportToScheduleElement)
        {
            RrxScheduleParametersManager scheduleParameterManager = RrxScheduleParametersManager.instance();
            string value = null;
            RrxArray quantityIds;

            var roomQuantityData = getOwnerRoomQuantityData();
            var surfaceData = getOwnerSurfaceData();

            RrxResourceManager roomBookStringResources = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
            Level level = null;
            string roomName = null;
            RrxQuantityIdData quantityIdData = null;
            string htmlString = null;
            string linkFileName = null;
            value = null;
            roomName = null;

            // These guards run before any value is written; failures after them leave the values
            // already set on the schedule element in place.
            if (exportToScheduleElement == null)
            {
                return ResultStatus.kFail;
            }

            if (roomBookStringResources == null)
            {
                return ResultStatus.kFail;
            }

            if (scheduleParameterManager == null)
            {
                return ResultStatus.kFail;
            }

            scheduleParameterManager.setParameter(exportToScheduleElement,
                Parameters.kRbiScheduleQuantityElementId,
                exportToScheduleElement.Id.IntegerValue);

            if (surfaceData != null)
            {
                scheduleParameterManager.setParameter(exportToScheduleElement,
                    Parameters.kRbiScheduleHostElementSurfaceName,
                    surfaceData.Description);
            }

            scheduleParameterManager.setParameter(exportToScheduleElement,
                Parameters.kRbiScheduleMainCategory,
                roomBookStringResources.getString("Str_Rooms"));

            if (surfaceData != null)
            {
                scheduleParameterManager.setParameter(exportToScheduleElement,
                    Parameters.kRbiScheduleSubcategory,
                    RrxUiConvertRmq.roomSurfaceTypeToString(
                        surfaceData.getRoomSurfaceType()));
            }

            // Uses the first of this surface's quantity ids, or 0 when it has none.
            scheduleParameterManager.setParameter(exportToScheduleElement,
                Parameters.kRbiScheduleQuantityId,
                mQuantityIds.Count > 0 ? mQuantityIds[0] : 0);

            // Quantity type gets the same room surface type text as the subcategory, while
            // detection type comes from this surface's own Type.
            scheduleParameterManager.setParameter(exportToScheduleElement,
                Parameters.kRbiScheduleQuantityType,
                RrxUiConvertRmq.roomSurfaceTypeToString(
                    surfaceData.getRoomSurfaceType()));
            scheduleParameterManager.setParameter(exportToScheduleElement,
                Parameters.kRbiScheduleQuantityDetectionType,
                RrxUiConvertRmq.surfaceTypeToString(Type));

            // Room-dependent values come only after the surface values, so a missing owner or room
            // returns kFail with the earlier parameters already set.
            if (roomQuantityData == null)
            {
                return ResultStatus.kFail;
            }

            Room room = roomQuantityData.Room;
            if (room == null)
            {
                return ResultStatus.kFail;
            }

            scheduleParameterManager.setParameter(exportToScheduleElement,
                Parameters.kRbiScheduleRoomNumber,
               room.Number);

            RrxParametersManager.instance().getParameter(room, "Name", ref roomName);
            scheduleParameterManager.setParameter(exportToScheduleElement,
                Parameters.kRbiScheduleRoomName,
                roomName);

            level = null;
            // A room without a level exports an empty level name.
            RrxUtil.getLevel(room, ref level);
            string levelName;
            if (level != null)
            {
                levelName = level.Name;
            }
            else
            {
                levelName = string.Empty;
            }
            scheduleParameterManager.setParameter(
                exportToScheduleElement,
                Parameters.kRbiScheduleRoomLevel,
                levelName);

            // Project starts as the element's document title, or empty text when there is none.
            value = "";
            if (Element != null &&
                Element.Document != null &&
                Element.Document.Title != null)
            {
                value = Element.Document.Title;
            }
            scheduleParameterManager.setParameter(exportToScheduleElement,
                Parameters.kRbiScheduleProject, value);

            linkFileName = null;
            htmlString = null;
            // For rooms in a linked model, the link file name is written, and the project value is
            // overwritten with the link's HTML string.
            if (ParentData != null && ParentData.LinkInstance != null)
            {
                RrxUtil.extractLinkInfo(
                    ParentData.LinkInstance,
                    ref htmlString,
                    ref linkFileName);
                scheduleParameterManager.setParameter(exportToScheduleElement,
                   Parameters.kRbiScheduleLink, linkFileName);
                scheduleParameterManager.setParameter(exportToScheduleElement,
                   Parameters.kRbiScheduleProject, htmlString);
            }

            // An empty group description is exported as the not-available text, and an empty room
            // category gets the same fallback.
            if (!string.IsNullOrEmpty(roomQuantityData.GroupDescription))
            {
                value = roomQuantityData.GroupDescription;
            }
            else
            {
                value = RrxUiCmnStringResources.instance().getString(
                       RrxUiCmnStringResources.EStrings.kStrNotAvailable);
            }
            scheduleParameterManager.setParameter(exportToScheduleElement,
                Parameters.kRbiScheduleRoomGroup,
                value);

            RrxParametersManager.instance().getParameter(room,
                Parameters.kParRoomCategory, ref value);
            if (string.IsNullOrEmpty(value))
            {
                value = RrxUiCmnStringResources.instance().getString(
                    RrxUiCmnStringResources.EStrings.kStrNotAvailable);
            }
            scheduleParameterManager.setParameter(exportToScheduleElement,
                Parameters.kRbiScheduleRoomCategory,
                value);

            using (
                quantityIds = new RrxArray()
                )
            {
                int quantityId = 0;
                quantityIds.deleteAll();
                // Linked rooms are looked up with the link's total transform, local rooms with the
                // identity.
                Transform transform = Transform.Identity;
                if (roomQuantityData.LinkInstance != null)
                {
                    transform =
                        roomQuantityData.LinkInstance.GetTotalTransform();
                }
                RrxArray quantityIdsCast = quantityIds;
                // The room's quantity id is taken only when the manager reports kAlreadyInList
                // with a non-empty list, and then from its first entry; otherwise 0 is exported.
                if (RrxQuantityIdManager.instance().getQuantityId(
                    room,
                    room,
                    transform,
                    ref quantityIdsCast) == ResultStatus.kAlreadyInList
                    &&
                    quantityIds.size() > 0)
                {
                    quantityIdData = quantityIds.getAt(0) as RrxQuantityIdData;
                    if (quantityIdData != null)
                    {
                        quantityId = quantityIdData.Id;
                    }
                }

                scheduleParameterManager.setParameter(exportToScheduleElement,
                    Parameters.kRbiScheduleRoomId,
                    quantityId);
            }
            return ResultStatus.kOk;
        }

        public override ResultStatus setQuantityId()
        {
            Element element = Element;
            // Both the element and the parent are required, because the room comes from the parent
            // record.
            if (element == null)
            {
                return ResultStatus.kFail;
            }
            if (mParentData == null)
            {
                return ResultStatus.kFail;
            }
            // Passes this surface's element, room, surface type and mType to the base, which works
            // on mQuantityIds. Once both guards pass, the method reports kOk.
            base.setQuantityId(element,
                getOwnerRoomQuantityData().Room,
                getRoomSurfaceType(),
                mType, false,
                mQuantityIds);
            return ResultStatus.kOk;
        }

        #endregion

        #region Protected methods

        protected override String getPropertyName(EProperty prop)
        {
            // Only materials, description and area have names here; for every other property this
            // returns null.
            if (prop == EProperty.kMaterials)
            {
                return RrxUiStringResources.getString(
                    RrxUiStringResources.EStrings.kSurface_PropMaterials);
            }
            else if (prop == EProperty.kDescription)
            {
                return RrxUiStringResources.getString(
                    RrxUiStringResources.EStrings.kWallSurface_PropDescription);
            }
            else if (prop == EProperty.kArea)
            {
                return RrxUiStringResources.getString(
                    RrxUiStringResources.EStrings.kSurface_PropArea);
            }
            return null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool getPropertyEnabled(EProperty prop)
        {
            // Every property is editable except materials.
            return prop != EProperty.kMaterials;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool getPropertyMultiEdit(EProperty prop)
        {
            // Only the description can be edited for several surfaces at once.
            return prop == EProperty.kDescription;
        }

        protected override Object getPropertyValue(EProperty prop)
        {
            switch (prop)
            {
                case EProperty.kQuantityIds:
                    {
                        // Only the quantity ids have a value here, shown as text; other properties
                        // return null.
                        return quantityIdsToString(mQuantityIds);
                    }
            }

            return null;
        }

        protected virtual String getPropertyGroupName()
        {
            // setDataToDialog and getDataFromDialog look up their property group by this name;
            // null matches no group here.
            return null;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Finalizer-style disposal skips the faces and only runs the base.
            if (!disposing)
            {
                base.Dispose(disposing);
            }
            else
            {
                try
                {
                    // The nested finally blocks make sure that base disposal and disposing the
                    // array still run if an earlier step throws. The faces are removed before the
                    // array is disposed.
                    this.releaseFaceArray();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        this.mFaceArray.Dispose();
                    }
                }
            }
        }

        #endregion

        #region Private methods

        private void releaseFaceArray()
        {
            // Empties the face array but leaves the array object itself in place for the disposal
            // that follows.
            mFaceArray.removeAll();
        }

        #endregion
    }
}
