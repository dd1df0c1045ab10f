/*
 * Keeps the quantity data of one Revit room in five collections: wall surfaces, floor surfaces,
 * slab surfaces, room circumference lengths and furnishing objects, where each surface entry holds
 * faces and the faces hold subareas. The add methods turn Revit elements and measured body
 * profiles into surface, face and subarea entries, draw their ids from one running counter and
 * attach quantity ids. createManualAreas calls them for each element, and it groups loose floor or
 * ceiling curve elements into contours after the loop. The update overloads merge stored
 * user-defined entries into freshly computed data and refresh totals, and updateHeightReduction
 * rescales wall faces before such a refresh. Ordering uses the room id combined with the link
 * instance id, persistence walks all five collections through a surface context, and Dispose
 * empties and disposes them.
 */
using System;
using System.Collections.Generic;

using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Jalranix.RrxGeometry;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using Parameter = Autodesk.Revit.DB.Parameter;

namespace Jalranix.RrxData
{
    /// <summary>
    /// Revit RoomQuantities RoomQuantityData
    /// </summary>
    public class RrxRoomQuantityData : RrxIPersistency, RrxIData, Jalranix.RrxData.RrxProperties.RrxIHighlight, IDisposable
    {
        /// <summary>
        /// Creates the member containers.
        /// </summary>
        public RrxRoomQuantityData()
        {
            // The five arrays are created once here and the fields are readonly, so later code
            // only fills, empties or disposes them and never replaces them; copyFrom, update,
            // process, persistence and Dispose all dereference them without null checks. The id
            // counter needs no setup here, because an int field starts at 0, so the first id
            // handed out by NextSurfaceID is 0.
            mWallSurfaces = new RrxSurfaceDataArray();
            mFloorSurfaces = new RrxSurfaceDataArray();
            mSlabSurfaces = new RrxSurfaceDataArray();
            mCircumferences = new RrxSurfaceDataArray();
            mFurnishingObjects = new RrxSurfaceDataArray();
        }

        /// <summary>
        /// Amount that updateHeightReduction subtracts from wall face heights and from the heights
        /// of qualifying subareas. It is 0 by default, is copied by copyFrom, and is taken over
        /// from the stored data when update merges in non-refresh mode.
        /// </summary>
        private double mdWallHeightReduction;
        //
        // room of this quantity data
        //
        private Room mRoom;
        /// <summary>
        /// Free texts for the room and its group. copyFrom turns a null or empty source text into
        /// string.Empty, so a copied object never holds null here even if the source did.
        /// </summary>
        private string msRoomDescription;
        private string msGroupDescription;
        //
        // xrm link instance
        //
        private RevitLinkInstance mLinkInstance;
        //
        // quantity surfaces hold surface data vectors
        //
        private readonly RrxSurfaceDataArray mWallSurfaces;
        /// <summary>
        /// Each collection owns its entries: Clear deletes them and Dispose disposes the arrays.
        /// Clear, process, persistence and the update merge all walk the collections in the
        /// declaration order walls, floors, slabs, circumferences and furnishing objects.
        /// </summary>
        private readonly RrxSurfaceDataArray mFloorSurfaces;
        private readonly RrxSurfaceDataArray mSlabSurfaces;
        private readonly RrxSurfaceDataArray mCircumferences;
        private readonly RrxSurfaceDataArray mFurnishingObjects;
        //
        // quantity data helper members
        //
        // next quantity surface id
        private int mnNextSurfaceID;

        /// <summary>
        /// Clears the entire hierarchy of surface and quantity data
        /// </summary>
        ///
        private void Clear()
        {
            // Deletes the entries but keeps the arrays usable. Dispose calls this just before it
            // disposes the arrays, and no other member of this class calls it.
            mWallSurfaces.deleteAll();
            mFloorSurfaces.deleteAll();
            mSlabSurfaces.deleteAll();
            mCircumferences.deleteAll();
            mFurnishingObjects.deleteAll();
        }
        /// <summary>
        /// RrxIPersistency interface member
        /// </summary>
        ///
        /// <param name="obj"></param>
        /// <param name="context"></param>
        /// <returns>Int32</returns>
        public virtual int CompareTo(object obj, int context)
        {
            // The context picks the sort key. kId hands over to the id-based CompareTo,
            // kRoomNumber compares room number texts, and any other context value falls through to
            // the final -10 without looking at obj.
            if ((int)RrxSortingContext.kId == context)
            {
                return CompareTo(obj);
            }
            if ((int)RrxSortingContext.kRoomNumber == context)
            {
                RrxRoomQuantityData quantityData = obj as RrxRoomQuantityData;
                // Without a room of its own this object cannot be ordered by number, so it reports
                // -10 whatever obj is, even when obj also has no room.
                if (mRoom == null)
                {
                    return -10;
                }
                else
                {
                    if (quantityData != null)
                    {
                        Room theirRoom = quantityData.mRoom;
                        if (theirRoom == null)
                        {
                            return -10;
                        }
                        else
                        {
                            // string.Compare is a culture-aware text comparison, not a numeric
                            // one. Room numbers "101" and "99" therefore order "101" first,
                            // because the character '1' sorts before '9'.
                            return string.Compare(mRoom.Number, theirRoom.Number);
                        }
                    }
                    else
                    {
                        // obj may also be a plain Revit Room, which is compared by the same Number
                        // text. Any object that is neither a quantity data nor a Room yields -10.
                        Room otherRoom = obj as Room;
                        if (otherRoom != null)
                        {
                            return string.Compare(mRoom.Number, otherRoom.Number);
                        }
                        {
                            return -10;
                        }
                    }
                }
            }
            {
                return -10;
            }
        }
        /// <summary>
        /// RrxIPersistency interface member
        /// </summary>
        ///
        /// <param name="obj"></param>
        /// <returns>Int32</returns>
        public virtual int CompareTo(object obj)
        {
            // Two quantity data compare by a combined key: the room id plus the link instance id
            // times 100000. The same room id seen through different link instances therefore gets
            // different keys, and a missing link instance counts as 0.
            RrxRoomQuantityData quantityData = obj as RrxRoomQuantityData;

            if (mRoom == null)
            {
                return -10;
            }
            if (quantityData != null)
            {
                int linkId = 0;
                int theirLinkId = 0;
                RevitLinkInstance otherLinkInstance = quantityData.mLinkInstance;
                if (otherLinkInstance != null)
                {
                    theirLinkId = otherLinkInstance.Id.IntegerValue;
                }
                RevitLinkInstance localLinkInstance = mLinkInstance;
                if (localLinkInstance != null)
                {
                    linkId = localLinkInstance.Id.IntegerValue;
                }
                if (quantityData.mRoom == null)
                {
                    return -10;
                }
                else
                {
                    // Example: room id 42 in link instance 3 gives 42 + 3 * 100000 = 300042, while
                    // room 42 with no link instance gives plain 42. The two ints are then compared
                    // with int.CompareTo, so the result is negative, zero or positive, unlike the
                    // fixed -10 returns.
                    int localId =
                        mRoom.Id.IntegerValue + linkId * 100000;
                    int otherId =
                        quantityData.mRoom.Id.IntegerValue + theirLinkId * 100000;
                    return localId.CompareTo(otherId);
                }
            }
            else
            {
                // An int obj is treated as a combined key that was computed beforehand. It
                // matches, returning 0, only when this object has a link instance and its own
                // combined key equals the value; every other int, including a match when there is
                // no link instance, yields -10.
                if (obj.GetType() == typeof(int))
                {
                    RevitLinkInstance localLinkInstance = mLinkInstance;
                    if (localLinkInstance != null)
                    {
                        int linkId = localLinkInstance.Id.IntegerValue;
                        if ((mRoom.Id.IntegerValue + linkId * 100000) == (int)obj)
                        {
                            return 0;
                        }
                    }
                }
                else
                {
                    // For a Revit Element only the room id and the element id are compared; the
                    // link instance plays no part in this case.
                    Element otherElement = obj as Element;
                    if (otherElement != null)
                    {
                        return mRoom.Id.IntegerValue.CompareTo(otherElement.Id.IntegerValue);
                    }
                }
                return -10;
            }
        }
        /// <summary>
        /// RrxIData interface member
        /// </summary>
        ///
        /// <returns>Object</returns>
        public virtual object getDataId(int context )
        {
            // The id returned is the bare room id boxed as an int, without the link instance part
            // that CompareTo adds, or -10 when no room is set. The context argument is not read.
            Room localRoom = mRoom;
            if (localRoom == null)
            {
                return -10;
            }
            else
            {
                return localRoom.Id.IntegerValue;
            }
        }
        /// <summary>
        /// RrxIData interface member
        /// </summary>
        ///
        /// <returns>Object</returns>
        public virtual object createNew()
        {
            // Returns an empty instance with fresh, empty surface arrays and its counter at 0;
            // nothing is carried over from this object.
            return new RrxRoomQuantityData();
        }
        /// <summary>
        /// RrxIData interface member
        /// </summary>
        ///
        /// <param name="obj"></param>
        /// <param name="context"></param>
        public virtual void copyFrom(object obj, int context)
        {
            // Any obj that is not a RrxRoomQuantityData leaves this object unchanged, and the
            // context argument is not read.
            RrxRoomQuantityData otherRoomQuantityData = obj as RrxRoomQuantityData;
            if (otherRoomQuantityData != null)
            {
                mdWallHeightReduction = otherRoomQuantityData.mdWallHeightReduction;
                // Room and link instance are assigned as references, so afterwards both objects
                // point to the same Revit elements and produce the same CompareTo key.
                mRoom = otherRoomQuantityData.mRoom;
                msRoomDescription = string.Empty;
                //
                // Note that the xrm link instance is part of the key
                // used by CompareTo, together with the room id.
                mLinkInstance = otherRoomQuantityData.mLinkInstance;
                if (!string.IsNullOrEmpty(otherRoomQuantityData.msRoomDescription))
                {
                    msRoomDescription = otherRoomQuantityData.msRoomDescription.ToString();
                }
                //
                // copy group description
                //
                msGroupDescription = string.Empty;
                if (!string.IsNullOrEmpty(otherRoomQuantityData.msGroupDescription))
                {
                    msGroupDescription = otherRoomQuantityData.msGroupDescription.ToString();
                }
                // The id counter is copied along with the surfaces, so ids handed out after the
                // copy continue from the source's next value instead of starting again at 0.
                mnNextSurfaceID = otherRoomQuantityData.mnNextSurfaceID;
                //
                // set parent data
                //
                mWallSurfaces.ParentData = this;
                // Each target array is first given this object as its parent and then filled from
                // the matching source array with context -1. The same pattern is repeated for all
                // five collections.
                mWallSurfaces.copyFrom(otherRoomQuantityData.mWallSurfaces, -1);
                mFloorSurfaces.ParentData = this;
                mFloorSurfaces.copyFrom(otherRoomQuantityData.mFloorSurfaces, -1);
                mSlabSurfaces.ParentData = this;
                mSlabSurfaces.copyFrom(otherRoomQuantityData.mSlabSurfaces, -1);
                mCircumferences.ParentData = this;
                mCircumferences.copyFrom(otherRoomQuantityData.mCircumferences, -1);
                mFurnishingObjects.ParentData = this;
                mFurnishingObjects.copyFrom(otherRoomQuantityData.mFurnishingObjects, -1);
            }
            return;
        }
        /// <summary>
        /// RrxIHighlight interface member
        ///
        /// highlight by element or by room quantity type.
        /// </summary>
        ///
        /// <param name="obj"></param>
        /// <returns>Jalranix.Rrx.ResultStatus</returns>
        public virtual ResultStatus highlight(object obj)
        {
            // object data is a RrxSelectionData containing one element or type of quantity
            int index;
            int size;
            RrxSurfaceData surfaceData;

            // 1. determine which data array to retrieve
            //
            RrxSelectionData selectionData = obj as RrxSelectionData;
            // obj must be a RrxSelectionData that carries a highlight context; otherwise the
            // method returns kNullReference and nothing is highlighted.
            if (selectionData == null)
            {
                return ResultStatus.kNullReference;
            }
            RrxHighlightContext context = selectionData.HighlightContext;
            if (context == null)
            {
                return ResultStatus.kNullReference;
            }
            // obtain a copy
            bool bHighlightElements = context.HighlightElements;

            // The loop walks enum values from 0 up to kFurnitureObjects, and only walls, floors,
            // ceilings and furniture have a case in the switch. The room circumference collection
            // has no case, so it is never highlighted here.
            for (int type = 0; type <= (int)RoomSurfaceType.kFurnitureObjects; type++)
            {
                RrxSurfaceDataArray selectedSurfaceArray = null;
                switch (type)
                {
                    case (int)RoomSurfaceType.kWall:
                        selectedSurfaceArray = WallSurfaces;
                        break;
                    case (int)RoomSurfaceType.kFloor:
                        selectedSurfaceArray = FloorSurfaces;
                        break;
                    case (int)RoomSurfaceType.kCeiling:
                        selectedSurfaceArray = SlabSurfaces;
                        break;
                    case (int)RoomSurfaceType.kFurnitureObjects:
                        selectedSurfaceArray = FurnishingObjects;
                        break;
                }
                if (selectedSurfaceArray != null)
                {
                    //
                    // if highlighting elements for furnishing objects, don't want to highlight the
                    // elements in the way as well.
                    //
                    if (RoomSurfaceType.kFurnitureObjects == (RoomSurfaceType)type)
                    {
                        // The flag is changed on the shared context object, which each surface
                        // receives inside obj. It therefore has to be set before the inner loop
                        // for each type.
                        context.HighlightElements = false;
                    }
                    else
                    {
                        // Restoring the saved value on every pass keeps one type's setting from
                        // leaking into the next type.
                        context.HighlightElements = bHighlightElements;
                    }
                    index = 0;
                    size = selectedSurfaceArray.size();
                    for (; index < size; index++)
                    {
                        surfaceData = selectedSurfaceArray.getAt(index) as RrxSurfaceData;
                        if (surfaceData != null)
                        {
                            // Each surface gets the whole selection data object, not just its
                            // context. The status it returns is not checked.
                            surfaceData.highlight(obj);
                        }
                    }
                }
            }
            // The caller's flag is put back once all types are done, so the context leaves as it
            // came in. The result is kOk even if single surfaces reported failures.
            context.HighlightElements = bHighlightElements;
            return ResultStatus.kOk;
        }
        #region ROOMQUANTITY_SERIALIZATION
        //
        //

