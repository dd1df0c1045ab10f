/*
 * Computes the wall surfaces of each selected room as one step of the room quantity calculation.
 * init sets the compute flags and gives each room a progress budget from its boundary segment
 * count. runAlgorithmStandard runs the base step and collects wall opening bodies. Then, for each
 * valid room with a material style, it clears and rebuilds the room's wall surfaces: the faces
 * where the room body touches walls, split at T-walls and columns, with opening, column, beam,
 * T-wall, slab and niche subareas. During the room loop the static mActiveAlgorithm points at the
 * running instance, so static helpers can add surfaces through it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.RrxUtils;
using Jalranix.RrxData;
using Jalranix.RrxGeometry;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxDiagnosis;

namespace Jalranix.RrxDataManagers
{
    public partial class RrxAlgorithmComputeWallSurfaces : RrxAlgorithmStandard
    {
        /// <summary>
        /// Creates the member containers and gives the step its id, as the floor and slab steps
        /// (the German VOB algorithm attaches its wall child to it by that id).
        /// </summary>
        public RrxAlgorithmComputeWallSurfaces()
        {
            mnId = (int)RoomBookAlgorithm.kAlgorithmComputeWallSurfaces;
            // Filled by init with each room's step budget, keyed by the room's integer element id;
            // makeStep reads it back with that same key.
            mRoomToSegmentCountMap = new RrxMap();
            // Filled by runAlgorithmStandard with the number of wall elements each room's cache
            // holds, keyed like the segment map; makeStep2ForRoom spends it as the room's budget
            // on the second progress bar.
            mRoomToWallCountMap = new RrxMap();
        }

        /// <summary>
        /// Points at the instance whose room loop is running and is set back to null after that
        /// loop. computeSlabInsideRoomSubareas is static, so it reaches the instance method
        /// addWallSurface through this field.
        /// </summary>
        protected static RrxAlgorithmComputeWallSurfaces mActiveAlgorithm = null;
        /// <summary>
        /// The three flags are set by init from the calculation range style. The floor flag is only
        /// set when walls are not calculated, because it sits in the else branch of the wall test.
        /// In runAlgorithmStandard the floor flag gates the per-wall opening search, the wall flag
        /// gates all surface building, and the ceiling flag adds the beam and brace pass.
        /// </summary>
        protected Boolean mbComputeWallSurfaces;
        protected Boolean mbComputeDataForFloorSurface;
        protected Boolean mbComputeDataForCeilingSurface;
        protected readonly RrxMap mRoomToSegmentCountMap;
        protected readonly RrxMap mRoomToWallCountMap;
        /// <summary>
        /// Room whose step budget makeStep is spending, and how many of its steps remain; a change
        /// of room id spends the remaining steps first.
        /// </summary>
        protected int mnLastRoomId;
        protected int mnLastRoomSteps;
        /// <summary>
        /// The same pair for the second progress bar, spent by makeStep2ForRoom from the wall count
        /// map.
        /// </summary>
        protected int mnLastProgBar2RoomId;
        protected int mnLastProgBar2RoomSteps;

        /// <summary>
        /// Prepares the run. It returns kNullReference without a current calculation style and sets
        /// the compute flags. When any flag is set, it totals mStepNumber over the selected rooms
        /// and records each room's budget. A budget is the room's boundary segment count plus
        /// three: a room with 6 segments gets 9 steps, while a room with no segments gets 0 rather
        /// than 3.
        /// </summary>
        public override ResultStatus init()
        {
            int nStepsPerRoom;
            RrxRoomQuantityCalculationStyle roomQuantityCalculationStyle = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;

            if (roomQuantityCalculationStyle == null)
            {
                return ResultStatus.kNullReference;
            }

            if (roomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kWall))
            {
                mbComputeWallSurfaces = true;
            }
            else if (roomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kFloor))
            {
                mbComputeDataForFloorSurface = true;
            }

            if (roomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kCeiling))
            {
                mbComputeDataForCeilingSurface = true;
            }

            // With nothing to compute the method returns before mStepNumber and the budget map are
            // reset.
            if (!mbComputeWallSurfaces && !mbComputeDataForFloorSurface && !mbComputeDataForCeilingSurface)
            {
                return ResultStatus.kOk; // nothing to compute
            }

            mStepNumber = 0;
            // Emptying the map first keeps the budgets of rooms from an earlier run from being
            // found by makeStep.
            mRoomToSegmentCountMap.removeAll();

            foreach (Room element in roomQuantityCalculationStyle.Selection.RoomSelection)
            {
                // Null entries in the selection are skipped and add no steps.
                if (element == null)
                {
                    continue;
                }

                // The extra three steps are added only when the room has boundary segments; the
                // sum of all budgets becomes mStepNumber, the base step's total.
                nStepsPerRoom = RrxUtil.getRoomSegmentCount(element);
                if (nStepsPerRoom > 0)
                {
                    nStepsPerRoom += 3;
                }

                mStepNumber += nStepsPerRoom;
                mRoomToSegmentCountMap.add(element.Id.IntegerValue, nStepsPerRoom);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Lets the base step finish its own end work first, then empties the per-room budget map
        /// that init filled.
        /// </summary>
        public override ResultStatus end()
        {
            base.end();
            mRoomToSegmentCountMap.deleteAll();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Runs the whole wall surface pass. The base run goes first. After it, every cached wall
        /// gets its opening bodies, and a wall count per room sizes the second progress bar. Each
        /// valid room with a material style then has its wall surfaces rebuilt in a fixed order,
        /// ending with an area update on every surface. The status returned is the one left by the
        /// last call that set it.
        /// </summary>
        public override ResultStatus runAlgorithmStandard()
        {
            ResultStatus resultStatus;
            RrxRoomQuantityCalculationStyle calculationStyle = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;
            
            // Without a current calculation style nothing runs, not even the base step.
            if (calculationStyle == null)
            {
                return ResultStatus.kNullReference;
            }
            // A cancelled base step is reported as success, so callers do not treat a user cancel
            // as an error. (The base's run has run the sub-algorithms already and calls this
            // step: calling it here again recursed without end.)
            resultStatus = base.runAlgorithmStandard();
            if (resultStatus == ResultStatus.kTransactionAborted)
            {
                return ResultStatus.kOk;
            }

            int i, size;

            // Gathers the opening bodies of every cached wall before any room is handled, since
            // findOpeningsForElements(RrxCacheWallData) only works on walls whose OpeningBodies
            // array is not empty. Each call's status overwrites the previous one.
            i = 0;
            size = RrxRoomQuantityCalculationManager.instance().CacheElementData.size();
            for (; i < size; i++)
            {
                // The as-cast gives null for cache entries of other kinds; those, and entries
                // whose element is not a wall, are passed over.
                RrxCacheWallData wallCacheData = RrxRoomQuantityCalculationManager.instance().CacheElementData.getAt(i) as RrxCacheWallData;
                if (wallCacheData != null && RrxUtil.isWall(wallCacheData.Element))
                {
                    resultStatus = wallCacheData.getOpeningBodies();
                }
            }
            // Rebuilt on each run; rooms without cache data get no entry and add nothing to
            // nWalls.
            mRoomToWallCountMap.removeAll();
            int nWalls = 0;
            foreach (Element element in calculationStyle.Selection.RoomSelection)
            {
                Room room = element as Room;
                if (room == null)
                {
                    continue;
                }

                RrxRoomCacheData roomCacheData = RrxRoomQuantityCalculationManager.instance().getRoomCacheData(room, false);
                if (roomCacheData == null)
                {
                    continue;
                }
                nWalls += roomCacheData.WallElements.Size;
                mRoomToWallCountMap.add(room.Id.IntegerValue, roomCacheData.WallElements.Size);
            }

            // The second bar gets seven ticks per room plus one per wall. A room's pass makes
            // seven makeStep2 calls when walls and ceilings are both computed: one at the top of
            // the loop and six in the wall branch. Per-wall ticks come through makeStep2ForRoom,
            // capped at the room's wall count. Example: 3 rooms with 4, 5 and 6 walls give 3 * 7 +
            // 15 = 36 ticks.
            resetProgressBar2(calculationStyle.Selection.RoomSelection.Size * 7 + nWalls, RrxUiConvertRmq.roomQuantityOperationString(ERoomQuantityOperations.eAlgorithmComputeWallSurfaces));
            // Set before the loop so that computeSlabInsideRoomSubareas, called statically below,
            // can add surfaces through this instance; cleared again after the loop.
            RrxAlgorithmComputeWallSurfaces.mActiveAlgorithm = this;
            foreach (Element element in calculationStyle.Selection.RoomSelection)
            {
                // Ticked before the null check, so skipped selection entries still advance the
                // bar.
                this.makeStep2();
                Room room = element as Room;
                if (room == null)
                {
                    continue;
                }
                // The log writer spans one room's work and is disposed when the using block ends,
                // also when a step inside throws.
                using (RrxLogWriter rrxLogWriter = new RrxLogWriter("RBI Compute walls for room" + " ElementId = " + room.Id.IntegerValue.ToString()))
                {
                    RrxRoomCacheData roomCacheData = RrxRoomQuantityCalculationManager.instance().getRoomCacheData(room, false);
                    if (roomCacheData != null)
                    {
                        // Rooms without a material style keep their previous quantity data
                        // untouched.
                        if (RrxMaterialsManager.instance().getMaterialStyleFromRoom(room) != null)
                        {
                            RrxRoomQuantityData roomQuantityData = calculationStyle.getRoomQuantityData(room, true);
                            if (roomQuantityData != null)
                            {
                                // Cleared before rebuilding, so running the step again does not
                                // add a room's faces twice; for a room that is not valid the
                                // surfaces stay empty.
                                roomQuantityData.WallSurfaces.removeAll();
                                if (RrxRoomManagerBase.instanceBase().getRoomState(room) == RoomState.kValid)
                                {
                                    // First step of the room's budget; the first call with a new
                                    // room id also spends the previous room's unspent steps.
                                    this.makeStep(room.Id.IntegerValue);
                                    int structuralElementsNumber = roomCacheData.WallElements.Size;
                                    if (this.mbComputeDataForFloorSurface)
                                    {
                                        // Floor pass: for each wall of the room, the wall's doors,
                                        // windows, openings and embedded curtain walls are matched
                                        // to its opening bodies. The progress tick comes before
                                        // the null check, so every wall slot is counted.
                                        for (int l = 0; l < structuralElementsNumber; l++)
                                        {
                                            Element wall = roomCacheData.WallElements.getElementAt(l);
                                            this.makeStep2ForRoom(room.Id.IntegerValue);
                                            if (wall == null)
                                            {
                                                continue;
                                            }
                                            // The wall's cache data, whose opening bodies are
                                            // shared out among its hosted elements by the call
                                            // below.
                                            RrxCacheWallData wallCacheData = RrxRoomQuantityCalculationManager.instance().getWallCacheData(wall);
                                            if (wallCacheData != null)
                                            {
                                                resultStatus = this.findOpeningsForElements(wallCacheData);
                                            }
                                        }
                                        this.makeStep(room.Id.IntegerValue);
                                    }
                                    if (this.mbComputeWallSurfaces)
                                    {
                                        // The net closed shell is computed first.
                                        // detectAndEliminateInteriorRoomVolumes reads and replaces
                                        // roomCacheData.FullRoomClosedShellNet, and getRoomBody
                                        // and getStructuralElementAndRoomBodies use that shell.
                                        resultStatus = RrxRoomQuantityCalculationManager.instance().computeFullRoomClosedShellNet(room, roomCacheData);
                                        resultStatus = this.detectAndEliminateInteriorRoomVolumes(room, roomCacheData);
                                        // Walls first, then the FWall elements; addWallSurfaces
                                        // removes from the array it is given each wall that
                                        // addWallSurface ignores.
                                        resultStatus = this.addWallSurfaces(room, roomQuantityData, roomCacheData, roomCacheData.WallElements);
                                        resultStatus = this.addWallSurfaces(room, roomQuantityData, roomCacheData, roomCacheData.FWallElements);
                                        this.makeStep2();
                                        // Column subareas need the faces added above, since
                                        // detectStructuralElementTouchingWallElements looks the
                                        // faces up in roomQuantityData.WallSurfaces.
                                        resultStatus = this.computeStructuralSubareas(roomCacheData, roomQuantityData, roomCacheData.ColumnElements);
                                        this.makeStep(room.Id.IntegerValue);
                                        if (this.mbComputeDataForCeilingSurface)
                                        {
                                            this.makeStep2();
                                            // Beams and braces only when ceilings are computed;
                                            // computeStructuralSubareas tells this list from the
                                            // column list by comparing it with
                                            // roomCacheData.BeamBraceElements.
                                            resultStatus = this.computeStructuralSubareas(roomCacheData, roomQuantityData, roomCacheData.BeamBraceElements);
                                            this.makeStep(room.Id.IntegerValue);
                                        }
                                        this.makeStep2();
                                        // T-wall and H-wall subareas, added to faces of the owner
                                        // walls built above.
                                        resultStatus = this.computeTWallSubareas(roomCacheData, roomQuantityData);
                                        this.makeStep(room.Id.IntegerValue);
                                        this.makeStep2();
                                        // Static call; it reaches addWallSurface through
                                        // mActiveAlgorithm, set before the loop.
                                        resultStatus = RrxAlgorithmComputeWallSurfaces.computeSlabInsideRoomSubareas(room);
                                        this.makeStep2();
                                        // Runs after every face exists, since it adds each niche's
                                        // subarea to the face recorded in the niche data.
                                        resultStatus = this.computeNicheSubareas(roomCacheData);
                                        this.makeStep2();
                                        // Final pass over all the room's surfaces: area first,
                                        // then the quantity parameters that follow from it.
                                        // Entries that are not RrxSurfaceData are skipped.
                                        for (int m = 0; m < roomQuantityData.WallSurfaces.size(); m++)
                                        {
                                            RrxSurfaceData rrxSurfaceData = roomQuantityData.WallSurfaces.getAt(m) as RrxSurfaceData;
                                            if (rrxSurfaceData == null)
                                            {
                                                continue;
                                            }
                                            resultStatus = rrxSurfaceData.updateArea();
                                            resultStatus = rrxSurfaceData.adjustQuantityParameters();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The bar is completed and the static pointer cleared; the returned status is whatever
            // the last step of the last handled room left.
            completeProgressBar2();
            RrxAlgorithmComputeWallSurfaces.mActiveAlgorithm = null;
            return resultStatus;
        }

        /// <summary>
        /// Matches each element of elems to one of the wall's opening bodies and records the match
        /// on the element's door cache data, together with wallId. Doors, windows and embedded
        /// curtain walls use their cached body; when no opening body meets it, they fall back to a
        /// box from getFamilyInstanceVirtualBody. Wall openings are extruded from their boundary
        /// points. Generic model openings use the box when their cached body is missing or has zero
        /// volume, and are shifted up and tried again when their elevation is negative. Elements
        /// with no match are left as they are.
        /// </summary>
        public ResultStatus findOpeningsForElements(RrxArray openings, RrxElementIdArray elems, ElementId wallId)
        {
            ResultStatus resultStatus;
            CurveArray curveArray = null;
            RrxBody virtualBody = null;
            RrxBody openingBody = null;
            double num = 0.0;

            // Without opening bodies there is nothing to match against.
            if (openings == null)
            {
                return ResultStatus.kNullReference;
            }

            foreach (Element element in elems)
            {
                if (element == null)
                {
                    continue;
                }
                // Elements without a category are skipped before any type test.
                if (element.Category == null)
                {
                    continue;
                }

                // The elevation is read for every element but only used by the generic model
                // opening branch.
                Parameter parameter = element.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM);
                if (parameter != null)
                {
                    num = parameter.AsDouble();
                }
                // Curtain walls embedded in the wall are handled like doors and windows.
                if (RrxUtil.isDoor(element) || RrxUtil.isWindow(element) || RrxUtil.isElementEmbededCurtainWall(element))
                {
                    RrxCacheDoorData doorCacheData = RrxRoomQuantityCalculationManager.instance().getDoorCacheData(element);
                    if (doorCacheData == null)
                    {
                        continue;
                    }
                    doorCacheData.getBody();
                    if (doorCacheData.Body == null)
                    {
                        continue;
                    }
                    // findIntersectingBodies returns kFound with the opening body that shares the
                    // largest volume with the element, or kNotFound when none interferes with or
                    // touches it.
                    resultStatus = RrxAlgorithmComputeWallSurfaces.findIntersectingBodies(doorCacheData.Body, openings, ref openingBody);
                    if (resultStatus == ResultStatus.kNotFound)
                    {
                        // The cached body met no opening body, so a box of the host wall's width
                        // around the insertion point is tried instead.
                        resultStatus = RrxAlgorithmComputeWallSurfaces.getFamilyInstanceVirtualBody(element, ref virtualBody);
                        if (virtualBody == null)
                        {
                            continue;
                        }
                        resultStatus = RrxAlgorithmComputeWallSurfaces.findIntersectingBodies(virtualBody, openings, ref openingBody);
                    }
                    // openingBody is only used on kFound; on kNotFound it may hold the last
                    // candidate examined.
                    if (resultStatus == ResultStatus.kFound)
                    {
                        if (openingBody == null)
                        {
                            continue;
                        }
                        doorCacheData.setOpeningBody(openingBody, wallId);
                    }
                }
                else if (RrxUtil.isWallOpening(element))
                {
                    curveArray = null;
                    List<XYZ> points = new List<XYZ>();
                    // The opening's boundary curves are turned into points and extruded into a
                    // body, which is then compared with the wall's opening bodies.
                    resultStatus = RrxGeometryUtils.getOpeningBoundary(element, ref curveArray);
                    resultStatus = RrxGeometryUtils.getPointsFromCurves(curveArray, points);
                    virtualBody = new RrxBody();
                    resultStatus = virtualBody.extrude(points, null);
                    resultStatus = RrxAlgorithmComputeWallSurfaces.findIntersectingBodies(virtualBody, openings, ref openingBody);
                    if (resultStatus == ResultStatus.kFound)
                    {
                        if (openingBody == null)
                        {
                            continue;
                        }
                        // The cache data is looked up only after a match, so a wall opening
                        // without cache data is matched but nothing is recorded.
                        RrxCacheDoorData doorCacheData2 = RrxRoomQuantityCalculationManager.instance().getDoorCacheData(element);
                        if (doorCacheData2 == null)
                        {
                            continue;
                        }
                        doorCacheData2.setOpeningBody(openingBody, wallId);
                    }
                }
                else if (RrxUtil.isGenericModelOpening(element))
                {
                    RrxCacheDoorData doorCacheData3 = RrxRoomQuantityCalculationManager.instance().getDoorCacheData(element);
                    if (doorCacheData3 == null)
                    {
                        continue;
                    }
                    doorCacheData3.getBody();
                    // A missing or zero-volume cached body is replaced by the box, which is stored
                    // back in the cache, so later searches use the box too.
                    if (doorCacheData3.Body == null || (doorCacheData3.Body != null && RrxUtilDb.isEqual(doorCacheData3.Body.Volume, 0.0)))
                    {
                        resultStatus = RrxAlgorithmComputeWallSurfaces.getFamilyInstanceVirtualBody(element, ref virtualBody);
                        if (virtualBody == null)
                        {
                            continue;
                        }
                        doorCacheData3.Body = virtualBody;
                    }
                    resultStatus = RrxAlgorithmComputeWallSurfaces.findIntersectingBodies(doorCacheData3.Body, openings, ref openingBody);
                    if (resultStatus == ResultStatus.kFound)
                    {
                        if (openingBody == null)
                        {
                            continue;
                        }
                        doorCacheData3.setOpeningBody(openingBody, wallId);
                    }
                    else if (num < 0.0)
                    {
                        RrxBody body = doorCacheData3.Body;
                        if (body == null)
                        {
                            // This return ends the whole loop, unlike the skips above.
                            return ResultStatus.kNullReference;
                        }
                        Transform transform = Transform.CreateTranslation(new XYZ(0.0, 0.0, -num));
                        body.transform(transform);
                        resultStatus = RrxAlgorithmComputeWallSurfaces.findIntersectingBodies(body, openings, ref openingBody);
                        if (resultStatus == ResultStatus.kFound)
                        {
                            if (openingBody == null)
                            {
                                continue;
                            }
                            doorCacheData3.setOpeningBody(openingBody, wallId);
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Assigns opening bodies to all hosted elements of one wall, then shares out opening
        /// bodies used by several elements. It works only when the wall has opening bodies and
        /// either is not initialised yet or has elements with more than one host; otherwise it
        /// returns kOk at once. The initialised flag is set before the work, so a second call for
        /// the same wall does nothing unless elements have multiple hosts.
        /// </summary>
        public ResultStatus findOpeningsForElements(RrxCacheWallData cacheWallData)
        {
            ResultStatus resultStatus;
            using (RrxMap rrxMap = new RrxMap())
            {
                List<RrxBody> groupBodies = new List<RrxBody>();
                List<List<Element>> groupMembers = new List<List<Element>>();

                if (cacheWallData == null)
                {
                    return ResultStatus.kNullReference;
                }

                if (cacheWallData.OpeningBodies.size() > 0 && (!cacheWallData.OpeningBodyInitialised || cacheWallData.HasElemsWithMultipleHosts))
                {
                    cacheWallData.OpeningBodyInitialised = true;
                    // Doors, windows, openings and embedded curtain walls are matched in that
                    // order; only the last call's status is kept.
                    this.findOpeningsForElements(cacheWallData.OpeningBodies, cacheWallData.Doors, cacheWallData.ElementId);
                    this.findOpeningsForElements(cacheWallData.OpeningBodies, cacheWallData.Windows, cacheWallData.ElementId);
                    this.findOpeningsForElements(cacheWallData.OpeningBodies, cacheWallData.Openings, cacheWallData.ElementId);
                    resultStatus = this.findOpeningsForElements(cacheWallData.OpeningBodies, cacheWallData.EmbededCurtainWalls, cacheWallData.ElementId);
                    // The sharing order is openings, windows, embedded curtain walls, then doors.
                    // It decides who gets a shared opening body first, since each later member
                    // only gets what earlier members left.
                    List<Element> orderedElements = new List<Element>();
                    foreach (Element opening in cacheWallData.Openings)
                    {
                        if (opening == null)
                        {
                            continue;
                        }
                        orderedElements.Add(opening);
                    }
                    foreach (Element window in cacheWallData.Windows)
                    {
                        if (window == null)
                        {
                            continue;
                        }
                        orderedElements.Add(window);
                    }
                    foreach (Element curtainWall in cacheWallData.EmbededCurtainWalls)
                    {
                        if (curtainWall == null)
                        {
                            continue;
                        }
                        orderedElements.Add(curtainWall);
                    }
                    foreach (Element door in cacheWallData.Doors)
                    {
                        if (door == null)
                        {
                            continue;
                        }
                        orderedElements.Add(door);
                    }
                    foreach (Element element in orderedElements)
                    {
                        RrxCacheDoorData doorCacheData = RrxRoomQuantityCalculationManager.instance().getDoorCacheData(element);
                        if (doorCacheData == null)
                        {
                            continue;
                        }
                        // Groups by opening body: the element joins the first group whose body
                        // interferes with its own opening body, and otherwise starts a new group
                        // with its opening body as the group body. Example: a window and a door
                        // whose opening bodies interfere end up in one group, headed by the
                        // window's body.
                        int num = 0;
                        int count = groupBodies.Count;
                        // Each element is compared with the body that started each group, not with
                        // every member.
                        while (num < count && groupBodies[num].bodyInterfere(doorCacheData.OpeningBody) != RrxBodyInterferenceType.kBodiesInterfere)
                        {
                            num++;
                        }
                        int groupIndex;
                        if (num == count)
                        {
                            groupBodies.Add(doorCacheData.OpeningBody);
                            groupMembers.Add(new List<Element>());
                            groupIndex = groupBodies.Count - 1;
                        }
                        else
                        {
                            groupIndex = num;
                        }
                        groupMembers[groupIndex].Add(element);
                    }

                    if (0 < groupBodies.Count)
                    {
                        int num = 0;
                        int count = groupBodies.Count;
                        do
                        {
                            // Each group is shared out from a copy of its group body; the member
                            // of a one-element group keeps its opening body as it is.
                            RrxBody remainder = new RrxBody(groupBodies[num]);
                            List<Element> members = groupMembers[num];
                            if (members.Count > 1)
                            {
                                foreach (Element member in members)
                                {
                                    RrxCacheDoorData memberCacheData = RrxRoomQuantityCalculationManager.instance().getDoorCacheData(member);
                                    if (memberCacheData == null)
                                    {
                                        continue;
                                    }
                                    // The member's opening body is recomputed against the wall,
                                    // cut to what is left of the group body and stored; then that
                                    // part is taken off the remainder. Example: for two windows
                                    // sharing one body, the first takes its overlap with the whole
                                    // body, the second only its overlap with the rest.
                                    resultStatus = memberCacheData.computeOpeningBody(cacheWallData);
                                    if (memberCacheData.OpeningBody != null)
                                    {
                                        RrxBody clipped = memberCacheData.OpeningBody.boolOper(remainder, RrxBoolOperType.kBoolOperIntersect);
                                        if (clipped != null)
                                        {
                                            memberCacheData.setOpeningBody(clipped, cacheWallData.ElementId);
                                            // clipped is disposed right after being handed over,
                                            // and the subtraction below works on the member's
                                            // stored OpeningBody.
                                            clipped.Dispose();

                                            RrxBody reduced = remainder.boolOper(memberCacheData.OpeningBody, RrxBoolOperType.kBoolOperSubtract);
                                            if (reduced != null)
                                            {
                                                if (remainder != null)
                                                {
                                                    remainder.Dispose();
                                                }
                                                remainder = reduced;
                                            }
                                        }
                                    }
                                }
                            }
                            // The remainder, whether the first copy or a reduced body, is disposed
                            // at the end of each group.
                            if (remainder != null)
                            {
                                remainder.Dispose();
                            }
                        }
                        while (++num < count);
                    }
                    // Status of the last call that set it: the curtain wall search or the last
                    // recomputed opening body.
                    return resultStatus;
                }
                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Splits the touch data of a wall's faces at the T-walls and H-walls the wall owns and at
        /// the room's columns. On each planar face, the touch profile loses the profiles where
        /// those bodies touch the wall in the same plane. Each remaining outer ring becomes a face
        /// entry of its own, with the void rings inside it, and faces that are not planar are kept
        /// whole. The split list replaces touchingProfileList. The list is left as it is when there
        /// are no such T-walls, H-walls or columns, or when the wall's location curve is not a
        /// line.
        /// </summary>
        public ResultStatus splitFaceWithTWalls(Element elem, RrxRoomQuantityData roomQuantityData, RrxRoomCacheData roomCacheData, bool bHasSubAreas, ref RrxArray touchingProfileList, RrxWallSurfaceData wallSurfaceData)
        {
            ResultStatus resultStatus = ResultStatus.kOk;
            Curve locationCurve = null;
            int size = roomCacheData.TWallElements.size();
            bool result = false;
            List<RrxWallTData> list = new List<RrxWallTData>();

            if (touchingProfileList == null)
            {
                return ResultStatus.kNullReference;
            }

            RrxCacheWallData rrxCacheWallData = RrxRoomQuantityCalculationManager.instance().getElementCacheData(elem) as RrxCacheWallData;
            for (int i = 0; i < size; i++)
            {
                // An entry counts when its owner is this very wall, compared by integer element
                // id.
                RrxWallTData rrxWallTData = roomCacheData.TWallElements.getAt(i) as RrxWallTData;
                if (rrxWallTData != null && rrxWallTData.WallOwnerTId != null && !(rrxWallTData.WallOwnerTId.ElementId == null) && rrxWallTData.WallOwnerTId.ElementId.IntegerValue == elem.Id.IntegerValue)
                {
                    result = true;
                    list.Add(rrxWallTData);
                }
            }
            int hWallCount = roomCacheData.HWallElements.size();
            locationCurve = null;
            RrxGeometryUtils.getWallLocationCurve(elem, ref locationCurve);
            // Walls whose location curve is not a Line are returned unsplit, before the H-walls
            // are looked at.
            if (locationCurve != null && locationCurve.GetType() != typeof(Line))
            {
                return ResultStatus.kOk;
            }
            for (int j = 0; j < hWallCount; j++)
            {
                RrxWallTData hWallData = roomCacheData.HWallElements.getAt(j) as RrxWallTData;
                if (hWallData != null && hWallData.WallOwnerTId != null && !(hWallData.WallOwnerTId.ElementId == null) && hWallData.WallOwnerTId.ElementId.IntegerValue == elem.Id.IntegerValue)
                {
                    result = true;
                    list.Add(hWallData);
                }
            }

            // result is true only when list holds entries, so this block runs when this wall owns
            // T-walls or H-walls or when the room has columns.
            if (result || roomCacheData.ColumnElements.Size > 0)
            {
                int faceCount = touchingProfileList.size();
                using (ElementSet elementSet = new ElementSet())
                {
                    List<RrxGeProfile> subtractedProfiles = new List<RrxGeProfile>();
                    // The new list. Face entries that are null or have no touch data are not
                    // copied into it and so drop out.
                    RrxArray rrxArray = new RrxArray(false, false, 0);
                    for (int k = 0; k < faceCount; k++)
                    {
                        RrxFaceBodyTouchData rrxFaceBodyTouchData = touchingProfileList.getAt(k) as RrxFaceBodyTouchData;
                        if (rrxFaceBodyTouchData != null && rrxFaceBodyTouchData.BodyTouchDataArray != null)
                        {
                            RrxArray bodyTouchDataArray = rrxFaceBodyTouchData.BodyTouchDataArray;
                            // A face of any type other than PlanarFace is copied unchanged; an
                            // entry without a face goes on to the split.
                            if (rrxFaceBodyTouchData.Face != null && rrxFaceBodyTouchData.Face.GetType() != typeof(PlanarFace))
                            {
                                rrxArray.add(rrxFaceBodyTouchData);
                            }
                            else
                            {
                                RrxGeProfile rrxGeProfile = new RrxGeProfile();
                                RrxGeProfile voidRings = new RrxGeProfile();
                                int touchCount = bodyTouchDataArray.size();
                                for (int l = 0; l < touchCount; l++)
                                {
                                    RrxBodyTouchData rrxBodyTouchData = bodyTouchDataArray.getAt(l) as RrxBodyTouchData;
                                    if (rrxBodyTouchData != null && rrxBodyTouchData.Profile != null)
                                    {
                                        rrxGeProfile.addRingsFrom(rrxBodyTouchData.Profile);
                                        // The list of subtracted profiles is rebuilt for each
                                        // touch, so only this touch's cut pieces can be merged
                                        // back below.
                                        subtractedProfiles.Clear();
                                        foreach (RrxWallTData tWall in list)
                                        {
                                            if (tWall.Body == null)
                                            {
                                                continue;
                                            }
                                            // A copy of the T-wall body is used, so the cached
                                            // body is not cut.
                                            using (RrxBody rrxBody = new RrxBody(tWall.Body))
                                            {
                                                // Only a T-wall reaching below the room's full
                                                // closed shell is cut to that shell; one that only
                                                // reaches higher is kept whole.
                                                if (RrxUtilDb.isSmaller(rrxBody.BoundingBox.Min.Z, roomCacheData.FullRoomClosedShell.BoundingBox.Min.Z))
                                                {
                                                    using (RrxBody roomShell = new RrxBody(roomCacheData.FullRoomClosedShell))
                                                    {
                                                        RrxBody clippedBody = rrxBody.boolOper(roomShell, RrxBoolOperType.kBoolOperIntersect);
                                                        if (clippedBody != null)
                                                        {
                                                            rrxBody.op_Assign(clippedBody);
                                                        }
                                                    }
                                                }
                                                RrxArray wallTouches = new RrxArray(false, false, 0);
                                                rrxBody.getTouchingProfiles(rrxCacheWallData.Body, wallTouches, true);
                                                for (int m = 0; m < wallTouches.size(); m++)
                                                {
                                                    RrxBodyTouchData wallTouch = wallTouches.getAt(m) as RrxBodyTouchData;
                                                    // Only profiles in the same plane as this touch,
                                                    // with the same origin and the same normal, are
                                                    // subtracted; touches on other planes of the wall
                                                    // are ignored.
                                                    if (wallTouch != null && wallTouch.Profile != null && RrxUtil.compare(wallTouch.Plane.Origin, rrxBodyTouchData.Plane.Origin) == CompareStatus.kEquals && RrxUtil.compare(wallTouch.Plane.Normal, rrxBodyTouchData.Plane.Normal) == CompareStatus.kEquals)
                                                    {
                                                        resultStatus = rrxGeProfile.subtractProfile2(wallTouch.Profile);
                                                        subtractedProfiles.Add(wallTouch.Profile);
                                                    }
                                                }
                                            }
                                        }
                                        foreach (Element column in roomCacheData.ColumnElements)
                                        {
                                            if (column == null)
                                            {
                                                continue;
                                            }
                                            RrxCacheElementData elementCacheData = RrxRoomQuantityCalculationManager.instance().getElementCacheData(column);
                                            if (elementCacheData == null)
                                            {
                                                continue;
                                            }
                                            if (elementCacheData.Body == null)
                                            {
                                                continue;
                                            }
                                            using (RrxBody columnBody = new RrxBody(elementCacheData.Body))
                                            {
                                                // The column copy loses its part inside the wall,
                                                // and is cut to the room shell when it reaches below
                                                // or above it, before its touches on the wall are
                                                // found.
                                                columnBody.boolOper2(rrxCacheWallData.Body, RrxBoolOperType.kBoolOperSubtract);
                                                if (RrxUtilDb.isSmaller(columnBody.BoundingBox.Min.Z, roomCacheData.FullRoomClosedShell.BoundingBox.Min.Z) || RrxUtilDb.isBigger(columnBody.BoundingBox.Max.Z, roomCacheData.FullRoomClosedShell.BoundingBox.Max.Z))
                                                {
                                                    using (RrxBody roomShell = new RrxBody(roomCacheData.FullRoomClosedShell))
                                                    {
                                                        RrxBody clippedBody = columnBody.boolOper(roomShell, RrxBoolOperType.kBoolOperIntersect);
                                                        if (clippedBody != null)
                                                        {
                                                            columnBody.op_Assign(clippedBody);
                                                        }
                                                    }
                                                }
                                                // Touches of the cut column with the wall body; only
                                                // those in this touch's plane are subtracted.
                                                RrxArray columnTouches = new RrxArray(false, false, -1);
                                                columnBody.getTouchingProfiles(rrxCacheWallData.Body, columnTouches, true);
                                                for (int num = 0; num < columnTouches.size(); num++)
                                                {
                                                    RrxBodyTouchData columnTouch = columnTouches.getAt(num) as RrxBodyTouchData;
                                                    if (columnTouch == null || columnTouch.Profile == null)
                                                    {
                                                        continue;
                                                    }
                                                    if (RrxUtil.compare(columnTouch.Plane.Origin, rrxBodyTouchData.Plane.Origin) == CompareStatus.kEquals && RrxUtil.compare(columnTouch.Plane.Normal, rrxBodyTouchData.Plane.Normal) == CompareStatus.kEquals)
                                                    {
                                                        resultStatus = rrxGeProfile.subtractProfile2(columnTouch.Profile);
                                                        subtractedProfiles.Add(columnTouch.Profile);
                                                    }
                                                }
                                            }
                                        }
                                        if (rrxGeProfile != null)
                                        {
                                            // Void rings are moved out of the profile, from the
                                            // back so removal does not shift unvisited rings, and
                                            // kept to be handed to the outer ring that contains
                                            // them.
                                            for (int i = rrxGeProfile.ringCount() - 1; i >= 0; i--)
                                            {
                                                RrxGeRing ring = rrxGeProfile[i];
                                                if (ring != null && ring.IsVoid)
                                                {
                                                    rrxGeProfile.removeRingAt(i);
                                                    voidRings.addRing(ring);
                                                }
                                            }
                                            RrxGeProfile outerContour = rrxGeProfile.getOuterContour();
                                            // Inside this block there are T-walls, H-walls or
                                            // columns, so the condition holds and the outer
                                            // contour replaces the profile; a null contour yields
                                            // no pieces for this touch.
                                            if (outerContour != null || list.Count > 0 || roomCacheData.ColumnElements.Size > 0)
                                            {
                                                rrxGeProfile = outerContour;
                                            }
                                            if (rrxGeProfile != null)
                                            {
                                                int ringCount = rrxGeProfile.ringCount();
                                                for (int j = 0; j < ringCount; j++)
                                                {
                                                    RrxGeRing rrxGeRing = rrxGeProfile[j];
                                                    if (rrxGeRing == null)
                                                    {
                                                        continue;
                                                    }
                                                    RrxGeProfile piece = new RrxGeProfile();
                                                    piece.addRing(rrxGeRing);
                                                    // Each void ring inside this outer ring is moved to
                                                    // the piece, so no void ring goes to two pieces.
                                                    for (int voidIndex = voidRings.ringCount() - 1; voidIndex >= 0; voidIndex--)
                                                    {
                                                        RrxGeRing voidRing = voidRings[voidIndex];
                                                        if (voidRing != null && voidRing.isInsideOf(rrxGeRing))
                                                        {
                                                            voidRings.removeRingAt(voidIndex);
                                                            piece.addRing(voidRing);
                                                        }
                                                    }
                                                    // A subtracted profile is merged back only if the
                                                    // union keeps the piece's ring count, so it joins
                                                    // onto the piece rather than sitting apart; it is
                                                    // then emptied, so it merges into one piece at most.
                                                    for (int n = 0; n < subtractedProfiles.Count; n++)
                                                    {
                                                        RrxGeProfile merged = piece.unionWith(subtractedProfiles[n]);
                                                        if (merged != null && merged.RingCount == piece.RingCount)
                                                        {
                                                            piece = merged;
                                                            subtractedProfiles[n].removeAllRings();
                                                        }
                                                    }
                                                    // The piece gets a touch record that copies the
                                                    // plane, plane point, transform, direction and
                                                    // projected elevation of the touch it came from.
                                                    // That record is wrapped in a face entry of the
                                                    // original face, with no split face.
                                                    RrxArray pieceTouches = new RrxArray();
                                                    RrxBodyTouchData pieceTouch = new RrxBodyTouchData();
                                                    pieceTouch.setPlane(rrxBodyTouchData.Plane.Normal, rrxBodyTouchData.Plane.Origin);
                                                    pieceTouch.Profile = piece;
                                                    pieceTouch.PlanePoint = rrxBodyTouchData.PlanePoint;
                                                    pieceTouch.Transform = rrxBodyTouchData.Transform;
                                                    pieceTouch.PlaneDirection = rrxBodyTouchData.PlaneDirection;
                                                    pieceTouch.ProjectedElevation = rrxBodyTouchData.ProjectedElevation;
                                                    pieceTouches.add(pieceTouch);
                                                    RrxFaceBodyTouchData pieceFace = new RrxFaceBodyTouchData();
                                                    pieceFace.Face = rrxFaceBodyTouchData.Face;
                                                    pieceFace.SplitFace = null;
                                                    pieceFace.BodyTouchDataArray = pieceTouches;
                                                    rrxArray.add(pieceFace);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The caller's list is replaced with the new array.
                    touchingProfileList = rrxArray;
                }
            }
            return resultStatus;
        }

        /// <summary>
        /// Adds the faces of each wall in wallIds to the room's wall surfaces, with opening
        /// subareas. A wall that addWallSurface ignores is removed from wallIds, and the index
        /// steps back so the next wall is not skipped. Example: for walls [A, B, C] with B ignored
        /// at i = 1, num is 1 and i becomes 0; B is removed, and i++ makes i = 1 point at C.
        /// </summary>
        public ResultStatus addWallSurfaces(Room room, RrxRoomQuantityData roomQuantityData, RrxRoomCacheData roomCacheData, RrxElementIdArray wallIds)
        {
            if (room == null)
            {
                return ResultStatus.kNullReference;
            }
            if (roomQuantityData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (roomCacheData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (wallIds == null)
            {
                return ResultStatus.kNullReference;
            }

            for (int i = 0; i < wallIds.Size; i++)
            {
                Element elementAt = wallIds.getElementAt(i);
                // One tick on the second bar per wall slot, capped by the room's wall count.
                this.makeStep2ForRoom(room.Id.IntegerValue);
                if (elementAt != null)
                {
                    RrxWallFaceData rrxWallFaceData = null;
                    if (this.addWallSurface(elementAt, roomQuantityData, roomCacheData, true, null, ref rrxWallFaceData) == ResultStatus.kIgnoreElement)
                    {
                        int num = i--;
                        wallIds.removeAt(num);
                    }
                    else
                    {
                        // Only walls that were kept take a step of the room's budget.
                        this.makeStep(room.Id.IntegerValue);
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Handles slabs inside the room and floors reaching into it. For each slab other than a
        /// basic ceiling, its part inside the room's full closed shell is found. Where that part
        /// touches a room wall, the touched parts of the wall's faces are hidden from their main
        /// subareas, and a face left with a main subarea below 0.0538195520835486 is removed. A
        /// slab that touches no wall is added as a surface itself, and so are floors whose top lies
        /// above the room's bottom. Exceptions are caught per element, so one failure does not stop
        /// the loop.
        /// </summary>
        public static ResultStatus computeSlabInsideRoomSubareas(Room room)
        {
            ResultStatus resultStatus;
            RrxCurveVectorBox rrxCurveVectorBox = null;
            RrxWallFaceData rrxWallFaceData = null;
            RrxArray elemTouches = null;
            RrxArray faceTouches = null;
            RrxBody slabInRoom = null;
            RrxSurfaceData rrxWallSurfaceData = null;
            RrxSurfaceSubareaData rrxSurfaceSubareaData = null;
            RrxBodyInterferenceType rrxBodyInterferenceType;
            double area = 0.0;
            bool bTouchedWall = false;

            resultStatus = ResultStatus.kOk;
            RrxRoomQuantityCalculationStyle rrxRoomQuantityCalculationStyle = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;
            if (room == null)
            {
                return ResultStatus.kNullReference;
            }
            if (rrxRoomQuantityCalculationStyle == null)
            {
                return ResultStatus.kNullReference;
            }
            RrxRoomCacheData roomCacheData = RrxRoomQuantityCalculationManager.instance().getRoomCacheData(room, false);
            if (roomCacheData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (roomCacheData.FullRoomClosedShell == null)
            {
                return ResultStatus.kNullReference;
            }
            RrxRoomQuantityData roomQuantityData = rrxRoomQuantityCalculationStyle.getRoomQuantityData(room, false);
            if (roomQuantityData == null)
            {
                return ResultStatus.kNullReference;
            }
            foreach (Element element in roomCacheData.SlabInsideRoomElements)
            {
                try
                {
                    if (element == null)
                    {
                        continue;
                    }
                    if (RrxUtil.isBasicCeiling(element))
                    {
                        continue;
                    }
                    RrxCacheFloorCeilingData floorCeilingCacheData = RrxRoomQuantityCalculationManager.instance().getFloorCeilingCacheData(element);
                    if (floorCeilingCacheData == null)
                    {
                        continue;
                    }
                    if (floorCeilingCacheData.Body == null)
                    {
                        continue;
                    }
                    // The slab's part inside the room. When it is not a valid solid, bTouchedWall
                    // stays false and the slab is added as a surface of its own below.
                    slabInRoom = roomCacheData.FullRoomClosedShell.boolOper(floorCeilingCacheData.Body, RrxBoolOperType.kBoolOperIntersect);
                    if (!RrxGeometryUtils.isValidSolid(slabInRoom))
                    {
                        bTouchedWall = false;
                        if (slabInRoom != null)
                        {
                            slabInRoom.Dispose();
                            slabInRoom = null;
                        }
                    }
                    else
                    {
                        bTouchedWall = false;
                        foreach (Element wall in roomCacheData.WallElements)
                        {
                            if (wall == null)
                            {
                                continue;
                            }
                            RrxCacheWallData wallCacheData = RrxRoomQuantityCalculationManager.instance().getWallCacheData(wall);
                            if (wallCacheData == null)
                            {
                                continue;
                            }
                            if (wallCacheData.Body == null)
                            {
                                continue;
                            }
                            rrxBodyInterferenceType = wallCacheData.Body.bodyInterfere(slabInRoom);
                            // A wall that misses the slab part is tested again with 0.01 before
                            // being skipped, so near contacts still count.
                            if (RrxBodyInterferenceType.kBodiesDoNotInterfere == rrxBodyInterferenceType)
                            {
                                rrxBodyInterferenceType = wallCacheData.Body.bodyInterfere(slabInRoom, 0.01);
                                if (RrxBodyInterferenceType.kBodiesDoNotInterfere == rrxBodyInterferenceType)
                                {
                                    continue;
                                }
                            }
                            elemTouches = null;
                            area = 0.0;
                            using (rrxCurveVectorBox = new RrxCurveVectorBox())
                            {
                                resultStatus = rrxCurveVectorBox.init(wall);
                                bool bIntersectCurve = false;
                                // Touch profiles between the wall body and the slab part; walls
                                // with no touches or zero touched area are skipped.
                                resultStatus = RrxRoomCacheData.getElementSurfaceArea(wallCacheData.Body, slabInRoom, BodyTouchComputeMode.kDefault, ref area, rrxCurveVectorBox, ref elemTouches, wall, ref bIntersectCurve);
                                if (elemTouches == null)
                                {
                                    continue;
                                }
                                if (elemTouches.size() == 0)
                                {
                                    continue;
                                }
                                if (RrxUtilDb.isEqual(area, 0.0))
                                {
                                    continue;
                                }
                                // The wall's surface built earlier in this room's pass; walls
                                // without one are skipped.
                                resultStatus = roomQuantityData.WallSurfaces.getSurfaceDataByElement(wall, ref rrxWallSurfaceData);
                                if (rrxWallSurfaceData == null)
                                {
                                    continue;
                                }
                                // Faces are visited from the back so that removing one does not
                                // shift the faces still to visit.
                                for (int faceIndex = rrxWallSurfaceData.FaceArray.size() - 1; faceIndex >= 0; faceIndex--)
                                {
                                    rrxWallFaceData = rrxWallSurfaceData.FaceArray.getAt(faceIndex) as RrxWallFaceData;
                                    if (rrxWallFaceData == null)
                                    {
                                        continue;
                                    }
                                    faceTouches = new RrxArray(false, false, -1);
                                    // Only the parts of the slab touches that lie on this face's
                                    // own touching profile.
                                    resultStatus = RrxBodyTouchData.getTouchingProfiles(rrxWallFaceData.TouchingProfile, elemTouches, faceTouches);
                                    if (faceTouches == null || faceTouches.size() == 0)
                                    {
                                        continue;
                                    }
                                    bool bSurfaceAreaIntersectElemCurve = false;
                                    area = 0.0;
                                    rrxCurveVectorBox.init(wall);
                                    resultStatus = getElementSurfaceArea(ref area, rrxCurveVectorBox, ref faceTouches, null, ref bSurfaceAreaIntersectElemCurve);
                                    rrxSurfaceSubareaData = rrxWallFaceData.getSubAreaAutomaticMain();
                                    // Those parts are hidden from the face's main automatic
                                    // subarea, and the temporary touch array is then freed.
                                    resultStatus = rrxWallFaceData.subtractHiddenSubarea(faceTouches, rrxSurfaceSubareaData);
                                    faceTouches.deleteAll();
                                    // A face whose main subarea is left below 0.0538195520835486
                                    // is dropped and disposed; bTouchedWall is still set, so the
                                    // slab itself is not added.
                                    if (rrxSurfaceSubareaData != null && rrxSurfaceSubareaData.Area < 0.0538195520835486)
                                    {
                                        rrxWallSurfaceData.FaceArray.removeAt(faceIndex);
                                        rrxWallFaceData.Dispose();
                                        rrxWallFaceData = null;
                                    }
                                    bTouchedWall = true;
                                }
                                elemTouches.deleteAll();
                            }
                        }
                    }
                    // addWallSurface is called with bHasSubAreas false, so any faces the slab gets
                    // have only their main subarea.
                    if (!bTouchedWall && mActiveAlgorithm != null)
                    {
                        resultStatus = mActiveAlgorithm.addWallSurface(element, roomQuantityData, roomCacheData, false, null, ref rrxWallFaceData);
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
            foreach (Element floor in roomCacheData.FloorElements)
            {
                try
                {
                    if (floor == null)
                    {
                        continue;
                    }
                    RrxCacheFloorCeilingData floorCeilingCacheData = RrxRoomQuantityCalculationManager.instance().getFloorCeilingCacheData(floor);
                    if (floorCeilingCacheData == null)
                    {
                        continue;
                    }
                    if (floorCeilingCacheData.Body == null)
                    {
                        continue;
                    }
                    // A floor is added when the top of its body is above the bottom of the room's
                    // full closed shell. Example: a floor topping at 0.2 in a room whose shell
                    // starts at 0.0 is added; one topping at 0.0 is not.
                    double max = floorCeilingCacheData.Body.BoundingBox.Max.Z;
                    double roomBottom = roomCacheData.FullRoomClosedShell.BoundingBox.Min.Z;
                    if (max > roomBottom)
                    {
                        resultStatus = mActiveAlgorithm.addWallSurface(floor, roomQuantityData, roomCacheData, false, null, ref rrxWallFaceData);
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Builds a box around a family instance for use when its own body meets no opening body or
        /// is missing. The side is the host wall's width, or 0.3 when the host is not a Wall. The
        /// square is centred on the insertion point, with edges along the facing and hand
        /// directions, and is extruded upward by the same width. On success, body holds the new box
        /// and the status of extrude is returned; on a missing input it returns kNullReference and
        /// leaves body as it was.
        /// </summary>
        public static ResultStatus getFamilyInstanceVirtualBody(Element elem, ref RrxBody body)
        {
            FamilyInstance familyInstance = elem as FamilyInstance;
            LocationPoint locationPoint = elem.Location as LocationPoint;
            using (CurveArray curveArray = new CurveArray())
            {
                Line line = null;
                Element host = null;
                if (familyInstance == null)
                {
                    return ResultStatus.kNullReference;
                }
                XYZ facing = familyInstance.FacingOrientation;
                if (facing == null)
                {
                    return ResultStatus.kNullReference;
                }
                XYZ hand = familyInstance.HandOrientation;
                if (hand == null)
                {
                    return ResultStatus.kNullReference;
                }
                if (locationPoint == null)
                {
                    return ResultStatus.kNullReference;
                }
                RrxCacheManager.instance().getElementHost(familyInstance, ref host);
                Wall wall = host as Wall;
                double width;
                if (wall != null)
                {
                    width = wall.Width;
                }
                else
                {
                    width = 0.3;
                }
                XYZ start = locationPoint.Point;
                if (start == null)
                {
                    return ResultStatus.kNullReference;
                }
                // Example: width 0.5, point (10, 0, 0), facing (0, 1, 0) and hand (1, 0, 0) give
                // the start corner (9.75, -0.25, 0). The four edges run to (9.75, 0.25), (10.25,
                // 0.25), (10.25, -0.25) and back, a 0.5 square centred on the point.
                double halfWidth = width * 0.5;
                start = start - facing * halfWidth;
                start = start - hand * halfWidth;

                XYZ[] directions = new XYZ[] { facing, hand, -facing, -hand };
                foreach (XYZ direction in directions)
                {
                    XYZ end = start + direction * width;
                    RrxGeometryUtils.createNewLine(start, end, ref line);
                    if (line == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    curveArray.Append(line);
                    start = end;
                }

                body = new RrxBody();
                return body.extrude(curveArray, XYZ.BasisZ * width, 0.0);
            }
        }

        /// <summary>
        /// Picks from openingBodies the body sharing the largest intersection volume with elemBody,
        /// among those that interfere with or touch it. The first such body is the fallback, so a
        /// touching body with no intersection volume still counts as found. Returns kFound with
        /// openingBody set, or kNotFound.
        /// </summary>
        public static ResultStatus findIntersectingBodies(RrxBody elemBody, RrxArray openingBodies, ref RrxBody openingBody)
        {
            int bestIndex = -1;
            double bestVolume = 0.0;
            if (elemBody == null)
            {
                return ResultStatus.kNullReference;
            }
            if (openingBodies == null)
            {
                return ResultStatus.kNullReference;
            }
            int count = openingBodies.size();
            for (int i = 0; i < count; i++)
            {
                RrxBody candidate = openingBodies.getAt(i) as RrxBody;
                // openingBody is overwritten on each pass; it only names the result once kFound is
                // returned.
                openingBody = candidate;
                if (candidate == null)
                {
                    continue;
                }
                RrxBodyInterferenceType rrxBodyInterferenceType = elemBody.bodyInterfere(candidate);
                if (rrxBodyInterferenceType == RrxBodyInterferenceType.kBodiesInterfere || rrxBodyInterferenceType == RrxBodyInterferenceType.kBodiesTouch)
                {
                    // Keeps the first interfering or touching index; a later body replaces it only
                    // with a bigger intersection volume. Example: if A touches with no volume, B
                    // shares 0.2 and C shares 0.5, then A is taken first, then B, then C, and C is
                    // returned.
                    bestIndex = ((bestIndex >= 0) ? bestIndex : i);
                    RrxBody intersection = openingBody.boolOper(elemBody, RrxBoolOperType.kBoolOperIntersect);
                    if (intersection != null)
                    {
                        if (RrxUtilDb.isBigger(intersection.Volume, bestVolume))
                        {
                            bestIndex = i;
                            bestVolume = intersection.Volume;
                        }
                        // Intersections are only measured, then disposed.
                        intersection.Dispose();
                    }
                }
            }

            if (bestIndex >= 0)
            {
                openingBody = openingBodies.getAt(bestIndex) as RrxBody;
                return ResultStatus.kFound;
            }
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Tells whether a family instance is on the side of the room given by asFromRoom. A probe
        /// point 4.0 units from the instance is tested against the room's extrusion: behind it
        /// (against its facing direction) when asFromRoom is true, in front otherwise. The segment
        /// from the probe back to the placement point is tested too. Windows with a location point
        /// also get two lines along their width, at twice the wall width in front and behind. Any
        /// hit returns true.
        /// </summary>
        public static bool isFamilyInstanceRelatedToRoom(FamilyInstance familyInstance, Room room, bool asFromRoom)
        {
            XYZ probe = null;
            XYZ placement = null;
            LocationPoint locationPoint = null;
            RrxRoomCacheData roomCacheData = null;
            BoundingBoxXYZ boundingBoxXYZ = null;
            Line line = null;
            Line backLine = null;
            Line frontLine = null;
            Element elementHost = null;

            if (familyInstance == null)
            {
                return false;
            }
            if (room == null)
            {
                return false;
            }
            // The instance is fetched again from the current document by id; an id the document no
            // longer finds gives false.
            familyInstance = RrxContext.currentContext().document().GetElement(familyInstance.Id) as FamilyInstance;
            if (familyInstance == null)
            {
                return false;
            }
            roomCacheData = RrxRoomQuantityCalculationManager.instance().getRoomCacheData(room, false);
            if (roomCacheData == null)
            {
                return false;
            }

            locationPoint = familyInstance.Location as LocationPoint;
            // A location point within 1e-07 of the origin is treated as missing, and the bottom
            // centre of the bounding box is used as the placement instead.
            if (locationPoint != null && locationPoint.Point.DistanceTo(XYZ.Zero) > 1E-07)
            {
                if (asFromRoom)
                {
                    // Example: facing (0, 1, 0) and placement (5, 5, 0) give a probe at (5, 1, 0)
                    // when asFromRoom is true and at (5, 9, 0) otherwise.
                    probe = locationPoint.Point - familyInstance.FacingOrientation * 4.0;
                }
                else
                {
                    probe = locationPoint.Point + familyInstance.FacingOrientation * 4.0;
                }
                placement = locationPoint.Point;
            }
            else
            {
                boundingBoxXYZ = familyInstance.get_BoundingBox(null);
                if (boundingBoxXYZ != null)
                {
                    // The bottom centre: X and Y of the box centre, Z of the box minimum.
                    XYZ boxCentre = (boundingBoxXYZ.Max + boundingBoxXYZ.Min) / 2.0;
                    probe = new XYZ(boxCentre.X, boxCentre.Y, boundingBoxXYZ.Min.Z);
                    placement = probe;
                    if (asFromRoom)
                    {
                        probe = probe - familyInstance.FacingOrientation * 4.0;
                    }
                    else
                    {
                        probe = probe + familyInstance.FacingOrientation * 4.0;
                    }
                }
            }
            if (probe != null)
            {
                if (roomCacheData.RoomExtrusion.contains(probe))
                {
                    return true;
                }
                if (placement != null)
                {
                    line = null;
                    RrxGeometryUtils.createNewLine(probe, placement, ref line);
                    // A probe outside the room can still count when the segment from it to the
                    // placement point crosses the room extrusion.
                    if (roomCacheData.RoomExtrusion.segmentIntersectsBody(line))
                    {
                        return true;
                    }
                }
            }
            // The window test uses the length from the calculation manager and the host's width.
            // That width is 0 when the host is not a Wall, in which case both lines pass through
            // the window itself.
            if (locationPoint != null && RrxUtil.isWindow(familyInstance))
            {
                double windowLength = RrxRoomQuantityCalculationManager.instance().getLength(familyInstance);
                RrxCacheManager.instance().getElementHost(familyInstance, ref elementHost);
                double wallWidth = 0.0;
                Wall wall = elementHost as Wall;
                if (wall != null)
                {
                    wallWidth = wall.Width;
                }
                // Example: window length 1.2 and wall width 0.3 give lines running 0.6 along the
                // hand direction on each side of the point, offset 0.6 in front of and behind the
                // window.
                double halfLength = windowLength * 0.5;
                XYZ plusHand = locationPoint.Point + halfLength * familyInstance.HandOrientation;
                XYZ minusHand = locationPoint.Point - halfLength * familyInstance.HandOrientation;
                XYZ sideOffset = wallWidth * 2.0 * familyInstance.FacingOrientation;
                backLine = null;
                frontLine = null;
                RrxGeometryUtils.createNewLine(plusHand - sideOffset, minusHand - sideOffset, ref backLine);
                RrxGeometryUtils.createNewLine(plusHand + sideOffset, minusHand + sideOffset, ref frontLine);
                if (roomCacheData.RoomExtrusion.segmentIntersectsBody(backLine) || roomCacheData.RoomExtrusion.segmentIntersectsBody(frontLine))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sums the profile areas in a touch data array, which may nest face entries holding their
        /// own arrays, and widens box with every leaf profile. Entries are matched by exact type,
        /// so only RrxFaceBodyTouchData and RrxBodyTouchData take part. When elem is a family
        /// instance with a location curve, it also reports in bSurfaceAreaIntersectElemCurve
        /// whether the touched surface meets that curve. Example: a face entry with leaves of 2.0
        /// and 3.0 beside a top-level leaf of 1.0 gives 6.0.
        /// </summary>
        public static ResultStatus getElementSurfaceArea(ref double area, RrxCurveVectorBox box, ref RrxArray bodyTouchDataArray, Element elem, ref bool bSurfaceAreaIntersectElemCurve)
        {
            Curve curve = null;
            ResultStatus result = ResultStatus.kOk;
            FamilyInstance familyInstance;
            RrxFaceBodyTouchData rrxFaceBodyTouchData;

            using (RrxBodyTouchDataOptions rrxBodyTouchDataOptions = new RrxBodyTouchDataOptions())
            {
                // The area is reset on every call and then accumulated from the leaf profiles; the
                // nested calls for face entries add their own totals to it.
                area = 0.0;
                if (bodyTouchDataArray == null)
                {
                    return ResultStatus.kNullReference;
                }
                // Walked from the back; the order does not change the sum.
                for (int num = bodyTouchDataArray.size() - 1; num >= 0; num--)
                {
                    object at = bodyTouchDataArray.getAt(num);
                    if (at != null)
                    {
                        if (at.GetType() == typeof(RrxFaceBodyTouchData))
                        {
                            rrxFaceBodyTouchData = (at as RrxFaceBodyTouchData);
                            if (rrxFaceBodyTouchData != null && rrxFaceBodyTouchData.BodyTouchDataArray != null)
                            {
                                RrxArray bodyTouchDataArray2 = rrxFaceBodyTouchData.BodyTouchDataArray;
                                double nestedArea = 0.0;
                                // The same box and flag are passed down, so all nested leaves
                                // widen one box.
                                result = getElementSurfaceArea(ref nestedArea, box, ref bodyTouchDataArray2, elem, ref bSurfaceAreaIntersectElemCurve);
                                area += nestedArea;
                            }
                        }
                        else
                        {
                            if (at.GetType() == typeof(RrxBodyTouchData))
                            {
                                RrxBodyTouchData rrxBodyTouchData;
                                if ((rrxBodyTouchData = (at as RrxBodyTouchData)) != null && rrxBodyTouchData.Profile != null)
                                {
                                    area += rrxBodyTouchData.Profile.Area;
                                    if (box != null)
                                    {
                                        result = box.add(rrxBodyTouchData);
                                    }
                                }
                            }
                        }
                    }
                }
                if (elem != null)
                {
                    curve = null;
                    RrxGeometryUtils.getWallLocationCurve(elem, ref curve);
                    familyInstance = elem as FamilyInstance;
                    if (familyInstance != null && curve != null)
                    {
                        Plane.CreateByOriginAndBasis(curve.GetEndPoint(0), familyInstance.HandOrientation, familyInstance.FacingOrientation);
                        // Only family instances reach this test; walls and other elements leave
                        // the flag as it was.
                        result = RrxBodyTouchData.isSurfaceAreaIntersectingCurve(curve.Clone(), bodyTouchDataArray, ref bSurfaceAreaIntersectElemCurve);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the main automatic subarea of a face, taking its area, height and quantity ids.
        /// Unless bAddMainSubareaOnly is set, it also adds a subarea for each door, window, opening
        /// and embedded curtain wall of the face's wall that relates to the room. The main
        /// subarea's length is the X range of box, or area divided by height when that range is
        /// zero; without a box it is the value the column cache data holds for the room. Example:
        /// zero X range, area 12 and height 3 give length 4.
        /// </summary>
        protected ResultStatus computeSubareas(RrxRoomCacheData roomCacheData, RrxWallFaceData wallSurfaceData, bool bAddMainSubareaOnly, RrxCurveVectorBox box)
        {
            ResultStatus resultStatus;
            RrxStandardData standardData = null;
            RrxCacheWallData rrxCacheWallData = null;
            if (roomCacheData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (wallSurfaceData == null)
            {
                return ResultStatus.kNullReference;
            }
            RrxRoomQuantityData ownerRoomQuantityData = wallSurfaceData.getOwnerRoomQuantityData();
            if (ownerRoomQuantityData == null)
            {
                return ResultStatus.kNullReference;
            }
            // The created data must be a RrxWallSurfaceSubareaData, else kNullReference is
            // returned and nothing is added.
            RrxRoomQuantityCalculationManager.instance().createData(ref standardData, 2);
            RrxWallSurfaceSubareaData rrxWallSurfaceSubareaData = standardData as RrxWallSurfaceSubareaData;
            if (rrxWallSurfaceSubareaData == null)
            {
                return ResultStatus.kNullReference;
            }
            // The face element's column cache data; it gives the length when there is no box and,
            // when it is wall cache data, the hosted elements.
            RrxCacheWallBaseData columnCacheData = RrxRoomQuantityCalculationManager.instance().getColumnCacheData(wallSurfaceData.Element);
            rrxWallSurfaceSubareaData.Elements.add(wallSurfaceData.Element);
            rrxWallSurfaceSubareaData.Area = wallSurfaceData.Area;
            rrxWallSurfaceSubareaData.AreaWoReduction = wallSurfaceData.Area;
            rrxWallSurfaceSubareaData.Type = SurfaceType.kSubAreaAutomatic;
            rrxWallSurfaceSubareaData.formatName(null, -1);
            rrxWallSurfaceSubareaData.SignPositive = YesNo.kYes;
            rrxWallSurfaceSubareaData.ParentData = wallSurfaceData;
            rrxWallSurfaceSubareaData.Height = wallSurfaceData.Height;
            rrxWallSurfaceSubareaData.HeightWoReduction = wallSurfaceData.Height;
            if (box != null)
            {
                rrxWallSurfaceSubareaData.Length = box.RangeX.Distance;
                if (RrxUtilDb.isEqual(rrxWallSurfaceSubareaData.Length, 0.0) && !RrxUtilDb.isEqual(wallSurfaceData.Height, 0.0))
                {
                    rrxWallSurfaceSubareaData.Length = wallSurfaceData.Area / wallSurfaceData.Height;
                }
            }
            else
            {
                if (columnCacheData != null)
                {
                    rrxWallSurfaceSubareaData.Length = columnCacheData[roomCacheData.Room];
                }
            }
            // The subarea takes the room's next surface id and the face's quantity ids.
            rrxWallSurfaceSubareaData.ID = ownerRoomQuantityData.NextSurfaceID;
            rrxWallSurfaceSubareaData.QuantityIds.AddRange(wallSurfaceData.QuantityIds);
            resultStatus = rrxWallSurfaceSubareaData.setRoomID();
            wallSurfaceData.Subareas.add(rrxWallSurfaceSubareaData);
            // For slab and floor faces, whose bHasSubAreas is false in addWallSurface, only this
            // main subarea is made.
            if (bAddMainSubareaOnly)
            {
                return resultStatus;
            }
            rrxCacheWallData = (columnCacheData as RrxCacheWallData);
            // Only cache data that is wall cache data has hosted elements to add.
            if (rrxCacheWallData == null)
            {
                return ResultStatus.kOk;
            }
            // Opening bodies are shared out before any opening subarea is measured.
            this.findOpeningsForElements(rrxCacheWallData);
            foreach (Element elem in rrxCacheWallData.Doors)
            {
                // Each call's status overwrites the last, and the method returns kOk whatever they
                // were.
                resultStatus = this.addSubarea(elem, roomCacheData, wallSurfaceData);
            }
            foreach (Element window in rrxCacheWallData.Windows)
            {
                resultStatus = this.addSubarea(window, roomCacheData, wallSurfaceData);
            }
            foreach (Element opening in rrxCacheWallData.Openings)
            {
                resultStatus = this.addSubarea(opening, roomCacheData, wallSurfaceData);
            }
            foreach (Element curtainWall in rrxCacheWallData.EmbededCurtainWalls)
            {
                resultStatus = this.addSubarea(curtainWall, roomCacheData, wallSurfaceData);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adds a negative subarea to a face for one hosted element when that element relates to
        /// the room. Its area comes from where the element's reveal, or on curved walls its opening
        /// body, touches the face. Niches are hidden from the main subarea and handed to the niche
        /// data instead of the face's subareas. Unrelated elements return kOk, an element whose
        /// touch area is zero returns kOk without a subarea, and no touches at all give kNotFound.
        /// </summary>
        protected ResultStatus addSubarea(Element elem, RrxRoomCacheData roomCacheData, RrxWallFaceData wallSurfaceData)
        {
            RrxStandardData standardData = null;
            RrxBody revealBody = null;
            RrxBody faceBody = null;
            RrxArray revealTouches = null;
            XYZ facing = null;
            bool bIsNiche = false;
            bool bRelatedToRoom = false;
            RrxArray openingTouches = new RrxArray(false, false, -1);
            FamilyInstance familyInstance = elem as FamilyInstance;
            Room fromRoom = null;
            Room toRoom = null;

            if (wallSurfaceData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (roomCacheData == null)
            {
                return ResultStatus.kNullReference;
            }
            RrxRoomQuantityData ownerRoomQuantityData = wallSurfaceData.getOwnerRoomQuantityData();
            if (ownerRoomQuantityData == null)
            {
                return ResultStatus.kNullReference;
            }
            RrxCacheDoorData rrxCacheDoorData = RrxRoomQuantityCalculationManager.instance().getDoorCacheData(elem);
            if (familyInstance != null)
            {
                fromRoom = familyInstance.FromRoom;
                toRoom = familyInstance.ToRoom;
                // A family instance relates to the room if it does so from either side.
                bRelatedToRoom = RrxAlgorithmComputeWallSurfaces.isFamilyInstanceRelatedToRoom(familyInstance, roomCacheData.Room, true)
                    || RrxAlgorithmComputeWallSurfaces.isFamilyInstanceRelatedToRoom(familyInstance, roomCacheData.Room, false);
            }
            RrxCacheWallData wallCacheData = RrxRoomQuantityCalculationManager.instance().getWallCacheData(wallSurfaceData.Element);
            // The opening body is recomputed when it is not valid or was made for another wall.
            if (rrxCacheDoorData != null && wallCacheData != null && (!rrxCacheDoorData.OpeningBody.isValid(0) || rrxCacheDoorData.WallOfOpeningBody.ElementId.IntegerValue != wallCacheData.ElementId.IntegerValue))
            {
                rrxCacheDoorData.computeOpeningBody(wallCacheData);
            }
            // Without from and to rooms, the opening body is tested against the room's closed
            // shell; if it misses, a copy stretched by 2.0 toward the facing side is tested again.
            if (fromRoom == null && toRoom == null && rrxCacheDoorData != null && rrxCacheDoorData.OpeningBody != null)
            {
                if (roomCacheData.RoomClosedShell.bodyInterfere(rrxCacheDoorData.OpeningBody) != RrxBodyInterferenceType.kBodiesDoNotInterfere)
                {
                    bRelatedToRoom = true;
                }
                else
                {
                    facing = null;
                    if (familyInstance != null)
                    {
                        facing = familyInstance.FacingOrientation;
                    }
                    else if (RrxUtil.isOpening(elem))
                    {
                        using (CurveArray curveArray = new CurveArray())
                        {
                            CurveArray boundaryCurves = curveArray;
                            RrxUtil.getOpeningBoundaryCurves(elem, wallCacheData.Element, null, ref boundaryCurves, ref facing);
                            XYZ toRoomCentre = roomCacheData.RoomClosedShell.Centroid - rrxCacheDoorData.OpeningBody.Centroid;
                            // For an opening that is not a family instance, the facing comes from
                            // its boundary curves and is turned to point toward the room's
                            // centroid. Example: a facing of (0, 1, 0) with the centroid at (0,
                            // -3, 0) from the opening body gives a dot product of -3, so the
                            // facing becomes (0, -1, 0).
                            if (toRoomCentre != null && facing.DotProduct(toRoomCentre) < 0.0)
                            {
                                facing = facing.Negate();
                            }
                        }
                    }
                    if (facing != null)
                    {
                        using (RrxBody stretchedOpening = new RrxBody(rrxCacheDoorData.OpeningBody))
                        {
                            if (stretchedOpening.UseSolid)
                            {
                                // The copy is switched from a solid to a modeler body before it is
                                // stretched.
                                stretchedOpening.switchToAModelerBody();
                            }
                            stretchedOpening.stretch(facing, 2.0);
                            if (roomCacheData.RoomClosedShell.bodyInterfere(stretchedOpening) != RrxBodyInterferenceType.kBodiesDoNotInterfere)
                            {
                                bRelatedToRoom = true;
                            }
                        }
                    }
                }
            }
            if (!bRelatedToRoom)
            {
                return ResultStatus.kOk;
            }

            RrxRoomQuantityCalculationManager.instance().createData(ref standardData, 2);
            RrxWallSurfaceSubareaData wallSurfaceSubareaData = standardData as RrxWallSurfaceSubareaData;
            if (wallSurfaceSubareaData == null)
            {
                return ResultStatus.kNullReference;
            }
            wallSurfaceSubareaData.Elements.add(elem);
            wallSurfaceSubareaData.Type = SurfaceType.kSubAreaByObject;
            // Subareas by object count negative, taking their area off the face.
            wallSurfaceSubareaData.SignPositive = YesNo.kNo;
            wallSurfaceSubareaData.ParentData = wallSurfaceData;
            wallSurfaceSubareaData.formatName(wallSurfaceData.Subareas, -1);
            if (rrxCacheDoorData != null)
            {
                // The inner reveal is cut to a slab of the face 1.5 times the wall width thick, or
                // 10.0 thick when the element is not a Wall. If the cut leaves no valid solid, the
                // unclipped reveal is restored. Curved walls keep the reveal as it comes.
                revealBody = rrxCacheDoorData.getInnerRevealBody(roomCacheData.Room, ref revealTouches, wallCacheData, true);
                if (RrxGeometryUtils.isValidSolid(revealBody) && !RrxUtil.isElementCurvedWall(wallSurfaceData.Element))
                {
                    double slabWidth = 10.0;
                    Wall wall = wallSurfaceData.Element as Wall;
                    if (wall != null)
                    {
                        slabWidth = wall.Width * 1.5;
                    }
                    using (RrxBody unclippedReveal = new RrxBody(revealBody))
                    {
                        if (RrxRoomQuantityCalculationManager.instance().getFaceBody(wallSurfaceData, slabWidth, ref faceBody) == ResultStatus.kOk && RrxGeometryUtils.isValidSolid(faceBody))
                        {
                            revealBody.boolOper2(faceBody, RrxBoolOperType.kBoolOperIntersect);
                        }
                        if (!RrxGeometryUtils.isValidSolid(revealBody))
                        {
                            if (revealBody != null)
                            {
                                revealBody.Dispose();
                            }
                            revealBody = new RrxBody(unclippedReveal);
                        }
                    }
                }
                bIsNiche = rrxCacheDoorData.IsNiche;
            }
            if (RrxUtil.isElementCurvedWall(wallSurfaceData.Element))
            {
                // On curved walls the touches are those of the opening body with the face's
                // geometric face.
                rrxCacheDoorData.OpeningBody.getTouchingProfiles(wallSurfaceData.GeoFace, openingTouches, BodyTouchComputeMode.kDefault, true);
            }
            else
            {
                // Reveal touches are matched against the face under a tolerance of 0.01; when none
                // match, fresh reveal touches are made and matched again under 1e-06.
                using (RrxTolerance tolerance = new RrxTolerance(0.01))
                {
                    RrxBodyTouchData.getTouchingProfiles(wallSurfaceData.TouchingProfile, revealTouches, openingTouches);
                    if (openingTouches == null || openingTouches.size() == 0)
                    {
                        if (revealTouches != null && revealTouches.size() > 0)
                        {
                            revealTouches.deleteAll();
                            using (RrxTolerance tightTolerance = new RrxTolerance(1e-06))
                            {
                                rrxCacheDoorData.getInnerRevealBody(roomCacheData.Room, ref revealTouches, wallCacheData, false);
                                RrxBodyTouchData.getTouchingProfiles(wallSurfaceData.TouchingProfile, revealTouches, openingTouches);
                            }
                        }
                    }
                    if (revealTouches != null)
                    {
                        revealTouches.deleteAll();
                    }
                }
            }
            if (openingTouches != null && openingTouches.size() != 0)
            {
                bool bContinue = false;
                double area = 0.0;
                using (RrxCurveVectorBox rrxCurveVectorBox = new RrxCurveVectorBox())
                {
                    rrxCurveVectorBox.init(wallSurfaceData.Element);
                    RrxAlgorithmComputeWallSurfaces.getElementSurfaceArea(ref area, rrxCurveVectorBox, ref openingTouches, null, ref bContinue);
                    // Area comes from the touches; height and length come from the element itself.
                    wallSurfaceSubareaData.Area = area;
                    wallSurfaceSubareaData.AreaWoReduction = wallSurfaceSubareaData.Area;
                    wallSurfaceSubareaData.Height = RrxRoomQuantityCalculationManager.instance().getHeight(elem);
                    wallSurfaceSubareaData.HeightWoReduction = wallSurfaceSubareaData.Height;
                    wallSurfaceSubareaData.Length = RrxRoomQuantityCalculationManager.instance().getLength(elem);
                    if (RrxUtilDb.isEqual(wallSurfaceSubareaData.Area, 0.0))
                    {
                        wallSurfaceSubareaData.Dispose();
                        return ResultStatus.kOk;
                    }
                    // Inner reveal area is the reveal's touch with the wall body, horizontal faces
                    // ignored; niches get none.
                    if (RrxGeometryUtils.isValidSolid(revealBody) && !bIsNiche)
                    {
                        double innerReveals = 0.0;
                        if (wallCacheData != null)
                        {
                            RrxArray revealProfiles = null;
                            bool bIntersectCurve = false;
                            RrxRoomCacheData.getElementSurfaceArea(wallCacheData.Body, revealBody, BodyTouchComputeMode.kIgnoreHorizontal, ref innerReveals, null, ref revealProfiles, null, ref bIntersectCurve);
                            wallSurfaceSubareaData.InnerReveals = innerReveals;
                        }
                    }
                    wallSurfaceSubareaData.TouchingProfile = openingTouches;
                    wallSurfaceSubareaData.ID = ownerRoomQuantityData.NextSurfaceID;
                    // Niches get no quantity id.
                    if (!bIsNiche)
                    {
                        wallSurfaceSubareaData.setQuantityId();
                    }
                    wallSurfaceSubareaData.setRoomID();
                    if (bIsNiche)
                    {
                        RrxSurfaceSubareaData subAreaAutomaticMain = wallSurfaceData.getSubAreaAutomaticMain();
                        if (subAreaAutomaticMain == null)
                        {
                            return ResultStatus.kNullReference;
                        }
                        if (wallCacheData == null)
                        {
                            return ResultStatus.kNullReference;
                        }
                        // A niche is recorded on the wall, its touch is hidden from the main
                        // subarea, and its area goes to the niche data; computeNicheSubareas later
                        // adds the niche's subarea to the face named in that data.
                        wallCacheData.Niches.add(elem);
                        wallSurfaceData.subtractHiddenSubarea(wallSurfaceSubareaData.TouchingProfile, subAreaAutomaticMain);
                        return rrxCacheDoorData.NicheData.addHiddenSubarea(area, wallSurfaceData);
                    }
                    else
                    {
                        return wallSurfaceData.Subareas.add(wallSurfaceSubareaData);
                    }
                }
            }
            // No touches: the subarea is disposed, and kNotFound tells the caller that nothing was
            // added.
            wallSurfaceSubareaData.Dispose();
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Returns two bodies for a column, beam or brace: bodyElemInRoom, its part in the room's
        /// full closed shell, and bodyRoom, the room with that element taken out. Bodies it creates
        /// are added to bodiesToDelete, which the caller frees; the list is emptied at the start,
        /// freeing the previous element's bodies. cacheColumnData receives the element's column
        /// cache data. Returns kNullReference when no cache data or body can be had.
        /// </summary>
        protected ResultStatus getStructuralElementAndRoomBodies(Element elem, RrxRoomCacheData roomCacheData, RrxArray bodiesToDelete, bool bWorkingWithBeamBraces, ref RrxBody bodyElemInRoom, ref RrxBody bodyRoom, ref RrxCacheWallBaseData cacheColumnData)
        {
            RrxBody boolResult;
            RrxBody elemBody;

            if (elem == null)
            {
                return ResultStatus.kNullReference;
            }
            if (roomCacheData == null)
            {
                return ResultStatus.kNullReference;
            }

            RrxCacheWallBaseData cacheData = (cacheColumnData = RrxRoomQuantityCalculationManager.instance().getColumnCacheData(elem));
            if (cacheData == null)
            {
                return ResultStatus.kNullReference;
            }
            bodiesToDelete.deleteAll();
            // A body fetched here is stored in the cache and not added to bodiesToDelete; a cached
            // body is copied, and the copy is added.
            if (cacheColumnData.Body == null)
            {
                elemBody = RrxBodyManager.instance().getBody(elem);
                if (elemBody == null)
                {
                    return ResultStatus.kNullReference;
                }
                cacheColumnData.Body = elemBody;
            }
            else
            {
                elemBody = new RrxBody(cacheColumnData.Body);
                bodiesToDelete.add(elemBody);
            }

            // The element body cut to the room's full closed shell.
            boolResult = elemBody.boolOper(roomCacheData.FullRoomClosedShell, RrxBoolOperType.kBoolOperIntersect);
            bodyElemInRoom = boolResult;

            // No valid part inside the room: beams and braces are tried against a copy of the
            // shell stretched by 1.1 along Z, and failing that the whole element body is used.
            if (!RrxGeometryUtils.isValidSolid(boolResult))
            {
                if (bodyElemInRoom != null)
                {
                    bodyElemInRoom.Dispose();
                    bodyElemInRoom = null;
                }
                if (bWorkingWithBeamBraces)
                {
                    using (RrxBody stretchedShell = new RrxBody(roomCacheData.FullRoomClosedShell))
                    {
                        stretchedShell.stretch(XYZ.BasisZ, 1.1);
                        bodyElemInRoom = elemBody.boolOper(stretchedShell, RrxBoolOperType.kBoolOperIntersect);
                    }
                }
                if (bodyElemInRoom == null)
                {
                    bodyElemInRoom = elemBody;
                }
            }
            else
            {
                bodiesToDelete.add(bodyElemInRoom);
            }

            if (RrxUtil.isColumn(elem))
            {
                bool bRoomBodyFound = false;
                // Cylindrical columns are fetched again with the arguments 64 and 5; the manager's
                // BodyType is saved and restored around that call, so later calls see it
                // unchanged.
                elemBody.checkIsCylindrical();
                if (elemBody.IsCylindrical)
                {
                    int bodyType = RrxBodyManager.instance().BodyType;
                    bodyElemInRoom = RrxBodyManager.instance().getBody(elem, 64, 5);
                    RrxBodyManager.instance().BodyType = bodyType;
                    if (bodyElemInRoom != null)
                    {
                        bodiesToDelete.add(bodyElemInRoom);
                        if (elemBody.isValid(0))
                        {
                            bodyRoom = roomCacheData.FullRoomClosedShell.boolOper(bodyElemInRoom, RrxBoolOperType.kBoolOperSubtract);
                            if (bodyRoom == null)
                            {
                                // When the plain subtraction gives no body, boolOperWithFix is
                                // tried.
                                bodyRoom = roomCacheData.FullRoomClosedShell.boolOperWithFix(bodyElemInRoom, RrxBoolOperType.kBoolOperSubtract);
                            }
                            RrxBody clippedColumn = bodyElemInRoom.boolOper(roomCacheData.FullRoomClosedShell, RrxBoolOperType.kBoolOperIntersect);
                            bodyElemInRoom = clippedColumn;
                            if (clippedColumn == null)
                            {
                                bodyElemInRoom = RrxBodyManager.instance().getBody(elem, 64, 5);
                            }
                            bRoomBodyFound = true;
                        }
                    }
                }
                else if (elemBody.HasCylindricalFaces)
                {
                    // For a column with some cylindrical faces, the room body is built from a
                    // block: the bounding box of the column's part in the room, cut to the full
                    // shell and united with the room closed shell, minus the column. Example: a
                    // box with minimum (0, 0, 0) and ranges 1, 2 and 3 gives the rectangle (0, 0),
                    // (1, 0), (1, 2), (0, 2) extruded by 3.
                    using (RrxBody block = new RrxBody())
                    {
                        RrxBoundingBoxXYZ boundingBox = bodyElemInRoom.BoundingBox;
                        List<XYZ> points = new List<XYZ>();
                        if (boundingBox != null)
                        {
                            XYZ point = boundingBox.Min;
                            points.Add(point);
                            point = point + XYZ.BasisX * boundingBox.RangeX.Distance;
                            points.Add(point);
                            point = point + XYZ.BasisY * boundingBox.RangeY.Distance;
                            points.Add(point);
                            point = point - XYZ.BasisX * boundingBox.RangeX.Distance;
                            points.Add(point);
                            XYZ extrusion = new XYZ(0.0, 0.0, boundingBox.RangeZ.Distance);
                            block.extrude(points, extrusion);
                        }
                        else
                        {
                            block.op_Assign(bodyElemInRoom);
                            block.scale(1.1);
                        }
                        block.boolOper2(roomCacheData.FullRoomClosedShell, RrxBoolOperType.kBoolOperIntersect);
                        block.boolOper2(roomCacheData.RoomClosedShell, RrxBoolOperType.kBoolOperUnite);
                        if (block.isValid(0))
                        {
                            RrxBody blockMinusColumn = block.boolOper(bodyElemInRoom, RrxBoolOperType.kBoolOperSubtract);
                            bodyRoom = blockMinusColumn;
                            if (blockMinusColumn != null)
                            {
                                bRoomBodyFound = true;
                            }
                        }
                    }
                }
                // If neither column case gave a room body, the room closed shell is used.
                if (!bRoomBodyFound)
                {
                    bodyRoom = roomCacheData.RoomClosedShell;
                }
            }
            else
            {
                RrxBody shell;
                // Other elements come off the net shell when it is a valid solid, else off the
                // full closed shell.
                if (RrxGeometryUtils.isValidSolid(roomCacheData.FullRoomClosedShellNet))
                {
                    shell = roomCacheData.FullRoomClosedShellNet;
                }
                else
                {
                    shell = roomCacheData.FullRoomClosedShell;
                }
                // The subtraction result is the room body and is freed with the other temporaries.
                boolResult = shell.boolOper(elemBody, RrxBoolOperType.kBoolOperSubtract);
                bodyRoom = boolResult;
                if (boolResult != null)
                {
                    bodiesToDelete.add(boolResult);
                }
            }

            // Last resort: the room closed shell united with the element's part in the room, minus
            // the element.
            if (bodyRoom == null)
            {
                RrxBody united = roomCacheData.RoomClosedShell.boolOper(bodyElemInRoom, RrxBoolOperType.kBoolOperUnite);
                bodyRoom = united;
                if (united == null)
                {
                    return ResultStatus.kNullReference;
                }
                bodiesToDelete.add(united);
                RrxBody unitedMinusElem = bodyRoom.boolOper(elemBody, RrxBoolOperType.kBoolOperSubtract);
                bodyRoom = unitedMinusElem;
                if (unitedMinusElem == null)
                {
                    return ResultStatus.kNullReference;
                }
                bodiesToDelete.add(unitedMinusElem);
            }
            // Empty faces are removed from whichever room body was chosen.
            bodyRoom.deleteEmptyFaces();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Checks that the room cache data has a room and both profiles, then adds T-wall subareas
        /// and then H-wall subareas; only the H-wall pass's status is returned.
        /// </summary>
        protected ResultStatus computeTWallSubareas(RrxRoomCacheData roomCacheData, RrxRoomQuantityData roomQuantityData)
        {
            if (roomCacheData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (roomQuantityData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (roomCacheData.Room == null)
            {
                return ResultStatus.kNullReference;
            }
            if (roomCacheData.RoomProfile == null)
            {
                return ResultStatus.kNullReference;
            }
            if (roomCacheData.FullRoomProfile == null)
            {
                return ResultStatus.kNullReference;
            }
            this.addTWallSubareas(roomCacheData, roomQuantityData, true);
            return this.addTWallSubareas(roomCacheData, roomQuantityData, false);
        }

        /// <summary>
        /// Runs over the room's T-wall entries (bComputeTWalls true) or its H-wall entries. An
        /// entry qualifies when it has a body, an existing T-wall and owner wall, and an owner
        /// cache with an unsubtracted body. For each such entry,
        /// detectStructuralElementTouchingWallElements adds a subarea on the owner wall's faces
        /// where the entry's body touches the T-wall's cache body. Returns the last call's status.
        /// </summary>
        protected ResultStatus addTWallSubareas(RrxRoomCacheData roomCacheData, RrxRoomQuantityData roomQuantityData, bool bComputeTWalls)
        {
            ResultStatus resultStatus = ResultStatus.kOk;
            RrxArray array;
            Element tWall;
            Element ownerWall;
            RrxCacheWallData rrxCacheWallData;

            if (roomCacheData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (roomQuantityData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (bComputeTWalls)
            {
                array = roomCacheData.TWallElements;
            }
            else
            {
                array = roomCacheData.HWallElements;
            }
            if (array == null)
            {
                return ResultStatus.kNullReference;
            }

            int num = array.size();
            for (int i = 0; i < num; i++)
            {
                RrxWallTData rrxWallTData = array.getAt(i) as RrxWallTData;

                if (rrxWallTData != null && rrxWallTData.Body != null && (tWall = rrxWallTData.WallTId.getElement()) != null && (ownerWall = rrxWallTData.WallOwnerTId.getElement()) != null && (rrxCacheWallData = RrxRoomQuantityCalculationManager.instance().getWallCacheData(ownerWall)) != null && rrxCacheWallData.BodyWithoutSubtractions != null)
                {
                    RrxCacheWallData wallCacheData = RrxRoomQuantityCalculationManager.instance().getWallCacheData(tWall);
                    if (wallCacheData != null && wallCacheData.Body != null)
                    {
                        using (RrxArray touchedFaces = new RrxArray())
                        {
                            int nCount = 0;
                            bool bFound = false;
                            using (RrxElementIdArray rrxElementIdArray = new RrxElementIdArray())
                            {
                                using (RrxArray controlArray = new RrxArray())
                                {
                                    // Only the owner wall's surfaces are searched, and the
                                    // T-wall's own cache data is passed, so its body replaces the
                                    // per-surface lookup.
                                    rrxElementIdArray.add(ownerWall);
                                    resultStatus = this.detectStructuralElementTouchingWallElements(tWall, rrxWallTData.Body, roomQuantityData, touchedFaces, ref nCount, ref bFound, false, true, rrxElementIdArray, wallCacheData, controlArray, 0);
                                }
                            }
                        }
                    }
                }
            }
            return resultStatus;
        }

        /// <summary>
        /// Cuts the quantity ids of each automatic subarea down to the one whose owning segment's
        /// midpoint lies nearest the subarea's centre. The centre is the mean over the subarea's
        /// touch profiles of each profile's mean ring centroid, lifted to the profile's projected
        /// elevation and mapped back through the inverse of its transform. Subareas without
        /// profiles, or whose ids give no segment, keep their ids.
        /// </summary>
        protected ResultStatus separateQids(RrxWallFaceData wallSurfaceData)
        {
            RrxQuantityIdData rrxQuantityIdData = null;

            if (wallSurfaceData == null)
            {
                return ResultStatus.kNullReference;
            }
            int subareaCount = wallSurfaceData.Subareas.size();
            for (int i = 0; i < subareaCount; i++)
            {
                RrxSurfaceSubareaData rrxSurfaceSubareaData = wallSurfaceData.Subareas.getAt(i) as RrxSurfaceSubareaData;
                if (rrxSurfaceSubareaData == null || rrxSurfaceSubareaData.Type != SurfaceType.kSubAreaAutomatic || rrxSurfaceSubareaData.TouchingProfile == null)
                {
                    continue;
                }
                int profileCount = rrxSurfaceSubareaData.TouchingProfile.size();
                if (profileCount == 0)
                {
                    continue;
                }
                XYZ center = XYZ.Zero;
                for (int j = 0; j < profileCount; j++)
                {
                    RrxBodyTouchData touchData = rrxSurfaceSubareaData.TouchingProfile.getAt(j) as RrxBodyTouchData;
                    int ringCount = touchData.Profile.RingCount;
                    if (ringCount == 0)
                    {
                        continue;
                    }
                    UV centroid = UV.Zero;
                    for (int k = 0; k < ringCount; k++)
                    {
                        centroid = centroid + touchData.Profile[k].Centroid;
                    }
                    // Example: rings with centroids (0, 0) and (2, 2) give (1, 1) before it is
                    // lifted and mapped back.
                    centroid = centroid / ringCount;
                    XYZ point = RrxUtil.UVtoXYZ(centroid);
                    point = Transform.CreateTranslation(new XYZ(0.0, 0.0, touchData.ProjectedElevation)).OfPoint(point);
                    point = touchData.Transform.Inverse.OfPoint(point);
                    center = center + point;
                }
                center = center / profileCount;

                double minDistance = double.MaxValue;
                int closestId = -1;
                int quantityIdCount = rrxSurfaceSubareaData.QuantityIds.Count;
                if (quantityIdCount > 0)
                {
                    for (int m = 0; m < quantityIdCount; m++)
                    {
                        if (ResultStatus.kOk == RrxQuantityIdManager.instance().getQuantityIdDataFromId(rrxSurfaceSubareaData.QuantityIds[m], ref rrxQuantityIdData) && rrxQuantityIdData != null && rrxQuantityIdData.OwningSegment != null)
                        {
                            XYZ midPoint = rrxQuantityIdData.OwningSegment.midPoint;
                            if (midPoint != null)
                            {
                                double distance = midPoint.DistanceTo(center);
                                // Example: ids whose segment midpoints are 1.0 and 3.0 from the
                                // centre keep only the first.
                                if (distance < minDistance)
                                {
                                    minDistance = distance;
                                    closestId = rrxQuantityIdData.Id;
                                }
                            }
                        }
                    }
                    if (closestId != -1)
                    {
                        rrxSurfaceSubareaData.QuantityIds.Clear();
                        rrxSurfaceSubareaData.QuantityIds.Add(closestId);
                    }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Spends one step of a room's budget on the base progress bar. When the room id changes,
        /// the previous room's unspent steps are taken first, so one room's leftover steps are
        /// spent before the next room's first step. Example: a room with a budget of 9 that took 4
        /// steps has the other 5 taken when the next room's first step comes. Calls past the budget
        /// take no step.
        /// </summary>
        protected void makeStep(int roomId)
        {
            if (this.mnLastRoomId != roomId)
            {
                if (this.mnLastRoomSteps > 0)
                {
                    do
                    {
                        base.makeStep();
                    }
                    while (--mnLastRoomSteps > 0);
                }
                // A room without a budget (init found nothing to compute) takes no steps.
                this.mnLastRoomSteps = (int)(this.mRoomToSegmentCountMap.getValue(roomId) ?? 0);
                this.mnLastRoomId = roomId;
            }
            if (this.mnLastRoomSteps > 0)
            {
                base.makeStep();
                this.mnLastRoomSteps--;
            }
        }

        /// <summary>
        /// Same scheme for the second progress bar, with a room's budget taken from the wall count
        /// map; per-wall calls beyond that count take no tick.
        /// </summary>
        protected void makeStep2ForRoom(int roomId)
        {
            if (this.mnLastProgBar2RoomId != roomId)
            {
                if (this.mnLastProgBar2RoomSteps > 0)
                {
                    do
                    {
                        base.makeStep2();
                    }
                    while (--mnLastProgBar2RoomSteps > 0);
                }
                // The wall count map holds an entry for each room that had cache data when
                // runAlgorithmStandard filled it.
                this.mnLastProgBar2RoomSteps = (int)this.mRoomToWallCountMap.getValue(roomId);
                this.mnLastProgBar2RoomId = roomId;
            }
            if (this.mnLastProgBar2RoomSteps > 0)
            {
                base.makeStep2();
                this.mnLastProgBar2RoomSteps--;
            }
        }

        /// <summary>
        /// For each column of the room that meets the wall's unsubtracted body, measures their
        /// overlap in a box set up for the wall. When the overlap's Y range equals the wall width,
        /// the column is subtracted from wallBody and its X range is taken off dLengthNegative.
        /// Example: a column over the full 0.3 width of a wall and 0.4 along it lowers
        /// dLengthNegative by 0.4. Returns kNullReference for missing cache data or a non-Wall
        /// element, else the last status.
        /// </summary>
        protected ResultStatus checkWallJoinToColumns(RrxRoomCacheData roomCacheData, RrxCacheWallData cacheWallData, RrxBody wallBody, ref double dLengthNegative)
        {
            ResultStatus resultStatus = ResultStatus.kOk;
            Wall wall;
            if (roomCacheData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (cacheWallData == null)
            {
                return ResultStatus.kNullReference;
            }
            if ((wall = (cacheWallData.Element as Wall)) == null)
            {
                return ResultStatus.kNullReference;
            }

            foreach (Element column in roomCacheData.ColumnElements)
            {
                if (column == null)
                {
                    continue;
                }
                RrxCacheWallBaseData rrxCacheWallBaseData = RrxRoomQuantityCalculationManager.instance().getColumnCacheData(column);
                if (rrxCacheWallBaseData == null)
                {
                    continue;
                }
                if (rrxCacheWallBaseData.Body == null)
                {
                    // A column without a cached body has one fetched and stored in its cache data.
                    rrxCacheWallBaseData.Body = RrxBodyManager.instance().getBody(column);
                }
                if (rrxCacheWallBaseData.Body == null)
                {
                    continue;
                }
                RrxBodyInterferenceType rrxBodyInterferenceType = rrxCacheWallBaseData.Body.bodyInterfereConst(cacheWallData.BodyWithoutSubtractions);
                if (RrxBodyInterferenceType.kBodiesDoNotInterfere == rrxBodyInterferenceType)
                {
                    continue;
                }
                using (RrxBody rrxBody = new RrxBody(cacheWallData.BodyWithoutSubtractions))
                {
                    using (RrxCurveVectorBox rrxCurveVectorBox = new RrxCurveVectorBox())
                    {
                        using (CurveArrArray curveArrArray = new CurveArrArray())
                        {
                            rrxBody.boolOper2(rrxCacheWallBaseData.Body, RrxBoolOperType.kBoolOperIntersect);
                            rrxCurveVectorBox.init(wall);
                            rrxBody.getCurves(curveArrArray, false, null);
                            resultStatus = rrxCurveVectorBox.add(curveArrArray);
                            if (RrxUtilDb.isEqual(wall.Width, rrxCurveVectorBox.RangeY.Distance))
                            {
                                resultStatus = wallBody.boolOper2(rrxCacheWallBaseData.Body, RrxBoolOperType.kBoolOperSubtract);
                                dLengthNegative -= rrxCurveVectorBox.RangeX.Distance;
                            }
                        }
                    }
                }
            }
            return resultStatus;
        }

        /// <summary>
        /// Adds the faces by which the wall touches the room to the room's wall surfaces. The room
        /// body comes from getRoomBody, its touching profiles on the wall's body without
        /// subtractions (the gross faces, whose openings come off as subareas) are split at the
        /// T-walls and added as faces. A wall that does not touch the room gives kIgnoreElement.
        /// </summary>
        protected ResultStatus addWallSurface(Element elem, RrxRoomQuantityData roomQuantityData, RrxRoomCacheData roomCacheData, bool bHasSubAreas, RrxWallSurfaceData useThisWallSurfaceData, ref RrxWallFaceData wallFaceData)
        {
            if (elem == null || roomQuantityData == null || roomCacheData == null)
                return ResultStatus.kNullReference;
            // A surface passed in is filled as it is; otherwise a new automatic surface for the
            // element is made with the room's next surface id.
            RrxWallSurfaceData wallSurfaceData = useThisWallSurfaceData;
            if (wallSurfaceData == null)
            {
                wallSurfaceData = new RrxWallSurfaceData();
                wallSurfaceData.Type = SurfaceType.kSurfaceAreaAutomatic;
                wallSurfaceData.ParentData = roomQuantityData;
                wallSurfaceData.ID = roomQuantityData.NextSurfaceID;
                wallSurfaceData.Elements.add(elem);
            }
            // Room separation lines need no geometry and go straight on with an empty touch list.
            if (RrxUtil.isRoomBoundary(elem))
                return addFacesToWallSurface(elem, roomQuantityData, roomCacheData, bHasSubAreas, new RrxArray(false, false, -1), wallSurfaceData, ref wallFaceData);
            RrxCacheWallData cacheWallData = RrxRoomQuantityCalculationManager.instance().getWallCacheData(elem);
            if (cacheWallData == null || cacheWallData.Body == null)
                return ResultStatus.kIgnoreElement;
            Wall wall = elem as Wall;
            // Elements that are not walls, or that lack a wall type, are treated as Basic.
            WallKind wallKind = wall != null && wall.WallType != null ? wall.WallType.Kind : WallKind.Basic;
            bool bIsWallOnOuterContour = false;
            // Horizontal touches are ignored unless getRoomBody switches the mode to kDefault.
            BodyTouchComputeMode computeMode = BodyTouchComputeMode.kIgnoreHorizontal;
            RrxBody roomBody = null;
            using (RrxObjectInstance objectInstance = new RrxObjectInstance())
            {
                // A room body that getRoomBody builds is kept in objectInstance, whose using block
                // spans the face search below.
                ResultStatus status = getRoomBody(elem, cacheWallData, roomCacheData.RoomProfile, roomCacheData, objectInstance, wallKind, ref bIsWallOnOuterContour, ref computeMode, ref roomBody);
                if (status != ResultStatus.kOk || roomBody == null)
                    return ResultStatus.kIgnoreElement;
                // One entry per face of the wall that the room touches, with that face's touch
                // data (a curved face's facets together, so that it makes one face).
                RrxArray touchingProfileList = new RrxArray(false, false, -1);
                foreach (Face face in cacheWallData.BodyWithoutSubtractions.getSolidFaces())
                {
                    RrxArray bodyTouchDataArray = new RrxArray(false, false, -1);
                    // Each face of the unsubtracted body is tested on its own, so each touched
                    // face gives one entry.
                    roomBody.getTouchingProfiles(face, bodyTouchDataArray, computeMode, false);
                    if (bodyTouchDataArray.size() > 0)
                        touchingProfileList.add(new RrxFaceBodyTouchData { Face = face, BodyTouchDataArray = bodyTouchDataArray });
                }
                if (touchingProfileList.size() == 0)
                    return ResultStatus.kIgnoreElement;
                // The split replaces touchingProfileList; its status is not checked.
                splitFaceWithTWalls(elem, roomQuantityData, roomCacheData, bHasSubAreas, ref touchingProfileList, wallSurfaceData);
                return addFacesToWallSurface(elem, roomQuantityData, roomCacheData, bHasSubAreas, touchingProfileList, wallSurfaceData, ref wallFaceData);
            }
        }

        /// <summary>
        /// Subareas where columns (or beams and braces) of the room touch its wall faces.
        /// </summary>
        protected ResultStatus computeStructuralSubareas(RrxRoomCacheData roomCacheData, RrxRoomQuantityData roomQuantityData, RrxElementIdArray elementIds)
        {
            if (roomCacheData == null || roomQuantityData == null || elementIds == null)
                return ResultStatus.kNullReference;
            // The list is compared by reference with roomCacheData.BeamBraceElements to tell beams
            // and braces from columns.
            bool bWorkingWithBeamBraces = elementIds == roomCacheData.BeamBraceElements;
            ResultStatus resultStatus = ResultStatus.kOk;
            using (RrxArray bodiesToDelete = new RrxArray())
            {
                for (int i = 0; i < elementIds.Size; i++)
                {
                    Element elem = elementIds.getElementAt(i);
                    if (elem == null)
                        continue;
                    RrxBody bodyElemInRoom = null;
                    RrxBody bodyRoom = null;
                    RrxCacheWallBaseData cacheColumnData = null;
                    // Elements without a body in the room are skipped.
                    if (getStructuralElementAndRoomBodies(elem, roomCacheData, bodiesToDelete, bWorkingWithBeamBraces, ref bodyElemInRoom, ref bodyRoom, ref cacheColumnData) != ResultStatus.kOk
                        || bodyElemInRoom == null)
                        continue;
                    using (RrxArray touchedFaces = new RrxArray(false, false, -1))
                    using (RrxArray controlArray = new RrxArray(false, false, -1))
                    {
                        int nCount = 0;
                        bool bFound = false;
                        // Each element has its own control array, so within its call a face gets
                        // at most one subarea from it.
                        resultStatus = detectStructuralElementTouchingWallElements(elem, bodyElemInRoom, roomQuantityData, touchedFaces, ref nCount, ref bFound,
                            bWorkingWithBeamBraces, false, roomCacheData.WallElements, null, controlArray, 0);
                    }
                    // The element's temporary bodies are freed before the next element.
                    bodiesToDelete.deleteAll();
                }
            }
            return resultStatus;
        }

        /// <summary>
        /// Adds to each wall face of the room that belongs to one of wallIds (and is not yet in
        /// controlArray) a negative subarea where the element's body touches the wall's body on
        /// that face. The faces touched go to touchedFaces; nCount counts them and bFound tells
        /// whether there was one.
        /// </summary>
        protected ResultStatus detectStructuralElementTouchingWallElements(Element elem, RrxBody body, RrxRoomQuantityData roomQuantityData, RrxArray touchedFaces,
            ref int nCount, ref bool bFound, bool bWorkingWithBeamBraces, bool bTWall, RrxElementIdArray wallIds, RrxCacheWallData wallCacheData,
            RrxArray controlArray, int nLevel)
        {
            if (elem == null || body == null || roomQuantityData == null || wallIds == null)
                return ResultStatus.kNullReference;
            int index = 0;
            // Only surfaces whose element is in wallIds are looked at.
            for (int s = 0; s < roomQuantityData.WallSurfaces.size(); s++)
            {
                RrxWallSurfaceData surface = roomQuantityData.WallSurfaces.getAt(s) as RrxWallSurfaceData;
                if (surface == null || surface.Element == null || !wallIds.find(surface.Element, ref index))
                    continue;
                // A wallCacheData passed in is used for every surface; otherwise each surface's
                // own wall cache data is used.
                RrxCacheWallData cacheWallData = wallCacheData ?? RrxRoomQuantityCalculationManager.instance().getWallCacheData(surface.Element);
                if (cacheWallData == null || cacheWallData.Body == null)
                    continue;
                RrxArray wallTouch = new RrxArray(false, false, -1);
                // The element's touches with the wall body are computed once per surface and then
                // matched against each of its faces.
                body.getTouchingProfiles(cacheWallData.Body, wallTouch, BodyTouchComputeMode.kDefault, false);
                for (int f = 0; f < surface.FaceArray.size(); f++)
                {
                    RrxWallFaceData face = surface.FaceArray.getAt(f) as RrxWallFaceData;
                    // Faces already in controlArray are skipped, so calls sharing one control
                    // array add one subarea per face.
                    if (face == null || face.TouchingProfile == null || (controlArray != null && controlArray.find(face)))
                        continue;
                    RrxArray onFace = new RrxArray(false, false, -1);
                    RrxBodyTouchData.getTouchingProfiles(face.TouchingProfile, wallTouch, onFace);
                    if (onFace.size() == 0)
                        continue;
                    double area = 0.0;
                    bool bIntersect = false;
                    RrxArray faceTouch = new RrxArray(false, false, -1);
                    RrxFaceBodyTouchData.createFaceBodyTouchDataArray(onFace, faceTouch);
                    // The element is passed so the area call also checks the touch against its
                    // location curve.
                    getElementSurfaceArea(ref area, null, ref faceTouch, elem, ref bIntersect);
                    RrxWallSurfaceSubareaData subarea = null;
                    // A negative component subarea with the measured area, and the touches on this
                    // face as its profile.
                    face.addSubarea(elem, null, SurfaceType.kComponentAreaByObject, area, 0.0, 0.0, YesNo.kNo, onFace, ref subarea);
                    touchedFaces.add(face);
                    if (controlArray != null)
                        controlArray.add(face);
                    nCount++;
                    bFound = true;
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Shows each niche of the room's walls as a subarea of the face where it is largest, the
        /// faces having hidden it meanwhile.
        /// </summary>
        protected ResultStatus computeNicheSubareas(RrxRoomCacheData roomCacheData)
        {
            if (roomCacheData == null)
                return ResultStatus.kNullReference;
            // All cached door data is scanned, not only this room's; the find check keeps a niche
            // from being added to its face twice.
            RrxArray cache = RrxRoomQuantityCalculationManager.instance().CacheElementData;
            for (int i = 0; cache != null && i < cache.size(); i++)
            {
                RrxCacheDoorData door = cache.getAt(i) as RrxCacheDoorData;
                if (door == null || !door.IsNiche || door.NicheData == null)
                    continue;
                RrxFaceData face = door.NicheData.FaceData;
                RrxSurfaceSubareaData niche = door.NicheData.SubareaMaxData;
                if (face != null && niche != null && !face.Subareas.find(niche))
                    face.Subareas.add(niche);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Turns the face touch list into faces of wallSurfaceData and adds the surface to the room
        /// when it got at least one face. Room separation lines take a separate path with a
        /// zero-area face and a length. For other elements, each entry gets a measuring box and its
        /// area. When that area is at least 0.0538195520835486, the entry becomes a face with
        /// materials, description, subareas and quantity id; smaller entries are removed from
        /// touchingProfileList.
        /// </summary>
        protected ResultStatus addFacesToWallSurface(Element elem, RrxRoomQuantityData roomQuantityData, RrxRoomCacheData roomCacheData, bool bHasSubAreas, RrxArray touchingProfileList, RrxWallSurfaceData wallSurfaceData, ref RrxWallFaceData wallFaceData)
        {
            ResultStatus resultStatus = ResultStatus.kOk;
            RrxBodyTouchData rrxBodyTouchData = null;
            XYZ boxAxis = null;

            using (RrxCurveVectorBox rrxCurveVectorBox = new RrxCurveVectorBox())
            {
                bool bSurfaceAreaIntersectElemCurve = false;
                double area = 0.0;
                RrxRoomQuantityCalculationStyle rrxRoomQuantityCalculationStyle = null;

                if (elem == null)
                {
                    return ResultStatus.kNullReference;
                }
                if (roomQuantityData == null)
                {
                    return ResultStatus.kNullReference;
                }
                if (roomCacheData == null)
                {
                    return ResultStatus.kNullReference;
                }
                if (touchingProfileList == null)
                {
                    return ResultStatus.kNullReference;
                }
                if (wallSurfaceData == null)
                {
                    return ResultStatus.kNullReference;
                }

                if (RrxUtil.isRoomBoundary(elem))
                {
                    double length = 0.0;
                    RrxCacheWallBaseData rrxCacheWallBaseData = RrxRoomQuantityCalculationManager.instance().getElementCacheData(elem) as RrxCacheWallBaseData;
                    if (rrxCacheWallBaseData != null)
                    {
                        // The length is the value the element's cache data holds for the room, or
                        // else the model curve's length.
                        length = rrxCacheWallBaseData[roomCacheData.Room];
                    }
                    else
                    {
                        ModelCurve modelCurve = elem as ModelCurve;
                        if (modelCurve != null)
                        {
                            length = modelCurve.GeometryCurve.Length;
                        }
                    }
                    RrxWallFaceData result = null;
                    // The surface is added to the room before roomQuantityData.addWallSurface
                    // makes its face.
                    roomQuantityData.WallSurfaces.add(wallSurfaceData);
                    resultStatus = roomQuantityData.addWallSurface(elem, null, SurfaceType.kSurfaceAreaAutomaticRoomSeparation, 0.0, length, 0.0, null, null, true, true, ref result);
                    // The face's first quantity id is copied to its parent when the parent lacks
                    // it.
                    if (result != null && result.QuantityIds.Count > 0 && result.ParentData != null && !result.ParentData.QuantityIds.Contains(result.QuantityIds[0]))
                    {
                        result.ParentData.QuantityIds.Add(result.QuantityIds[0]);
                    }
                    return resultStatus;
                }

                FamilyInstance familyInstance = elem as FamilyInstance;
                int count = touchingProfileList.size();
                for (int i = 0; i < count; i++)
                {
                    RrxFaceBodyTouchData rrxFaceBodyTouchData = touchingProfileList.getAt(i) as RrxFaceBodyTouchData;
                    if (rrxFaceBodyTouchData == null || rrxFaceBodyTouchData.BodyTouchDataArray.size() == 0)
                    {
                        continue;
                    }
                    bool bBoxSet = false;
                    // For a family instance the box lies in the touch plane. Its second axis is
                    // the plane direction crossed with the face normal; when the two are parallel
                    // that is zero, so the plane's normal is tried, and Z is the last fallback. An
                    // exception here just leaves the box unset.
                    if (familyInstance != null)
                    {
                        if ((rrxBodyTouchData = (rrxFaceBodyTouchData.BodyTouchDataArray.getAt(0) as RrxBodyTouchData)) == null)
                        {
                            continue;
                        }
                        PlanarFace planarFace = rrxFaceBodyTouchData.Face as PlanarFace;
                        if (planarFace != null)
                        {
                            try
                            {
                                boxAxis = rrxBodyTouchData.PlaneDirection.CrossProduct(planarFace.FaceNormal);
                                if (RrxUtil.compare(boxAxis, XYZ.Zero) == CompareStatus.kEquals && rrxBodyTouchData.Plane != null && rrxBodyTouchData.Plane.Normal != null)
                                {
                                    boxAxis = rrxBodyTouchData.PlaneDirection.CrossProduct(rrxBodyTouchData.Plane.Normal);
                                }
                                if (RrxUtil.compare(boxAxis, XYZ.Zero) == CompareStatus.kEquals)
                                {
                                    boxAxis = XYZ.BasisZ;
                                }
                                rrxCurveVectorBox.init(rrxBodyTouchData.PlanePoint, rrxBodyTouchData.PlaneDirection, boxAxis);
                                bBoxSet = true;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    // Floors, ceilings and roofs get a box from the touch's plane point and
                    // direction, with Z as the other axis.
                    if (!bBoxSet && (RrxUtil.isFloor(elem) || RrxUtil.isCeiling(elem) || RrxUtil.isRoof(elem)))
                    {
                        if (rrxBodyTouchData == null)
                        {
                            if (rrxFaceBodyTouchData.BodyTouchDataArray != null && rrxFaceBodyTouchData.BodyTouchDataArray.size() > 0)
                            {
                                rrxBodyTouchData = (rrxFaceBodyTouchData.BodyTouchDataArray.getAt(0) as RrxBodyTouchData);
                            }
                        }
                        if (rrxBodyTouchData != null)
                        {
                            rrxCurveVectorBox.init(rrxBodyTouchData.PlanePoint, rrxBodyTouchData.PlaneDirection, XYZ.BasisZ);
                            bBoxSet = true;
                        }
                    }
                    // Straight walls get a box along their location line with Z as the other axis;
                    // everything else falls back to init(elem).
                    if (!bBoxSet && RrxUtil.isWall(elem))
                    {
                        LocationCurve locationCurve = elem.Location as LocationCurve;
                        Curve curve = null;
                        if (locationCurve != null)
                        {
                            curve = locationCurve.Curve;
                        }
                        if (curve != null && curve.GetType() == typeof(Line))
                        {
                            rrxCurveVectorBox.init(curve.GetEndPoint(0), curve.GetEndPoint(1) - curve.GetEndPoint(0), XYZ.BasisZ);
                            bBoxSet = true;
                        }
                    }
                    if (!bBoxSet)
                    {
                        rrxCurveVectorBox.init(elem);
                    }

                    RrxArray bodyTouchDataArray = rrxFaceBodyTouchData.BodyTouchDataArray;
                    resultStatus = RrxAlgorithmComputeWallSurfaces.getElementSurfaceArea(ref area, rrxCurveVectorBox, ref bodyTouchDataArray, null, ref bSurfaceAreaIntersectElemCurve);
                    // Entries below 0.0538195520835486 are removed from the list and disposed, and
                    // i and count step back so the next entry is not skipped. Room separation
                    // lines are exempt.
                    if (area < 0.0538195520835486 && !RrxUtil.isRoomBoundary(elem))
                    {
                        touchingProfileList.removeAt(i);
                        rrxFaceBodyTouchData.Dispose();
                        i--;
                        count--;
                        continue;
                    }

                    wallFaceData = new RrxWallFaceData();
                    wallFaceData.Elements.add(elem);
                    wallFaceData.Type = SurfaceType.kSurfaceAreaAutomatic;
                    wallFaceData.Area = area;
                    wallFaceData.AreaWoReduction = area;
                    // Height is the Z range of the box that the touch profiles widened.
                    wallFaceData.Height = rrxCurveVectorBox.RangeZ.Distance;
                    wallFaceData.HeightWoReduction = wallFaceData.Height;
                    wallFaceData.ID = roomQuantityData.NextSurfaceID;
                    wallFaceData.ParentData = wallSurfaceData;
                    Face geoFace;
                    if (rrxFaceBodyTouchData.SplitFace != null)
                    {
                        geoFace = rrxFaceBodyTouchData.SplitFace;
                    }
                    else
                    {
                        geoFace = rrxFaceBodyTouchData.Face;
                    }
                    wallFaceData.GeoFace = geoFace;
                    bool materialsAdapted = false;
                    // When a hidden subarea is current and the style overrides structural element
                    // materials, the face takes that subarea's face materials; otherwise they come
                    // from the split face, or else the face itself.
                    if (RrxSurfaceSubareaHiddenData.mCurrentData != null && RrxSurfaceSubareaHiddenData.mCurrentData.FaceData != null)
                    {
                        if (rrxRoomQuantityCalculationStyle == null)
                        {
                            rrxRoomQuantityCalculationStyle = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;
                        }
                        if (rrxRoomQuantityCalculationStyle != null && rrxRoomQuantityCalculationStyle.CalculationRangeStyle.StructuralElementsOverrideMaterialsType == StructuralElementsOverrideMaterialsType.kOverride)
                        {
                            wallFaceData.MaterialsData.Materials.add(RrxSurfaceSubareaHiddenData.mCurrentData.FaceData.MaterialsData.Materials);
                            materialsAdapted = true;
                        }
                    }
                    if (!materialsAdapted)
                    {
                        Face materialFace;
                        if (rrxFaceBodyTouchData.SplitFace != null)
                        {
                            materialFace = rrxFaceBodyTouchData.SplitFace;
                        }
                        else
                        {
                            materialFace = rrxFaceBodyTouchData.Face;
                        }
                        wallFaceData.setMaterials(materialFace, rrxFaceBodyTouchData.OwnerElementId);
                    }
                    // Example: the third face of a wall is numbered 3, since two faces are already
                    // in FaceArray.
                    wallFaceData.Description = string.Format("{0} {1}{2}", RrxUiCmnStringResources.instance().getElementNameByCategory(elem), RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_Face), wallSurfaceData.FaceArray.size() + 1);
                    RrxArray faceTouchData = rrxFaceBodyTouchData.BodyTouchDataArray;
                    wallFaceData.TouchingProfile = faceTouchData;
                    // bAddMainSubareaOnly is the inverse of bHasSubAreas, so slab and floor faces
                    // get only their main subarea.
                    this.computeSubareas(roomCacheData, wallFaceData, !bHasSubAreas, rrxCurveVectorBox);
                    if (faceTouchData != null)
                    {
                        RrxWallSurfaceSubareaData rrxWallSurfaceSubareaData = wallFaceData.getSubAreaAutomaticMain() as RrxWallSurfaceSubareaData;
                        if (rrxWallSurfaceSubareaData != null)
                        {
                            rrxWallSurfaceSubareaData.TouchingProfile = faceTouchData;
                        }
                    }
                    // With opening subareas, the face area is updated and the subareas grouped and
                    // renamed.
                    if (bHasSubAreas)
                    {
                        wallFaceData.updateArea();
                        wallFaceData.groupSubareas();
                        wallFaceData.renameSubareas();
                    }
                    // Its subareas (the main one and the openings) take the face's materials.
                    wallFaceData.setMaterialsToSubAreas();
                    // The surface area is the running sum of its faces' areas after their update.
                    wallSurfaceData.Area = wallFaceData.Area + wallSurfaceData.Area;
                    wallSurfaceData.FaceArray.add(wallFaceData);
                    resultStatus = wallFaceData.setQuantityIdOnFaceAndMainSubarea();
                    wallSurfaceData.EcsTransform = RrxBody.getTransform(elem, null);
                }
                // A surface left without faces is not added to the room.
                if (wallSurfaceData.FaceArray.size() > 0)
                {
                    resultStatus = roomQuantityData.WallSurfaces.add(wallSurfaceData);
                }
            }
            return resultStatus;
        }

        /// <summary>
        /// Chooses the room body whose touches with the wall become its faces, and may switch the
        /// touch mode. Walls listed for the net shell use FullRoomClosedShellNet. With a spatial
        /// room closed shell, the wall is cut out of that shell when they interfere. Otherwise
        /// Basic walls use the full closed shell, with the wall cut out when they interfere. Other
        /// wall kinds use the room closed shell, or the full closed shell when they are listed
        /// among the SWall elements. Returns kOk once the inputs are present.
        /// </summary>
        protected ResultStatus getRoomBody(Element elem, RrxCacheWallData cacheWallData, RrxGeRoomProfile roomProfile, RrxRoomCacheData roomCacheData, RrxObjectInstance objectInstance, WallKind wallKind, ref bool bIsWallOnOuterContour, ref BodyTouchComputeMode bodyTouchComputeMode, ref RrxBody roomBody)
        {
            RrxBody shellMinusWall = null;
            int index = 0;
            RrxBody shell;

            if (elem == null)
            {
                return ResultStatus.kNullReference;
            }
            if (roomCacheData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (cacheWallData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (roomProfile == null)
            {
                return ResultStatus.kNullReference;
            }
            // Marks walls on the room's outer contour for the caller.
            if (roomCacheData.WallOnOuterContourIds.find(elem, ref index))
            {
                bIsWallOnOuterContour = true;
            }
            if (roomCacheData.WallIdsToComputeWithFullRoomClosedShellNet.find(elem, ref index))
            {
                roomBody = roomCacheData.FullRoomClosedShellNet;
                return ResultStatus.kOk;
            }
            if (roomCacheData.SpatialGeometry.UseRoomClosedShell)
            {
                shell = (roomBody = roomCacheData.SpatialGeometry.RoomClosedShell);
                if (shell != null && roomBody.bodyInterfereConst(cacheWallData.BodyWithoutSubtractions) == RrxBodyInterferenceType.kBodiesInterfere)
                {
                    shellMinusWall = roomBody.boolOper(cacheWallData.BodyWithoutSubtractions, RrxBoolOperType.kBoolOperSubtract);
                    // The cut shell is used only when it is a valid solid with positive volume;
                    // when the wall reaches above its top, horizontal touches are taken in again
                    // with kDefault.
                    if (RrxGeometryUtils.isValidSolid(shellMinusWall) && shellMinusWall.Volume > 0.0)
                    {
                        roomBody = shellMinusWall;
                        objectInstance.Instance = shellMinusWall;
                        if (cacheWallData.BodyWithoutSubtractions.BoundingBox.RangeZ.Max > roomBody.BoundingBox.RangeZ.Max)
                        {
                            bodyTouchComputeMode = BodyTouchComputeMode.kDefault;
                        }
                    }
                    else
                    {
                        if (shellMinusWall != null)
                        {
                            shellMinusWall.Dispose();
                        }
                    }
                }
            }
            else
            {
                roomBody = roomCacheData.RoomClosedShell;
                if (wallKind == WallKind.Basic)
                {
                    if (roomCacheData.FullRoomClosedShell.bodyInterfereConst(cacheWallData.BodyWithoutSubtractions) == RrxBodyInterferenceType.kBodiesInterfere)
                    {
                        using (RrxBody stretchedWall = new RrxBody(cacheWallData.BodyWithoutSubtractions))
                        {
                            // The wall copy is stretched by 1.1 up and down before the cut. The
                            // cut shell is kept only when its volume is not above the full
                            // shell's; otherwise the full shell is used.
                            stretchedWall.stretch(XYZ.BasisZ, 1.1);
                            stretchedWall.stretch(-XYZ.BasisZ, 1.1);
                            shellMinusWall = roomCacheData.FullRoomClosedShell.boolOper(stretchedWall, RrxBoolOperType.kBoolOperSubtract);
                            roomBody = shellMinusWall;
                            if (shellMinusWall != null && roomCacheData.FullRoomClosedShell.Volume >= roomBody.Volume)
                            {
                                objectInstance.Instance = roomBody;
                            }
                            else
                            {
                                roomBody = roomCacheData.FullRoomClosedShell;
                            }
                        }
                    }
                    else
                    {
                        roomBody = roomCacheData.FullRoomClosedShell;
                    }
                }
                else
                {
                    // Walls of other kinds use the room closed shell unless they are SWall
                    // elements.
                    if (roomCacheData.SWallElements.find(elem, ref index))
                    {
                        roomBody = roomCacheData.FullRoomClosedShell;
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Removes from the net closed shell volumes that do not belong to the room. The net shell
        /// is projected onto the XY plane. Parts of the room profile outside that projection are
        /// extruded and subtracted from the net shell, each result kept only when it passes
        /// isValid(1). Then, when the net shell splits into several bodies, each body that does not
        /// overlap the Revit room shell is subtracted.
        /// </summary>
        protected ResultStatus detectAndEliminateInteriorRoomVolumes(Room room, RrxRoomCacheData roomCacheData)
        {
            ResultStatus resultStatus;
            RrxGeProfile projectedProfile = null;

            if (room == null)
            {
                return ResultStatus.kNullReference;
            }
            if (roomCacheData == null)
            {
                return ResultStatus.kNullReference;
            }
            Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
            // The projection is onto the plane through the origin with normal Z.
            roomCacheData.FullRoomClosedShellNet.projectOnPlane(plane, false, ref projectedProfile);
            if (projectedProfile == null)
            {
                return ResultStatus.kNullReference;
            }
            // Rings are united so that the subtraction below leaves only the parts of the room
            // profile the projection does not cover.
            projectedProfile.uniteAllRings2();
            RrxGeProfile interiorProfile = roomCacheData.RoomProfile.subtractProfile(projectedProfile);
            if (interiorProfile != null)
            {
                for (int num = interiorProfile.RingCount - 1; num >= 0; num--)
                {
                    using (RrxBody interiorVolume = new RrxBody())
                    {
                        RrxGeRing ringAt = interiorProfile[num];
                        if (ringAt == null)
                        {
                            continue;
                        }
                        // Each ring is extruded upward by the room height from the room level's
                        // elevation.
                        interiorVolume.extrude(ringAt, XYZ.BasisZ * roomCacheData.RoomHeight, room.Level.Elevation);
                        RrxBody reducedShell = roomCacheData.FullRoomClosedShellNet.boolOper(interiorVolume, RrxBoolOperType.kBoolOperSubtract);
                        if (reducedShell == null)
                        {
                            continue;
                        }
                        // A subtraction that gives no valid body leaves the shell as it was.
                        if (reducedShell.isValid(1))
                        {
                            if (roomCacheData.FullRoomClosedShellNet != null)
                            {
                                roomCacheData.FullRoomClosedShellNet.Dispose();
                                roomCacheData.FullRoomClosedShellNet = null;
                            }
                            roomCacheData.FullRoomClosedShellNet = reducedShell;
                        }
                        else
                        {
                            reducedShell.Dispose();
                        }
                    }
                }
            }

            if (projectedProfile != null)
            {
                projectedProfile.Dispose();
                projectedProfile = null;
            }
            using (RrxArray array = new RrxArray())
            {
                resultStatus = roomCacheData.FullRoomClosedShellNet.splitInDistinctBodyArray(array);
                // Example: a net shell that splits in two, with one piece within the Revit room
                // shell and one outside it, loses the outside piece.
                if (array.size() > 1 && roomCacheData.RoomClosedShellRevit != null)
                {
                    for (int i = 0; i < array.size(); i++)
                    {
                        RrxBody piece = array.getAt(i) as RrxBody;
                        if (piece == null)
                        {
                            continue;
                        }
                        RrxBody overlap = roomCacheData.RoomClosedShellRevit.boolOper(piece, RrxBoolOperType.kBoolOperIntersect);
                        if (overlap == null || !overlap.isValid(1))
                        {
                            resultStatus = roomCacheData.FullRoomClosedShellNet.boolOper2(piece, RrxBoolOperType.kBoolOperSubtract);
                        }
                        if (overlap != null)
                        {
                            overlap.Dispose();
                        }
                    }
                }
                array.deleteAll();
            }
            return resultStatus;
        }

        /// <summary>
        /// Releases the base step's resources, then the two maps; the nested finally blocks run
        /// each map's Dispose even when an earlier call throws. On finalization only the base step
        /// is called.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    try
                    {
                        this.mRoomToWallCountMap.Dispose();
                    }
                    finally
                    {
                        this.mRoomToSegmentCountMap.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
