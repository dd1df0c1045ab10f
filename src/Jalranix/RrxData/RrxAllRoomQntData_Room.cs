/*
 * Turns one room's calculated finish data into totals filed by name, and then into schedule rows
 * made of placed finish-symbol instances. calculateTotals empties mTotalsMap, stores the room book
 * standard and runs the enabled wall, floor, slab, circumference and furnishing passes. Each pass
 * walks its sets, faces, subareas and component subareas and adds multiplied, signed quantities
 * into the RrxARQFinalTotalsData kept under a material name, the localized window or 'not
 * available' name, or a furnishing description. setParameters reads that map afterwards: in the
 * counting pass it only raises the running row count, otherwise it places one room row, filled by
 * fillRoomTag, and one row per used total, filled by fillMaterialTag. The rows therefore reflect
 * only the latest calculateTotals call.
 */
namespace Jalranix.RrxData
{
    #region using

    using System;
    using System.Windows;

    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.DB.Events;
    using Autodesk.Revit.DB.Architecture;

    using Jalranix.RrxUi;
    using Jalranix.RrxUtils;
    using Jalranix.RrxEnums;
    using Jalranix.RrxData.RrxDeu;
    using Jalranix.RrxParameters;
    using Jalranix.RrxDataManagers;

    #endregion

    /// <summary>
    /// An exported data class.
    /// </summary>
    public class RrxAllRoomQntData_Room : IComparable, RrxIPersistency, IDisposable
    {
        #region Member Variables

        /// <summary>
        /// Keys are the names the totals are filed under and values are RrxARQFinalTotalsData. Both
        /// constructors create an empty map, calculateTotals empties it before refilling it, and
        /// the TotalsMap setter can put another map in its place.
        /// </summary>
        private RrxMap mTotalsMap;
        /// <summary>
        /// Assigned only in calculateTotals, before any pass runs; until then it holds the enum's
        /// default value, and the passes compare it with kDeu to decide whether VOB data may zero a
        /// contribution.
        /// </summary>
        private RoomBookStandard mStandard;
        /// <summary>
        /// The room that every row is placed at and labelled with; CompareTo orders instances by
        /// its UniqueId, and both tag fillers read its number, name, level and document from it.
        /// </summary>
        private Room mRoom;
        /// <summary>
        /// Handed to fillRoomTag so that the room row takes its project and link titles from the
        /// link; it is null for a room of the host document.
        /// </summary>
        private RevitLinkInstance mLinkInstance;

        #endregion

        /// <summary>
        /// Constructors
        /// </summary>
        public RrxAllRoomQntData_Room(Room room, RevitLinkInstance ins)
        {
            // The link instance is kept as given and may be null.
            mRoom = room;
            mTotalsMap = new RrxMap();
            mLinkInstance = ins;
        }

        /// <summary>
        /// Same state as the other constructor called with a null link instance.
        /// </summary>
        public RrxAllRoomQntData_Room(Room room)
        {
            mRoom = room;
            mTotalsMap = new RrxMap();
            mLinkInstance = null;
        }

        #region Public Functions

        /// <summary>
        /// Extracts parameters from an archive or data stream.
        /// </summary>
        /// <param name="context">The context of the operation being performed. Provides verbosity level and unit system.</param>
        /// <returns>ResultStatus indicating success or failure.</returns>
        public virtual ResultStatus getParameters(RrxPersistencyContext context)
        {
            // Reads nothing and always reports success; the instance keeps whatever room, link and
            // totals it was built with.
            return (ResultStatus.kOk);
        }

        /// <summary>
        /// RrxIPersistency: exports the room's totals (calculateTotals first) to the schedule, in
        /// the surface context the export step passes. In the counting pass the room counts its
        /// row and one per total; then each row is a finish symbol placed at the room, whose
        /// subcategory deleteOldAllRoomQIDs looks for on the next export.
        /// </summary>
        public virtual ResultStatus setParameters(RrxPersistencyContext context)
        {
            // The context has to be the surface subtype with schedule type, and a room has to be
            // set; otherwise the method returns before it touches either the row count or the
            // document.
            RrxSurfacePersistencyContext surfaceContext = context as RrxSurfacePersistencyContext;
            if ((surfaceContext == null) || (context.Type != PersistencyType.kSchedule) || (mRoom == null))
            {
                return (ResultStatus.kInvalidInput);
            }

            // These per-type counters are filled by getNumberOfMaterialTags; only the total it
            // returns is used here.
            int dWallSurfaces = 0, dFloorSurface = 0, dSlabSurfaces = 0, dFurnishing = 0, dRoomCircumf = 0, dDoorThreshold = 0;
            // nTags counts the (name, total type) pairs whose total was used: one material used
            // for walls and floors plus another used only for walls gives 3.
            int nTags = getNumberOfMaterialTags(ref dWallSurfaces, ref dFloorSurface, ref dSlabSurfaces, ref dFurnishing, ref dRoomCircumf, ref dDoorThreshold);

            if (surfaceContext.ExportToScheduleType == RrxSurfacePersistencyContext.EExportToScheduleType.kCountItems)
            {
                // The count runs on across rooms, and a negative running count restarts at 0.
                // Example: with 5 already counted and nTags 3 the new count is 5 + 1 + 3 = 9, the
                // 1 being this room's own row.
                surfaceContext.ExportToScheduleItemNumber = Math.Max(surfaceContext.ExportToScheduleItemNumber, 0) + 1 + nTags;
                return (ResultStatus.kOk);
            }

            // One schedule parameter manager serves the room row and every material row of this
            // room.
            RrxScheduleParametersManager scheduleParametersManager = RrxScheduleParametersManager.instance();
            // The room row is placed before any material row of this room.
            Element scheduleTag = createScheduleTag();
            if (scheduleTag == null)
            {
                // Without a finish symbol or a point location no row is made and nothing has been
                // written for this room.
                return (ResultStatus.kFail);
            }

            // The status of fillRoomTag is not checked, so a partly filled room row stays in
            // place.
            fillRoomTag(scheduleParametersManager, scheduleTag, mLinkInstance);
            if (surfaceContext.ExportToScheduleAlgorithm != null)
            {
                // When an algorithm is set, makeStep2 runs once per row written: once here and
                // once per material row, 1 + nTags calls in all, the same number the counting pass
                // adds.
                surfaceContext.ExportToScheduleAlgorithm.makeStep2();
            }

            // One row per total used, in the order of AllRoomQuantitiesScheduleQntType.
            int tagId = 0;
            // Key and value serve as the output slots of every getAt call and are overwritten on
            // each pass of the loop.
            IComparable key = null;
            object value = null;
            // The size is read once; neither createScheduleTag nor the tag fillers change the map
            // inside the loop.
            for (int i = 0, s = mTotalsMap.size(); i < s; i++)
            {
                mTotalsMap.getAt(i, ref key, ref value);
                // Entries holding any other value type are passed over without a row.
                RrxARQFinalTotalsData totalsData = value as RrxARQFinalTotalsData;
                if (totalsData == null)
                {
                    continue;
                }

                // The enum cast in the fillMaterialTag call maps the index straight to
                // AllRoomQuantitiesScheduleQntType by number, so this array's order has to follow
                // the enum's numbering for each total to be written as the right kind of row.
                RrxARQTotalsData[] totals = { totalsData.WallSurfaces, totalsData.FloorSurf, totalsData.SlabSurfaces, totalsData.RoomCircumf, totalsData.Furnishing, totalsData.DoorThreshold };
                for (int type = 0; type < totals.Length; type++)
                {
                    // The same AddUsed test as in getNumberOfMaterialTags, so the rows made here
                    // match the count computed above.
                    if (!totals[type].AddUsed)
                    {
                        continue;
                    }

                    // Every material row is its own finish-symbol instance at the room's point.
                    scheduleTag = createScheduleTag();
                    if (scheduleTag == null)
                    {
                        // Rows placed before this failure stay in the document.
                        return (ResultStatus.kFail);
                    }

                    // tagId counts every material row of this room across all names and types from
                    // 0, so the fifth row gets 4. The map key is passed as the material name,
                    // which fillMaterialTag compares with the localized window name.
                    fillMaterialTag(key as string, scheduleParametersManager, scheduleTag, totalsData.MaterialId, totalsData, (AllRoomQuantitiesScheduleQntType)type, tagId++);
                    if (surfaceContext.ExportToScheduleAlgorithm != null)
                    {
                        surfaceContext.ExportToScheduleAlgorithm.makeStep2();
                    }
                }
            }

            return (ResultStatus.kOk);
        }

