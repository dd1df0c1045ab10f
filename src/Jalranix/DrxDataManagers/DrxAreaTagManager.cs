/*
 * Creates, places, finds, shows and hides the annotation tags that carry area-book schedule rows
 * for rooms, room groups, sub areas and floor areas. One lazily created shared instance keeps
 * per-export state: ids of exported rooms, ids of placed floor-area tags, and a cache of measured
 * view elevations, all cleared by initExport. createScheduleTag picks the tag type by a resource
 * string and places the instance at a point from getScheduleTagLocation. That point is built from
 * the owner's location, the owner view's elevation and a per-type offset. repositionScheduleTag
 * moves an existing tag to that same point.
 */
using System.Collections.Generic;
using System;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.DrxData;
using Autodesk.Revit.DB.Structure;

namespace Jalranix.DrxDataManagers
{
    public partial class DrxAreaTagManager : DrxIClonedElements, System.IDisposable
    {
        /// <summary>
        /// Field initializers run before this body, so mFinishMaterialFamily already exists here
        /// although it is declared further down.
        /// </summary>
        public DrxAreaTagManager()
        {
            // The schedule tags (the area book's IDs) are instances of the area schedule tag
            // family.
            mFinishMaterialFamily.init("FileFamilyAreaScheduleTag", "", DrxFamily.Type.kAnnotationSymbolType, FamilyId.kACIAreaTag);
        }

        /// <summary>
        /// These three interface members do no work here and always report kOk.
        /// </summary>
        public virtual ResultStatus fixClonedElementData(DrxParametersData data)
        {
            return ResultStatus.kOk;
        }

        public virtual ResultStatus getWorkingElementData(WorkingElementDataContext context, DrxElementHandlerManagerData elementHandlerManagerData)
        {
            return ResultStatus.kOk;
        }

        public virtual ResultStatus getData(WorkingElementDataContext context, Element elem, ref object data)
        {
            return ResultStatus.kOk;
        }

        /// ***** singleton *****
        private static DrxAreaTagManager mpManager = null;
        /// <summary>
        /// Created on the first call and reused afterwards, so the export state and caches below
        /// are shared by every caller of instance().
        /// </summary>
        public static DrxAreaTagManager instance()
        {
            if(null == mpManager)
            {
                mpManager = new DrxAreaTagManager();
            }
            return mpManager;
        }//instance
        
        public DrxFamily FinishMaterialFamily
        {
            get
            {
                return mFinishMaterialFamily;
            }
        }

        /// <summary>
        /// Same as the overload below with bMainArea false, which only changes the offset of
        /// sub-area tags.
        /// </summary>
        public ResultStatus createScheduleTag(Element owningElement, AreaBookScheduleTagType tagType, ref Element exportToScheduleElement)
        {
            return createScheduleTag(owningElement, tagType, false, ref exportToScheduleElement);
        } //createScheduleTag

        /// <summary>
        /// Returns kFail for a null owner, a missing project resource manager, or a tag type with
        /// no matching family type. A failure while loading the family types is passed through
        /// unchanged.
        /// </summary>
        public ResultStatus createScheduleTag(Element owningElement, AreaBookScheduleTagType tagType, bool bMainArea, ref Element exportToScheduleElement)
        {
            if (null == owningElement)
            {
                return ResultStatus.kFail;
            }

            // The resource manager supplies the family type names looked up below.
            DrxResourceManager resManager = DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project);
            if (null == resManager)
            {
                return ResultStatus.kFail;
            }

            FamilyInstance tag = null;

            ResultStatus status = mFinishMaterialFamily.getFamilyTypes();
            if (ResultStatus.kOk != status)
            {
                return status;
            }

            FamilySymbol type = null;
            Level level = null;
            XYZ location = XYZ.Zero;
            Element element = null;

