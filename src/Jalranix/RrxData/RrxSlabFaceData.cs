/*
 * Holds the room-book data for a horizontal slab face and, through the derived RrxFloorFaceData, a
 * floor face, and builds the subareas that break such a face into quantities. The static
 * createManualSubareas walks a set of model elements. Walls, columns, floors, ceilings and
 * structural framing each get one automatic subarea from their computed surface area, plus
 * component areas for their touching faces. Every other element is collected and passed to contour
 * detection, and each detected ring becomes a further subarea. Both paths go through the static
 * addSubarea, which creates or refills a RrxFloorSlabSurfaceSubareaData, links it to the parent
 * face and its owning room quantity data, assigns quantity ids and appends it to the subarea
 * array.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using RxDb = Jalranix.RrxData;
using RxDbp = Jalranix.RrxData.RrxProperties;
using RxDm = Jalranix.RrxDataManagers;
using RxCmnDb = Jalranix.RrxData;
using RxCmnDbProp = Jalranix.RrxData.RrxProperties;
using RxCmnDm = Jalranix.RrxDataManagers;
using RxCmnEnums = Jalranix.RrxEnums;
using RxCmnGe = Jalranix.RrxGeometry;
using RxCmnUi = Jalranix.RrxUi;
using RxCmnUtils = Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
    /// <summary>
    /// Face data that reports ceiling as its room surface type and slab as its material type; its
    /// subareas default to RrxFloorSlabSurfaceSubareaData, and createManualSubareas uses it as the
    /// component face for every surface type except kFloor.
    /// </summary>
    public class RrxSlabFaceData : RrxFaceData
    {
        #region construction
        // --------------------------------------------------------------
        // Construction                                                 -
        // --------------------------------------------------------------
        public static RrxSlabFaceData mDefaultData = new RrxSlabFaceData();

        /// <summary>
        /// Runs the base constructor first, then sets the subarea array's default to the shared
        /// floor/slab subarea instance held in that class's static mDefaultData.
        /// </summary>
        public RrxSlabFaceData()
            : base()
        {
            // default values
            this.mSubareas.DefaultData = RrxFloorSlabSurfaceSubareaData.mDefaultData;
        }

        /// <summary>
        /// Empty; Dispose calls it inside a try so that base.Dispose still runs in the finally
        /// block.
        /// </summary>
        private void DisposableNULL()
        {
        }
        #endregion

        #region Virtual functions

        // --------------------------------------------------------------
        // Virtual functions                                            -
        // --------------------------------------------------------------

        //overrides for RrxData
        public override Object createNew()
        {
            // Returns a fresh instance with constructor defaults only; none of this instance's
            // state is carried over.
            return new RrxSlabFaceData();
        }

        // properties
        public override RxCmnEnums.ResultStatus createProperties(RxDbp.RrxPropertyArrayArray properties)
        {
            // Builds the floor surface property group: a null collection gives kInvalidInput, then
            // the context menu entries are added, the group is created under its localized name
            // and filled through the base overload with fixed numeric arguments.
            RxDbp.RrxPropertyArray pArray = null;

            if (properties == null)
                return RxCmnEnums.ResultStatus.kInvalidInput;

            //context menu
            createContextMenu(properties);

            // setDataToDialog and getDataFromDialog look the group up again by this same localized
            // name, so all three calls must use the same string resource.
            properties.createPropertyArray(ref pArray, RxCmnUi.RrxUiStringResources.getString(RxCmnUi.RrxUiStringResources.EStrings.kFloorSurface_PropGroup), 0);

            // If createPropertyArray leaves pArray null, the group is skipped and the method still
            // reports kOk.
            if (pArray != null)
                createProperties(pArray, 3,
    12, 0,
    1,
    10,
    11,
    2, true);

            return RxCmnEnums.ResultStatus.kOk;
        }

        // dialog data and elements interaction
        public override RxCmnEnums.ResultStatus setDataToDialog(RxDbp.RrxPropertyArrayArray properties, bool bAdd)
        {
            // Fills the floor surface group from this object; RrxFloorFaceData calls this first
            // and then writes its threshold value into the same group.
            RxDbp.RrxPropertyArray pArray = null;

            if (properties == null)
                return RxCmnEnums.ResultStatus.kInvalidInput;

            // Starts the set pass on the whole collection before the group is fetched, the same
            // order getDataFromDialog uses with beginGettingData.
            properties.beginSetingData(this, bAdd, 1);
            properties.getPropertyArray(ref pArray, RxCmnUi.RrxUiStringResources.getString(RxCmnUi.RrxUiStringResources.EStrings.kFloorSurface_PropGroup));

            // A missing group is not an error: the call returns kOk without writing any values.
            if (pArray != null)
                setDataToDialog(pArray, bAdd);

            return RxCmnEnums.ResultStatus.kOk;
        }

        public override RxCmnEnums.ResultStatus getDataFromDialog(RxDbp.RrxPropertyArrayArray properties)
        {
            // Reads the floor surface group back into this object, mirroring setDataToDialog: null
            // input gives kInvalidInput, and a missing group gives kOk with nothing read.
            RxDbp.RrxPropertyArray pArray = null;
            if (properties == null)
                return RxCmnEnums.ResultStatus.kInvalidInput;

            properties.beginGettingData(this);
            properties.getPropertyArray(ref pArray, RxCmnUi.RrxUiStringResources.getString(RxCmnUi.RrxUiStringResources.EStrings.kFloorSurface_PropGroup));

            if (pArray != null)
                getDataFromDialog(pArray);

            return RxCmnEnums.ResultStatus.kOk;
        }

        public override RxCmnEnums.ResultStatus onPropertyModified(RxDbp.RrxPropertyBase propertyModified)
        {
            // Accepts every property change without reacting to it and always returns kOk.
            return RxCmnEnums.ResultStatus.kOk;
        }

        public override RxCmnEnums.ResultStatus highlight(Object obj)
        {
            // Delegates highlighting to the base class and discards its status, so callers always
            // see kOk.
            base.highlight(obj);

            return RxCmnEnums.ResultStatus.kOk;
        }

        //copyFrom
        public override void copyFrom(object obj, int context)
        {
            // Copy behaviour depends on the context code: -3 and every code other than -6 hand the
            // whole copy to the base class, while -6 returns without copying anything.
            if (context == -3)
            {
                base.copyFrom(obj, -3);
            }
            else if (context == -6)
            {
                return;
            }
            else
            {
                base.copyFrom(obj, context);
            }

        }
        #endregion

        #region routines
        // --------------------------------------------------------------
        // main routines                                                -
        // --------------------------------------------------------------
        public override RxCmnEnums.MaterialType getMaterialType() { return RxCmnEnums.MaterialType.kSlab; }
        /// <summary>
        /// A slab face reports ceiling as its room surface type, next to slab as its material type;
        /// RrxFloorFaceData overrides both with floor.
        /// </summary>
        public override RxCmnEnums.RoomSurfaceType getRoomSurfaceType() { return RxCmnEnums.RoomSurfaceType.kCeiling; }
        /// <summary>
        /// Turns the given elements into subareas of subAreas, records each new subarea in
        /// newDataArray and raises itemCount by one per subarea, plus whatever
        /// addFacesAsComponentAreas adds. Returns kInvalidInput when elems or newDataArray is null;
        /// otherwise the result is that of the closing transaction commit, because earlier statuses
        /// are overwritten.
        /// </summary>
        public static RxCmnEnums.ResultStatus createManualSubareas(RxCmnUtils.RrxArray subAreas, Autodesk.Revit.DB.ElementArray elems, RxDbp.RrxPropertyString propertyName, RxCmnEnums.RoomSurfaceType roomSurfaceType, RxCmnUtils.RrxArray newDataArray, ref int itemCount)
        {
            RxCmnEnums.ResultStatus status = RxCmnEnums.ResultStatus.kOk;

            // The temporary ElementArray collects the elements left for contour detection; the
            // using block disposes it on every return path, including the early kInvalidInput
            // returns.
            using (Autodesk.Revit.DB.ElementArray addAsQuantityElements = new Autodesk.Revit.DB.ElementArray())
            {
                List<Jalranix.RrxGeometry.RrxGeRing> rings;
                List<Autodesk.Revit.DB.ElementArray> profileElements;
                // Gathers the quantity ids of every subarea created here so they can be flushed to
                // tag data in one call at the end.
                List<int> qtyIds = new List<int>();

                RrxFloorSlabSurfaceSubareaData floorSlabSubareaData = null;
                floorSlabSubareaData = null;
                Autodesk.Revit.DB.CurveElement curveElement;

                // The owning room is reached only when subAreas is a RrxSurfaceSubareaDataArray
                // whose parent face has owner room quantity data; otherwise room stays null and is
                // passed as null to setQuantityId in the ring loop.
                RrxSurfaceSubareaDataArray parentSubArray = subAreas as RrxSurfaceSubareaDataArray;
                RrxRoomQuantityData quantityData = null;
                Autodesk.Revit.DB.Architecture.Room room = null;

                if (elems == null)
                    return RxCmnEnums.ResultStatus.kInvalidInput;
                if (newDataArray == null)
                    return RxCmnEnums.ResultStatus.kInvalidInput;

                if (parentSubArray != null && parentSubArray.ParentData != null)
                {
                    quantityData = parentSubArray.ParentData.getOwnerRoomQuantityData();
                }
                if (quantityData != null)
                {
                    room = quantityData.Room;
                }

                // With an empty selection neither loop runs, but the tag flush and the transaction
                // commit below still happen.
                if (elems.Size > 0)
                {
                    foreach (Autodesk.Revit.DB.Element elem in elems)
                    {
                        // Null entries are skipped instead of failing the whole run.
                        if (elem == null)
                            continue;
                        // Columns, structural columns, walls, floors, ceilings, structural framing
                        // and framing systems take the area path below; any other element is
                        // queued for contour detection.
                        if (!RxCmnUtils.RrxUtil.isColumnorStructColumn(elem) && !RxCmnUtils.RrxUtil.isWall(elem) && !RxCmnUtils.RrxUtil.isFloor(elem) && !RxCmnUtils.RrxUtil.isCeiling(elem) && !RxCmnUtils.RrxUtil.isStructuralFraming(elem) && !RxCmnUtils.RrxUtil.isStructuralFramingSystem(elem))
                        {
                            // handle later as curves
                            // (floor and ceiling exluded due to a missing representation of hole islands in this version)
                            addAsQuantityElements.Append(elem);
                        }
                        else
                        {
                            double dArea = 0.0;
                            double dWidth = 0.0, dDepth = 0.0, dDiameter = 0.0;
                            double dArea2 = 0.0, dWidth2 = 0.0;
                            RxCmnUtils.RrxArray touchingProfile;
                            RxCmnEnums.ResultStatus getELementStatus;

                            // A fresh profile array per element is filled by the area calculation
                            // and then handed to addFacesAsComponentAreas.
                            touchingProfile = new RxCmnUtils.RrxArray(false, false, -1);
                            // Reset on each iteration because addSubarea only creates a new
                            // subarea when its ref argument is null; a leftover value would be
                            // refilled and appended again.
                            floorSlabSubareaData = null;
                            // Fills dArea, dWidth, dDepth, dDiameter and the touching profile for
                            // the requested room surface type.
                            getELementStatus = RxDm.RrxRoomQuantityCalculationManager.instance().getElementSurfaceAreaByRoomSurfaceType(elem, roomSurfaceType, false, true, ref dArea, ref dArea2, ref dWidth2, ref dWidth, ref dDepth, ref dDiameter, touchingProfile);

                            // only one surface for structural framing, floor, column, ..
                            getELementStatus = addSubarea(subAreas
                                     , null // Hosting / parent
                                     , elem
                                     , null // no additional elements
                                     , RxCmnEnums.SurfaceType.kSurfaceAreaAutomatic
                                     , dArea
                                     , dWidth
                                     , dDepth
                                     , dDiameter
                                     , RxCmnEnums.YesNo.kYes
                                     , propertyName, newDataArray
                                     , null
                                     , false
                                     , ref floorSlabSubareaData
                                     );
                            // A null result means addSubarea rejected its input or could not
                            // create the data object; the element is skipped without touching
                            // newDataArray or itemCount.
                            if (floorSlabSubareaData == null)
                            {
                                continue;
                            }

                            newDataArray.add(floorSlabSubareaData);
                            itemCount++;

                            RrxFaceData faceData = null;
                            // The component face object follows the requested surface type: a
                            // floor face for kFloor, a slab face for anything else, including
                            // kCeiling.
                            if (roomSurfaceType == RxCmnEnums.RoomSurfaceType.kFloor)
                            {
                                faceData = new RrxFloorFaceData();
                            }
                            else
                            {
                                faceData = new RrxSlabFaceData();
                            }

                            // Adds component areas for the touching faces under the new subarea;
                            // itemCount is passed by ref so addFacesAsComponentAreas can add its
                            // own items to the count.
                            status = floorSlabSubareaData.addFacesAsComponentAreas(elem
                                                                                 , touchingProfile
                                                                                 , RxCmnEnums.SurfaceType.kComponentAreaAutomatic
                                                                                 , faceData
                                                                                 , true
                                                                                 , ref itemCount);

                            // Taken after addFacesAsComponentAreas has run, so the list reflects
                            // the subarea's ids at that point.
                            qtyIds.AddRange(floorSlabSubareaData.QuantityIds);

                            // Stores the element's transform on the subarea once its areas and
                            // component areas are set up.
                            floorSlabSubareaData.EcsTransform = RxCmnUtils.RrxBody.getTransform(elem, null);
                        }
                    }

                    //    D: Slab..or any other Element as Horizintal surface with any profile curve boundary...

                    // Filter elements, which represent identical contour to another element
                    // The filtered list of elements represents contours for quantity calculation
                    // Each contour has an associated RrxGeRing object where we can extract quantity related data.
                    profileElements = new List<Autodesk.Revit.DB.ElementArray>();
                    // filterCurveCountours fills profileElements and rings in parallel: entry i of
                    // profileElements holds the elements of the contour whose ring is rings[i],
                    // and the first of those elements stands for the contour.
                    rings = new List<RxCmnGe.RrxGeRing>();
                    //try to detect
                    if (RxDm.RrxContourDetectionManager.instance().filterCurveCountours(addAsQuantityElements, profileElements, rings) == RxCmnEnums.ResultStatus.kOk)
                    {
                        // Only a kOk detection with at least one ring produces subareas; otherwise
                        // the queued elements add nothing.
                        if (rings.Count > 0)
                        {
                            for (int i = 0; i < rings.Count; ++i)
                            {
                                double dWidth = 0, dDepth = 0, dDiameter = 0;
                                floorSlabSubareaData = null;
                                // The Y axis is the default width direction, kept when the first
                                // contour element is not a bound curve element.
                                Autodesk.Revit.DB.XYZ widthFacing = Autodesk.Revit.DB.XYZ.BasisY;
                                curveElement = profileElements[i][0] as Autodesk.Revit.DB.CurveElement;
                                if (curveElement != null && curveElement.GeometryCurve != null && curveElement.GeometryCurve.IsBound)
                                {
                                    // For a bound curve the width direction runs from its end
                                    // point back to its start, e.g. start (0,0,0) and end (4,0,0)
                                    // give (-4,0,0), normalized to (-1,0,0).
                                    widthFacing = (curveElement.GeometryCurve.GetEndPoint(0) - curveElement.GeometryCurve.GetEndPoint(1)).Normalize();
                                }
                                // Depth, width and diameter are measured on the ring relative to
                                // that width direction.
                                rings[i].getDepthWidthDiameter(widthFacing, ref dDepth, ref dWidth, ref dDiameter);
                                // Ring area can be negative, so its absolute value is stored, e.g.
                                // -12.5 becomes 12.5; the first element represents the subarea and
                                // the whole contour array is kept as additional elements.
                                addSubarea(subAreas
                                    , null // Hosting / parent
                                    , profileElements[i][0]
                                    , profileElements[i]
                                    , RxCmnEnums.SurfaceType.kSurfaceAreaAutomatic
                                    , Math.Abs(rings[i].Area)
                                    , dWidth
                                    , dDepth
                                    , dDiameter
                                    , RxCmnEnums.YesNo.kYes
                                    , propertyName, newDataArray
                                    , null
                                    , false // do NOT use RrxSurfaceSubareaData.setQuantityId()
                                    , ref floorSlabSubareaData
                                    );


                                if (floorSlabSubareaData != null)
                                {
                                    // Quantity ids are set here instead of inside addSubarea
                                    // because this overload takes the room, surface type and
                                    // target id list, which addSubarea does not pass.
                                    floorSlabSubareaData.setQuantityId(profileElements[i][0], room, roomSurfaceType, RxCmnEnums.SurfaceType.kSurfaceAreaAutomatic, true, floorSlabSubareaData.QuantityIds);
                                    newDataArray.add(floorSlabSubareaData);
                                    itemCount++;
                                    qtyIds.AddRange(floorSlabSubareaData.QuantityIds);
                                }
                            }
                        }
                    }

                    // clearObject takes its argument by ref as object, so each list goes through
                    // an object local before being cleared.
                    object ringsObject = rings;
                    RxCmnUtils.RrxUtil.clearObject(ref ringsObject);
                    object profileElementsObject = profileElements;
                    RxCmnUtils.RrxUtil.clearObject(ref profileElementsObject);
                }

                // All quantity ids collected in both loops are flushed together, after every
                // subarea exists.
                RxDm.RrxQuantityIdManager.instance().flushTagData(qtyIds);
                // Commits the work and starts a new transaction; this commit's status becomes the
                // method's result.
                status = RxCmnUtils.RrxUtil.transactionComitAndNew(RxCmnUi.RrxUiCmnStringResources.getTransactionName("TransactionRoombookCalculations"));
                return status;
            }

        }

        //static because its common to add automatic child surface to floor and ceiling
        //pElem
        //  surface which is represented by the data object (the element which envelopes this data object)
        //pAdditionalElems
        //  elements bounding this surface (for example a pipe or penetration in this surface can be represented by a hole in the surface boundaries)
        // eSurfaceType
        //  surface type
        // dArea
        //  area of this surface
        // dWidth
        //  width of this surface (width is multiple by height to give normal projected area since we want elements height) 
        //  width is of element since for example, columns height is variable which is a unit, depth and width cannot be clearly assigned to height and width which are of same element
        //  in few scenarios depth is not applicable, so we put height in depth while height is put to width
        //  for example, in case of column, width = column width and depth = column depth while pipe and flat profiles have one variable
        //  so width/depth = complete width of pipe/flat profile and the other is put as height
        // dDepth(Length)
        //  depth of this surface (depth is not multiple by height even if height is applicable since we don want quantitied normal to its value)
        // dDiameter
        //  diameter of this surface
        //bSetQuantityId = false, we should not call setQuantityId() on sub-areas because we may have set quantity ids in wasy with consistent data or it is sent as an argument to this function
        public static RxCmnEnums.ResultStatus addSubarea(RxCmnUtils.RrxArray subAreas,
                    RrxFaceData parentData,
                    Autodesk.Revit.DB.Element pElem, Autodesk.Revit.DB.ElementArray pAdditionalElems,
                    RxCmnEnums.SurfaceType eSurfaceType, double dArea,
                    double dWidth, double dDepth, double dDiameter, RxCmnEnums.YesNo signPositive,
                    RxDbp.RrxPropertyString propertyName, RxCmnUtils.RrxArray newDataArray, RxCmnUtils.RrxArray touchingProfile,
                    bool bSetQuantityId, ref RrxFloorSlabSurfaceSubareaData floorSlabSurfaceSubareaData)
        {
            // Creates (when the ref argument is null) or refills a floor/slab subarea, attaches it
            // to the parent face and appends it to subAreas. pElem may be null only for
            // kSurfaceAreaByObject. When parentData is null the parent is taken from the first
            // entry of subAreas, which must then exist and be a floor/slab subarea with a parent;
            // an empty subAreas gives kError and the other gaps give kInvalidInput. The parent
            // must also reach owner room quantity data.
            RxCmnEnums.ResultStatus status = RxCmnEnums.ResultStatus.kOk;
            RrxFloorSlabSurfaceSubareaData data;
            RrxRoomQuantityData parentOwnerQuantityData;
            RrxFloorSlabSurfaceSubareaData templateData;
            RrxStandardData standardData = null;
            var scheduleCalculationOptions = RrxDataManagers.RrxRoomQuantityCalculationManager.instance().CalculationOptions;

            status = RxCmnEnums.ResultStatus.kOk;
            standardData = null;

            // pElem is null possible if surfaceType == RrxCmnEnums.SurfaceType.kSurfaceAreaByObject, make sure not to call it with null pElem
            if (eSurfaceType != RxCmnEnums.SurfaceType.kSurfaceAreaByObject && pElem == null)
                return RxCmnEnums.ResultStatus.kInvalidInput;

            if (subAreas == null)
                return RxCmnEnums.ResultStatus.kInvalidInput;

            if (parentData == null)
            {
                if (subAreas.size() == 0)
                    return RxCmnEnums.ResultStatus.kError;
                // Only the first entry is checked; its parent becomes the parent of the new
                // subarea.
                templateData = subAreas.getAt(0) as RrxFloorSlabSurfaceSubareaData;

                if (templateData == null)
                    return RxCmnEnums.ResultStatus.kInvalidInput;

                parentData = templateData.ParentData;
                if (parentData == null)
                    return RxCmnEnums.ResultStatus.kInvalidInput;
            }

            parentOwnerQuantityData = parentData.getOwnerRoomQuantityData();

            if (parentOwnerQuantityData == null)
                return RxCmnEnums.ResultStatus.kInvalidInput;

            if (floorSlabSurfaceSubareaData == null)
            {
                // A new data object is requested from the calculation manager; if it does not come
                // back as a floor/slab subarea, the createData status is returned and the ref
                // stays null, which is why createManualSubareas tests the ref rather than the
                // status.
                status = Jalranix.RrxDataManagers.RrxRoomQuantityCalculationManager.instance().createData(ref standardData, 3);

                if ((data = standardData as RrxFloorSlabSurfaceSubareaData) == null)
                    return status;

                floorSlabSurfaceSubareaData = data;
            }
            
            // Elements are added, not replaced, so refilling an existing subarea keeps the
            // elements it already had.
            if (pElem != null)
                floorSlabSurfaceSubareaData.Elements.add(pElem);

            if (pAdditionalElems != null)
                floorSlabSurfaceSubareaData.Elements.add(pAdditionalElems);

            floorSlabSurfaceSubareaData.Area = dArea;
            floorSlabSurfaceSubareaData.Width = dWidth;
            floorSlabSurfaceSubareaData.Depth = dDepth;
            floorSlabSurfaceSubareaData.Diameter = dDiameter;
            floorSlabSurfaceSubareaData.Type = eSurfaceType;

            // Only the two surface-area types set the dialog-modified flag; component and subarea
            // types keep the flag as it was.
            if (eSurfaceType == RxCmnEnums.SurfaceType.kSurfaceAreaAutomatic || eSurfaceType == RxCmnEnums.SurfaceType.kSurfaceAreaByObject)
            {
                floorSlabSurfaceSubareaData.DataModifiedInDialog = true;                    
            }

            floorSlabSurfaceSubareaData.SignPositive = signPositive;
            floorSlabSurfaceSubareaData.ParentData = parentData;
            // The ID is read from the owner room quantity data's NextSurfaceID on every call,
            // including refills of an existing subarea.
            floorSlabSurfaceSubareaData.ID = parentOwnerQuantityData.NextSurfaceID;
            // formatName sees subAreas before this subarea is appended to it, and also receives
            // propertyName and newDataArray, which the shortest static overload passes as null.
            floorSlabSurfaceSubareaData.formatName(subAreas, -1, propertyName, newDataArray);

            // A null touchingProfile leaves any existing profile in place instead of clearing it.
            if (touchingProfile != null)
                floorSlabSurfaceSubareaData.TouchingProfile = touchingProfile;

            // Quantity ids depend on the type: component areas and object subareas copy the
            // parent's ids, kSurfaceAreaByObject gets none, and any other type, such as
            // kSurfaceAreaAutomatic, calls setQuantityId only when bSetQuantityId is true;
            // createManualSubareas passes false in both of its calls.
            switch (eSurfaceType)
            {
                // Sub areas representing a list of components shall also be added to qatys in order to support feature suppress components
                case RxCmnEnums.SurfaceType.kComponentAreaByObject:
                case RxCmnEnums.SurfaceType.kComponentAreaAutomatic:
                case RxCmnEnums.SurfaceType.kSubAreaByObject:
                {
                    // get Ids from parent
                    floorSlabSurfaceSubareaData.QuantityIds.AddRange(parentData.QuantityIds);
                    break;
                }
                case RxCmnEnums.SurfaceType.kSurfaceAreaByObject:
                {
                    // no quantity ids for this subarea
                    break;
                }
                default:
                {
                    if (bSetQuantityId)
                    {
                        // Only this branch can change status, and its result is what the method
                        // returns.
                        status = floorSlabSurfaceSubareaData.setQuantityId();
                    }
                    break;
                }
            }

            // Surface-area subareas receive the parent face's materials, filled into their own
            // materials list through the parent set above.
            if (floorSlabSurfaceSubareaData.Type == RxCmnEnums.SurfaceType.kSurfaceAreaAutomatic || floorSlabSurfaceSubareaData.Type == RxCmnEnums.SurfaceType.kSurfaceAreaByObject)
                floorSlabSurfaceSubareaData.ParentData.getMaterials(floorSlabSurfaceSubareaData.MaterialsData.Materials);

            // The subarea is appended whether it was created here or passed in, so each call adds
            // one entry.
            subAreas.add(floorSlabSurfaceSubareaData);

            return status;
        }
        public static RxCmnEnums.ResultStatus addSubarea(RxCmnUtils.RrxArray subAreas, RrxFaceData parentData, Autodesk.Revit.DB.Element pElem, Autodesk.Revit.DB.ElementArray pAdditionalElems, RxCmnEnums.SurfaceType eSurfaceType, double dArea, double dWidth, double dDepth, double dDiameter, RxCmnEnums.YesNo signPositive, RxDbp.RrxPropertyString propertyName, RxCmnUtils.RrxArray newDataArray, ref RrxFloorSlabSurfaceSubareaData floorSlabSurfaceSubareaData)
        {
            // Shorter overload: no touching profile, and quantity ids are set by addSubarea itself
            // because bSetQuantityId is true.
            return RrxSlabFaceData.addSubarea(subAreas, parentData, pElem, pAdditionalElems, eSurfaceType, dArea, dWidth, dDepth, dDiameter, signPositive, propertyName, newDataArray, null, true, ref floorSlabSurfaceSubareaData);
        }
        public static RxCmnEnums.ResultStatus addSubarea(RxCmnUtils.RrxArray subAreas, RrxFaceData parentData, Autodesk.Revit.DB.Element pElem, Autodesk.Revit.DB.ElementArray pAdditionalElems, RxCmnEnums.SurfaceType eSurfaceType, double dArea, double dWidth, double dDepth, double dDiameter, RxCmnEnums.YesNo signPositive, ref RrxFloorSlabSurfaceSubareaData floorSlabSurfaceSubareaData)
        {
            // Shortest static overload: also drops the property name and the new-data array, so
            // formatName gets null for both.
            return addSubarea(subAreas, parentData, pElem, pAdditionalElems, eSurfaceType, dArea, dWidth, dDepth, dDiameter, signPositive, null, null, ref floorSlabSurfaceSubareaData);
        }
        ////addSubarea with data filled
        public RxCmnEnums.ResultStatus addSubarea(Autodesk.Revit.DB.Element pElem, Autodesk.Revit.DB.ElementArray pAdditionalElems,
                                          RxCmnEnums.SurfaceType eSurfaceType, double dArea,
                                          double dWidth, double dDepth, double dDiameter, RxCmnEnums.YesNo signPositive,
                                          ref RrxFloorSlabSurfaceSubareaData floorSlabSurfaceSubareaData)
        {
            // Instance form: adds to this face's own mSubareas with this face as parent, so the
            // parent lookup from the first subarea is skipped and quantity ids are set inside
            // addSubarea.
            return addSubarea(mSubareas, this, pElem, pAdditionalElems, eSurfaceType, dArea, dWidth, dDepth, dDiameter, signPositive, ref floorSlabSurfaceSubareaData);
        }

        public override RxCmnEnums.ResultStatus update(RrxFaceData surfaceData, bool bUpdateArea, bool bUpdateSubareas, RxCmnUtils.RrxMap surfaceMap)
        {
            // base.update runs in every case, but its status is returned only when surfaceData is
            // a RrxSlabFaceData, which includes RrxFloorFaceData; any other face type, or null,
            // yields kInvalidInput.
            RrxSlabFaceData slabsurfaceData = surfaceData as RrxSlabFaceData;
            RxCmnEnums.ResultStatus retStatus = base.update(surfaceData, bUpdateArea, bUpdateSubareas, surfaceMap);

            return ((slabsurfaceData != null) ? retStatus : RxCmnEnums.ResultStatus.kInvalidInput);
        }


        //class RrxFaceData:
        public override RxCmnEnums.ResultStatus validateData()
        {
            // After a successful base validation, the face area is overwritten by the area of the
            // main automatic subarea when that subarea is a floor/slab subarea; otherwise mdArea
            // keeps its value. A failing base status is returned unchanged.
            RxCmnEnums.ResultStatus status = base.validateData();
            RrxFloorSlabSurfaceSubareaData fsData;

            if (status != RxCmnEnums.ResultStatus.kOk)
                return status;

            if ((fsData = getSubAreaAutomaticMain() as RrxFloorSlabSurfaceSubareaData) != null)
            {
                mdArea = fsData.Area;
            }

            return RxCmnEnums.ResultStatus.kOk;
        }

        public override RxCmnEnums.ResultStatus getTagLocation(ref Autodesk.Revit.DB.XYZ location, ref Autodesk.Revit.DB.XYZ direction)
        {
            // The tag position is derived from the element behind this face.
            Autodesk.Revit.DB.Element baseElement = Element;
            Autodesk.Revit.DB.UV insidePoint;

            // location and direction must both be non-null on entry, though only location is
            // replaced on the profile path; direction is returned as passed in.
            if (location == null)
                return RxCmnEnums.ResultStatus.kInvalidInput;

            if (direction == null)
                return RxCmnEnums.ResultStatus.kInvalidInput;

            if (baseElement == null)
                return RxCmnEnums.ResultStatus.kInvalidInput;

            // The check compares exact runtime types, so only ModelLine and ModelArc themselves go
            // to the base placement.
            if (baseElement.GetType() == typeof(Autodesk.Revit.DB.ModelLine) || baseElement.GetType() == typeof(Autodesk.Revit.DB.ModelArc))
                return base.getTagLocation(ref location, ref direction);

            {
                // In that case, elevation depends on level, so we can't take base location z, since it's global. We need level relative location.
                RxCmnGe.RrxGeProfile profile = this.mProfile;
                double elevation = 0.0;

                if (profile == null)
                    return RxCmnEnums.ResultStatus.kInvalidInput;

                // The tag goes at a point inside the face's profile, given in U/V coordinates; a
                // profile without such a point gives kInvalidInput.
                insidePoint = profile.pointInsideProfile();
                if (insidePoint == null)
                    return RxCmnEnums.ResultStatus.kInvalidInput;

                Autodesk.Revit.DB.Level level = null;
                // Without a level the elevation stays 0.0.
                RxCmnUtils.RrxUtil.getLevel(baseElement, ref level);

                if (level != null)
                {
                    elevation = level.ProjectElevation;
                }

                // E.g. an inside point (3.2, 4.5) on a level with project elevation 10.0 gives the
                // location (3.2, 4.5, 10.0).
                location = new Autodesk.Revit.DB.XYZ(insidePoint.U, insidePoint.V, elevation);

                return RxCmnEnums.ResultStatus.kOk;
            }
        }

        public override RxCmnEnums.ResultStatus adjustQuantityParameters()
        {

            // Only runs the base adjustment and reports kOk whatever it returns; RrxFloorFaceData
            // adds its threshold area on top.
            base.adjustQuantityParameters();

            return RxCmnEnums.ResultStatus.kOk;
        }

        //export from structures
        protected override RxCmnEnums.ResultStatus exportToSchedule(Autodesk.Revit.DB.Element exportToScheduleElement)
        {
            // Writes the main automatic subarea's width, depth and diameter to the schedule
            // element; when there is no such floor/slab subarea all three are written as 0.0. A
            // null element or a missing parameters manager gives kInvalidInput before anything is
            // written.
            RxDm.RrxScheduleParametersManager schedulerParameterManager = RxDm.RrxScheduleParametersManager.instance();
            RrxFloorSlabSurfaceSubareaData fsSData = getSubAreaAutomaticMain() as RrxFloorSlabSurfaceSubareaData;

            double depth = 0.0, width = 0.0, diameter = 0.0;

            if (exportToScheduleElement == null)
                return RxCmnEnums.ResultStatus.kInvalidInput;

            if (schedulerParameterManager == null)
                return RxCmnEnums.ResultStatus.kInvalidInput;

            if (fsSData != null)
            {
                width = fsSData.Width;
                depth = fsSData.Depth;
                diameter = fsSData.Diameter;
            }

            schedulerParameterManager.setParameter(exportToScheduleElement, RxCmnEnums.Parameters.kRbiScheduleLengthWidth, width);
            schedulerParameterManager.setParameter(exportToScheduleElement, RxCmnEnums.Parameters.kRbiScheduleHeightDepth, depth);
            schedulerParameterManager.setParameter(exportToScheduleElement, RxCmnEnums.Parameters.kRbiScheduleDiameter, diameter);

            return RxCmnEnums.ResultStatus.kOk;
        }

        //Dispose
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The attribute lets this method observe corrupted-state exceptions on .NET Framework.
            // On an explicit dispose the local cleanup runs inside try so the base dispose in
            // finally still happens if it throws; on the finalizer path only the base dispose
            // runs, with false.
            if (disposing)
            {
                try
                {
                    DisposableNULL();
                }
                finally
                {
                    base.Dispose(disposing);
                }//end of base.Dispose(bFlags);
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion

    }

    #region Derived classes
    // ##--#
    /// <summary>
    /// RrxFloorFaceData: Data object representing floor space
    /// </summary>
    public class RrxFloorFaceData : RrxSlabFaceData
    {
        #region construction of data from and to corresponding object
        // --------------------------------------------------------------
        // Construction                                                 -
        // --------------------------------------------------------------
        public static RrxFloorFaceData mDefaultData = new RrxFloorFaceData();
        /// <summary>
        /// Threshold area for the floor, in area units; it defaults to 0.0, is shown in the floor
        /// surface property group, copied by copyFrom in its general case, adjusted by
        /// adjustQuantityParameters and exported to the schedule.
        /// </summary>
        double mdThresholdArea;

        /// <summary>
        /// Runs the slab constructor first, so the subarea default is set, then zeroes the
        /// threshold.
        /// </summary>
        public RrxFloorFaceData()
            : base()
        {
            // default values
            this.mdThresholdArea = 0.0;
        }

        /// <summary>
        /// Empty; Dispose calls it before the base dispose in the finally block.
        /// </summary>
        private void DisposableNULL()
        {
        }
        #endregion

        #region Virtual functions

        // --------------------------------------------------------------
        // Virtual functions                                            -
        // --------------------------------------------------------------

        //overrides for RrxData
        public override Object createNew()
        {
            // Returns a new floor face rather than a slab face, with a zero threshold.
            return new RrxFloorFaceData();
        }

        //copyFrom
        public override void copyFrom(object obj, int context)
        {
            // Null when obj is not a floor face; then only the base copy runs.
            RrxFloorFaceData ffData = obj as RrxFloorFaceData;

            // -3 copies through the base class only, leaving mdThresholdArea as it was; -6 copies
            // nothing; any other code copies through the base and then takes the threshold from a
            // floor source.
            if (context == -3)
            {
                // copy over
                base.copyFrom(obj, -3);
            }
            else if (context == -6)
            {
                return;
            }
            else
            {
                // copy over
                base.copyFrom(obj, context);

                if (ffData != null)
                {
                    // copy over
                    this.mdThresholdArea = ffData.mdThresholdArea;
                }
            }
        }

        // properties
        public override RxCmnEnums.ResultStatus createProperties(RxDbp.RrxPropertyArrayArray properties)
        {
            // Same group and base properties as the slab version, followed by one extra float
            // property for the threshold area in area units.
            RxDbp.RrxPropertyArray pArray = null;

            if (properties == null)
                return RxCmnEnums.ResultStatus.kInvalidInput;

            //context menu
            createContextMenu(properties);

            properties.createPropertyArray(ref pArray, RxCmnUi.RrxUiStringResources.getString(RxCmnUi.RrxUiStringResources.EStrings.kFloorSurface_PropGroup), 0);

            if (pArray != null)
            {
                createProperties(pArray, 3,
                                12, 0,
                                1,
                                10,
                                11,
                                2, true);

                // setDataToDialog looks this property up by the same localized name, so both must
                // use the same string resource.
                RxDbp.RrxPropertyFloat.createProperty(RxCmnUi.RrxUiStringResources.getString(RxCmnUi.RrxUiStringResources.EStrings.kFloorSurface_PropThresholdArea), pArray, 5, RxCmnEnums.Units.kArea, true);
            }

            return RxCmnEnums.ResultStatus.kOk;
        }

        // dialog data and elements interaction
        public override RxCmnEnums.ResultStatus setDataToDialog(RxDbp.RrxPropertyArrayArray properties, bool bAdd)
        {
            // pParam is disposed when the using block ends, including on the early returns inside
            // it.
            RxDbp.RrxPropertyArray pArray = null;

            using (RxDbp.RrxPropertyParameters pParam = new RxDbp.RrxPropertyParameters())
            {
                if (properties == null)
                    return RxCmnEnums.ResultStatus.kInvalidInput;

                // The slab version starts the set pass and fills the shared group; the threshold
                // value is then written into that same group.
                base.setDataToDialog(properties, bAdd);

                properties.getPropertyArray(ref pArray, RxCmnUi.RrxUiStringResources.getString(RxCmnUi.RrxUiStringResources.EStrings.kFloorSurface_PropGroup));
                // Without the group the base values have still been set, and the threshold is
                // skipped with kOk.
                if (pArray == null)
                    return RxCmnEnums.ResultStatus.kOk;

                // Packs the threshold into the parameter object with the add flag before assigning
                // it to the named property.
                pParam.setFloatValue(this.mdThresholdArea, bAdd, true, false, null);
                RxDbp.RrxPropertyBase.setPropertyValue(RxCmnUi.RrxUiStringResources.getString(RxCmnUi.RrxUiStringResources.EStrings.kFloorSurface_PropThresholdArea), pArray, pParam);

            } // end using (pParam = new RxDbp.RrxPropertyParameters())

            return RxCmnEnums.ResultStatus.kOk;
        }

        public override RxCmnEnums.ResultStatus getDataFromDialog(RxDbp.RrxPropertyArrayArray properties)
        {

            // Reading back is left entirely to the slab version; null input still gives
            // kInvalidInput.
            if (properties == null)
                return RxCmnEnums.ResultStatus.kInvalidInput;

            base.getDataFromDialog(properties);

            return RxCmnEnums.ResultStatus.kOk;
        }

        public override RxCmnEnums.ResultStatus onPropertyModified(RxDbp.RrxPropertyBase propertyModified)
        {
            // Ignores every property change, like the slab version.
            return RxCmnEnums.ResultStatus.kOk;
        }

        public override RxCmnEnums.ResultStatus highlight(Object obj)
        {
            // The base highlight status is dropped; the result is always kOk.
            base.highlight(obj);

            return RxCmnEnums.ResultStatus.kOk;
        }
        #endregion

        #region routines
        // --------------------------------------------------------------
        // main routines                                                -
        // --------------------------------------------------------------
        public override RxCmnEnums.MaterialType getMaterialType() { return RxCmnEnums.MaterialType.kFloor; }
        /// <summary>
        /// Floor faces report floor for both the material type above and the room surface type.
        /// </summary>
        public override RxCmnEnums.RoomSurfaceType getRoomSurfaceType() { return RxCmnEnums.RoomSurfaceType.kFloor; }

        //class RrxFaceData:
        public override RxCmnEnums.ResultStatus adjustQuantityParameters()
        {

            // Runs the slab adjustment first, then passes the threshold by ref to the shared
            // area-unit adjustment so it can be changed in place.
            base.adjustQuantityParameters();

            RrxSurfaceBaseData.adjustQuantityParameters(ref this.mdThresholdArea, RxCmnEnums.Units.kArea);

            return RxCmnEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Direct access to mdThresholdArea with no range check; any value, negative included, is
        /// stored as given.
        /// </summary>
        public double ThresholdArea
        {
            // Get:
            get { return this.mdThresholdArea; }

            // Set:
            set { this.mdThresholdArea = value; }
        }

        //export from structures
        protected override RxCmnEnums.ResultStatus exportToSchedule(Autodesk.Revit.DB.Element exportToScheduleElement)
        {
            // Same export as the slab version plus the threshold area, which is written even when
            // there is no main automatic subarea and the other three values are 0.0.
            RxDm.RrxScheduleParametersManager schedulerParameterManager = RxDm.RrxScheduleParametersManager.instance();
            RrxFloorSlabSurfaceSubareaData fsSData = getSubAreaAutomaticMain() as RrxFloorSlabSurfaceSubareaData;

            double depth = 0.0, width = 0.0, diameter = 0.0;
            
            if (exportToScheduleElement == null)
                return RxCmnEnums.ResultStatus.kInvalidInput;

            if (schedulerParameterManager == null)
                return RxCmnEnums.ResultStatus.kInvalidInput;

            if (fsSData != null)
            {
                width = fsSData.Width;
                depth = fsSData.Depth;
                diameter = fsSData.Diameter;
            }

            schedulerParameterManager.setParameter(exportToScheduleElement, RxCmnEnums.Parameters.kRbiScheduleLengthWidth, width);
            schedulerParameterManager.setParameter(exportToScheduleElement, RxCmnEnums.Parameters.kRbiScheduleHeightDepth, depth);
            schedulerParameterManager.setParameter(exportToScheduleElement, RxCmnEnums.Parameters.kRbiScheduleDiameter, diameter);

            // The threshold is exported as stored, independent of the subarea values.
            schedulerParameterManager.setParameter(exportToScheduleElement, RxCmnEnums.Parameters.kRbiScheduleThresholdArea, mdThresholdArea);

            return RxCmnEnums.ResultStatus.kOk;
        }

        //Dispose
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Same dispose pattern as the slab class; here base.Dispose is the slab Dispose, which
            // runs its own cleanup and then the face base dispose.
            if (disposing)
            {
                try
                {
                    DisposableNULL();
                }
                finally
                {
                    base.Dispose(disposing);
                }//end of base.Dispose(bFlags);
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion

    }
    #endregion
}