        /// <summary>
        /// A new schedule row: the first finish symbol type placed at the room's point on its level.
        /// </summary>
        protected Element createScheduleTag()
        {
            // The quantity id manager's finish symbol family supplies every row instance;
            // getFamilyTypes is called before FirstSymbol is read.
            RrxFamily family = RrxQuantityIdManager.instance().FinishSymbolFamily;
            family.getFamilyTypes();
            // Only a point location gives a place for the row; any other location kind makes the
            // cast yield null.
            LocationPoint location = mRoom.Location as LocationPoint;
            if ((family.FirstSymbol == null) || (location == null))
            {
                return (null);
            }

            Level level = null;
            // getLevel's status is not checked; level stays null when none is found and is passed
            // on as such.
            RrxUtil.getLevel(mRoom, ref level);
            FamilyInstance scheduleTag = null;
            // A non-structural instance of the first symbol at the room's point; scheduleTag stays
            // null when creation does not fill it, which both callers treat as kFail.
            RrxUtil.createFamilyInstance(location.Point, family.FirstSymbol, level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural, ref scheduleTag);
            return (scheduleTag);
        }

        /// <summary>
        /// IComparable interface implementation
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            // A null argument sorts before this instance, as does any object of another type, so
            // two non-matching objects never compare as equal.
            if (obj == null)
            {
                return (1);
            }
            else if (obj.GetType() == typeof(RrxAllRoomQntData_Room))
            {
                // The exact runtime type is compared, so an instance of a subclass falls to the
                // last branch and also gets 1.
                Room theOther = ((RrxAllRoomQntData_Room)obj).mRoom;

                // Ordering is by the room's UniqueId under the current culture's string
                // comparison.
                return (String.Compare(this.mRoom.UniqueId, theOther.UniqueId));
            }
            else
            {
                return (1);
            }
        }

        /// <summary>
        /// Rebuilds the per-material totals of this room from the calculated surface data. Totals
        /// from an earlier call are dropped first, so calling it twice gives the same map rather
        /// than doubled values.
        /// </summary>
        public ResultStatus calculateTotals(RoomBookStandard standard, RrxRoomQuantityCalculationStyle style, RrxRoomQuantityData roomData)
        {
            // Reached only when the TotalsMap setter has put null in place of the map.
            if (mTotalsMap == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            RrxArray surfaceArray = new RrxArray();

            // Stored before any surface pass runs, because every pass reads mStandard to decide
            // whether the VOB flag may zero a contribution.
            mStandard = standard;

            // Clear all quantities
            mTotalsMap.removeAll();

            // The status returned by each pass is ignored, so a pass that stops early leaves
            // partial totals and this method still returns SUCCEEDED.
            bool calcWalls = style.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kWall);

            // Walls, floors, slabs and circumference are skipped entirely when the room data comes
            // from a linked model; only furnishing is counted for linked rooms.
            if (calcWalls && (roomData.LinkInstance == null))
            {
                calculateWallSurfaces(roomData);
            }

            // Each kind of quantity is switched on by its own flag of the calculation range style.
            bool calcFloors = style.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kFloor);

            if (calcFloors && (roomData.LinkInstance == null))
            {
                calculateFloorSurfaces(roomData);
            }