        /// <summary>
        /// Create manual areas and assign new quantity ids (optional).
        /// </summary>
        /// <param name="surfaceType"></param>
        /// <param name="elems"></param>
        /// <param name="ids"></param>
        /// <param name="bSetQuantityIds">set quantity ids on surface data (true) or not (false).</param>
        /// <param name="validatedSurface"></param>
        /// <param name="bAddWallSurfaceToRoomQuantityData"></param>
        /// <returns></returns>
        public ResultStatus createManualAreas(
            RoomSurfaceType surfaceType,
            ElementArray elems,
            RrxArray ids,
            RrxSurfaceData validatedSurface,
            bool bSetQuantityIds,
            bool bAddWallSurfaceToRoomQuantityData)
        {
            // The status stays kInvalidInput unless at least one element reaches a handled branch,
            // which sets kNotModified; the method never returns kOk. A failing add only leaves
            // that element out of ids and quantityIds and does not change the status.
            ResultStatus status = ResultStatus.kInvalidInput;
            //
            // remainders of ungrouped contour curve elements
            //
            using (ElementArray remainders = new ElementArray())
            {
                // Collects the quantity ids of every entry created in this call; the whole list
                // goes to flushTagData once all elements, including the contours, are done.
                List<int> quantityIds = new List<int>();
                // Whether new slab surfaces join the room's slab collection follows
                // bSetQuantityIds, because there is no separate parameter for slabs.
                bool bAddSlabSurfaceToRoomQuantityData = bSetQuantityIds;
                // The null checks sit inside the using block, so remainders is still disposed on
                // these early returns.
                if (elems == null || ids == null)
                {
                    return ResultStatus.kNullReference;
                }
                if (elems.Size > 0)
                {
                    // Each element is handled by the branch for surfaceType. Floor or ceiling
                    // curve elements are only collected in this loop and become surfaces after it.
                    foreach (Element elem in elems)
                    {
                        if (elem == null)
                        {
                            continue;
                        }
                        System.Type typeOfElement = elem.GetType();
                        if (RoomSurfaceType.kFurnitureObjects == surfaceType)
                        {
                            RrxFurnishingObjectData furnishingObjectData = null;
                            //
                            if (ResultStatus.kOk == addFurnishingObjects(elem, SurfaceType.kSurfaceAreaAutomatic, ref furnishingObjectData))
                            {
                                //
                                // the code behind the 'manual areas dialog' expects the qids!
                                //
                                ids.add((IComparable)furnishingObjectData.getDataId(-1));
                                quantityIds.AddRange(furnishingObjectData.QuantityIds);
                            }
                            // kNotModified is set even when the add failed; it only records that a
                            // furniture element went through this branch.
                            status = ResultStatus.kNotModified;
                        }
                        else if (RoomSurfaceType.kWall == surfaceType)
                        {
                            // check for room boundaries
                            if (RrxUtil.isRoomBoundary(elem))
                            {
                                // A room boundary becomes one wall face with area 0 and height 0.
                                // Its length comes from the model curve, and it stays 0 for
                                // boundary elements that are not model curves.
                                double length = 0D;
                                RrxWallFaceData boundaryWallFaceData = null;
                                ModelCurve modelCurve = elem as ModelCurve;
                                if (modelCurve != null)
                                {
                                    length = modelCurve.GeometryCurve.Length;
                                }
                                if (ResultStatus.kOk == addWallSurface(
                                        elem,
                                        null,
                                        SurfaceType.kSurfaceAreaAutomatic,
                                        0D,
                                        length,
                                        0D,
                                        null,
                                        validatedSurface as RrxWallSurfaceData,
                                        bSetQuantityIds,
                                        bAddWallSurfaceToRoomQuantityData,
                                        ref boundaryWallFaceData))
                                {
                                    ids.add((IComparable)boundaryWallFaceData.getDataId(-1));
                                    quantityIds.AddRange(boundaryWallFaceData.QuantityIds);
                                }
                                status = ResultStatus.kNotModified;
                            }
                            else
                            {
                                ResultStatus resultStatus;
                                //
                                // check for extra elements per face like windows etc.
                                //
                                double openingsArea = 0D, doorsArea = 0D, frames = 0D, frameLength = 0D, frameAreaAdjusted = 0D, area = 0D;
                                // The calculation call fills touchedElements with face touch
                                // records. Only these records are used below; the area it computes
                                // is reset to 0 right after, and its other outputs are not read in
                                // the wall branch.
                                RrxArray touchedElements = new RrxArray(false, false, -1);
                                resultStatus = RrxRoomQuantityCalculationManager.instance().getElementSurfaceAreaByRoomSurfaceType(
                                    elem,
                                    surfaceType,
                                    true,
                                    true,
                                    ref openingsArea,
                                    ref doorsArea,
                                    ref frameLength,
                                    ref frames,
                                    ref frameAreaAdjusted,
                                    ref area,
                                    touchedElements);

                                // One box is reused for every planar profile, and reset is called
                                // before each init so that no extent is carried over from the
                                // previous profile.
                                using (RrxCurveVectorBox surfaceBox = new RrxCurveVectorBox())
                                {
                                    RrxWallFaceData extraWallFaceData;
                                    double dHeight = 0D;
                                    double perimeter = 0D;
                                    area = 0D;
                                    // Touched faces are walked from last to first, so the created
                                    // faces, and their entries in ids, come out in reverse order
                                    // of touchedElements.
                                    for (int i = touchedElements.size() - 1; i >= 0; i--)
                                    {
                                        RrxFaceBodyTouchData faceBodyTouchData = touchedElements.getAt(i) as RrxFaceBodyTouchData;
                                        if (faceBodyTouchData == null)
                                        {
                                            continue;
                                        }
                                        RrxArray touchingBodyDataProfilesArray = faceBodyTouchData.BodyTouchDataArray;
                                        if (touchingBodyDataProfilesArray == null)
                                        {
                                            continue;
                                        }

                                        // a curved face: sum up the area of the profiles per body
                                        if (faceBodyTouchData.Face != null &&
                                            typeof(Autodesk.Revit.DB.PlanarFace) != faceBodyTouchData.Face.GetType())
                                        {
                                            // A face whose runtime type is not exactly PlanarFace
                                            // becomes one single wall face whose area is the sum
                                            // of all body profiles on it. A null Face goes to the
                                            // per-profile branch below instead.
                                            using (RrxBoundingBoxXYZ faceBox = new RrxBoundingBoxXYZ())
                                            {
                                                faceBox.reset();
                                                area = 0.0;
                                                for (int l = touchingBodyDataProfilesArray.size() - 1; l >= 0; l--)
                                                {
                                                    RrxBodyTouchData touchingBodyDataProfile = touchingBodyDataProfilesArray.getAt(l) as RrxBodyTouchData;
                                                    if (touchingBodyDataProfile == null)
                                                    {
                                                        continue;
                                                    }
                                                    resultStatus = faceBox.add(touchingBodyDataProfile);
                                                    if (touchingBodyDataProfile.Profile != null)
                                                    {
                                                        area += touchingBodyDataProfile.Profile.Area;
                                                    }
                                                }
                                                // Height is the vertical extent of all profiles, and
                                                // length is worked out as area / height. For
                                                // example, profiles of 3.0 and 2.0 over a Z range of
                                                // 2.5 give area 5.0 and length 2.0; heights up to
                                                // 1e-06 give length 0 rather than dividing by almost
                                                // nothing.
                                                dHeight = faceBox.RangeZ.Distance;
                                                if (dHeight > 1e-06)
                                                {
                                                    perimeter = area / dHeight;
                                                }
                                                else
                                                {
                                                    perimeter = 0D;
                                                }
                                                // This call always sets quantity ids and adds the
                                                // wall surface to the room. It passes true for both
                                                // flags whatever bSetQuantityIds and
                                                // bAddWallSurfaceToRoomQuantityData are, unlike the
                                                // planar branch below.
                                                extraWallFaceData = null;
                                                //
                                                // start treating the extra body profile
                                                //
                                                resultStatus = addWallSurface(
                                                            elem,
                                                            null,
                                                            SurfaceType.kSurfaceAreaAutomatic,
                                                            area,
                                                            perimeter,
                                                            dHeight,
                                                            touchingBodyDataProfilesArray,
                                                            validatedSurface as RrxWallSurfaceData,
                                                            true,
                                                            true,
                                                            ref extraWallFaceData);
                                                if (ResultStatus.kOk == resultStatus)
                                                {
                                                    // When a split face exists, it is used instead of
                                                    // the original face as the material source; every
                                                    // branch of this method follows the same rule.
                                                    if (faceBodyTouchData.SplitFace != null)
                                                    {
                                                        extraWallFaceData.setMaterials(faceBodyTouchData.SplitFace);
                                                    }
                                                    else
                                                    {
                                                        extraWallFaceData.setMaterials(faceBodyTouchData.Face);
                                                    }
                                                    ids.add((IComparable)extraWallFaceData.getDataId(-1));
                                                    quantityIds.AddRange(extraWallFaceData.QuantityIds);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Planar or face-less touches give one wall face per
                                            // body profile. Each face carries a one-element
                                            // profile array as its touching profile.
                                            for (int k = touchingBodyDataProfilesArray.size() - 1; k >= 0; k--)
                                            {
                                                RrxBodyTouchData touchingBodyDataProfile = touchingBodyDataProfilesArray.getAt(k) as RrxBodyTouchData;
                                                if (touchingBodyDataProfile == null)
                                                {
                                                    continue;
                                                }

                                                RrxArray bodyTouchDataProfileArray = new RrxArray(false, false, -1);
                                                bodyTouchDataProfileArray.add(touchingBodyDataProfile);

                                                surfaceBox.reset();
                                                // The box is set up in the profile's own frame:
                                                // origin at the plane point, one axis along
                                                // PlaneDirection and a third along PlaneDirection
                                                // crossed with the plane normal. RangeX then
                                                // measures extent along PlaneDirection, and RangeZ
                                                // measures the in-plane direction perpendicular to
                                                // it.
                                                resultStatus = surfaceBox.init(
                                                    touchingBodyDataProfile.PlanePoint,         // x: center point on body plane
                                                    touchingBodyDataProfile.PlaneDirection,     // y: direction centerpoint to a startpoint on the loop
                                                    touchingBodyDataProfile.PlaneDirection.CrossProduct
                                                        (touchingBodyDataProfile.Plane.Normal)); //z: normal of body
                                                // The profile is added to the box before its Profile
                                                // is checked, so a profile without Profile is
                                                // skipped only after this add.
                                                resultStatus = surfaceBox.add(touchingBodyDataProfile);
                                                if (touchingBodyDataProfile.Profile == null)
                                                {
                                                    continue;
                                                }
                                                // The area is the profile's own area. Its extent
                                                // along PlaneDirection is passed as the wall length,
                                                // and its extent across it as the height.
                                                area = touchingBodyDataProfile.Profile.Area;
                                                // the width of the body profile is used as its length
                                                perimeter = surfaceBox.RangeX.Distance;
                                                dHeight = surfaceBox.RangeZ.Distance;
                                                //
                                                // add wall surface and quantity computation
                                                //
                                                extraWallFaceData = null;
                                                resultStatus = addWallSurface(
                                                    elem,
                                                    null,
                                                    SurfaceType.kSurfaceAreaAutomatic,
                                                    area,
                                                    perimeter,
                                                    dHeight,
                                                    bodyTouchDataProfileArray,
                                                    validatedSurface as RrxWallSurfaceData,
                                                    bSetQuantityIds,
                                                    bAddWallSurfaceToRoomQuantityData,
                                                    ref extraWallFaceData);

                                                if (ResultStatus.kOk == resultStatus)
                                                {
                                                    if (faceBodyTouchData.SplitFace != null)
                                                    {
                                                        extraWallFaceData.setMaterials(faceBodyTouchData.SplitFace);
                                                    }
                                                    else
                                                    {
                                                        extraWallFaceData.setMaterials(faceBodyTouchData.Face);
                                                    }

                                                    ids.add((IComparable)extraWallFaceData.getDataId(-1));
                                                    quantityIds.AddRange(extraWallFaceData.QuantityIds);
                                                }
                                            }
                                        }
                                    }
                                    // kNotModified is set once for each wall element after all its
                                    // touched faces, whether or not any face was added.
                                    status = ResultStatus.kNotModified;
                                }
                            }
                        }
                        else if (RoomSurfaceType.kFloor == surfaceType ||
                                 RoomSurfaceType.kCeiling == surfaceType)
                        {
                            // Only curve elements of exactly these four runtime types go into
                            // remainders to be turned into contours later. Every other element,
                            // including other curve classes, is measured through its touched
                            // faces.
                            if (typeof(ModelLine) != typeOfElement &&
                                typeof(ModelArc) != typeOfElement &&
                                typeof(DetailLine) != typeOfElement &&
                                typeof(DetailArc) != typeOfElement)
                            {
                                double openingsArea = 0D, doorsArea = 0D, frameLength = 0D, frames = 0D, frameAreaAdjusted = 0D, area = 0D;
                                double width = 0D; double depth = 0D; double diameter = 0D; double perimeter = 0D;
                                RrxArray touchedElements = new RrxArray(false, false, -1);
                                RrxBody body = RrxBodyManager.instance().getBody(elem, true);
                                // The call fills openingsArea and touchedElements. For floors, the
                                // openings area is then added onto the surface that
                                // addFloorSurfaceData returns.
                                ResultStatus resultStatus = RrxRoomQuantityCalculationManager.instance().getElementSurfaceAreaByRoomSurfaceType(
                                    elem,
                                    surfaceType,
                                    true,
                                    true,
                                    ref openingsArea,
                                    ref doorsArea,
                                    ref frameLength,
                                    ref frames,
                                    ref frameAreaAdjusted,
                                    ref area,
                                    touchedElements);
                                //
                                //
                                if (RoomSurfaceType.kFloor == surfaceType)
                                {
                                    RrxFloorSurfaceData floorSurfaceData = null;
                                    RrxFloorFaceData floorFaceData = null;
                                    // A floor-type validatedSurface is used as it is. Only without
                                    // one is a surface looked up by element or created, and
                                    // whichever surface comes back, found or new, has its Area
                                    // raised by openingsArea.
                                    floorSurfaceData = validatedSurface as RrxFloorSurfaceData;
                                    //
                                    // the floor surface data object might already be existing, if we have a 'split' contour curve.
                                    //
                                    if (floorSurfaceData == null)
                                    {
                                        resultStatus = addFloorSurfaceData(elem, null, SurfaceType.kSurfaceAreaAutomatic, ref floorSurfaceData);
                                        floorSurfaceData.Area += openingsArea;
                                    }
                                    // Unlike the wall branch, floor and ceiling touches are walked
                                    // in forward order, while the profiles within one touch are
                                    // still walked backwards.
                                    for (int i = 0; i < touchedElements.size(); i++)
                                    {
                                        RrxFaceBodyTouchData faceBodyTouchData = touchedElements.getAt(i) as RrxFaceBodyTouchData;
                                        if (faceBodyTouchData == null)
                                        {
                                            continue;
                                        }
                                        RrxArray touchingBodyDataProfilesArray = faceBodyTouchData.BodyTouchDataArray;
                                        if (touchingBodyDataProfilesArray == null)
                                        {
                                            continue;
                                        }
                                        // this is a cut, because of overlapping floors in the interior
                                        if (faceBodyTouchData.Face != null &&
                                            typeof(Autodesk.Revit.DB.PlanarFace) != faceBodyTouchData.Face.GetType())
                                        {
                                            using (RrxBoundingBoxXYZ faceBox = new RrxBoundingBoxXYZ())
                                            {
                                                faceBox.reset();
                                                area = 0.0;
                                                width = 0.0; depth = 0.0; perimeter = 0.0;

                                                for (int l = touchingBodyDataProfilesArray.size() - 1; l >= 0; l--)
                                                {
                                                    RrxBodyTouchData touchingBodyDataProfile = touchingBodyDataProfilesArray.getAt(l) as RrxBodyTouchData;
                                                    if (touchingBodyDataProfile == null)
                                                    {
                                                        continue;
                                                    }
                                                    if (touchingBodyDataProfile.Profile != null)
                                                    {
                                                        area += touchingBodyDataProfile.Profile.Area;
                                                    }
                                                }
                                                // Only the face's first edge loop is measured, by
                                                // adding up the approximate lengths of its edges.
                                                foreach (Edge edge in faceBodyTouchData.Face.EdgeLoops[0])
                                                {
                                                    perimeter += edge.ApproximateLength;
                                                }
                                                //
                                                // add a floor face data for an interior opening. In the data, the floor surface data holds multiple
                                                // floor face data objects.
                                                //
                                                resultStatus = addFloorFaceData(
                                                    floorSurfaceData,
                                                    SurfaceType.kSurfaceAreaAutomatic,
                                                    area,
                                                    frameLength,
                                                    width,
                                                    depth,
                                                    perimeter,
                                                    null,
                                                    faceBodyTouchData,
                                                    true,
                                                    ref floorFaceData);
                                                // The call above gets frameLength in its
                                                // threshold-area slot and the perimeter in its
                                                // diameter slot, with width and depth 0, and it
                                                // always sets quantity ids.
                                                if (ResultStatus.kOk == resultStatus)
                                                {
                                                    if (faceBodyTouchData.SplitFace != null)
                                                    {
                                                        floorFaceData.setMaterials(faceBodyTouchData.SplitFace);
                                                    }
                                                    else
                                                    {
                                                        floorFaceData.setMaterials(faceBodyTouchData.Face);
                                                    }
                                                    ids.add((IComparable)floorFaceData.getDataId(-1));

                                                    quantityIds.AddRange(floorFaceData.QuantityIds);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // create a floor face data per body profile
                                            for (int k = touchingBodyDataProfilesArray.size() - 1; k >= 0; k--)
                                            {
                                                // All measures are reset for each profile before
                                                // they are recomputed from it.
                                                area = 0.0; width = 0.0; depth = 0.0; diameter = 0.0;
                                                RrxBodyTouchData touchingBodyDataProfile = touchingBodyDataProfilesArray.getAt(k) as RrxBodyTouchData;
                                                if (touchingBodyDataProfile == null)
                                                {
                                                    continue;
                                                }
                                                RrxArray bodyTouchDataProfileArray = new RrxArray(false, false, -1);
                                                bodyTouchDataProfileArray.add(touchingBodyDataProfile);

                                                // XYZ.BasisY is overwritten in both branches below,
                                                // so the orientation actually used is either the
                                                // family instance's hand orientation or the
                                                // profile's own orientation.
                                                XYZ orientation = XYZ.BasisY;
                                                // handle case where if family instance is rotated, we need to define the width/direction by that factor
                                                FamilyInstance familyInstance = elem as FamilyInstance;
                                                if (familyInstance != null)
                                                {
                                                    orientation = familyInstance.HandOrientation;
                                                }
                                                else
                                                {
                                                    // if not, then use the direction defined by the intersecting contour
                                                    orientation = touchingBodyDataProfile.Profile.getOrientation();
                                                }
                                                resultStatus = touchingBodyDataProfile.Profile.getDepthWidthDiameter(
                                                    orientation,
                                                    ref depth,
                                                    ref width,
                                                    ref diameter);
                                                area = touchingBodyDataProfile.Profile.Area;

                                                // The temporary touch data carries only the
                                                // single-profile array and no face. addFloorFaceData
                                                // therefore stores that profile as the touching
                                                // profile and sets no geometry face; the wrapper is
                                                // disposed after the call, and materials are then
                                                // set from the outer touch's face.
                                                using (RrxFaceBodyTouchData bodyTouchData = new RrxFaceBodyTouchData())
                                                {
                                                    bodyTouchData.BodyTouchDataArray = bodyTouchDataProfileArray;

                                                    resultStatus = addFloorFaceData(
                                                        floorSurfaceData,
                                                        SurfaceType.kSurfaceAreaAutomatic,
                                                        area,
                                                        frameLength,
                                                        width,
                                                        depth,
                                                        diameter,
                                                        null,
                                                        bodyTouchData,
                                                        bSetQuantityIds,
                                                        ref floorFaceData);
                                                    //
                                                    if (ResultStatus.kOk == resultStatus)
                                                    {
                                                        if (faceBodyTouchData.SplitFace != null)
                                                        {
                                                            floorFaceData.setMaterials(faceBodyTouchData.SplitFace);
                                                        }
                                                        else
                                                        {
                                                            floorFaceData.setMaterials(faceBodyTouchData.Face);
                                                        }
                                                        ids.add((IComparable)floorFaceData.getDataId(-1));

                                                        quantityIds.AddRange(floorFaceData.QuantityIds);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                    // treat slab case
                                    if (RoomSurfaceType.kCeiling == surfaceType)
                                    {
                                        //
                                        // track down the objects touching or intruding the slab to
                                        // cut openings
                                        //
                                        for (int i = 0; i < touchedElements.size(); i++)
                                        {
                                            RrxFaceBodyTouchData faceBodyTouchData = touchedElements.getAt(i) as RrxFaceBodyTouchData;
                                            if (faceBodyTouchData == null)
                                            {
                                                continue;
                                            }

                                            RrxArray touchingBodyDataProfilesArray = faceBodyTouchData.BodyTouchDataArray;
                                            if (touchingBodyDataProfilesArray == null)
                                            {
                                                continue;
                                            }

                                            // this is a cut, because of overlapping floors in the interior
                                            if (faceBodyTouchData.Face != null &&
                                                typeof(Autodesk.Revit.DB.PlanarFace) != faceBodyTouchData.Face.GetType())
                                            {
                                                // sum up areas of profiles
                                                using (RrxBoundingBoxXYZ faceBox = new RrxBoundingBoxXYZ())
                                                {
                                                    faceBox.reset();
                                                    area = 0.0;
                                                    width = 0.0; depth = 0.0; perimeter = 0.0;

                                                    for (int l = touchingBodyDataProfilesArray.size() - 1; l >= 0; l--)
                                                    {
                                                        RrxBodyTouchData touchingBodyDataProfile = touchingBodyDataProfilesArray.getAt(l) as RrxBodyTouchData;
                                                        if (touchingBodyDataProfile == null)
                                                        {
                                                            continue;
                                                        }
                                                        if (touchingBodyDataProfile.Profile != null)
                                                        {
                                                            area += touchingBodyDataProfile.Profile.Area;
                                                        }
                                                    }
                                                    foreach (Edge edge in faceBodyTouchData.Face.EdgeLoops[0])
                                                    {
                                                        perimeter += edge.ApproximateLength;
                                                    }
                                                    //
                                                    // add a slab face data for an interior opening.
                                                    //
                                                    RrxSlabFaceData slabFaceData = null;
                                                    // For curved slab cuts, addSlabSurface gets the
                                                    // perimeter in its diameter slot, and it always sets
                                                    // quantity ids and adds to the slab collection,
                                                    // whatever flags the caller passed.
                                                    resultStatus = addSlabSurface(
                                                        elem,
                                                        null,
                                                        SurfaceType.kSurfaceAreaAutomatic,
                                                        area,
                                                        width,
                                                        depth,
                                                        perimeter,
                                                        null,
                                                        touchingBodyDataProfilesArray,
                                                        validatedSurface as RrxSlabSurfaceData,
                                                        true,
                                                        true,
                                                        ref slabFaceData);
                                                    if (ResultStatus.kOk == resultStatus)
                                                    {
                                                        if (faceBodyTouchData.SplitFace != null)
                                                        {
                                                            slabFaceData.setMaterials(faceBodyTouchData.SplitFace);
                                                        }
                                                        else
                                                        {
                                                            slabFaceData.setMaterials(faceBodyTouchData.Face);
                                                        }
                                                        ids.add((IComparable)slabFaceData.getDataId(-1));

                                                        quantityIds.AddRange(slabFaceData.QuantityIds);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                for (int k = touchingBodyDataProfilesArray.size() - 1; k >= 0; k--)
                                                {
                                                    area = 0.0; width = 0.0; depth = 0.0; diameter = 0.0;

                                                    RrxBodyTouchData touchingBodyDataProfile = touchingBodyDataProfilesArray.getAt(k) as RrxBodyTouchData;
                                                    if (touchingBodyDataProfile == null)
                                                    {
                                                        continue;
                                                    }
                                                    RrxArray bodyTouchDataProfileArray = new RrxArray(false, false, -1);
                                                    bodyTouchDataProfileArray.add(touchingBodyDataProfile);

                                                    XYZ orientation = XYZ.BasisY;
                                                    // handle case where if family instance is rotated, we need to define the width/direction by that factor
                                                    FamilyInstance familyInstance = elem as FamilyInstance;
                                                    if (familyInstance != null)
                                                    {
                                                        orientation = familyInstance.HandOrientation;
                                                    }
                                                    else
                                                    {
                                                        orientation = touchingBodyDataProfile.Profile.getOrientation();
                                                    }
                                                    resultStatus = touchingBodyDataProfile.Profile.getDepthWidthDiameter(
                                                        orientation,
                                                        ref depth,
                                                        ref width,
                                                        ref diameter);
                                                    area = touchingBodyDataProfile.Profile.Area;
                                                    //
                                                    // add quantity data
                                                    //
                                                    RrxSlabFaceData slabFaceData = null;

                                                    // Per-profile slab faces follow the caller's
                                                    // bSetQuantityIds. Whether they join the slab
                                                    // collection follows the same flag through
                                                    // bAddSlabSurfaceToRoomQuantityData.
                                                    resultStatus = addSlabSurface(
                                                        elem,
                                                        null,
                                                        SurfaceType.kSurfaceAreaAutomatic,
                                                        area,
                                                        width,
                                                        depth,
                                                        diameter,
                                                        null,
                                                        bodyTouchDataProfileArray,
                                                        validatedSurface as RrxSlabSurfaceData,
                                                        bSetQuantityIds,
                                                        bAddSlabSurfaceToRoomQuantityData,
                                                        ref slabFaceData);

                                                    if (ResultStatus.kOk == resultStatus)
                                                    {
                                                        if (faceBodyTouchData.SplitFace != null)
                                                        {
                                                            slabFaceData.setMaterials(faceBodyTouchData.SplitFace);
                                                        }
                                                        else
                                                        {
                                                            slabFaceData.setMaterials(faceBodyTouchData.Face);
                                                        }
                                                        ids.add((IComparable)slabFaceData.getDataId(-1));
                                                        quantityIds.AddRange(slabFaceData.QuantityIds);
                                                    }

                                                }
                                            }
                                        }
                                    }
                                //
                                // floor
                                //
                                status = ResultStatus.kNotModified;
                            }
                            else
                            {
                                // Remainders keep the order in which they arrive; they are turned
                                // into contours only after every element has been handled.
                                remainders.Append(elem);
                            }
                        }
                        else if (RoomSurfaceType.kRoomCircumference == surfaceType)
                        {
                            double length = 0D;
                            Autodesk.Revit.DB.Curve curve = null;
                            // IsSubclassOf does not match the base types themselves, so only
                            // derived model or detail curve classes yield a curve. Any other
                            // element is still counted as processed but gets no entry.
                            if (elem.GetType().IsSubclassOf(typeof(ModelCurve)))
                            {
                                curve = (elem as ModelCurve).GeometryCurve;
                            }
                            else if (elem.GetType().IsSubclassOf(typeof(DetailCurve)))
                            {
                                curve = (elem as DetailCurve).GeometryCurve;
                            }
                            if (curve != null)
                            {
                                RrxRoomCircumferenceData circumferenceData = null;
                                length = curve.Length;
                                if (ResultStatus.kOk == addRoomCircumference(elem, SurfaceType.kSurfaceAreaAutomatic, length, ref circumferenceData))
                                {
                                    ids.add((IComparable)circumferenceData.getDataId(-1));
                                    quantityIds.AddRange(circumferenceData.QuantityIds);
                                }
                            }
                            status = ResultStatus.kNotModified;
                        }
                    }
                    //
                    // the remaining curve elements are grouped into contours,
                    // each contour results in a manual surface.
                    //
                    List<ElementArray> remainderArray = new List<ElementArray>();
                    // filterCurveCountours fills remainderArray and contourList in parallel: entry
                    // j of remainderArray holds the curve elements of ring j. The first element of
                    // that group is passed as the main element, and the whole group as additional
                    // elements.
                    List<RrxGeRing> contourList = new List<RrxGeRing>();
                    if (ResultStatus.kOk == RrxContourDetectionManager.instance().filterCurveCountours(remainders, remainderArray, contourList))
                    {
                        for (int j = 0; j < contourList.Count; j++)
                        {
                            double contourWidth = 0.0;
                            double contourDepth = 0.0;
                            double diameter = 0.0;
                            // The orientation is the unit direction from the first curve's end
                            // point to its start point; unbound curves keep XYZ.BasisY. For
                            // example, a line from (0,0,0) to (4,0,0) gives (-1,0,0).
                            XYZ orientation = XYZ.BasisY;

                            CurveElement curveElement = remainderArray[j][0] as CurveElement;
                            if (curveElement != null && curveElement.GeometryCurve != null && curveElement.GeometryCurve.IsBound)
                            {
                                orientation = ((curveElement.GeometryCurve).GetEndPoint(0) - (curveElement.GeometryCurve).GetEndPoint(1)).Normalize();
                            }
                            // Depth, width and diameter of the ring are measured against that
                            // orientation and used by the floor and ceiling entries; the wall
                            // entry uses only area and perimeter.
                            contourList[j].getDepthWidthDiameter(orientation, ref contourDepth, ref contourWidth, ref diameter);
                            if (surfaceType == RoomSurfaceType.kWall)
                            {
                                RrxWallFaceData wallFaceData = null;
                                // A wall entry made from a contour gets the ring's absolute area,
                                // the ring perimeter as its length and height 0. Math.Abs keeps
                                // the area non-negative whatever sign the ring reports.
                                if (ResultStatus.kOk == addWallSurface(
                                    remainderArray[j][0],
                                    remainderArray[j],
                                    SurfaceType.kSurfaceAreaAutomatic,
                                    Math.Abs(contourList[j].Area),
                                    contourList[j].Perimeter,
                                    0.0,
                                    null,
                                    validatedSurface as RrxWallSurfaceData,
                                    bSetQuantityIds,
                                    bAddWallSurfaceToRoomQuantityData,
                                    ref wallFaceData))
                                {
                                    ids.add((IComparable)wallFaceData.getDataId(-1));
                                    quantityIds.AddRange(wallFaceData.QuantityIds);
                                }
                                status = ResultStatus.kNotModified;
                            }
                            else
                                if (surfaceType == RoomSurfaceType.kFloor)
                                {
                                    RrxFloorSurfaceData floorSurfaceData = null; RrxFloorFaceData faceData = null;
                                    // The ring is wrapped in a new profile, so the floor face
                                    // keeps the contour geometry.
                                    RrxGeProfile profile = new RrxGeProfile();
                                    profile.addRing(contourList[j]);
                                    floorSurfaceData = validatedSurface as RrxFloorSurfaceData;
                                    if (floorSurfaceData == null)
                                    {
                                        // The status here is not checked. If no surface comes
                                        // back, addFloorFaceData below returns kNullReference and
                                        // nothing is recorded for this contour.
                                        addFloorSurfaceData(remainderArray[j][0], remainderArray[j], SurfaceType.kSurfaceAreaAutomatic, ref floorSurfaceData);
                                    }
                                    //
                                    // update quantity
                                    //
                                    if (ResultStatus.kOk == addFloorFaceData(
                                            floorSurfaceData,
                                            SurfaceType.kSurfaceAreaAutomatic,
                                            Math.Abs(contourList[j].Area),
                                            0.0,
                                            contourWidth,
                                            contourDepth,
                                            diameter,
                                            profile,
                                            null,
                                            true,
                                            ref faceData))
                                    {
                                        // Unlike the other branches, ids receives the floor
                                        // surface's id and quantity ids rather than the face's,
                                        // and updateArea is called on the surface afterwards.
                                        ids.add((IComparable)floorSurfaceData.getDataId(-1));
                                        quantityIds.AddRange(floorSurfaceData.QuantityIds);
                                        floorSurfaceData.updateArea();
                                    }
                                    status = ResultStatus.kNotModified;
                                }
                                else
                                {
                                    if (surfaceType == RoomSurfaceType.kCeiling)
                                    {
                                        RrxSlabFaceData slabData = null;
                                        RrxGeProfile profile = new RrxGeProfile();
                                        profile.addRing(contourList[j]);
                                        // The slab face for a contour is created with the ring
                                        // profile and no body touch data, and it follows the
                                        // caller's flags.
                                        if (ResultStatus.kOk == addSlabSurface(
                                                remainderArray[j][0],
                                                remainderArray[j],
                                                SurfaceType.kSurfaceAreaAutomatic,
                                                Math.Abs(contourList[j].Area),
                                                contourWidth,
                                                contourDepth,
                                                diameter,
                                                profile,
                                                null,
                                                validatedSurface as RrxSlabSurfaceData,
                                                bSetQuantityIds,
                                                bAddSlabSurfaceToRoomQuantityData,
                                                ref slabData))
                                        {
                                            ids.add((IComparable)slabData.getDataId(-1));
                                            quantityIds.AddRange(slabData.QuantityIds);
                                        }
                                        status = ResultStatus.kNotModified;
                                    }
                                }
                        }
                    }
                    // clear remainder arrays
                    object contours = contourList;
                    // Both lists go to RrxUtil.clearObject through object variables, because it
                    // takes a ref object parameter.
                    RrxUtil.clearObject(ref contours);
                    object remainderLists = remainderArray;
                    RrxUtil.clearObject(ref remainderLists);
                }
                // end quantity id cache block
                RrxQuantityIdManager.instance().flushTagData(quantityIds);
                //
                // commit after iteration over all elements
                //
                if (bSetQuantityIds)
                {
                    // Only calls with bSetQuantityIds reach this commit. The transaction name is
                    // looked up from the string resources.
                    RrxUtil.transactionComitAndNew(RrxUiCmnStringResources.getTransactionName("TransactionRoombookCalculations"));
                }
            }
            return status;
        }
        /// <summary>
        /// Add wall surface data to this room quantity area.
        /// Ensure element id's, create wall face object per element, assign it to the wall surface data object
        /// and assign quantity id.
        /// By default, a wall surface data does not formally hold any unit or material information, but the wall face data does
        /// and additional subarea data, too.
        /// The surface data aggregates faces and sums up the measures - area/area w/o reduction/height/height/wo reduction
        /// </summary>
        ///
        /// <param name="pElem"></param>
        ///
        /// <param name="eSurfaceType"></param>
        /// <param name="dArea"></param>
        /// <param name="dHeight"></param>
        /// <param name="bSetQuantityIds"></param>
        /// <param name="wallFaceData"></param>
        /// <param name="bAddWallSurfaceToRoomQuantityData"></param>
        /// <param name="useThisWallSurfaceData"></param>
        /// <returns></returns>
        public ResultStatus addWallSurface(
            Element pElem,
            ElementArray pAdditionalElems,
            SurfaceType eSurfaceType,
            double dArea,
            double dLength,
            double dHeight,
            RrxArray touchingProfileArray,
            RrxWallSurfaceData useThisWallSurfaceData,
            bool bSetQuantityIds,
            bool bAddWallSurfaceToRoomQuantityData,
            ref RrxWallFaceData wallFaceData)
        {
            RrxWallSurfaceData wallSurfaceData;
            SurfaceType subareaType;
            RrxWallFaceData wallFace;
            RrxWallSurfaceSubareaData subareaData = null;
            ResultStatus status;
            // Stays true for a surface that was supplied or found, so below only a surface created
            // in this call can be added to mWallSurfaces.
            bool bWallSurfaceDataExisting = true;
            //
            // get created or existing wall surface data object
            //
            if (useThisWallSurfaceData == null)
            {
                RrxSurfaceData element = null;
                // A wall surface is shared per element: later calls for the same element add
                // further faces to the surface found here.
                mWallSurfaces.getSurfaceDataByElement(pElem, ref element);
                wallSurfaceData = element as RrxWallSurfaceData;
                if (wallSurfaceData == null)
                {
                    wallSurfaceData = new RrxWallSurfaceData();
                    if (wallSurfaceData == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    wallSurfaceData.Area = dArea;
                    wallSurfaceData.AreaWoReduction = dArea;
                    wallSurfaceData.Type = eSurfaceType;
                    wallSurfaceData.ParentData = this;
                    // The surface uses up an id only when bSetQuantityIds is set, while its face
                    // below always uses one. A new surface with its face therefore takes ids n and
                    // n+1 in that case.
                    if (bSetQuantityIds)
                    {
                        wallSurfaceData.ID = NextSurfaceID;
                    }
                    wallSurfaceData.Elements.add(pElem);
                    // format the name of the new wall surface data object
                    wallSurfaceData.formatName(mWallSurfaces, -1);
                    bWallSurfaceDataExisting = false;
                }
            }
            else
            {
                wallSurfaceData = useThisWallSurfaceData;
            }
            wallFace = new RrxWallFaceData();
            wallFaceData = wallFace;
            //
            if (wallFace == null)
            {
                if (wallSurfaceData != null)
                {
                    wallSurfaceData.Dispose();
                }
                return ResultStatus.kNullReference;
            }
            // The reduced and unreduced measures start out equal; updateHeightReduction later
            // works out Height again from HeightWoReduction.
            wallFace.Area = dArea;
            wallFaceData.AreaWoReduction = dArea;

            wallFaceData.Height = dHeight;
            wallFaceData.HeightWoReduction = dHeight;

            wallFaceData.Type = eSurfaceType;
            if (eSurfaceType == SurfaceType.kSurfaceAreaAutomatic)
            {
                wallFaceData.DataModifiedInDialog = true;
            }
            wallFaceData.ParentData = wallSurfaceData;
            wallFaceData.ID = NextSurfaceID;
            wallFaceData.Elements.add(pElem);
            if (pAdditionalElems != null)
            {
                wallFaceData.Elements.add(pAdditionalElems);
            }
            wallFaceData.TouchingProfile = touchingProfileArray;
            if (SurfaceType.kSurfaceAreaAutomaticRoomSeparation == eSurfaceType)
            {
                wallFaceData.setMaterials(null);
            }
            if (SurfaceType.kSurfaceAreaAutomatic == eSurfaceType &&
                !RrxUtil.isRoomBoundary(pElem))
            {
                // For an automatic face that is not a room boundary, the description is category
                // name, face label and the face's position. With two faces already on the surface,
                // the new one ends with 3; every other case uses formatName with -2 instead.
                wallFaceData.Description = string.Format("{0} {1}{2}",
                    RrxUiCmnStringResources.instance().getElementNameByCategory(wallSurfaceData.Element),
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_Face),
                    wallSurfaceData.FaceArray.size() + 1);
            }
            else
            {
                wallFaceData.formatName(wallSurfaceData.FaceArray, -2);
            }
            // The face is attached before its subarea is built. For automatic types, this status
            // is then replaced by the result of addSubarea.
            status = wallSurfaceData.FaceArray.@add(wallFaceData);

            wallSurfaceData.Ignore = false;
            // EcsTransform is worked out again from the element on every call, also for a surface
            // that was found by element or supplied by the caller.
            wallSurfaceData.EcsTransform = RrxBody.getTransform(pElem, null);
            //
            // ensure that we manage the set of subareas belonging to a face here
            //
            switch (eSurfaceType)
            {
                case SurfaceType.kSurfaceAreaAutomatic:
                case SurfaceType.kSurfaceAreaAutomaticRoomSeparation:
                    {
                        if (bSetQuantityIds)
                        {
                            wallFaceData.setQuantityId();
                        }
                        subareaData = null;
                        // The main subarea covers the whole face, with the face area, the given
                        // length and height, and YesNo.kYes. Room separation faces get the
                        // by-object main type instead of the automatic one.
                        subareaType = SurfaceType.kSubAreaAutomaticMain;
                        if (SurfaceType.kSurfaceAreaAutomaticRoomSeparation == eSurfaceType)
                        {
                            subareaType = SurfaceType.kSubAreaByObjectMain;
                        }
                        status = wallFaceData.addSubarea(pElem, pAdditionalElems, subareaType, wallFaceData.Area, dLength, dHeight, YesNo.kYes, ref subareaData);
                        wallFaceData.groupSubareas();
                        //
                        // last, we add this wall surface data to
                        // the dedicated wall surfaces of the room quantity data when above execution is sucessful.
                        //
                        if (true != bWallSurfaceDataExisting && bAddWallSurfaceToRoomQuantityData)
                        {
                            mWallSurfaces.add(wallSurfaceData);
                        }
                        if (subareaData != null)
                        {
                            subareaData.TouchingProfile = touchingProfileArray;
                        }
                        break;
                    }
                // By-object faces get no quantity id and no subarea, and a surface newly created
                // for them is not added to mWallSurfaces.
                case SurfaceType.kSurfaceAreaByObject:
                    break;
                // Any other type still leaves the face attached to the surface; only a debug
                // message is written.
                default:
                    RrxUtil.dbgMessage("try add a wall surface data taht is not shared, by object or room separation!");
                    break;
            }
            return status;
        }
        /// <summary>
        /// Add floor surface data
        /// </summary>
        ///
        /// <param name="element"></param>
        ///
        /// <param name="eSurfaceType"></param>
        /// <param name="sd"></param>
        /// <returns>Jalranix.Rrx.ResultStatus</returns>
        public ResultStatus addFloorSurfaceData(
            Element pElem,
            ElementArray pAdditionalElems,
            Jalranix.RrxEnums.SurfaceType eSurfaceType,
            ref RrxFloorSurfaceData surfaceData)
        {
            surfaceData = null;
            RrxSurfaceData temporarySurfaceData = null;
            // An existing floor surface for the element is returned as it is, together with the
            // lookup's status. Only when none exists is a new surface built and stored.
            ResultStatus status = mFloorSurfaces.getSurfaceDataByElement(
                       pElem,
                       ref temporarySurfaceData);
            RrxFloorSurfaceData outputSurfaceData = temporarySurfaceData as RrxFloorSurfaceData;
            surfaceData = outputSurfaceData;
            //
            if (outputSurfaceData == null)
            {
                RrxFloorSurfaceData floorSurfaceData = new RrxFloorSurfaceData();
                surfaceData = floorSurfaceData;
                if (floorSurfaceData == null)
                {
                    return ResultStatus.kNullReference;
                }
                floorSurfaceData.Type = eSurfaceType;
                if (pElem != null)
                {
                    surfaceData.Elements.add(pElem);
                }
                if (pAdditionalElems != null)
                {
                    surfaceData.Elements.add(pAdditionalElems);
                }
                surfaceData.ParentData = this;
                // The new surface uses up an id and is named relative to the existing floor
                // surfaces before it is added; the status is then the result of the add.
                surfaceData.ID = NextSurfaceID;
                surfaceData.formatName(mFloorSurfaces, -1);
                status = mFloorSurfaces.add(surfaceData);
            }
            return status;
        }
        /// <summary>
        /// Add floor face data
        /// </summary>
        ///
        /// <param name="surfaceData"></param>
        /// <param name="eSurfaceType"></param>
        /// <param name="dArea"></param>
        /// <param name="dWidth"></param>
        /// <param name="dDepth"></param>
        /// <param name="dDiameter"></param>
        /// <param name="pProfile"></param>
        /// <param name="bodyTouchDataArray"></param>
        /// <param name="bSetQuantityIds">set ids on face and its main subarea (true) or not (false)</param>
        /// <param name="floorFaceData"></param>
        /// <returns></returns>
        public ResultStatus addFloorFaceData(
            RrxFloorSurfaceData surfaceData,
            SurfaceType eSurfaceType,
            double dArea,
            double dThresholdArea,
            double dWidth,
            double dDepth,
            double dDiameter,
            RrxGeProfile pProfile,
            RrxFaceBodyTouchData faceBodyTouchData,
            bool bSetQuantityIds,
            ref RrxFloorFaceData floorFaceData)
        {
            using (ElementArray elements = new ElementArray())
            {
                // A null surface gives kNullReference and leaves floorFaceData as it was. The
                // temporary elements array is disposed on every return.
                if (surfaceData == null)
                {
                    return ResultStatus.kNullReference;
                }
                SurfaceType subareaType;
                RrxFloorFaceData floorFace = new RrxFloorFaceData();
                floorFaceData = floorFace;
                if (floorFace == null)
                {
                    return ResultStatus.kNullReference;
                }
                floorFace.Area = dArea;
                // createManualAreas passes either frameLength or 0 as the threshold area.
                floorFace.ThresholdArea = dThresholdArea;
                floorFace.Type = eSurfaceType;
                if (eSurfaceType == SurfaceType.kSurfaceAreaAutomatic)
                {
                    floorFace.DataModifiedInDialog = true;
                }
                floorFace.ParentData = surfaceData;
                floorFace.Profile = pProfile;
                floorFace.TouchingProfile =
                    faceBodyTouchData == null ? null : faceBodyTouchData.BodyTouchDataArray;

                // Every face uses up an id and takes over all elements of its surface.
                floorFace.ID = NextSurfaceID;
                if (surfaceData.Elements.Size > 0)
                {
                    floorFaceData.Elements.add(surfaceData.Elements);
                }
                // Faces whose element is exactly a ModelLine get only the category name and a
                // number, for example ending in 2 for the second face; all others also get the
                // face label.
                if (typeof(ModelLine) == floorFace.Element.GetType())
                {
                    floorFaceData.Description = string.Format("{0}{1}",
                        RrxUiCmnStringResources.instance().getElementNameByCategory(surfaceData.Element),
                        surfaceData.FaceArray.size() + 1);
                }
                else
                {
                    floorFaceData.Description = string.Format("{0} {1}{2}",
                        RrxUiCmnStringResources.instance().getElementNameByCategory(surfaceData.Element),
                        RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_Face),
                        surfaceData.FaceArray.size() + 1);
                }
                Face geFace;
                if (faceBodyTouchData != null)
                {
                    // The split face is preferred over the plain face as both the geometry face
                    // and the material source. Without touch data both are null.
                    geFace = faceBodyTouchData.SplitFace != null ?
                        faceBodyTouchData.SplitFace :
                        faceBodyTouchData.Face;
                }
                else
                {
                    geFace = null;
                }
                floorFace.GeoFace = geFace;
                floorFace.setMaterials(geFace);
                RrxFloorSlabSurfaceSubareaData subareaData = null;

                // By-object main is the default subarea type; only automatic faces get the
                // automatic main type.
                subareaType = SurfaceType.kSubAreaByObjectMain;
                if (SurfaceType.kSurfaceAreaAutomatic == eSurfaceType)
                {
                    subareaType = SurfaceType.kSubAreaAutomaticMain;
                }

                // The subarea gets the surface's element as its main element and all surface
                // elements as additional ones, along with the face's full area, width, depth and
                // diameter.
                surfaceData.Elements.convertToElementArray(elements);
                floorFace.addSubarea(
                    surfaceData.Element,
                    elements,
                    subareaType,
                    floorFace.Area,
                    dWidth,
                    dDepth,
                    dDiameter,
                    YesNo.kYes,
                    ref subareaData);

                // Without a subarea, the method returns before the face is added to the surface,
                // even though floorFaceData already refers to the new face.
                if (subareaData == null)
                {
                    return ResultStatus.kNullReference;
                }
                //
                // set the touching profile on the main subarea
                subareaData.TouchingProfile =
                    faceBodyTouchData == null ? null : faceBodyTouchData.BodyTouchDataArray;
                ResultStatus status = surfaceData.FaceArray.@add(floorFace);
                if (eSurfaceType == SurfaceType.kSurfaceAreaAutomatic)
                {
                    surfaceData.Ignore = false;
                }
                // With bSetQuantityIds, the status returned is that of the quantity id assignment
                // rather than that of the add.
                if (bSetQuantityIds)
                {
                    status = floorFace.setQuantityIdOnFaceAndMainSubarea();
                }
                surfaceData.EcsTransform = RrxBody.getTransform(surfaceData.Element, null);
                //
                // also set the touching profile on the automatic main subarea

                RrxSurfaceSubareaData automaticSubarea = floorFace.getSubAreaAutomaticMain();
                // The automatic main subarea is looked up again and given the same touching
                // profile; for a by-object face there may be none, and then nothing is set.
                if (automaticSubarea != null)
                {
                    automaticSubarea.TouchingProfile =
                            faceBodyTouchData == null ? null : faceBodyTouchData.BodyTouchDataArray;
                }
                return status;
            }
        }
        /// <summary>
        /// Add slab surface data
        /// </summary>
        ///
        /// <param name="pElem"></param>
        ///
        /// <param name="eSurfaceType"></param>
        /// <param name="sd"></param>
        /// <returns></returns>
        public ResultStatus addSlabSurfaceData(
            Element pElem,
            ElementArray pAdditionalElems,
            SurfaceType eSurfaceType,
            ref RrxSlabSurfaceData surfaceData)
        {
            // Unlike addFloorSurfaceData there is no lookup by element: every call creates, names
            // and stores a new slab surface and reports kOk.
            RrxSlabSurfaceData slabSurfaceData = new RrxSlabSurfaceData();
            surfaceData = slabSurfaceData;
            if (slabSurfaceData == null)
            {
                return ResultStatus.kNullReference;
            }
            slabSurfaceData.Type = eSurfaceType;
            if (pElem != null)
            {
                surfaceData.Elements.add(pElem);
            }
            surfaceData.ParentData = this;
            surfaceData.ID = NextSurfaceID;
            surfaceData.formatName(mSlabSurfaces, -1);
            mSlabSurfaces.add(surfaceData);
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Add slab surface Data - consists of reference handling and then calls setSlabSurfaceData()
        /// </summary>
        ///
        /// <param name="pElem"></param>
        ///
        /// <param name="eSurfaceType"></param>
        /// <param name="dArea"></param>
        /// <param name="dWidth"></param>
        /// <param name="dDepth"></param>
        /// <param name="dDiameter"></param>
        /// <param name="pProfile"></param>
        /// <param name="polyArray"></param>
        /// <param name="useThisSurfaceData"></param>
        /// <param name="bSetQuantityIds"></param>
        /// <param name="bAddSurfaceDataToRoomSlabSurfaces"></param>
        /// <param name="slabSurfaceData"></param>
        /// <returns></returns>
        public ResultStatus addSlabSurface(
            Element pElem,
            ElementArray pAdditionalElems,
            SurfaceType eSurfaceType,
            double dArea,
            double dWidth,
            double dDepth,
            double dDiameter,
            RrxGeProfile pProfile,
            RrxArray bodyTouchDataArray,
            RrxSlabSurfaceData useThisSurfaceData,
            bool bSetQuantityIds,
            bool bAddSurfaceDataToRoomSlabSurfaces,
            ref RrxSlabFaceData slabSurfaceData)
        {
            RrxSurfaceData parent = null;
            RrxSlabSurfaceData surfaceData;
            RrxSlabFaceData faceData;
            // A supplied surface is used as it is; otherwise a slab surface is looked up by
            // element and created only if none exists.
            if (useThisSurfaceData == null)
            {
                mSlabSurfaces.getSurfaceDataByElement(pElem, ref parent);
                surfaceData = parent as RrxSlabSurfaceData;
                if (surfaceData == null)
                {
                    surfaceData = new RrxSlabSurfaceData();
                    if (surfaceData == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    // Area is set only on a newly created surface; a found or supplied surface
                    // keeps the area it had.
                    surfaceData.Area = dArea;
                    surfaceData.Type = eSurfaceType;
                    if (pElem != null)
                    {
                        surfaceData.Elements.add(pElem);
                    }
                    if (pAdditionalElems != null)
                    {
                        surfaceData.Elements.add(pAdditionalElems);
                    }
                    surfaceData.ParentData = this;
                    surfaceData.ID = NextSurfaceID;
                    surfaceData.formatName(mSlabSurfaces, -1);
                    // A new surface is stored only when the caller asks for it; otherwise it
                    // exists only as the parent of the face created below.
                    if (bAddSurfaceDataToRoomSlabSurfaces)
                    {
                        mSlabSurfaces.add(surfaceData);
                    }
                }
            }
            else
            {
                surfaceData = useThisSurfaceData;
            }
            faceData = new RrxSlabFaceData();
            slabSurfaceData = faceData;
            if (faceData == null)
            {
                return ResultStatus.kNullReference;
            }
            // The face uses up an id and gets the main and additional elements. Everything else,
            // including attaching it to the surface, happens in setSlabSurfaceData.
            slabSurfaceData.ID = NextSurfaceID;
            if (pElem != null)
            {
                slabSurfaceData.Elements.add(pElem);
            }
            if (pAdditionalElems != null)
            {
                slabSurfaceData.Elements.add(pAdditionalElems);
            }
            return setSlabSurfaceData(
                       pElem,
                       pAdditionalElems,
                       eSurfaceType,
                       dArea,
                       dWidth,
                       dDepth,
                       dDiameter,
                       pProfile,
                       bodyTouchDataArray,
                       bSetQuantityIds,
                       bAddSurfaceDataToRoomSlabSurfaces,
                       slabSurfaceData,
                       surfaceData);
        }
        /// <summary>
        /// Add slab face data, used mostly for creation of initial slab face data between room boundaries
        /// as there the rule separators do not matter.
        /// </summary>
        ///
        /// <param name="surfaceData"></param>
        /// <param name="eSurfaceType"></param>
        /// <param name="dArea"></param>
        /// <param name="dWidth"></param>
        /// <param name="dDepth"></param>
        /// <param name="dDiameter"></param>
        /// <param name="pProfile"></param>
        /// <param name="polyArray"></param>
        /// <param name="bSetQuantityIds">set qids on face and its main subarea (true) or not (false)</param>
        /// <param name="slabFaceData"></param>
        /// <returns></returns>
        public ResultStatus addSlabFaceData(
            RrxSlabSurfaceData surfaceData,
            SurfaceType eSurfaceType,
            double dArea,
            double dWidth,
            double dDepth,
            double dDiameter,
            RrxGeProfile pProfile,
            RrxFaceBodyTouchData faceBodyTouchData,
            bool bSetQuantityIds,
            ref RrxSlabFaceData slabFaceData)
        {
            using (ElementArray elements = new ElementArray())
            {
                SurfaceType subareaType;
                RrxSlabFaceData faceData;
                if (surfaceData == null)
                {
                    return ResultStatus.kNullReference;
                }

                faceData = new RrxSlabFaceData();
                slabFaceData = faceData;
                if (faceData == null)
                {
                    return ResultStatus.kNullReference;
                }
                // Only the surface's main element goes onto the face, while the subarea later gets
                // all surface elements.
                slabFaceData.Elements.add(surfaceData.Element);
                slabFaceData.Area = dArea;
                slabFaceData.Type = eSurfaceType;
                if (eSurfaceType == SurfaceType.kSurfaceAreaAutomatic)
                {
                    slabFaceData.DataModifiedInDialog = true;
                }
                slabFaceData.ParentData = surfaceData;
                slabFaceData.Profile = pProfile;
                slabFaceData.TouchingProfile =
                    faceBodyTouchData == null ? null : faceBodyTouchData.BodyTouchDataArray;
                //
                // set geometry face
                slabFaceData.GeoFace =
                    faceBodyTouchData == null ? null : faceBodyTouchData.Face;

                slabFaceData.ID = NextSurfaceID;
                if (typeof(ModelLine) == slabFaceData.Element.GetType())
                {
                    slabFaceData.Description = string.Format("{0}{1}",
                        RrxUiCmnStringResources.instance().getElementNameByCategory(surfaceData.Element),
                        surfaceData.FaceArray.size() + 1);
                }
                else
                {
                    slabFaceData.Description = string.Format("{0} {1}{2}",
                        RrxUiCmnStringResources.instance().getElementNameByCategory(surfaceData.Element),
                        RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_Face),
                        surfaceData.FaceArray.size() + 1);
                }
                Face geFace;
                if (faceBodyTouchData != null)
                {
                    if (faceBodyTouchData.SplitFace != null)
                    {
                        geFace = faceBodyTouchData.SplitFace;
                    }
                    else
                    {
                        geFace = faceBodyTouchData.Face;
                    }
                }
                else
                {
                    geFace = null;
                }
                // The GeoFace set above to the plain face is replaced here by the split face when
                // one exists.
                slabFaceData.GeoFace = geFace;
                slabFaceData.setMaterials(geFace);
                RrxFloorSlabSurfaceSubareaData subareaData = null;

                subareaType = SurfaceType.kSubAreaByObjectMain;
                if (SurfaceType.kSurfaceAreaAutomatic == eSurfaceType)
                {
                    subareaType = SurfaceType.kSubAreaAutomaticMain;
                }
                surfaceData.Elements.convertToElementArray(elements);
                slabFaceData.addSubarea(
                    surfaceData.Element,
                    elements,
                    subareaType,
                    slabFaceData.Area,
                    dWidth,
                    dDepth,
                    dDiameter,
                    YesNo.kYes,
                    ref subareaData);
                if (subareaData == null)
                {
                    return ResultStatus.kNullReference;
                }
                //
                // set the touching profile on the main subarea
                subareaData.TouchingProfile =
                    faceBodyTouchData == null ? null : faceBodyTouchData.BodyTouchDataArray;


                ResultStatus status = surfaceData.FaceArray.@add(slabFaceData);
                if (eSurfaceType == SurfaceType.kSurfaceAreaAutomatic)
                {
                    surfaceData.Ignore = false;
                }
                // With bSetQuantityIds, the status returned is that of the quantity id assignment
                // rather than that of the add.
                if (bSetQuantityIds)
                {
                    status = slabFaceData.setQuantityIdOnFaceAndMainSubarea();
                }
                surfaceData.EcsTransform = RrxBody.getTransform(surfaceData.Element, null);
                return status;
            }
        }
        /// <summary>
        /// Set slabSurfaceData, assigning quantity ids and adding the surface data to the room slab surfaces
        /// </summary>
        /// 
        /// <param name="pElem"></param>
        /// 
        /// <param name="eSurfaceType"></param>
        /// <param name="dArea"></param>
        /// <param name="dWidth"></param>
        /// <param name="dDepth"></param>
        /// <param name="dDiameter"></param>
        /// <param name="pProfile"></param>
        /// <param name="bodyTouchDataArray"></param>
        /// <param name="slabFaceData"></param>
        /// <param name="surfaceData"></param>
        /// <returns></returns>
        public ResultStatus setSlabSurfaceData(
            Element pElem,
            ElementArray pAdditionalElems,
            SurfaceType eSurfaceType,
            double dArea,
            double dWidth,
            double dDepth,
            double dDiameter,
            RrxGeProfile pProfile,
            RrxArray bodyTouchDataArray,
            RrxSlabFaceData slabFaceData,
            RrxSurfaceData surfaceData)
        {
            // A shortcut overload that always assigns quantity ids and always adds the surface to
            // the room's slab collection.
            return setSlabSurfaceData(
                       pElem,
                       pAdditionalElems,
                       eSurfaceType,
                       dArea,
                       dWidth,
                       dDepth,
                       dDiameter,
                       pProfile,
                       bodyTouchDataArray,
                       true,
                       true,
                       slabFaceData,
                       surfaceData);
        }
        /// <summary>
        /// Set slabSurfaceData,
        /// usually called via the first overloaded version passing 'true','true' into its.
        /// </summary>
        /// 
        /// <param name="pElem"></param>
        /// 
        /// <param name="eSurfaceType"></param>
        /// <param name="dArea"></param>
        /// <param name="dWidth"></param>
        /// <param name="dDepth"></param>
        /// <param name="dDiameter"></param>
        /// <param name="pProfile"></param>
        /// <param name="bodyTouchDataArray"></param>
        /// <param name="slabFaceData"></param>
        /// <param name="assignQuantityId"></param>
        /// <param name="surfaceData"></param>
        /// <param name="bAddSurfaceDataToRoomSlabSurfaces"></param>
        /// <returns></returns>
        public ResultStatus setSlabSurfaceData(
            Element pElem,
            ElementArray pAdditionalElems,
            SurfaceType eSurfaceType,
            double dArea,
            double dWidth,
            double dDepth,
            double dDiameter,
            RrxGeProfile pProfile,
            RrxArray bodyTouchDataArray,
            bool assignQuantityId,
            bool bAddSurfaceDataToRoomSlabSurfaces,
            RrxSlabFaceData slabFaceData,
            RrxSurfaceData surfaceData)
        {
            SurfaceType subareaType;
            if (slabFaceData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (surfaceData == null)
            {
                return ResultStatus.kNullReference;
            }
            // The surface takes the face's type only while it has none (kInvalid or kNone); a type
            // it already has is kept.
            if (surfaceData.Type == SurfaceType.kInvalid ||
               surfaceData.Type == SurfaceType.kNone)
            {
                surfaceData.Type = eSurfaceType;
            }
            slabFaceData.Area = dArea;
            slabFaceData.Type = eSurfaceType;
            if (eSurfaceType == SurfaceType.kSurfaceAreaAutomatic)
            {
                slabFaceData.DataModifiedInDialog = true;
            }
            slabFaceData.ParentData = surfaceData;
            slabFaceData.Profile = pProfile;
            slabFaceData.TouchingProfile = bodyTouchDataArray;

            // A surface without a description is named here, relative to the room's slab surfaces.
            if (string.IsNullOrEmpty(surfaceData.Description))
            {
                surfaceData.formatName(mSlabSurfaces, -1);
            }
            // The face description counts the faces already on the surface, so the first face ends
            // with 1. It uses pElem's category, not the category of the surface's element.
            if (typeof(ModelLine) == slabFaceData.Element.GetType())
            {
                slabFaceData.Description = string.Format("{0}{1}",
                    RrxUiCmnStringResources.instance().getElementNameByCategory(pElem),
                    surfaceData.FaceArray.size() + 1);
            }
            else
            {
                slabFaceData.Description = string.Format("{0} {1}{2}",
                    RrxUiCmnStringResources.instance().getElementNameByCategory(pElem),
                    RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_Face),
                    surfaceData.FaceArray.size() + 1);
            }
            RrxFloorSlabSurfaceSubareaData subareaData = null;

            subareaType = SurfaceType.kSubAreaByObjectMain;
            if (SurfaceType.kSurfaceAreaAutomatic == eSurfaceType)
            {
                subareaType = SurfaceType.kSubAreaAutomaticMain;
            }
            slabFaceData.addSubarea(
                pElem,
                pAdditionalElems,
                subareaType,
                slabFaceData.Area,
                dWidth,
                dDepth,
                dDiameter,
                YesNo.kYes,
                ref subareaData);
            subareaData.TouchingProfile = bodyTouchDataArray;

            ResultStatus status;
            status = surfaceData.FaceArray.@add(slabFaceData);
            if (eSurfaceType == SurfaceType.kSurfaceAreaAutomatic)
            {
                surfaceData.Ignore = false;
            }

            // With assignQuantityId set, the status becomes that of the quantity id assignment.
            if (assignQuantityId)
            {
                status = slabFaceData.setQuantityIdOnFaceAndMainSubarea();
            }
            if (bAddSurfaceDataToRoomSlabSurfaces)
            {
                // With the flag set, the surface is added to mSlabSurfaces here, after the face
                // has been attached to it.
                mSlabSurfaces.add(surfaceData);
            }
            // The transform is taken from pElem, not from the surface's own element.
            surfaceData.EcsTransform = RrxBody.getTransform(pElem, null);
            return status;
        }
        /// <summary>
        /// Add room circumference data to quantity data
        /// </summary>
        ///
        /// <param name="pElem"></param>
        ///
        /// <param name="eSurfaceType"></param>
        /// <param name="dLength"></param>
        /// <param name="roomCircumferenceData"></param>
        /// <returns></returns>
        public ResultStatus addRoomCircumference(
            Element pElem,
            SurfaceType eSurfaceType,
            double dLength,
            ref RrxRoomCircumferenceData roomCircumferenceData)
        {
            int index = 0;
            // Every call creates a new circumference entry; there is no lookup by element.
            RrxRoomCircumferenceData roomCircumference = new RrxRoomCircumferenceData();
            roomCircumferenceData = roomCircumference;
            if (roomCircumference == null)
            {
                return ResultStatus.kNullReference;
            }
            roomCircumference.Type = eSurfaceType;
            roomCircumferenceData.Length = dLength;
            roomCircumferenceData.SignPositive = YesNo.kYes;
            // Each circumference entry uses up one id from the shared counter.
            roomCircumferenceData.ID = NextSurfaceID;
            string s_type = RrxUiCmnStringResources.instance().getElementNameByCategory(pElem); string s_name = string.Empty;
            Autodesk.Revit.DB.ElementType type = RrxUtil.getElementType(pElem);
            if (type != null)
            {
                s_name = type.Name;
            }
            //
            // The description is the category name, a running index and the type name.
            // The quantity id is assigned after the unique id was assigned to this circumference data object.
            mCircumferences.getMaxIndex(s_type, -2, ref index, -1);
            // The index is one more than the value getMaxIndex reports for this category name.
            // With a reported 2, the description becomes the category name plus "3", followed by "
            // - " and the type name when the element's type has one.
            index++;
            roomCircumferenceData.Description = s_type + System.Convert.ToString(index);
            if (!string.IsNullOrEmpty(s_name))
            {
                roomCircumferenceData.Description += " - " + s_name;
            }
            if (pElem != null)
            {
                roomCircumferenceData.Elements.add(pElem);
            }
            // The entry is parented and given its element before setQuantityId, which receives the
            // element, the room and the circumference type. The entry is added to mCircumferences
            // whatever status that returns.
            roomCircumferenceData.ParentData = this;
            // now update quantity id's on contours
            ResultStatus status = roomCircumferenceData.setQuantityId(pElem, mRoom, RoomSurfaceType.kRoomCircumference, eSurfaceType, true, roomCircumferenceData.QuantityIds);
            //
            mCircumferences.add(roomCircumferenceData);
            return status;
        }


        /// <summary>
        /// Add FurnishingObjects data to quantity data
        /// </summary>
        ///
        /// <param name="pElem"></param>
        ///
        /// <param name="eSurfaceType"></param>
        /// <param name="furnishingData"></param>
        /// <returns></returns>
        public ResultStatus addFurnishingObjects(Element pElem, SurfaceType eSurfaceType, ref RrxFurnishingObjectData furnishingData)
        {
            string comment = string.Empty;
            string typeName = string.Empty;
            ResultStatus status;
            Parameter parameter;
            Level level = null;
            //
            RrxElementId RrxelementId;
            //
            ElementType element;
            ElementId typeId;


            RrxFurnishingObjectData furnishingObject = new RrxFurnishingObjectData();
            furnishingData = furnishingObject;
            if (furnishingObject == null)
            {
                return ResultStatus.kNullReference;
            }
            // Each furnishing entry uses up one id, counts as one piece, and refers to its element
            // through an RrxElementId.
            furnishingData.ID = NextSurfaceID;
            furnishingData.Number = 1;
            RrxelementId = new RrxElementId();
            RrxelementId.setElement(pElem);
            furnishingData.Elements.add(RrxelementId);

            furnishingData.Type = eSurfaceType;
            furnishingData.ParentData = this;
            //
            // add unique ids per type
            //
            if (null != pElem)
            {
                // TypeUniqueId stays unset when there is no type id, and becomes string.Empty when
                // the id does not resolve to an ElementType.
                typeId = pElem.GetTypeId();
                if (typeId != null)
                {
                    element = pElem.Document.GetElement(typeId) as ElementType;
                    if (element != null)
                    {
                        furnishingData.TypeUniqueId = element.UniqueId;
                    }
                    else
                    {
                        furnishingData.TypeUniqueId = string.Empty;
                    }
                }
            }
            // returns a valid level object, if available...
            level = null;
            //
            status = RrxUtil.getLevel(pElem, ref level);
            //
            // add comments
            //
            if (RrxUtil.isGroupElement(pElem) == false)  // fails for group elements
            {
                // Comments are read only for family instances that are not group elements. The
                // instance comments go to Comments and the symbol's type comments to
                // TypeDescription, with a null value becoming ""; a missing parameter leaves the
                // field as it was.
                FamilyInstance elementInstance = pElem as FamilyInstance;
                if (elementInstance != null)
                {
                    parameter = elementInstance.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                    if (parameter != null)
                    {
                        comment = parameter.AsString();
                        if (string.IsNullOrEmpty(comment))
                        {
                            comment = "";
                        }
                        furnishingData.Comments = comment;
                    }
                    if (elementInstance.Symbol != null)
                    {
                        parameter = elementInstance.Symbol.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS);
                        if (parameter != null)
                        {
                            typeName = parameter.AsString();
                            if (string.IsNullOrEmpty(typeName))
                            {
                                typeName = "";
                            }
                            furnishingData.TypeDescription = typeName;
                        }
                    }
                }
            }
            //
            //
            //
            furnishingData.formatName(mFurnishingObjects, -1);
            // Set new quantity id
            furnishingData.setQuantityId();
            //
            // add to the collection
            mFurnishingObjects.add(furnishingData);
            //
            // for further computation purposes, we perform a sorting action of the
            // furnishing objects array
            //
            RrxArray toSortFurnishingArray = mFurnishingObjects;
            // groupFurnishingObjects runs over the whole collection after every addition. It gets
            // a local alias by ref, so the field keeps pointing at the same array and only changes
            // made inside that array take effect.
            RrxAlgorithmComputeFurnishingObjects.groupFurnishingObjects(ref toSortFurnishingArray);

            // The status returned is that of the level lookup, not of storing the entry, which is
            // already in mFurnishingObjects by this point.
            return status;
        }

        /// <summary>
        /// Update method, takes other surface data and updates own data
        /// </summary>
        ///
        /// <param name="data"></param>
        /// <param name="bUpdateArea"></param>
        /// <returns>Jalranix.Rrx.ResultStatus</returns>
        public ResultStatus update(
            RrxSurfaceDataArray arrayTo,
            RrxSurfaceDataArray arrayFrom,
            bool bUpdateArea,
            RrxMap surfaceMap)
        {
            int index;
            ResultStatus status;
            RrxSurfaceData data = null;
            int sourceIndex;
            int sourceCount;

            status = ResultStatus.kOk;

            data = null;
            // arrayTo is always required. arrayFrom is required only when merging with bUpdateArea
            // false, since the refresh path never reads it.
            if (arrayTo == null)
            {
                return ResultStatus.kNullReference;
            }
            if (!bUpdateArea && (arrayFrom == null))
            {
                return ResultStatus.kNullReference;
            }
            // Existing entries are walked backwards. In merge mode, each one is updated from the
            // source entry that refers to the same element; in refresh mode, it is updated without
            // a source, passing bUpdateArea and the map.
            for (index = arrayTo.size() - 1; index >= 0; index--)
            {
                RrxSurfaceData newData = arrayTo.getAt(index) as RrxSurfaceData;
                if (newData == null)
                {
                    continue;
                }
                if (!bUpdateArea)
                {
                    status = arrayFrom.getSurfaceDataByElement(newData.Element, ref data);
                    if (data != null)
                    {
                        status = newData.update(data, false, surfaceMap);
                    }
                    continue;
                }
                status = newData.update(null, bUpdateArea, surfaceMap);
            }
            //
            // now user defined, local surface data
            //
            if (!bUpdateArea)
            {
                // Only in merge mode are the source's non-automatic entries moved into arrayTo;
                // automatic source entries are skipped here.
                using (RrxIntIntId localpair = new RrxIntIntId())
                {
                    // The flag comes from the current calculation style when one exists. When it
                    // is set, each moved entry gets a fresh ID from this object's counter.
                    bool bKeepQuantityIDs = false; if (null != RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle)
                    {
                        bKeepQuantityIDs = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle.IsTypeImportedAndNotUpdated;
                    }
                    for (sourceIndex = 0, sourceCount = arrayFrom.size(); sourceIndex < sourceCount; sourceIndex++)
                    {
                        data = arrayFrom.getAt(sourceIndex) as RrxSurfaceData;
                        if (data == null || data.IsAutomatic == true)
                        {
                            continue;
                        }
                        // Id1 starts at -1 for each entry, and kComputeMaxId leaves in it the
                        // highest id found in that entry.
                        localpair.Id1 = -1;
                        data.process(ProcessType.kComputeMaxId, localpair);
                        //
                        // raise the next surface id above the highest id in use
                        //
                        if (mnNextSurfaceID < localpair.Id1 + 1)
                        {
                            // Example: with the counter at 5 and a highest id of 12 in the entry,
                            // the counter becomes 13; a counter that is already higher is left
                            // alone.
                            mnNextSurfaceID = localpair.Id1 + 1;
                        }
                        if (bKeepQuantityIDs)
                        {
                            data.ID = NextSurfaceID;
                        }
                        // The entry is given this object as its parent before validation and
                        // before the owner lookup.
                        data.ParentData = this;
                        // validate the data before adding it
                        status = data.validateData();
                        if (ResultStatus.kOk == status)
                        {
                            // Entries whose owning room data cannot be found are validated but not
                            // added.
                            RrxRoomQuantityData roomQuantityData = data.getOwnerRoomQuantityData();
                            if (roomQuantityData != null)
                            {
                                //
                                // assign newly generated quantity ids, so that the room dependent detail data find the
                                // quantities after a reload
                                //
                                RrxFurnishingObjectData furnObj = data as RrxFurnishingObjectData;
                                if (furnObj != null)
                                {
                                    Room obtainedRoom = roomQuantityData.mRoom;
                                    RrxQuantityIdManager.instance().updateQidsForManualAreas(data.QuantityIds,
                                                        furnObj.Elements,
                                                        obtainedRoom);
                                    // A furnishing entry's Number becomes the count of its
                                    // quantity ids, after those ids have been regenerated for its
                                    // elements in the owner's room.
                                    furnObj.Number = furnObj.QuantityIds.Count;
                                }
                                else
                                {
                                    Room obtainedRoom = roomQuantityData.mRoom;
                                    // Other entries get their quantity ids regenerated for their
                                    // main element and element count in the owner's room.
                                    RrxQuantityIdManager.instance().updateQidsForManualAreas(data.QuantityIds,
                                         data.Element, data.Elements.Count,
                                    obtainedRoom);
                                }
                                // kSetSurfaceNextID is applied with the map built from this
                                // object's collections, before the entry is named and added.
                                data.process(ProcessType.kSetSurfaceNextID, surfaceMap);
                                if (!data[RoomSurfaceModifiedFields.kFirst])
                                {
                                    // no user defined text
                                    data.formatName(arrayTo, -1);
                                }
                                status = arrayTo.add(data);
                            }
                        }
                    }
                }
            }

            // status holds the result of the last step that ran, not a combined result.
            return status;
        }


        /// <summary>
        /// The room side is set here as a final assignment for all data items.
        /// </summary>
        ///
        /// <param name="roomQuantityData"></param>
        /// <param name="bUpdateArea"></param>
        /// <returns>Jalranix.Rrx.ResultStatus</returns>
        public ResultStatus update(RrxRoomQuantityData roomQuantityData, bool bUpdateArea)
        {
            //
            // map surface data and ids which we need to correct when loaded
            //
            ResultStatus status;
            RrxMap surfaceMap = null;
            // Merge mode needs the stored data and takes over its wall height reduction before
            // anything else. Refresh mode does not read roomQuantityData, so it may be null there.
            if (!bUpdateArea)
            {
                if (roomQuantityData == null)
                {
                    return ResultStatus.kNullReference;
                }


                mdWallHeightReduction = roomQuantityData.mdWallHeightReduction;


                using (RrxMap map = new RrxMap())
                {
                    surfaceMap = map;
                    // The surface map is filled from all five of this object's collections before
                    // any merging, and it is disposed when the merge ends.
                    mWallSurfaces.process(ProcessType.kComputeSurfaceMap, surfaceMap);
                    mFloorSurfaces.process(ProcessType.kComputeSurfaceMap, surfaceMap);
                    mSlabSurfaces.process(ProcessType.kComputeSurfaceMap, surfaceMap);
                    mCircumferences.process(ProcessType.kComputeSurfaceMap, surfaceMap);
                    mFurnishingObjects.process(ProcessType.kComputeSurfaceMap, surfaceMap);

                    update(mWallSurfaces, roomQuantityData.mWallSurfaces, false, surfaceMap);
                    update(mFloorSurfaces, roomQuantityData.mFloorSurfaces, false, surfaceMap);
                    update(mSlabSurfaces, roomQuantityData.mSlabSurfaces, false, surfaceMap);
                    update(mCircumferences, roomQuantityData.mCircumferences, false, surfaceMap);
                    // The status returned is that of the furnishing objects merge; the four
                    // earlier results are not kept.
                    status = update(mFurnishingObjects, roomQuantityData.mFurnishingObjects, false, surfaceMap);
                }
            }
            else
            {
                //
                // just adopt to new unit settings
                //
                update(mWallSurfaces, null, bUpdateArea, null);
                update(mFloorSurfaces, null, bUpdateArea, null);
                update(mSlabSurfaces, null, bUpdateArea, null);
                update(mCircumferences, null, bUpdateArea, null);
                status = update(mFurnishingObjects, null, bUpdateArea, null);
            }
            return status;
        }
        /// <summary>
        /// Update height reduction, changes the measures of wall face and wall surfaces according to
        /// the data referenced by the current room quantity data (this) but with respect to the height reduction.
        /// Note that the area isn't reduced whenever the height is 0.
        /// Height reduction is the value of the data member 'mdWallHeightReduction'
        /// </summary>
        public ResultStatus updateHeightReduction(bool bSetFaceAndSubareaDataAsModified)
        {
            using (RrxIntIntId pair = new RrxIntIntId(0, 0))
            {
                // A local copy of the reduction, used for every face and subarea in this pass.
                double heightReduction = mdWallHeightReduction;
                //
                // Iterate over all wall surfaces and the single faces.
                for (int i = 0, size = mWallSurfaces.size(); i < size; i++)
                {
                    RrxWallSurfaceData wallSurfaceData = mWallSurfaces.getAt(i) as RrxWallSurfaceData;
                    if (wallSurfaceData != null)
                    {
                        // Walls whose element is a room boundary are left unchanged.
                        if (!RrxUtil.isRoomBoundary(wallSurfaceData.Element))
                        {
                            for (int j = 0, faceCount = wallSurfaceData.FaceArray.size(); j < faceCount; j++)
                            {
                                RrxWallFaceData wallFaceData = wallSurfaceData.FaceArray.getAt(j) as RrxWallFaceData;
                                if (wallFaceData != null)
                                {
                                    if (bSetFaceAndSubareaDataAsModified)
                                    {
                                        wallFaceData.DataModifiedInDialog = true;
                                    }
                                    // The face height starts again from HeightWoReduction, so
                                    // after the single subtraction at the end of the face it
                                    // always equals HeightWoReduction minus the reduction, however
                                    // often this runs.
                                    wallFaceData.Height = wallFaceData.HeightWoReduction;
                                    for (int k = 0, subareaCount = wallFaceData.Subareas.size(); k < subareaCount; k++)
                                    {
                                        RrxWallSurfaceSubareaData wallSubareaData = wallFaceData.Subareas.getAt(k) as RrxWallSurfaceSubareaData;
                                        if (wallSubareaData != null)
                                        {
                                            if (bSetFaceAndSubareaDataAsModified)
                                            {
                                                wallFaceData.DataModifiedInDialog = true;
                                            }
                                            // Only main subareas and by-object subareas are
                                            // changed; other subarea types keep their measures.
                                            if (SurfaceType.kSubAreaByObjectMain == wallSubareaData.Type ||
                                                SurfaceType.kSubAreaAutomaticMain == wallSubareaData.Type ||
                                                SurfaceType.kSubAreaByObject == wallSubareaData.Type)
                                            {
                                                // A by-object subarea whose element is neither a
                                                // wall nor a column only gets its unreduced area
                                                // back; its height is still lowered further down.
                                                if (SurfaceType.kSubAreaByObject == wallSubareaData.Type &&
                                                    !RrxUtil.isWall(wallSubareaData.Element) &&
                                                    !RrxUtil.isColumn(wallSubareaData.Element))
                                                {
                                                    wallSubareaData.Area = wallSubareaData.AreaWoReduction;
                                                }
                                                else
                                                {
                                                    wallSubareaData.Height = wallSubareaData.HeightWoReduction;
                                                    if (wallSubareaData.ComponentData != null)

                                                    {
                                                        // With component data, only the component subareas
                                                        // that belong to walls or columns are rescaled, and
                                                        // the subarea's own area is left as it is.
                                                        for (int l = 0, componentSubareaCount = wallSubareaData.ComponentData.Subareas.size(); l < componentSubareaCount; l++)
                                                        {
                                                            RrxWallSurfaceSubareaData wallBlockSubareaData = wallSubareaData.ComponentData.Subareas.getAt(l) as RrxWallSurfaceSubareaData;
                                                            if (wallBlockSubareaData != null)
                                                            {
                                                                if (RrxUtil.isWall(wallBlockSubareaData.Element) ||
                                                                            RrxUtil.isColumn(wallBlockSubareaData.Element))
                                                                {
                                                                    wallBlockSubareaData.Area = wallBlockSubareaData.AreaWoReduction;
                                                                    //
                                                                    wallBlockSubareaData.Height = wallBlockSubareaData.HeightWoReduction;
                                                                    // The area is scaled by the share of height that
                                                                    // remains, which works out to area * (height -
                                                                    // reduction) / height. For example, area 10.0,
                                                                    // height 2.5 and reduction 0.5 give heightDifference
                                                                    // 2.0, heightFactor 0.2, newArea 8.0, and then
                                                                    // height 2.0.
                                                                    double heightDifference = wallBlockSubareaData.Height - heightReduction;
                                                                    double heightFactor = 1.0 - (heightDifference / wallBlockSubareaData.Height);
                                                                    double newArea = wallBlockSubareaData.Area * (1.0 - heightFactor);
                                                                    //
                                                                    // subtraction fails at zero point
                                                                    //
                                                                    if (CompareStatus.kEquals == RrxUtilDb.compare(wallBlockSubareaData.Height, 0.0))
                                                                    {
                                                                        // At height zero the ratio is undefined, so the
                                                                        // unreduced area is kept.
                                                                        newArea = wallBlockSubareaData.Area;
                                                                    }
                                                                    wallBlockSubareaData.Area = newArea;
                                                                    //
                                                                    // last, remove height reduction value
                                                                    //
                                                                    wallBlockSubareaData.Height -= heightReduction;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The same scaling as for component subareas: the
                                                        // area is reset to its unreduced value and then
                                                        // multiplied by (height - reduction) / height,
                                                        // except at height zero.
                                                        wallSubareaData.Area = wallSubareaData.AreaWoReduction;
                                                        double heightDifference = wallSubareaData.Height - heightReduction;
                                                        double heightFactor = 1.0 - (heightDifference / wallSubareaData.Height);
                                                        double newArea = wallSubareaData.Area * (1.0 - heightFactor);
                                                        //
                                                        // subtraction fails at zero point
                                                        //
                                                        if (CompareStatus.kEquals == RrxUtilDb.compare(wallSubareaData.Height, 0.0))
                                                        {
                                                            newArea = wallSubareaData.Area;
                                                        }
                                                        wallSubareaData.Area = newArea;
                                                    }
                                                    //
                                                    // last, remove height reduction value
                                                    //
                                                    wallSubareaData.Height -= heightReduction;
                                                }
                                            }
                                        }
                                    }
                                    //
                                    // last, remove height reduction value - put it outside the subarea loop, because a wall face can hold multiple subareas, but
                                    // this operation per face must just occur once.
                                    //
                                    wallFaceData.Height -= heightReduction;
                                }
                            }
                        }
                    }
                }
                // Afterwards the whole room data is refreshed through update with bUpdateArea
                // true, and that status is returned.
                return update(this, true);
            }
        }
        /// <summary>
        /// Get face by element and surface type.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="elemId"></param>
        /// <returns></returns>
        public RrxFaceData getFaceData(RoomSurfaceType type, ElementId elemId)
        {
            RrxSurfaceData surfaceData = null;
            // A type with no collection, or a null id, gives null. The surface is found by the
            // element's integer id, and then the face whose element id equals elemId is searched
            // for.
            RrxSurfaceDataArray surfaceArray = get_SurfaceDataArray(type);
            surfaceData = null;
            if (surfaceArray == null)
            {
                return null;
            }
            if (elemId == null)
            {
                return null;
            }
            surfaceArray.getSurfaceDataByElement(elemId.IntegerValue, ref surfaceData);
            if (surfaceData == null)
            {
                return null;
            }

            for (int i = 0; i < surfaceData.FaceArray.size(); i++)
            {
                RrxFaceData faceData = surfaceData.FaceArray.getAt(i) as RrxFaceData;
                if (faceData != null && faceData.Element.Id == elemId)
                {
                    return faceData;
                }
            }
            return null;
        }
        /// <summary>
        /// Get room surface type.
        /// </summary>
        /// <param name="surfaceDataId"></param>
        /// <returns></returns>
        public RoomSurfaceType getRoomSurfaceType(int surfaceDataId)
        {
            // Collections are searched in the order walls, floors, slabs, circumferences and
            // furnishing objects, so the first collection holding a face with this id decides the
            // result.
            if (null != getRoomSurfaceData(surfaceDataId, mWallSurfaces))
            {
                return RoomSurfaceType.kWall;
            }
            else
            {
                if (null != getRoomSurfaceData(surfaceDataId, mFloorSurfaces))
                {
                    return RoomSurfaceType.kFloor;
                }
                else
                {
                    if (null != getRoomSurfaceData(surfaceDataId, mSlabSurfaces))
                    {
                        return RoomSurfaceType.kCeiling;
                    }
                    else
                    {
                        if (null != getRoomSurfaceData(surfaceDataId, mCircumferences))
                        {
                            return RoomSurfaceType.kRoomCircumference;
                        }
                        else
                        {
                            if (null != getRoomSurfaceData(surfaceDataId, mFurnishingObjects))
                            {
                                return RoomSurfaceType.kFurnitureObjects;
                            }
                        }
                    }
                }
            }
            // When nothing matches, the value -1 cast to RoomSurfaceType is returned.
            return (RoomSurfaceType)(-1);
        }
        /// <summary>
        /// Dump
        /// </summary>
        /// <param name="stream"></param>
        /// <summary>
        /// RrxIPersistency: reads the surfaces of this room in a surface context, which is told
        /// the room and then each surface in turn; the surfaces' readers take the room from it.
        /// </summary>
        public virtual ResultStatus getParameters(RrxPersistencyContext context)
        {
            return forEachSurface(context, false);
        }

        /// <summary>
        /// RrxIPersistency: writes (or exports to the schedule) the surfaces of this room, as
        /// getParameters reads them.
        /// </summary>
        public virtual ResultStatus setParameters(RrxPersistencyContext context)
        {
            return forEachSurface(context, true);
        }

        private ResultStatus forEachSurface(RrxPersistencyContext context, bool bWrite)
        {
            // A context that is not a surface persistency context, including null, gives
            // kInvalidInput before any surface is touched.
            RrxSurfacePersistencyContext surfaceContext = context as RrxSurfacePersistencyContext;
            if (surfaceContext == null)
                return ResultStatus.kInvalidInput;
            // The room is set on the context once, and the current surface is set before each read
            // or write, so each surface's reader or writer sees both.
            surfaceContext.RoomQuantityData = this;
            ResultStatus status = ResultStatus.kOk;
            // Collections are processed in the order walls, floors, slabs, circumferences and
            // furnishing objects, each from its first entry to its last.
            foreach (RrxSurfaceDataArray surfaces in new RrxSurfaceDataArray[] { mWallSurfaces, mFloorSurfaces, mSlabSurfaces, mCircumferences, mFurnishingObjects })
            {
                for (int i = 0; i < surfaces.size(); i++)
                {
                    RrxSurfaceData surfaceData = surfaces.getAt(i) as RrxSurfaceData;
                    if (surfaceData == null)
                        continue;
                    surfaceContext.SurfaceData = surfaceData;
                    status = bWrite ? surfaceData.setParameters(context) : surfaceData.getParameters(context);
                    // kNotImplementedYet is treated as success. Any other failure stops the walk
                    // at once and is returned, leaving later surfaces unprocessed.
                    if (status != ResultStatus.kOk && status != ResultStatus.kNotImplementedYet)
                        return status;
                }
            }
            return ResultStatus.kOk;
        }

        public void listAllParameters(RrxStreamWriterText stream)
        {
            using (RrxElementIdArray t = new RrxElementIdArray())
            {
                // A null stream writes nothing at all.
                if (null != stream)
                {
                    stream.writeBlockStart("RrxRoomQuantityData");

                    // mRoom must be set before this is called, because its Id, Number and Name are
                    // read without a check.
                    int localRoomId = mRoom.Id.IntegerValue;
                    stream.writeLine("Room: ", localRoomId.ToString());
                    stream.writeLine("Room Number: ", mRoom.Number);
                    stream.writeLine("Room Name: ", mRoom.Name);
                    stream.writeLength("WallHeightReduction: ", mdWallHeightReduction);

                    // Each block writes the collection's total and then the collection's own
                    // parameters. Circumferences report a total length and furnishing objects a
                    // total number instead of an area.
                    RrxArray wallSurfaceArray = get_SurfaceDataArray(RoomSurfaceType.kWall);
                    double area = (double)RrxRoomQuantityCalculationManager.instance().getTotalArea(wallSurfaceArray);
                    stream.writeArea("WallSurfaces TotalArea: ", area);
                    mWallSurfaces.listAllParameters(stream);

                    RrxArray floorSurfaceArray = get_SurfaceDataArray(RoomSurfaceType.kFloor);
                    double sum = RrxRoomQuantityCalculationManager.instance().getTotalArea(floorSurfaceArray);
                    stream.writeArea("FloorSurfaces TotalArea: ", sum);
                    mFloorSurfaces.listAllParameters(stream);

                    RrxArray slabSurfaceArray = get_SurfaceDataArray(RoomSurfaceType.kCeiling);
                    double measure = RrxRoomQuantityCalculationManager.instance().getTotalArea(slabSurfaceArray);
                    stream.writeArea("SlabSurfaces TotalArea: ", measure);
                    mSlabSurfaces.listAllParameters(stream);

                    double length = RrxRoomQuantityCalculationManager.instance().getTotalLength(mCircumferences);
                    stream.writeLength("Circumferences TotalLength: ", length);
                    mCircumferences.listAllParameters(stream);

                    int number = RrxRoomQuantityCalculationManager.instance().getTotalNumber(mFurnishingObjects);
                    stream.writeLine("FurnishingObjects TotalNumber: ", number);
                    mFurnishingObjects.listAllParameters(stream);

                    stream.writeBlockEnd("RrxRoomQuantityData");
                }
            }
        }
        /// <summary>
        /// Process
        /// </summary>
        ///
        /// <param name="processType"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public ResultStatus process(ProcessType processType, object data)
        {
            ResultStatus status = ResultStatus.kNotModified;
            // Only kComputeMaxId and kComputeSurfaceMap are passed on to the collections; any
            // other type returns kNotModified. The status returned is that of the furnishing
            // objects.
            if (processType == ProcessType.kComputeMaxId ||
               processType == ProcessType.kComputeSurfaceMap)
            {
                mWallSurfaces.process(processType, data);
                mFloorSurfaces.process(processType, data);
                mSlabSurfaces.process(processType, data);
                mCircumferences.process(processType, data);
                status = mFurnishingObjects.process(processType, data);
            }
            return status;
        }
        #endregion
        #region PERSISTENT_PROPERTIES
        public double WallHeightReduction         // wall height reduction value
        {
            get
            {
                return mdWallHeightReduction;
            }
            set
            {
                mdWallHeightReduction = value;
            }
        }
        /// <summary>
        /// A shared instance created when the type is first initialized; it has no room until one
        /// is assigned.
        /// </summary>
        public static RrxRoomQuantityData mDefaultData = new RrxRoomQuantityData();

        public Autodesk.Revit.DB.Architecture.Room Room       // roomQuantityAssignment - device
        {
            get
            {
                return mRoom;
            }
            set
            {
                // Changing the room changes this object's CompareTo keys, getDataId and
                // MaterialStyle.
                mRoom = value;
            }
        }
        //
        // xrm link instance
        //
        public Autodesk.Revit.DB.RevitLinkInstance LinkInstance		// xrm link instance
        {
            get
            {
                return mLinkInstance;
            }
            set
            {
                // Within this class, the link instance is read only by CompareTo, where it is part
                // of the key, and by copyFrom.
                mLinkInstance = value;
            }
        }
        /// <summary>RoomQuantities surface data arrays (---type)</summary>
        public RrxSurfaceDataArray WallSurfaces
        {
            get
            {
                return mWallSurfaces;
            }
        }
        public RrxSurfaceDataArray FloorSurfaces
        {
            get
            {
                return mFloorSurfaces;
            }
        }
        public RrxSurfaceDataArray SlabSurfaces
        {
            get
            {
                return mSlabSurfaces;
            }
        }
        public RrxSurfaceDataArray Circumferences
        {
            get
            {
                return mCircumferences;
            }
        }
        public RrxSurfaceDataArray FurnishingObjects
        {
            get
            {
                return mFurnishingObjects;
            }
        }

        public RrxMaterialStyleData MaterialStyle
        {
            get
            {
                // Looked up from the current room on every access, so it follows any change of
                // Room.
                return RrxMaterialsManager.instance().getMaterialStyleFromRoom(mRoom);
            }
        }

        //
        // return RrxSurfaceDataArray out of type flag
        //
        public RrxSurfaceDataArray get_SurfaceDataArray(RoomSurfaceType type)
        {
            // Any type other than these five gives null, which getFaceData and the TotalArea
            // indexer pass on.
            if (type == RoomSurfaceType.kWall)
            {
                return mWallSurfaces;
            }
            if (type == RoomSurfaceType.kFloor)
            {
                return mFloorSurfaces;
            }
            if (type == RoomSurfaceType.kCeiling)
            {
                return mSlabSurfaces;
            }
            if (type == RoomSurfaceType.kFurnitureObjects)
            {
                return mFurnishingObjects;
            }
            if (type == RoomSurfaceType.kRoomCircumference)
            {
                return mCircumferences;
            }
            return null;
        }
        /// <summary>
        /// An indexer published under the name TotalArea. It sums the collection for the type
        /// through the calculation manager and is worked out again on every access.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("TotalArea")]
        public double this[RoomSurfaceType type]
        {
            get
            {
                RrxArray t = get_SurfaceDataArray(type);
                return RrxRoomQuantityCalculationManager.instance().getTotalArea(t);
            }
        }
        public double TotalLength
        {
            get
            {
                return RrxRoomQuantityCalculationManager.instance().getTotalLength(mCircumferences);
            }
        }
        public int TotalNumber
        {
            get
            {
                return RrxRoomQuantityCalculationManager.instance().getTotalNumber(mFurnishingObjects);
            }
        }
        //
        // quantity data
        //
        public string RoomDescription
        {
            get
            {
                return msRoomDescription;
            }
            set
            {
                msRoomDescription = value;
            }
        }
        //
        // group description
        //
        public string GroupDescription
        {
            get
            {
                return msGroupDescription;
            }
            set
            {
                msGroupDescription = value;
            }
        }
        /// <summary>
        /// helper function
        /// </summary>
        /// <param name="surfaceDataId"></param>
        /// <param name="surfaces"></param>
        /// <returns></returns>
        private RrxFaceData getRoomSurfaceData(int surfaceDataId, RrxArray surfaces)
        {
            if (surfaces == null)
            {
                return null;
            }
            // Each entry is checked as a face itself and then through its FaceArray, both from the
            // end backwards; the first face with the id is returned.
            for (int i = surfaces.size() - 1; i >= 0; i--)
            {
                RrxFaceData faceData = surfaces.getAt(i) as RrxFaceData;
                if (faceData != null && faceData.ID == surfaceDataId)
                {
                    return faceData;
                }
                RrxSurfaceData surfaceData = surfaces.getAt(i) as RrxSurfaceData;
                if (surfaceData != null && surfaceData.FaceArray != null)
                {
                    for (int j = surfaceData.FaceArray.size() - 1; j >= 0; j--)
                    {
                        faceData = (surfaceData.FaceArray.getAt(j) as RrxFaceData);
                        if (faceData != null && faceData.ID == surfaceDataId)
                        {
                            return faceData;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Next surface id attribute
        /// </summary>
        public int NextSurfaceID
        {
            get
            {
                // Reading the getter hands out the current value and moves the counter on: at 7 it
                // returns 7 and leaves 8. Every read uses up an id, including reads in a debugger
                // or in logging; the setter sets the next value to hand out directly.
                int id = mnNextSurfaceID;
                mnNextSurfaceID++;
                return id;
            }
            set
            {
                mnNextSurfaceID = value;
            }
        }
        #endregion
        #region CACHING
        protected virtual void Dispose(bool disposing)
        {
            // With disposing false nothing happens. Otherwise entries are deleted first, and then
            // the arrays are disposed in the reverse order of their creation.
            if (!disposing)
                return;
            Clear();

            ((System.IDisposable)mFurnishingObjects).Dispose();
            ((System.IDisposable)mCircumferences).Dispose();
            ((System.IDisposable)mSlabSurfaces).Dispose();
            ((System.IDisposable)mFloorSurfaces).Dispose();
            ((System.IDisposable)mWallSurfaces).Dispose();

        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