            // Each tag type maps to one named family type. A tagType outside these four leaves
            // element null and ends in kFail below.
            if (AreaBookScheduleTagType.kRoom == tagType)
            {
                mFinishMaterialFamily.getFamilyTypeByName(resManager.getString("FamilyType_AB_Room"), ref element);
            }
            else if (AreaBookScheduleTagType.kRoomGroup == tagType)
            {
                mFinishMaterialFamily.getFamilyTypeByName(resManager.getString("FamilyType_AB_RoomGroup"), ref element);
            }
            else if (AreaBookScheduleTagType.kSubArea == tagType)
            {
                mFinishMaterialFamily.getFamilyTypeByName(resManager.getString("FamilyType_AB_SubRoom"), ref element);
            }
            else if (AreaBookScheduleTagType.kFloorArea == tagType)
            {
                mFinishMaterialFamily.getFamilyTypeByName(resManager.getString("FamilyType_AB_FloorArea"), ref element);
            }
            type = element as FamilySymbol;
            if (null == type)
            {
                return ResultStatus.kFail;
            }

            // The point comes from the same helper that repositionScheduleTag uses, so created and
            // repositioned tags land on the same spot. The owner's level is looked up for the new
            // instance.
            getScheduleTagLocation(owningElement, tagType, bMainArea, ref location);
            DrxUtil.getLevel(owningElement, true, ref level);

            //create a tag
            status = DrxUtil.createFamilyInstance(location, type, level, StructuralType.NonStructural, ref tag);
            // The out element is assigned even when creation did not return kOk, so callers go by
            // the returned status.
            exportToScheduleElement = tag;

            // Recording the tag makes getScheduleTagLocation push every later floor-area tag one
            // row further down, until initExport clears the list.
            if (AreaBookScheduleTagType.kFloorArea == tagType)
            {
                //Floor area needs special marking
                markFloorAreaScheduleTagExported(tag);
            }

            return status;
        }//createScheduleTag