            // Slab totals follow the style's ceiling flag.
            bool calcSlabs = style.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kCeiling);

            if (calcSlabs && (roomData.LinkInstance == null))
            {
                calculateSlabSurfaces(roomData);
            }

            bool calcRoomCircum = style.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kRoomCircumference);

            if (calcRoomCircum && (roomData.LinkInstance == null))
            {
                calculateRoomCircumf(roomData);
            }

            bool calcFurnishing = style.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kFurnitureObjects);

            if (calcFurnishing)
            {
                calculateFurnishing(roomData);
            }

            return (ResultStatus.kOk);
        }

        /// <summary>
        /// Calculate surfaces for the walls
        /// </summary>
        protected ResultStatus calculateWallSurfaces(RrxRoomQuantityData roomData)
        {
            // Both guards return before the map is touched, so no wall totals are added.
            if (roomData == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (roomData.WallSurfaces == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            // The resource manager is needed for the window name before any total is added;
            // without it the pass adds no wall totals at all.
            RrxResourceManager resManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);

            if (resManager == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            // Window areas are collected under this localized name as if it were a material;
            // fillMaterialTag compares against the same resource string to label that row.
            string resWindowString = resManager.getString("XLS_ALLQT_WINDOW_AREA");

            // result follows the getMaterials calls and stays kOk when no subarea reaches a
            // material lookup.
            ResultStatus result = ResultStatus.kOk;
            RrxArray tempSurfaceArray = new RrxArray();

            double windowArea;
            double signedNetA;
            double signedNetArea;


            // One array serves every lookup and is cleared before each, so the materials of one
            // subarea never carry over into the next.
            RrxElementIdArray matIdArray = new RrxElementIdArray();
            // Walks wall sets, then their faces, then their subareas; an Ignore flag at any level
            // drops everything below it.
            for (int iSet = 0, sSets = roomData.WallSurfaces.size(); iSet < sSets; iSet++)
            {
                object obj = roomData.WallSurfaces.getAt(iSet);
                if (obj == null)
                {
                    continue;
                }

                // A direct cast, so an entry of another type throws InvalidCastException instead
                // of being skipped; faces and subareas below are cast the same way.
                RrxWallSurfaceData setData = (RrxWallSurfaceData)obj;
                if ((setData == null) || (setData.FaceArray == null) || setData.Ignore)
                {
                    continue;
                }

                for (int iFace = 0, sFaces = setData.FaceArray.size(); iFace < sFaces; iFace++)
                {
                    object faceObject = setData.FaceArray.getAt(iFace);
                    if (faceObject == null)
                    {
                        continue;
                    }

                    RrxWallFaceData faceData = (RrxWallFaceData)faceObject;
                    if ((faceData == null) || faceData.Ignore)
                    {
                        continue;
                    }

                    for (int iSub = 0, sSubs = faceData.Subareas.size(); iSub < sSubs; iSub++)
                    {
                        object subareaObject = faceData.Subareas.getAt(iSub);
                        if (subareaObject == null)
                        {
                            continue;
                        }
                        RrxWallSurfaceSubareaData surfaceData = (RrxWallSurfaceSubareaData)subareaObject;

                        if ((surfaceData == null) || surfaceData.Ignore)
                        {
                            continue;
                        }

                        // Subareas whose element is a room boundary carry no finish and are left
                        // out of every total.
                        if (RrxUtil.isRoomBoundary(surfaceData.Element))
                        {
                            continue;
                        }

                        // Component data takes the place of the subarea: each component is
                        // totalled with its own area, Number, sign, VOB data and materials. The
                        // room-boundary test above looks at the parent's element only; components
                        // are not tested themselves.
                        if (surfaceData.ComponentData != null && surfaceData.ComponentData.Subareas != null)
                        {
                            for (int iComp = 0, sComps = surfaceData.ComponentData.Subareas.size(); iComp < sComps; iComp++)
                            {
                                object componentObject = surfaceData.ComponentData.Subareas.getAt(iComp);
                                if (componentObject == null)
                                {
                                    continue;
                                }
                                // Components are read as wall subareas, so they carry the same
                                // Number, SignPositive and InnerReveals as the parent type.
                                RrxWallSurfaceSubareaData compSurface = (RrxWallSurfaceSubareaData)componentObject;
                                if ((compSurface == null) || compSurface.Ignore)
                                {
                                    continue;
                                }

                                matIdArray.clear();
                                // Components get the face as parent before the material lookup,
                                // and fillMaterialTag later reads ParentData to find a link
                                // instance for the source document title.
                                compSurface.ParentData = faceData;

                                // The component's own materials are used, not the parent
                                // subarea's.
                                result = compSurface.getMaterials(matIdArray);

                                signedNetA = compSurface.Number;
                                // Number is a multiplier for repeated identical surfaces: an area
                                // of 2.5 with Number 4 gives 10.0.
                                signedNetArea = compSurface.Area * signedNetA;

                                // A window component also goes on to the material totals below, so
                                // its area counts once in the window row and again, signed, in
                                // each of its material rows.
                                if (RrxUtil.isWindow(compSurface.Element))
                                {
                                    // The window total takes the absolute area before the sign and
                                    // VOB rules apply, so a subtracted opening still adds a
                                    // positive area to the window row.
                                    RrxARQFinalTotalsData winTmpData = RrxARQFinalTotalsData.getFinalTotalFromMap(resWindowString, this.mTotalsMap);

                                    if (winTmpData == null)
                                    {
                                        // When the window entry cannot be created the whole
                                        // component is skipped, including its material totals, not
                                        // just the window row.
                                        continue;
                                    }

                                    winTmpData.add(RrxARQTotalType.kWallSurfaces, Math.Abs(signedNetArea), 0.0);
                                    // The window total records the wall set, not the component, as
                                    // its surface data.
                                    winTmpData.SurfaceData = setData;
                                }

                                // Anything not explicitly YES, including an unset value, makes the
                                // area a deduction: 10.0 becomes -10.0.
                                if (compSurface.SignPositive != YesNo.kYes)
                                {
                                    signedNetArea = signedNetArea * -1.0;
                                }

                                // Under VOB a subarea whose custom data says not to calculate
                                // contributes zero area, while its reveal area is still added
                                // below. Without VOB data the signed area stays as it is.
                                if (mStandard == RoomBookStandard.kDeu)
                                {
                                    // Index 0 selects the VOB record read for wall subareas; a
                                    // component without such data keeps its signed area.
                                    RrxDeuVOBData vobData = compSurface.getCustomData(null, 0) as RrxDeuVOBData;
                                    if ((vobData != null) && (vobData.CalculationVOB != YesNo.kYes))
                                    {
                                        signedNetArea = 0.0;
                                    }
                                }

                                // The reveal area is added unsigned and is not zeroed by the VOB
                                // rule.
                                windowArea = compSurface.InnerReveals;

                                // One surface with several materials adds its full area to each
                                // material's total, so material totals can sum to more than the
                                // surface area.
                                foreach (Autodesk.Revit.DB.Element el in matIdArray)
                                {
                                    // The array is enumerated as elements; null entries and
                                    // elements without a name get no total.
                                    if (el == null)
                                    {
                                        continue;
                                    }

                                    if (el.Name == null)
                                    {
                                        continue;
                                    }

                                    // Totals are filed by name, so two materials sharing a name
                                    // share one total, and MaterialId ends up as the id of
                                    // whichever was added last.
                                    RrxARQFinalTotalsData tmpData = RrxARQFinalTotalsData.getFinalTotalFromMap(el.Name, this.mTotalsMap);
                                    if (tmpData == null)
                                    {
                                        continue;
                                    }

                                    // Example: area 2.5, Number 4, sign not YES and reveals 0.3
                                    // add -10.0 to the wall total and 0.3 to the reveals of every
                                    // material found.
                                    tmpData.add(RrxARQTotalType.kWallSurfaces, signedNetArea, windowArea);
                                    // SurfaceData is overwritten by every add and ends up as the
                                    // last wall set that contributed; fillMaterialTag reads its
                                    // element and parent data for the document titles.
                                    tmpData.SurfaceData = setData;
                                    tmpData.MaterialId = el.Id;
                                }

                                // Surfaces without any material still get counted, under the
                                // localized 'not available' name, so no area is lost from the
                                // schedule.
                                if (matIdArray.Size <= 0)
                                {
                                    // The resource manager is fetched again for each subarea that
                                    // has no material.
                                    RrxResourceManager resManager1 = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
                                    if (resManager1 == null)
                                    {
                                        // A missing resource manager aborts the pass with totals
                                        // already added so far left in the map.
                                        return (ResultStatus.kInvalidInput);
                                    }

                                    // The localized 'not available' text is the key, so all
                                    // material-less surfaces of the room collect in one total; no
                                    // MaterialId is set on it, so its row falls back to the
                                    // no-material element.
                                    RrxARQFinalTotalsData tmpData1 = RrxARQFinalTotalsData.getFinalTotalFromMap(resManager1.getString("Str_Material_NotAvailable"), this.mTotalsMap);
                                    if (tmpData1 != null)
                                    {
                                        tmpData1.add(RrxARQTotalType.kWallSurfaces, signedNetArea, windowArea);
                                        tmpData1.SurfaceData = setData;
                                    }

                                }
                            }
                            // The component branch is complete; falling through would add the
                            // parent subarea's own area as well.
                            continue;
                        }

                        // Plain subarea path: the same window, sign, VOB, reveal and material
                        // rules as the component branch, applied to the subarea itself.
                        matIdArray.clear();
                        // The status of the last material lookup becomes the method's result, so
                        // an earlier failure can be hidden by a later success.
                        result = surfaceData.getMaterials(matIdArray);

                        signedNetA = surfaceData.Number;
                        signedNetArea = surfaceData.Area * signedNetA;

                        // As with components, a window subarea is counted in the window row and
                        // also under its materials.
                        if (RrxUtil.isWindow(surfaceData.Element))
                        {
                            RrxARQFinalTotalsData winTmpData = RrxARQFinalTotalsData.getFinalTotalFromMap(resWindowString, this.mTotalsMap);

                            if (winTmpData == null)
                            {
                                // A window subarea whose window total cannot be made is skipped
                                // entirely, materials included.
                                continue;
                            }

                            winTmpData.add(RrxARQTotalType.kWallSurfaces, Math.Abs(signedNetArea), 0.0);
                            winTmpData.SurfaceData = setData;
                        }

                        if (surfaceData.SignPositive != YesNo.kYes)
                        {
                            signedNetArea = signedNetArea * -1.0;
                        }

                        if (mStandard == RoomBookStandard.kDeu)
                        {
                            // Wall subareas read the VOB record at index 0, as components do.
                            RrxDeuVOBData vobData = surfaceData.getCustomData(null, 0) as RrxDeuVOBData;
                            if ((vobData != null) && (vobData.CalculationVOB != YesNo.kYes))
                            {
                                signedNetArea = 0.0;
                            }
                        }

                        windowArea = surfaceData.InnerReveals;

                        // Each material of the subarea gets the full signed area and the full
                        // reveal area.
                        foreach (Autodesk.Revit.DB.Element el in matIdArray)
                        {
                            if (el == null)
                            {
                                continue;
                            }

                            if (el.Name == null)
                            {
                                continue;
                            }

                            RrxARQFinalTotalsData tmpData = RrxARQFinalTotalsData.getFinalTotalFromMap(el.Name, this.mTotalsMap);
                            if (tmpData == null)
                            {
                                continue;
                            }

                            tmpData.add(RrxARQTotalType.kWallSurfaces, signedNetArea, windowArea);
                            tmpData.SurfaceData = setData;
                            tmpData.MaterialId = el.Id;

                        }

                        // Material-less subareas go to the shared 'not available' total, as in the
                        // component branch.
                        if (matIdArray.Size <= 0)
                        {
                            RrxResourceManager resManager1 = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
                            if (resManager1 == null)
                            {
                                return (ResultStatus.kInvalidInput);
                            }

                            RrxARQFinalTotalsData tmpData1 = RrxARQFinalTotalsData.getFinalTotalFromMap(resManager1.getString("Str_Material_NotAvailable"), this.mTotalsMap);
                            if (tmpData1 != null)
                            {
                                tmpData1.add(RrxARQTotalType.kWallSurfaces, signedNetArea, windowArea);
                                tmpData1.SurfaceData = setData;
                            }

                        }
                    }
                }
            }

            // The status of the final getMaterials call of the pass, or kOk when none ran.
            return (result);
        }

        /// <summary>
        /// Calculate surfaces for the floors
        /// </summary>
        protected ResultStatus calculateFloorSurfaces(RrxRoomQuantityData roomData)
        {
            // result ends as the status of the last getMaterials call in this pass.
            ResultStatus result = ResultStatus.kOk;
            RrxArray tempSubareaArray = new RrxArray();
            RrxElementIdArray matIdArray = new RrxElementIdArray();
            // The threshold comes from the face, not from a subarea, so every subarea and
            // component of one face reads the same value.
            double thresholdArea;

            if (roomData == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (roomData.FloorSurfaces == null)
            {
                return (ResultStatus.kInvalidInput);
            }
            // The same walk as for walls, but without the room-boundary and window tests and
            // without reveals.
            for (int iSet = 0, sSets = roomData.FloorSurfaces.size(); iSet < sSets; iSet++)
            {
                object obj = roomData.FloorSurfaces.getAt(iSet);
                if (obj == null)
                {
                    continue;
                }
                // A direct cast, so an entry of another type throws instead of being skipped.
                RrxFloorSurfaceData setData = (RrxFloorSurfaceData)obj;


                if ((setData == null) || (setData.FaceArray == null) || setData.Ignore)
                {
                    continue;
                }
                for (int iFace = 0, sFaces = setData.FaceArray.size(); iFace < sFaces; iFace++)
                {
                    object objFace = setData.FaceArray.getAt(iFace);
                    if (objFace == null)
                    {
                        continue;
                    }

                    RrxFloorFaceData faceData = (RrxFloorFaceData)objFace;
                    if ((faceData == null) || faceData.Ignore)
                    {
                        continue;
                    }

                    // An indexed loop is used because j identifies the first subarea of the face,
                    // which carries the threshold.
                    for (int j = 0, s = faceData.Subareas.size(); j < s; j++)
                    {
                        object subareaObject = faceData.Subareas.getAt(j);
                        if (subareaObject == null)
                        {
                            continue;
                        }

                        // Floors and slabs share this subarea type.
                        RrxFloorSlabSurfaceSubareaData surfaceData = (RrxFloorSlabSurfaceSubareaData)subareaObject;
                        if ((surfaceData == null) || surfaceData.Ignore)
                        {
                            continue;
                        }

                        // Components replace the subarea here as they do on walls.
                        if (surfaceData.ComponentData != null && surfaceData.ComponentData.Subareas != null)
                        {
                            for (int iComp = 0, sComps = surfaceData.ComponentData.Subareas.size(); iComp < sComps; iComp++)
                            {
                                object componentObject = surfaceData.ComponentData.Subareas.getAt(iComp);
                                if (componentObject == null)
                                {
                                    continue;
                                }
                                // Components are read as the general subarea type, with a direct
                                // cast.
                                RrxSurfaceSubareaData compSurfaceData = (RrxSurfaceSubareaData)componentObject;
                                if ((compSurfaceData == null) || compSurfaceData.Ignore)
                                {
                                    continue;
                                }

                                matIdArray.clear();
                                // The parent is set before the lookup, as on walls, so
                                // fillMaterialTag can reach the face from the component.
                                compSurfaceData.ParentData = faceData;
                                result = compSurfaceData.getMaterials(matIdArray);
                                double signedA = compSurfaceData.Number;
                                double signedArea = compSurfaceData.Area * signedA;

                                if (compSurfaceData.SignPositive != YesNo.kYes)
                                {
                                    signedArea = signedArea * -1.0;
                                }

                                if (mStandard == RoomBookStandard.kDeu)
                                {
                                    // Floors and slabs read custom data with index 1 while walls
                                    // and the circumference use 0; the index chooses which VOB
                                    // record is read.
                                    RrxDeuVOBData vobData = compSurfaceData.getCustomData(null, 1) as RrxDeuVOBData;
                                    if ((vobData != null) && (vobData.CalculationVOB != YesNo.kYes))
                                    {
                                        signedArea = 0.0;
                                    }
                                }

                                // Every component of the face reads the same threshold value from
                                // the face.
                                thresholdArea = faceData.ThresholdArea;

                                foreach (Autodesk.Revit.DB.Element el in matIdArray)
                                {
                                    if (el == null)
                                    {
                                        continue;
                                    }

                                    if (el.Name == null)
                                    {
                                        continue;
                                    }

                                    RrxARQFinalTotalsData tmpData = RrxARQFinalTotalsData.getFinalTotalFromMap(el.Name, this.mTotalsMap);
                                    if (tmpData == null)
                                    {
                                        continue;
                                    }

                                    // Floor totals take no reveal area.
                                    tmpData.add(RrxARQTotalType.kFloorSurfaces, signedArea, 0.0);
                                    // Add threshold area, if this is the first set of childs for first floor surface subset 
                                    if (0 == j)
                                    {
                                        // In the component branch j is still the parent's index,
                                        // so every component of the face's first subarea adds the
                                        // threshold for each of its materials: a threshold of 0.5
                                        // with two components of different materials puts 0.5 into
                                        // each material's threshold total.
                                        tmpData.add(RrxARQTotalType.kDoorThreshold, thresholdArea, 0.0);
                                    }
                                    // MaterialId and FaceData are overwritten by each add, so the
                                    // last contributing material and face are the ones kept.
                                    tmpData.MaterialId = el.Id;
                                    // Floor totals record face data rather than surface data;
                                    // fillMaterialTag reads its element's document and the owner
                                    // room data's link.
                                    tmpData.FaceData = faceData;
                                }

                                if (matIdArray.Size <= 0)
                                {
                                    RrxResourceManager resManager1 = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
                                    if (resManager1 == null)
                                    {
                                        return (ResultStatus.kInvalidInput);
                                    }

                                    RrxARQFinalTotalsData tmpData1 = RrxARQFinalTotalsData.getFinalTotalFromMap(resManager1.getString("Str_Material_NotAvailable"), this.mTotalsMap);
                                    if (tmpData1 != null)
                                    {
                                        tmpData1.add(RrxARQTotalType.kFloorSurfaces, signedArea, 0.0);
                                        // Add threshold area, if this is the first set of childs for first floor surface subset 
                                        if (0 == j)
                                        {
                                            // A material-less component of the first subarea puts
                                            // the threshold into the 'not available' total.
                                            tmpData1.add(RrxARQTotalType.kDoorThreshold, thresholdArea, 0.0);
                                        }
                                        tmpData1.FaceData = faceData;
                                    }

                                }
                            }
                            continue;
                        }

                        // Plain subarea path with the same sign, VOB and threshold rules as the
                        // component branch.
                        matIdArray.clear();
                        result = surfaceData.getMaterials(matIdArray);
                        double signedA1 = surfaceData.Number;
                        double signedArea1 = surfaceData.Area * signedA1;

                        if (surfaceData.SignPositive != YesNo.kYes)
                        {
                            signedArea1 = signedArea1 * -1.0;
                        }

                        if (mStandard == RoomBookStandard.kDeu)
                        {
                            // Floor subareas read the VOB record at index 1, as their components
                            // do.
                            RrxDeuVOBData vobData = surfaceData.getCustomData(null, 1) as RrxDeuVOBData;
                            if ((vobData != null) && (vobData.CalculationVOB != YesNo.kYes))
                            {
                                signedArea1 = 0.0;
                            }
                        }

                        // The same face threshold as in the component branch.
                        thresholdArea = faceData.ThresholdArea;

                        foreach (Autodesk.Revit.DB.Element el in matIdArray)
                        {
                            if (el == null)
                            {
                                continue;
                            }

                            if (el.Name == null)
                            {
                                continue;
                            }

                            RrxARQFinalTotalsData tmpData = RrxARQFinalTotalsData.getFinalTotalFromMap(el.Name, this.mTotalsMap);
                            if (tmpData == null)
                            {
                                continue;
                            }

                            tmpData.add(RrxARQTotalType.kFloorSurfaces, signedArea1, 0.0);
                            // Add threshold area, if this is the first set of childs for first floor surface subset 
                            if (0 == j)
                            {
                                // When the first subarea of a face is null or ignored, no counted
                                // subarea has j equal to 0, so that face adds no threshold at all.
                                tmpData.add(RrxARQTotalType.kDoorThreshold, thresholdArea, 0.0);
                            }
                            tmpData.MaterialId = el.Id;
                            tmpData.FaceData = faceData;

                        }

                        if (matIdArray.Size <= 0)
                        {
                            RrxResourceManager resManager1 = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
                            if (resManager1 == null)
                            {
                                return (ResultStatus.kInvalidInput);
                            }

                            RrxARQFinalTotalsData tmpData1 = RrxARQFinalTotalsData.getFinalTotalFromMap(resManager1.getString("Str_Material_NotAvailable"), this.mTotalsMap);
                            if (tmpData1 != null)
                            {
                                // A material-less first subarea puts both its floor area and the
                                // threshold into the 'not available' total.
                                tmpData1.add(RrxARQTotalType.kFloorSurfaces, signedArea1, 0.0);
                                // Add threshold area, if this is the first set of childs for first floor surface subset 
                                if (0 == j)
                                {
                                    tmpData1.add(RrxARQTotalType.kDoorThreshold, thresholdArea, 0.0);
                                }
                                tmpData1.FaceData = faceData;
                            }

                        }
                    }
                }
            }

            // The status of the final material lookup of the pass, or kOk when none ran.
            return (result);
        }

        /// <summary>
        /// Calculate surfaces for the slabs
        /// </summary>
        protected ResultStatus calculateSlabSurfaces(RrxRoomQuantityData roomData)
        {
            // result ends as the status of the last getMaterials call in this pass.
            ResultStatus result = ResultStatus.kOk;
            RrxArray tempSurfaceArray = new RrxArray();
            RrxElementIdArray matIdArray = new RrxElementIdArray();

            if (roomData == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (roomData.SlabSurfaces == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            // The same structure as the floor pass, but amounts go to kSlabSurfaces and no
            // threshold is taken.
            for (int iSet = 0, sSets = roomData.SlabSurfaces.size(); iSet < sSets; iSet++)
            {
                object obj = roomData.SlabSurfaces.getAt(iSet);
                if (obj == null)
                {
                    continue;
                }

                RrxSlabSurfaceData setData = (RrxSlabSurfaceData)obj;

                if ((setData == null) || (setData.FaceArray == null) || setData.Ignore)
                {
                    continue;
                }
                for (int iFace = 0, sFaces = setData.FaceArray.size(); iFace < sFaces; iFace++)
                {
                    object objFace = setData.FaceArray.getAt(iFace);
                    if (objFace == null)
                    {
                        continue;
                    }

                    RrxSlabFaceData faceData = (RrxSlabFaceData)objFace;
                    if ((faceData == null) || faceData.Ignore)
                    {
                        continue;
                    }
                    for (int iSub = 0, sSubs = faceData.Subareas.size(); iSub < sSubs; iSub++)
                    {
                        object subareaObject = faceData.Subareas.getAt(iSub);
                        if (subareaObject == null)
                        {
                            continue;
                        }

                        // A direct cast to the subarea type floors use.
                        RrxFloorSlabSurfaceSubareaData surfaceData = (RrxFloorSlabSurfaceSubareaData)subareaObject;
                        if ((surfaceData == null) || surfaceData.Ignore)
                        {
                            continue;
                        }

                        if (surfaceData.ComponentData != null && surfaceData.ComponentData.Subareas != null)
                        {
                            for (int iComp = 0, sComps = surfaceData.ComponentData.Subareas.size(); iComp < sComps; iComp++)
                            {
                                object componentObject = surfaceData.ComponentData.Subareas.getAt(iComp);
                                if (componentObject == null)
                                {
                                    continue;
                                }
                                // Uses 'as' here, so a subarea of another type is skipped instead
                                // of throwing as the floor pass would.
                                RrxSurfaceSubareaData compSurfaceData = componentObject as RrxSurfaceSubareaData;
                                if ((compSurfaceData == null) || compSurfaceData.Ignore)
                                {
                                    continue;
                                }

                                matIdArray.clear();
                                // The parent is set before the lookup, as in the other passes.
                                compSurfaceData.ParentData = faceData;
                                result = compSurfaceData.getMaterials(matIdArray);
                                double signedA = compSurfaceData.Number;
                                double signedArea = compSurfaceData.Area * signedA;

                                if (compSurfaceData.SignPositive != YesNo.kYes)
                                {
                                    signedArea = signedArea * -1.0;
                                }

                                if (mStandard == RoomBookStandard.kDeu)
                                {
                                    // Slab components read the VOB record at index 1, as floor
                                    // ones do.
                                    RrxDeuVOBData vobData = compSurfaceData.getCustomData(null, 1) as RrxDeuVOBData;
                                    if ((vobData != null) && (vobData.CalculationVOB != YesNo.kYes))
                                    {
                                        signedArea = 0.0;
                                    }
                                }

                                foreach (Autodesk.Revit.DB.Element el in matIdArray)
                                {
                                    if (el == null)
                                    {
                                        continue;
                                    }

                                    if (el.Name == null)
                                    {
                                        continue;
                                    }

                                    RrxARQFinalTotalsData tmpData = RrxARQFinalTotalsData.getFinalTotalFromMap(el.Name, this.mTotalsMap);
                                    if (tmpData == null)
                                    {
                                        continue;
                                    }

                                    // Slab totals take no reveal area.
                                    tmpData.add(RrxARQTotalType.kSlabSurfaces, signedArea, 0.0);
                                    // FaceData and MaterialId are overwritten by each add; the
                                    // last contributor wins.
                                    tmpData.FaceData = faceData;
                                    tmpData.MaterialId = el.Id;
                                }

                                if (matIdArray.Size <= 0)
                                {
                                    RrxResourceManager resManager1 = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
                                    if (resManager1 == null)
                                    {
                                        return (ResultStatus.kInvalidInput);
                                    }

                                    RrxARQFinalTotalsData tmpData1 = RrxARQFinalTotalsData.getFinalTotalFromMap(resManager1.getString("Str_Material_NotAvailable"), this.mTotalsMap);
                                    if (tmpData1 != null)
                                    {
                                        // Material-less slab components collect in the shared 'not
                                        // available' total.
                                        tmpData1.add(RrxARQTotalType.kSlabSurfaces, signedArea, 0.0);
                                        tmpData1.FaceData = faceData;
                                    }

                                }
                            }
                            continue;
                        }

                        // Plain subarea path with the same sign and VOB rules as the component
                        // branch.
                        matIdArray.clear();
                        result = surfaceData.getMaterials(matIdArray);
                        double signedA1 = surfaceData.Number;
                        double signedArea1 = surfaceData.Area * signedA1;

                        if (surfaceData.SignPositive != YesNo.kYes)
                        {
                            signedArea1 = signedArea1 * -1.0;
                        }

                        if (mStandard == RoomBookStandard.kDeu)
                        {
                            // Index 1 again, as for floors.
                            RrxDeuVOBData vobData = surfaceData.getCustomData(null, 1) as RrxDeuVOBData;
                            if ((vobData != null) && (vobData.CalculationVOB != YesNo.kYes))
                            {
                                signedArea1 = 0.0;
                            }
                        }

                        foreach (Autodesk.Revit.DB.Element el in matIdArray)
                        {
                            if (el == null)
                            {
                                continue;
                            }

                            if (el.Name == null)
                            {
                                continue;
                            }

                            RrxARQFinalTotalsData tmpData = RrxARQFinalTotalsData.getFinalTotalFromMap(el.Name, this.mTotalsMap);
                            if (tmpData == null)
                            {
                                continue;
                            }

                            // Each material of the subarea gets the full signed slab area.
                            tmpData.add(RrxARQTotalType.kSlabSurfaces, signedArea1, 0.0);
                            tmpData.MaterialId = el.Id;
                            tmpData.FaceData = faceData;
                        }

                        if (matIdArray.Size <= 0)
                        {
                            RrxResourceManager resManager1 = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
                            if (resManager1 == null)
                            {
                                return (ResultStatus.kInvalidInput);
                            }

                            RrxARQFinalTotalsData tmpData1 = RrxARQFinalTotalsData.getFinalTotalFromMap(resManager1.getString("Str_Material_NotAvailable"), this.mTotalsMap);
                            if (tmpData1 != null)
                            {
                                // Material-less slab subareas also go to the 'not available'
                                // total.
                                tmpData1.add(RrxARQTotalType.kSlabSurfaces, signedArea1, 0.0);
                                tmpData1.FaceData = faceData;
                            }

                        }
                    }
                }
            }

            // The status of the final material lookup of the pass, or kOk when none ran.
            return (result);
        }

        /// <summary>
        /// Calculate surfaces for the circumferences
        /// </summary>
        protected ResultStatus calculateRoomCircumf(RrxRoomQuantityData roomData)
        {
            // result ends as the status of the last getMaterials call in this pass.
            ResultStatus result = ResultStatus.kOk;
            RrxArray tempSurfaceArray = new RrxArray();
            RrxElementIdArray matIdArray = new RrxElementIdArray();

            if (roomData == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (roomData.Circumferences == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            // Each circumference set is one entry with its own length, sign and materials; there
            // are no faces or subareas, and no Number multiplier is applied.
            for (int setIndex = 0, s = roomData.Circumferences.size(); setIndex < s; setIndex++)
            {
                object obj = roomData.Circumferences.getAt(setIndex);
                if (obj == null)
                {
                    continue;
                }

                // A direct cast, so an entry of another type throws instead of being skipped.
                RrxRoomCircumferenceData setData = (RrxRoomCircumferenceData)obj;

                if ((setData == null) || setData.Ignore)
                {
                    continue;
                }

                matIdArray.clear();
                // The materials come from the set itself.
                result = setData.getMaterials(matIdArray);

                // This is a length, not an area, despite the variable name; it is written to a
                // different schedule column.
                double signedArea = setData.Length;

                // The same sign rule as for surfaces: anything not YES makes the length a
                // deduction.
                if (setData.SignPositive != YesNo.kYes)
                {
                    signedArea = signedArea * -1.0;
                }

                if (mStandard == RoomBookStandard.kDeu)
                {
                    // Circumference sets read the VOB record at index 0, as walls do.
                    RrxDeuVOBData vobData = setData.getCustomData(null, 0) as RrxDeuVOBData;
                    // The first circumference set is never zeroed by VOB; only later sets can be
                    // excluded, so the main perimeter always counts.
                    if ((vobData != null) && (vobData.CalculationVOB != YesNo.kYes) && (setIndex > 0))
                    {
                        signedArea = 0.0;
                    }
                }

                foreach (Autodesk.Revit.DB.Element el in matIdArray)
                {
                    if (el == null)
                    {
                        continue;
                    }

                    if (el.Name == null)
                    {
                        continue;
                    }

                    RrxARQFinalTotalsData tmpData = RrxARQFinalTotalsData.getFinalTotalFromMap(el.Name, this.mTotalsMap);
                    if (tmpData == null)
                    {
                        continue;
                    }

                    // Example: a length of 12.5 with sign YES adds 12.5 to the circumference total
                    // of every material found.
                    tmpData.add(RrxARQTotalType.kRoomCircumf, signedArea, 0.0);
                    tmpData.MaterialId = el.Id;
                    // fillMaterialTag later reads SurfaceData as surface data for the document
                    // titles.
                    tmpData.SurfaceData = setData;
                }

                if (matIdArray.Size <= 0)
                {
                    RrxResourceManager resManager1 = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
                    if (resManager1 == null)
                    {
                        return (ResultStatus.kInvalidInput);
                    }

                    RrxARQFinalTotalsData tmpData1 = RrxARQFinalTotalsData.getFinalTotalFromMap(resManager1.getString("Str_Material_NotAvailable"), this.mTotalsMap);
                    if (tmpData1 != null)
                    {
                        // Material-less circumference sets collect in the shared 'not available'
                        // total.
                        tmpData1.add(RrxARQTotalType.kRoomCircumf, signedArea, 0.0);
                        tmpData1.SurfaceData = setData;
                    }

                }
            }

            // The status of the last material lookup, or kOk when no set reached one.
            return (result);
        }

        /// <summary>
        /// Calculate surfaces for the furnishing
        /// </summary>
        protected ResultStatus calculateFurnishing(RrxRoomQuantityData roomData)
        {
            RrxArray tempSurfaceArray = new RrxArray();

            if (roomData == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (roomData.FurnishingObjects == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            // Furnishing objects are not signed, multiplied or VOB-tested; each adds only its
            // Number.
            for (int i = 0, s = roomData.FurnishingObjects.size(); i < s; i++)
            {
                object obj = roomData.FurnishingObjects.getAt(i);
                if (obj == null)
                {
                    continue;
                }
                // A direct cast, so an entry of another type throws instead of being skipped.
                RrxFurnishingObjectData furnishData = (RrxFurnishingObjectData)obj;
                if ((furnishData == null) || furnishData.Ignore)
                {
                    continue;
                }

                // Filed under the object's description, so objects with the same description
                // collect in one total, and a null description yields no total and the object is
                // skipped.
                RrxARQFinalTotalsData tmpData = RrxARQFinalTotalsData.getFinalTotalFromMap(furnishData.Description, this.mTotalsMap);

                if (tmpData == null)
                {
                    continue;
                }

                // Adds the count, not an area; fillMaterialTag truncates the total to an int when
                // writing it.
                tmpData.add(RrxARQTotalType.kFurnishing, furnishData.Number, 0.0);
                // fillMaterialTag reads Comments and TypeDescription from this object, so the last
                // object under a description supplies them for the row.
                tmpData.SurfaceData = furnishData;
            }

            // Always kOk once the furnishing list exists.
            return (ResultStatus.kOk);
        }

        /// <summary>
        /// Get number of material tags
        /// </summary>
        protected int getNumberOfMaterialTags(ref int dWallSurfaces, ref int dFloorSurface, ref int dSlabSurfaces, ref int dFurnishing, ref int dRoomCircumf, ref int dDoorThreshold)
        {
            // The out counters are reset here, so callers cannot accumulate over several rooms
            // through these references.
            dDoorThreshold = 0;
            dRoomCircumf = 0;
            dFurnishing = 0;
            dSlabSurfaces = 0;
            dFloorSurface = 0;
            dWallSurfaces = 0;

            IComparable key = null;
            object value = null;

            // Each map entry can add up to six rows, one for each total type used.
            for (int i = 0, s = mTotalsMap.size(); i < s; i++)
            {
                mTotalsMap.getAt(i, ref key, ref value);
                // Values of another type are not counted, matching setParameters, which makes no
                // row for them.
                RrxARQFinalTotalsData totalsData = value as RrxARQFinalTotalsData;
                if (totalsData != null)
                {
                    if (totalsData.WallSurfaces.AddUsed)
                    {
                        dWallSurfaces++;
                    }
                    if (totalsData.FloorSurf.AddUsed)
                    {
                        dFloorSurface++;
                    }
                    if (totalsData.SlabSurfaces.AddUsed)
                    {
                        dSlabSurfaces++;
                    }
                    if (totalsData.Furnishing.AddUsed)
                    {
                        dFurnishing++;
                    }
                    if (totalsData.RoomCircumf.AddUsed)
                    {
                        dRoomCircumf++;
                    }
                    if (totalsData.DoorThreshold.AddUsed)
                    {
                        dDoorThreshold++;
                    }

                }
            }

            // Example: one name with wall and floor totals used and another with only furnishing
            // used gives 1 + 1 + 1 = 3.
            return (dFloorSurface + dSlabSurfaces + dFurnishing + dRoomCircumf + dDoorThreshold + dWallSurfaces);
        }

        /// <summary>
        /// Fill material tag with all parameters
        /// </summary>
        protected ResultStatus fillMaterialTag(string materialName, RrxScheduleParametersManager scheduleParametersManager, Autodesk.Revit.DB.Element scheduleTag, Autodesk.Revit.DB.ElementId matId, RrxARQFinalTotalsData finalTotalData, AllRoomQuantitiesScheduleQntType roomSurfType, int tagId)
        {
            // Each guard returns before anything is written to the row.
            if (scheduleParametersManager == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (scheduleTag == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (finalTotalData == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (mRoom == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            string materialNameString = null;
            RrxSurfaceData surfaceData = null;
            RrxARQTotalsData surfaceNetData = null;
            RrxRoomCacheData cacheData = null;

            // Get resource manager
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);

            // The common 'not available' text fills every field of the row that has no value of
            // its own.
            string naString = RrxUiCmnStringResources.instance().getString(RrxUiCmnStringResources.EStrings.kStrNotAvailable);

            // Get localized window string
            string resWindowString = resourceManager.getString("XLS_ALLQT_WINDOW_AREA");

            materialNameString = null;

            // Select data
            surfaceNetData = null;
            // An unlisted type leaves surfaceNetData null, and reading its Area further down would
            // then throw.
            switch (roomSurfType)
            {
                // The switch picks the single total this row writes; the other totals of the same
                // entry get their own rows.
                case AllRoomQuantitiesScheduleQntType.kWall:
                    surfaceNetData = finalTotalData.WallSurfaces;
                    break;
                case AllRoomQuantitiesScheduleQntType.kFloor:
                    surfaceNetData = finalTotalData.FloorSurf;
                    break;
                case AllRoomQuantitiesScheduleQntType.kCeiling:
                    surfaceNetData = finalTotalData.SlabSurfaces;
                    break;
                case AllRoomQuantitiesScheduleQntType.kRoomCircumference:
                    surfaceNetData = finalTotalData.RoomCircumf;
                    break;
                case AllRoomQuantitiesScheduleQntType.kFurnitureObjects:
                    surfaceNetData = finalTotalData.Furnishing;
                    break;
                case AllRoomQuantitiesScheduleQntType.kDoorThreshold:
                    surfaceNetData = finalTotalData.DoorThreshold;
                    break;
            }

            // The resource text is used as a composite format with the type's short name, the room
            // number and tagId as arguments 0, 1 and 2.
            string matString = resourceManager.getString("Schedule_MaterialId_AllRoomQuantities");
            string shortName = RrxUiConvertRmq.ARQScheduleQntTypeToShortName(roomSurfType);
            // The material id is built from the type short name, room number and tagId, so tagId
            // has to be unique per room and type for the ids to differ.
            string value = String.Format(matString, shortName, this.mRoom.Number, tagId);
            if (value != null)
            {
                scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleSubareaName, value);
            }

            // Pass "RoomId" information
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleRoomId, this.mRoom.Id.IntegerValue);

            // Set Surface name
            materialNameString = RrxUiConvertRmq.ARQScheduleQntTypeToString(roomSurfType);
            // The window row is recognized only by matching the localized window name, and only
            // for wall surfaces; a material named the same would get the same label.
            if (resWindowString == materialName && roomSurfType == AllRoomQuantitiesScheduleQntType.kWall)
            {
                // For the window total the surface label becomes the type label, a colon and the
                // window name.
                materialNameString = String.Format("{0}: {1}", materialNameString, resWindowString);
            }

            // Set Surface name
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleHostElementSurfaceName, materialNameString);

            // Repeat material name as surface name
            if (roomSurfType == AllRoomQuantitiesScheduleQntType.kFurnitureObjects)
            {
                // Furnishing rows show the description they were totalled under as surface name;
                // all other rows show the 'not available' text.
                materialNameString = materialName;
            }
            else
            {
                materialNameString = naString;
            }

            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleSubareaSurfaceName, materialNameString);

            // Set Room No category string
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleMainCategory, resourceManager.getString("Str_Rooms"));

            // Set Row type
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleSubcategory, resourceManager.getString("CalculationType_PropExportToScheduleAllRoomQuantities"));

            // Set surface host and decomposition
            string sourceDocTitle = "";
            // Both titles start empty and stay empty when neither the data nor a link supplies
            // them.
            string dataLinkTitle = sourceDocTitle;

            // Finish totals hold surface data and floor or slab totals hold face data; when both
            // are set the face data is read second and its document title wins.
            surfaceData = (RrxSurfaceData)finalTotalData.SurfaceData;
            // SurfaceData holds the last set or object a pass filed under this name, or null for
            // floor and slab totals.
            if (surfaceData != null)
            {
                if ((surfaceData.Element != null) && (surfaceData.Element.Document != null) && (surfaceData.Element.Document.Title != null))
                {
                    sourceDocTitle = surfaceData.Element.Document.Title;
                }
                // A link reached through the parent data replaces both titles with the values
                // extractLinkInfo gives.
                if ((surfaceData.ParentData != null) && (surfaceData.ParentData.LinkInstance != null))
                {
                    // For linked surfaces the link replaces both titles with the link's host and
                    // link names.
                    RrxUtil.extractLinkInfo(surfaceData.ParentData.LinkInstance, ref sourceDocTitle, ref dataLinkTitle);
                }
            }

            // FaceData is set only by the floor and slab passes and is null for every other total.
            RrxFaceData faceData = (RrxFaceData)finalTotalData.FaceData;
            if (faceData != null)
            {
                if ((faceData.Element != null) && (faceData.Element.Document != null) && (faceData.Element.Document.Title != null))
                {
                    sourceDocTitle = faceData.Element.Document.Title;
                }

                // For face data the owner room data's link decides the titles, not a link on the
                // face's parent.
                RrxRoomQuantityData roomData = faceData.getOwnerRoomQuantityData();
                if ((roomData != null) && (roomData.LinkInstance != null))
                {
                    RrxUtil.extractLinkInfo(roomData.LinkInstance, ref sourceDocTitle, ref dataLinkTitle);
                }
            }

            // Project and link columns get whatever the two lookups above left.
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleProject, sourceDocTitle);
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleLink, dataLinkTitle);

            // Set Material name
            if (matId == null)
            {
                // The window, 'not available' and furnishing totals never receive a MaterialId, so
                // their rows take the id of the no-material element when the manager has one.
                Autodesk.Revit.DB.Element element = RrxMaterialsManager.instance().NoMaterialElement;

                if (element != null)
                {
                    matId = element.Id;
                }
            }
            if (matId != null)
            {
                // Left unset when neither a material nor the no-material element is at hand.
                scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleMaterialId, matId);
            }

            if (roomSurfType == AllRoomQuantitiesScheduleQntType.kFurnitureObjects)
            {
                // The furnishing pass stores the object as SurfaceData, so its comments and type
                // description fill the row.
                RrxFurnishingObjectData fd = finalTotalData.SurfaceData as RrxFurnishingObjectData;

                if (fd != null)
                {
                    scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleComments, fd.Comments);
                    scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleDescription, fd.TypeDescription);
                }
            }
            else
            {
                // Surface rows have no comments or description and show the 'not available' text.
                scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleComments, naString);
                scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleDescription, naString);
            }

            // For furnishing this holds an item count and for circumference a length, though the
            // variable is named for an area.
            double dareaValue = surfaceNetData.Area;

            // Write total surface area - note format setting
            switch (roomSurfType)
            {
                case AllRoomQuantitiesScheduleQntType.kWall:
                case AllRoomQuantitiesScheduleQntType.kFloor:
                case AllRoomQuantitiesScheduleQntType.kCeiling:
                case AllRoomQuantitiesScheduleQntType.kDoorThreshold:
                    // Wall, floor, ceiling and threshold totals are areas and share the net
                    // surface column.
                    scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleSurfaceNet, dareaValue);
                    break;
                case AllRoomQuantitiesScheduleQntType.kRoomCircumference:
                    // Circumference totals are lengths and go to the length column.
                    scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleLengthWidth, dareaValue);
                    break;
                case AllRoomQuantitiesScheduleQntType.kFurnitureObjects:
                    // Truncated, so a count of 2.9 is written as 2 (the schedule takes the count
                    // as a double).
                    scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleCount, Math.Truncate(dareaValue));
                    break;
            }

            // Write data order position
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleRoomNumber, mRoom.Number);

            // Write information about Room this tag was put on
            string roomName = null;
            // The room name is read through the parameters manager by its "Name" parameter;
            // roomName stays null when it is not read.
            RrxParametersManager.instance().getParameter(mRoom, "Name", ref roomName);
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleRoomName, roomName);

            // Write data level name
            Level level = null;
            // getLevel's status is not checked; a missing level leaves level null.
            RrxUtil.getLevel(this.mRoom, ref level);

            string lname;
            if (level != null)
            {
                lname = level.Name;
            }
            else
            {
                // Rooms without a level get an empty level name rather than the 'not available'
                // text.
                lname = String.Empty;
            }

            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleRoomLevel, lname);

            // Write data room category and room group name category string (to make filtering possible and reports generation more comfortable)
            cacheData = RrxRoomQuantityCalculationManager.instance().getRoomCacheData(mRoom, false);
            // Without room cache data the row stays half written: name, level and quantities are
            // set, but group, category and quantity id are not.
            if (cacheData == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            // Set Group category string
            if (!String.IsNullOrEmpty(cacheData.RoomGroupName))
            {
                // An empty or null group name is shown as the 'not available' text; the category
                // below follows the same rule.
                materialNameString = cacheData.RoomGroupName;
            }
            else
            {
                materialNameString = naString;
            }

            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleRoomGroup, materialNameString);

            // Set Room No category string
            if (!String.IsNullOrEmpty(cacheData.RoomCategory))
            {
                materialNameString = cacheData.RoomCategory;
            }
            else
            {
                materialNameString = naString;
            }

            // The quantity id write that follows gives the method's result.
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleRoomCategory, materialNameString);

            // Write data quantity id
            return scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleQuantityId, cacheData.RoomQuantityId);
        }

        /// <summary>
        /// Fill room tags with all parameters
        /// </summary>
        protected ResultStatus fillRoomTag(RrxScheduleParametersManager scheduleParametersManager, Autodesk.Revit.DB.Element scheduleTag, Autodesk.Revit.DB.RevitLinkInstance linkInstance)
        {
            // Each guard returns before anything is written to the row.
            if (scheduleParametersManager == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (scheduleTag == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (mRoom == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            string materialNameString = null;
            RrxRoomCacheData cacheData = null;

            // Get resource manager
            string naString = RrxUiCmnStringResources.instance().getString(RrxUiCmnStringResources.EStrings.kStrNotAvailable);
            // The resource manager supplies the main category and row type texts near the end.
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);

            materialNameString = null;

            // Write data room name + room number
            string roomName = null;
            string value = null;
            Level level = null;

            // Read once and used for both the subarea name and the room name column.
            RrxParametersManager.instance().getParameter(mRoom, "Name", ref roomName);
            // Name and number are joined by a space; an unread name gives a leading space before
            // the number.
            value = String.Format("{0} {1}", roomName, mRoom.Number);
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleSubareaName, value);

            // Pass "RoomId" information
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleRoomId, this.mRoom.Id.IntegerValue);

            // Write data order position
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleRoomNumber, mRoom.Number);

            // Write information about Room this tag was put on
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleRoomName, roomName);

            // Write data level name
            RrxUtil.getLevel(this.mRoom, ref level);

            string lname;
            if (level != null)
            {
                lname = level.Name;
            }
            else
            {
                lname = String.Empty;
            }

            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleRoomLevel, lname);

            // With cache data the room row takes cached group, category and quantity id; without
            // it the fallbacks in the else branch apply.
            cacheData = RrxRoomQuantityCalculationManager.instance().getRoomCacheData(mRoom, false);

            if (cacheData != null)
            {
                // Set Group category string
                if (!String.IsNullOrEmpty(cacheData.RoomGroupName))
                {
                    materialNameString = cacheData.RoomGroupName;
                }
                else
                {
                    materialNameString = naString;
                }

                scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleRoomGroup, materialNameString);

                // Set Room No category string
                if (!String.IsNullOrEmpty(cacheData.RoomCategory))
                {
                    materialNameString = cacheData.RoomCategory;
                }
                else
                {
                    materialNameString = naString;
                }

                // The cached category, or the 'not available' text when it is empty.
                scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleRoomCategory, materialNameString);

                // Write data quantity id
                scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleQuantityId, cacheData.RoomQuantityId);
            }
            else
            {
                // Set Group category string
                scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleRoomGroup, naString);

                // Set Room No category string
                RrxParametersManager.instance().getParameter(mRoom, Parameters.kParRoomCategory, ref materialNameString);

                if (String.IsNullOrEmpty(materialNameString))
                {
                    materialNameString = RrxUiCmnStringResources.instance().getString(RrxUiCmnStringResources.EStrings.kStrNotAvailable);
                }

                // naString is written here, so the room number fetched above does not reach the
                // schedule.
                scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleRoomCategory, naString);

                // Write data quantity id
                RrxArray ids = new RrxArray();
                // The quantity id falls back to 0 when none is found; the array is disposed in the
                // finally block even if the lookup throws.
                try
                {
                    int idId = 0;
                    // Emptied before the lookup so only ids from this call are read.
                    ids.deleteAll();

                    // Get quantity id
                    if (RrxQuantityIdManager.instance().getQuantityId(this.mRoom, this.mRoom, ref ids) == ResultStatus.kFound)
                    {

                        // Only a kFound result with at least one entry changes idId, and then only
                        // the first entry's Id is used.
                        if (ids.size() > 0)
                        {
                            // An entry of another type leaves idId at 0.
                            RrxQuantityIdData idData = ids.getAt(0) as RrxQuantityIdData;

                            if (idData != null)
                            {
                                idId = idData.Id;
                            }
                        }
                    }

                    // Written in every case, 0 when no id was found.
                    scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleQuantityId, idId);
                }
                finally
                {
                    ids.Dispose();
                }
            }

            // Room rows carry no material, so the no-material element's id is written when there
            // is one.
            Element matElement = RrxMaterialsManager.instance().NoMaterialElement;

            if (matElement != null)
            {
                scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleMaterialId, matElement.Id);
            }


            // Repeat material name as surface name
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleSubareaSurfaceName, naString);

            // Room rows have no comments or description.
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleComments, naString);

            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleDescription, naString);

            // Set Room No category string
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleMainCategory, resourceManager.getString("Str_Rooms"));

            // Set Row type
            scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleSubcategory, resourceManager.getString("CalculationType_PropExportToScheduleAllRoomQuantities"));

            // Set surface host and decomposition
            string sourceDocTitle = "";
            // Both titles start empty but are set to null below before extractLinkInfo fills them.
            string dataLinkTitle = sourceDocTitle;
            string dataVisTitle = dataLinkTitle;

            // The room's own document title goes into the project column first.
            if ((this.mRoom != null) && (this.mRoom.Document != null) && (this.mRoom.Document.Title != null))
            {
                sourceDocTitle = this.mRoom.Document.Title;
            }

            // The room's own document title is written first, then overwritten below when the room
            // comes from a link.
            ResultStatus result = scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleProject, sourceDocTitle);

            dataLinkTitle = null;
            dataVisTitle = null;

            // Get room quantity data
            RrxRoomQuantityData calcRoomData = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle.getRoomQuantityData(this.mRoom, false);

            // Without a link only the room's own document title is written and the link column is
            // left untouched.
            if (linkInstance != null)
            {
                // extractLinkInfo writes the visible title into dataVisTitle and the link title
                // into dataLinkTitle, both reset to null just before.
                RrxUtil.extractLinkInfo(linkInstance, ref dataVisTitle, ref dataLinkTitle);
                scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleLink, dataLinkTitle);
                // The project column is written again with the visible title from the link, and
                // this write's status becomes the result.
                result = scheduleParametersManager.setParameter(scheduleTag, Parameters.kRbiScheduleProject, dataVisTitle);
            }

            // The status of the last project-title write.
            return result;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Room property
        /// </summary>
        public Room Room
        {
            get
            {
                return (this.mRoom);
            }
            set
            {
                // Changing the room changes where later rows are placed and how CompareTo orders
                // this instance; the totals map is not recalculated.
                this.mRoom = value;
            }
        }

        /// <summary>
        /// Totals map property
        /// </summary>
        public RrxMap TotalsMap
        {
            get
            {
                return (this.mTotalsMap);
            }
            set
            {
                // A replaced map is used as it is by setParameters; a null map makes
                // calculateTotals return kInvalidInput.
                this.mTotalsMap = value;
            }
        }

        /// <summary>
        /// RevitLinkInstance property
        /// </summary>
        public RevitLinkInstance LinkInstance
        {
            get
            {
                return (this.mLinkInstance);
            }
            set
            {
                // Read by setParameters on the next export; the totals passes take the link from
                // the room data instead.
                this.mLinkInstance = value;
            }
        }

        #endregion

        /// <summary>
        /// Follows the standard dispose pattern; there is no finalizer, and releaseResources holds
        /// nothing at present.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // releaseResources runs only for an explicit Dispose call.
                releaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization follows the standard pattern, so a finalizer added in a
            // subclass is not run after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        private void releaseResources()
        {
        }
    }
}