        /// <summary>
        /// The project's schedule tag whose idParameter holds the owner's id (the tag an earlier
        /// export wrote the owner's row to), else null.
        /// </summary>
        public Element getScheduleTag(Element owningElement, Parameters idParameter, DrxElementIdArray taken = null)
        {
            // index only receives find's output and is not used otherwise.
            int index = 0;
            using (ElementArray tags = new ElementArray())
            {
                if (null == owningElement || mFinishMaterialFamily.getAllElementsInProject(tags) != ResultStatus.kOk)
                {
                    return null;
                }
                // Tags are checked in the order the family returns them, and the first match wins.
                foreach (Element tag in tags)
                {
                    int id = 0;
                    // A tag matches when its id parameter can be read, equals the owner's integer
                    // id, and the tag is not already in taken. Repeated calls with a growing taken
                    // list can therefore hand out several tags carrying the same owner id.
                    if (DrxParameters.DrxParametersManager.instance().getParameter(tag, idParameter, ref id) == ResultStatus.kOk && id == owningElement.Id.IntegerValue
                        && (taken == null || !taken.find(tag, ref index)))
                    {
                        return tag;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns kFail for a null owner or tag; otherwise it returns the location status. A tag
        /// without a point location is left unmoved.
        /// </summary>
        public ResultStatus repositionScheduleTag(Element owningElement, AreaBookScheduleTagType tagType, bool bMainArea, bool bOnlyVertically, Element exportToScheduleElement)
        {
            if (null == owningElement)
            {
                return ResultStatus.kFail;
            }

            if (null == exportToScheduleElement)
            {
                return ResultStatus.kFail;
            }

            XYZ schedTagLocation = XYZ.Zero;
            ResultStatus status = getScheduleTagLocation(owningElement, tagType, bMainArea, ref schedTagLocation);

            LocationPoint tagLocation = exportToScheduleElement.Location as LocationPoint;
            if (null != tagLocation)
            {
                // Example: a tag at (1, 2, 0) and a target of (4, 6, 3) give a move of (3, 4, 3).
                // With bOnlyVertically only (0, 0, 3) is applied.
                XYZ movingVector = schedTagLocation - tagLocation.Point;
                if (bOnlyVertically)
                {
                    movingVector = new XYZ(0, 0, movingVector.Z);
                }

                // Moves within the comparison tolerance of zero are skipped, so a tag already in
                // place is not touched.
                if (CompareStatus.kEquals != DrxUtil.compare(movingVector, XYZ.Zero))
                {
                    bool bCanMove = exportToScheduleElement.Location.Move(movingVector);
                }
            }
            return status;
        }//repositionScheduleTag
        
        /// <summary>
        /// The computed point is added to the incoming value rather than assigned, except in the
        /// floor-area branch when a bounding box is found. Both callers here start from XYZ.Zero.
        /// </summary>
        public ResultStatus getScheduleTagLocation(Element owningElement, AreaBookScheduleTagType tagType, bool bMainArea, ref XYZ location)
        {
            if (null == owningElement)
            {
                return ResultStatus.kFail;
            }

            // bInternational is true only when the current standard equals 152. Without options
            // data it stays false.
            DrxAreaCalculationOptionsData areaCalculationData = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
            bool bInternational = false;
            if (null != areaCalculationData)
            {
                bInternational = (152 == areaCalculationData.CurrentStandard);
            }

            LocationPoint locationPoint = owningElement.Location as LocationPoint;
            if (null == locationPoint)
            {
                return ResultStatus.kFail;
            }

            // An owner exactly at the origin is moved 0.001 in X before its point is read, which
            // changes the owning element in the document.
            if (CompareStatus.kEquals == DrxUtil.compare(locationPoint.Point, XYZ.Zero))
            {
                XYZ tempOffset = new XYZ(0.001, 0, 0);
                owningElement.Location.Move(tempOffset);
                locationPoint = owningElement.Location as LocationPoint;
                if (null == locationPoint)
                {
                    return ResultStatus.kFail;
                }
            }

            using (DrxElementId ownerViewId = new DrxElementId(owningElement.OwnerViewId))
            {
                // The view is resolved from the owner's view id and its elevation is measured. A
                // null view gives elevation 0.
                View viewPlan = ownerViewId.getElementView();

                double elevation = getViewElevation(viewPlan);

                // X and Y come from the owner and Z from the view elevation. Example: an owner at
                // (10, 20, 5) with elevation 3 gives (10, 20, 3), and a room tag then lands at
                // (9.864, 23.17, 3).
                XYZ offsetElevation = new XYZ(locationPoint.Point.X, locationPoint.Point.Y, elevation);
                location = location + offsetElevation;
                //Now comes the offseting based on view plan's elevation,and then the element is offset for a certain value based on tag type

                if (AreaBookScheduleTagType.kRoom == tagType)
                {
                    // Both branches add the same offset, so the standard does not change room tag
                    // placement; the same holds for room groups below.
                    if (bInternational)
                    {
                        XYZ offset = new XYZ(-0.136, 3.17, 0);
                        location = location + offset;
                    }
                    else
                    {
                        XYZ offset = new XYZ(-0.136, 3.17, 0);
                        location = location + offset;
                    }
                }
                else if (AreaBookScheduleTagType.kRoomGroup == tagType)
                {
                    if (bInternational)
                    {
                        XYZ offset = new XYZ(-0.03, 1.815, 0);
                        location = location + offset;
                    }
                    else
                    {
                        XYZ offset = new XYZ(-0.03, 1.815, 0);
                        location = location + offset;
                    }
                }
                else if (AreaBookScheduleTagType.kSubArea == tagType)
                {
                    // Sub areas are the only type where bMainArea matters. The main-area tag sits
                    // 4.9 below the owner under the international standard and 2.2775 below
                    // otherwise. Other sub areas use X offset 0.555.
                    double offsetX, offsetY;
                    if (bInternational)
                    {
                        if (bMainArea)
                        {
                            offsetX = -0.136;
                            offsetY = -4.9;
                        }
                        else
                        {
                            offsetX = 0.555;
                            offsetY = -2.44;
                        }
                    }
                    else
                    {
                        if (bMainArea)
                        {
                            offsetX = -0.136;
                            offsetY = -2.2775;
                        }
                        else
                        {
                            offsetX = 0.555;
                            offsetY = -2.4050000000000002;
                        }
                    }

                    XYZ offset = new XYZ(offsetX, offsetY, 0);
                    location = location + offset;
                }
                else if (AreaBookScheduleTagType.kFloorArea == tagType)
                {
                    //First off, floor Area need to be moved to X and Y location this element has.
                    Document docActive = DrxContext.currentContext().document();
                    // The point computed above is replaced by the bounding box's minimum corner in
                    // the owner's view, at the view elevation. Without a view or a box, the
                    // owner-based point is kept.
                    View viewActivePlan = docActive.GetElement(owningElement.OwnerViewId) as View;
                    if (null != viewActivePlan)
                    {
                        BoundingBoxXYZ bbox = owningElement.get_BoundingBox(viewActivePlan);
                        if (null != bbox)
                        {
                            location = new XYZ(bbox.Min.X, bbox.Min.Y, elevation);
                        }
                    }

                    if (bInternational)
                    {
                        XYZ offset = new XYZ(3.28, -0.07, 0);
                        location = location + offset;
                    }
                    else
                    {
                        XYZ offset = new XYZ(3.28, -0.245, 0);
                        location = location + offset;
                    }

                    // Each floor-area tag already recorded in this export stacks the next one 0.49
                    // lower in Y. With two recorded tags the shift is -0.98.
                    if (0 < mFloorAreaTags.size())
                    {
                        XYZ offsetVertically = new XYZ(0, mFloorAreaTags.size() * -0.49, 0);
                        location = location + offsetVertically;
                    }
                } //floor area
            }//using ownerViewId dispose

            return ResultStatus.kOk;
        } //getScheduleTagLocation

        /// <summary>
        /// Flips the remembered state, not the current visibility in the view, so the first call
        /// after construction hides the tags.
        /// </summary>
        public ResultStatus toggleHide()
        {
            bool bVisible = !mbTagsVisible;
            return setVisible(bVisible);
        } //toggleHide

        /// <summary>
        /// Shows or hides every schedule tag of the project in the active view and remembers the
        /// state for the next toggle.
        /// </summary>
        public ResultStatus setVisible(bool bVisible)
        {
            // Fails without an active view. Every tag of the family in the whole project is hidden
            // or shown in that view, not only tags placed there.
            View view = DrxContext.currentContext().view();
            if (view == null)
            {
                return ResultStatus.kFail;
            }
            using (ElementArray tags = new ElementArray())
            {
                ResultStatus status = mFinishMaterialFamily.getAllElementsInProject(tags);
                if (status != ResultStatus.kOk)
                {
                    return status;
                }
                List<ElementId> ids = new List<ElementId>();
                foreach (Element tag in tags)
                {
                    ids.Add(tag.Id);
                }
                // An empty tag list skips the view call but still records the requested state.
                if (ids.Count > 0)
                {
                    if (bVisible)
                        view.UnhideElements(ids);
                    else
                        view.HideElements(ids);
                }
            }
            // The state is stored only when the steps above succeed; early returns keep the
            // previous value.
            mbTagsVisible = bVisible;
            return ResultStatus.kOk;
        }

        public ResultStatus resetTagsCache()
        {
            mFinishMaterialFamily.reset();
            mTemporaryAnnotationTagFamily.reset();
            return ResultStatus.kOk;
        }

        private readonly DrxFamily mFinishMaterialFamily = new DrxFamily();
        private readonly DrxFamily mTemporaryAnnotationTagFamily = new DrxFamily();

        public DrxAlgorithm Algorithm 
        {
            get
            {
                return mAlgorithm;
            }
            set
            {
                mAlgorithm = value;
            }
        }

        /// <summary>
        /// Clears all per-export state, so floor-area stacking restarts at zero and view elevations
        /// are measured again on the next request.
        /// </summary>
        public ResultStatus initExport()
        {
            mExportedRooms.removeAll();
            mFloorAreaTags.removeAll();
            mViewPlanElevations.removeAll();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Rooms are tracked by integer element id, and the array's add result is returned as is.
        /// </summary>
        public ResultStatus markRoomExported(Element room)
        {
            if (null == room)
            {
                return ResultStatus.kFail;
            }

            return mExportedRooms.add(room.Id.IntegerValue);
        }

        public bool isRoomExported(Element room)
        {
            if (null == room)
            {
                return false;
            }

            return mExportedRooms.find(room.Id.IntegerValue);
        }

        /// <summary>
        /// Feeds the count that getScheduleTagLocation uses to stack floor-area tags.
        /// </summary>
        public ResultStatus markFloorAreaScheduleTagExported(Element scheduleTag)
        {
            if (null == scheduleTag)
            {
                return ResultStatus.kFail;
            }
            mFloorAreaTags.add(scheduleTag.Id.IntegerValue);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Measures a plan view's elevation with a temporary annotation instance from the second
        /// family. The instance is placed in the view, moved by (0.5, 0.5, 0), and the Z of its
        /// point is read. The value is cached per view id and the instance is deleted, so the
        /// method needs a document that can be modified. Every failure returns 0.0 and is not
        /// cached, so the next call tries again.
        /// </summary>
        public double getViewElevation(View viewPlan)
        {
            if (null == viewPlan)
            {
                return 0.0;
            }

            double elevation = 0.0;
            if (mViewPlanElevations.find(viewPlan.Id.IntegerValue))
            {
                elevation = (double)mViewPlanElevations.getValue(viewPlan.Id.IntegerValue);
            }
            else
            {
                mTemporaryAnnotationTagFamily.getFamilyTypes();
                // The family's first annotation symbol type is used; without one the elevation is
                // 0.
                AnnotationSymbolType annType = mTemporaryAnnotationTagFamily.FirstAnnotationSymbolType;
                if (null == annType)
                {
                    return 0.0;
                }

                FamilyInstance fi = DrxContext.currentContext().document().Create.NewFamilyInstance(new XYZ(0, 0, 0), annType, viewPlan);
                if (null == fi)
                {
                    return 0.0;
                }

                if (null == fi.Location)
                {
                    return 0.0;
                }

                fi.Location.Move(new XYZ(0.5, 0.5, 0));
                LocationPoint location = fi.Location as LocationPoint;
                if (null == location)
                {
                    return 0.0;
                }

                if (null == location.Point)
                {
                    return 0.0;
                }

                elevation = location.Point.Z;
                mViewPlanElevations.add(viewPlan.Id.IntegerValue, elevation);

                DrxUtil.deleteElement(fi, false);
            }
            return elevation;
        } //getViewElevation

        /// <summary>
        /// Integer ids of rooms marked as exported in the current export.
        /// </summary>
        private readonly DrxArray mExportedRooms = new DrxArray();
        /// <summary>
        /// Integer ids of floor-area tags placed in the current export; only its size is read here.
        /// </summary>
        private readonly DrxArray mFloorAreaTags = new DrxArray();
        private readonly DrxMap mViewPlanElevations = new DrxMap(); //viewPlan (for which tag was wrongly created) / Tag Elevation relation
        // The tags show in the views they are placed in until the toggle hides them.
        private bool mbTagsVisible = true;
        private DrxAlgorithm mAlgorithm = null;

#region IDisposable

        public void Dispose()
        {
            Dispose(true);
            // Use SupressFinalize in case a subclass 
            // of this type implements a finalizer.
            System.GC.SuppressFinalize(this);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Releases the owned arrays, the elevation map and both family helpers. The finalizer
            // path releases nothing here.
            if (disposing)
            {
                mFloorAreaTags.Dispose();
                mExportedRooms.Dispose();
                mViewPlanElevations.Dispose();
                mTemporaryAnnotationTagFamily.Dispose();
                mFinishMaterialFamily.Dispose();
            }
        }

#endregion
    }//DrxAreaTagManager
}//namespace Jalranix.DrxDataManagers
