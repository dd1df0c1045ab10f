/*
 * Builds closed shells for the project's rooms on a 10 × 10 × 10 grid of boxes laid over the
 * bounding box of all collected walls, roofs, floors and ceilings. runAlgorithmStandard sets the
 * order: it collects the elements, drops those without a solid while spanning mBoxMax over the
 * rest, cuts each element's solid out of every box its bounding box overlaps, floods outward from
 * the box around each room's point to gather the room's air, and then draws debug geometry. The
 * grid state (mBoxMax, mLength, mBoxArray, mCoordinates) is shared by these steps, so each step
 * relies on the earlier ones having run. Boxes are created lazily by getBoxData at a flat array
 * index.
 */
using Autodesk.Revit.DB;

using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxData;
using Jalranix.RrxGeometry;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Jalranix.RrxDataManagers
{
    /// <summary>
    /// A class used to compute the room closed shell
    /// </summary>
    public partial class RrxAlgorithmRoomClosedShell : RrxAlgorithmStandard
    {
        #region Constructors

        #endregion

        #region Implementation of the RrxAlgorithmStandard

        /// <summary>
        /// Initializes this object
        /// </summary>
        public override ResultStatus init()
        {
            // Sets the step count used by the base class's step counter for this algorithm.
            mStepNumber = 6;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// End method
        /// </summary>
        public override ResultStatus end()
        {
            // The base result is not checked, so end reports kOk whatever the base does.
            base.end();

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Main algorithm function
        /// </summary>
        public override ResultStatus runAlgorithmStandard()
        {
            RrxRoomSpaceSettingsData pSettingsData;
            RrxTime pTime = new RrxTime();

            // The settings singleton may be null; the drawing call below falls back to fixed flags
            // in that case.
            pSettingsData = RrxRoomSpaceSettingsData.instance();
            pTime.start();

            // init
            mnLength = 10;
            // mnLength cells along each axis need mnLength cubed slots: 10 × 10 × 10 = 1000, which
            // matches the range of getBoxData's flat index.
            mnArraySize = 1000;

            // Every per-run container is emptied so that a second run starts from an empty grid;
            // the subtraction pass re-adds mBoxArray's slots.
            mBoxArray.Clear();
            mRoomBoxArray.Clear();
            mBoxMax.reset();
            mCoordinates.Clear();

            makeStep();

            // collect the elements to compute
            operationCollectElementToCompute(mElementIds);

            // fetch geometry from host (collected element)
            operationGetElementGeometryWithoutSubstractions(mElementIds);

            // subtract the element solids from the boxes
            operationSubtractSolidGeometryFromBoxes();

            // union boxes
            operationUnionBoxesToRoomClosedShells();

            // Without settings, only the room boxes and the grid are drawn, and the per-box view
            // stays off.
            if (pSettingsData != null)
            {
                drawBoxes2(pSettingsData.DrawBoxes, pSettingsData.DrawRoomBoxes, pSettingsData.DrawGrid);
            }
            else
            {
                drawBoxes2(false, true, true);
            }

            pTime.stop();

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Subtract the solids of the collected elements from the boxes they intersect
        /// </summary>
        /// <summary>
        /// Fetches the geometry of the collected elements and spans the grid's range over it.
        /// Elements without a solid leave the list.
        /// </summary>
        protected void operationGetElementGeometryWithoutSubstractions(RrxElementIdArray elementIds)
        {
            // mBoxMax restarts empty so that the grid spans only the elements that yield a solid
            // in this run.
            mBoxMax.reset();
            // Walking from the end lets removeAt(i) drop an entry without shifting the entries
            // still to be visited.
            for (int i = elementIds.Size - 1; i >= 0; --i)
            {
                makeStep2();
                RrxSolidConst solidConst = getSolidConst(elementIds.getElementAt(i));
                if (solidConst == null)
                {
                    elementIds.removeAt(i);
                    continue;
                }
                // Each kept solid widens mBoxMax, so the union of their bounding boxes becomes the
                // grid's extent.
                solidConst.addToBoundingBoxXYZ(mBoxMax);
            }
        }

        /// <summary>
        /// Gives each room of the project its closed shell: the body of the grid box that holds a
        /// point of the room's air (half its height above its point, which stands on its floor)
        /// starts it, and the bodies of the boxes reached from there that touch it join it
        /// (computeRoomSpace). A body goes to one room only; the boxes are visited anew for each
        /// room. The room boxes are kept for drawing.
        /// </summary>
        protected void operationUnionBoxesToRoomClosedShells()
        {
            // The subtraction pass sets mLength, and mBoxMax.Min stays null when no element added
            // a solid; in either case there is no grid to index.
            if (mLength == null || mBoxMax.Min == null)
                return;
            using (ElementArray rooms = new ElementArray())
            {
                RrxRoomManagerBase.instanceBase().getAllRoomsInProject(rooms);
                foreach (Element element in rooms)
                {
                    Autodesk.Revit.DB.Architecture.Room room = element as Autodesk.Revit.DB.Architecture.Room;
                    LocationPoint location = room == null ? null : room.Location as LocationPoint;
                    if (location == null)
                        continue;
                    XYZ point = location.Point + XYZ.BasisZ * (room.UnboundedHeight / 2);
                    XYZ offset = point - mBoxMax.Min;
                    // Cell indices come from truncating offset / cell length. An offset of (25, 3,
                    // 7) with cells of (10, 10, 10) gives cell (2, 0, 0). A zero cell length on an
                    // axis maps to index 0, and an offset less than one cell below the grid still
                    // truncates to 0. Points farther outside give indices that getBoxData rejects,
                    // and the room is then skipped.
                    RrxBoxData start = getBoxData(
                        mLength.X > 0 ? (int)(offset.X / mLength.X) : 0,
                        mLength.Y > 0 ? (int)(offset.Y / mLength.Y) : 0,
                        mLength.Z > 0 ? (int)(offset.Z / mLength.Z) : 0, true, true);
                    if (start == null)
                        continue;
                    // This call is made on the start box before the point lookup, and its return
                    // value is not used.
                    start.getDistinctSolidArray();
                    RrxSolid air = start.getSolidFromDistinctSolidArray(point);
                    if (air == null)
                        continue;
                    // The previous room left Processed flags behind; clearing them makes every box
                    // reachable again for this room's flood.
                    foreach (RrxBoxData box in mBoxArray)
                        if (box != null)
                            box.Processed = false;
                    RrxRoomBoxData roomBox = new RrxRoomBoxData();
                    roomBox.initFromRoom(room);
                    // The room box begins as the start box's air body, and computeRoomSpace then
                    // grows it from there.
                    roomBox.Solid.setSolid(air.getSolid());
                    RrxRoomSpaceContextData context = new RrxRoomSpaceContextData();
                    context.RoomBoxData = roomBox;
                    // Marking the start box first stops the flood from re-entering it from a
                    // neighbour.
                    start.Processed = true;
                    context.BoxesToProcess.Add(start);
                    computeRoomSpace(context);
                    mRoomBoxArray.Add(roomBox);
                }
            }
        }

        /// <summary>
        /// Cuts each collected element's solid out of every grid box its bounding box overlaps and
        /// records the element on those boxes. The method also fixes the cell size mLength and the
        /// grid line list mCoordinates. It must run after
        /// operationGetElementGeometryWithoutSubstractions, because it reads mBoxMax.
        /// </summary>
        protected void operationSubtractSolidGeometryFromBoxes()
        {
            RrxBoundingBoxXYZ pBoundingBoxXYZ = new RrxBoundingBoxXYZ();
            int i = 0;
            int nIndexX = 0;
            int nIndexY = 0;
            int nIndexZ = 0;
            int nRangeXMin = 0;
            int nRangeXMax = 0;
            int nRangeYMin = 0;
            int nRangeYMax = 0;
            int nRangeZMin = 0;
            int nRangeZMax = 0;

            // init
            using (pBoundingBoxXYZ)
            {
                RrxTime pTime = new RrxTime();

                pTime.start();

                // reserve an empty slot for each box
                for (i = 0; i < mnArraySize; ++i)
                {
                    // mBoxArray gets mnArraySize null slots so that getBoxData can create boxes in
                    // place at their flat index; its bounds test compares against this count.
                    mBoxArray.Add(null);
                }

                resetProgressBar2(mElementIds.Size, "Subtract Solid Geometry From Boxes");

                // compute the length of each dimension of the box
                double dLengthX = mBoxMax.RangeX.Distance / mnLength;
                double dLengthY = mBoxMax.RangeY.Distance / mnLength;
                double dLengthZ = mBoxMax.RangeZ.Distance / mnLength;
                // Each axis of mBoxMax is split into mnLength equal cells: a range of 40 along X
                // with 10 cells gives cells 4 long.
                XYZ pLength = new XYZ(dLengthX, dLengthY, dLengthZ);

                // mLength is stored before the null check below, so it is set even when there is
                // no grid.
                mLength = pLength;

                // the box (bounding box) which contain all boxes
                XYZ pStartMax = mBoxMax.Min;

                // Min is null when no element widened mBoxMax; the slots then stay null and no
                // coordinates are made.
                if (null == pStartMax)
                {
                    return;
                }

                // compute the boxes coordinate
                mCoordinates.Add(pStartMax);

                // mCoordinates walks the grid's diagonal from Min, stepping one cell in X, Y and Z
                // at once. This gives mnLength + 1 points (11 with 10 cells), whose X, Y and Z
                // values are the grid lines of each axis; drawBoxes2 reads them per axis.
                double dCurrentPointX = pStartMax.X;
                double dCurrentPointY = pStartMax.Y;
                double dCurrentPointZ = pStartMax.Z;
                int nEnd = mnLength;
                XYZ pCurrentPoint;

                for (i = 0; i < nEnd; ++i)
                {
                    dCurrentPointX += pLength.X;
                    dCurrentPointY += pLength.Y;
                    dCurrentPointZ += pLength.Z;
                    pCurrentPoint = new XYZ(dCurrentPointX, dCurrentPointY, dCurrentPointZ);

                    mCoordinates.Add(pCurrentPoint);
                }

                // loop through the collected element list
                foreach (Element pCurrentElement in mElementIds)
                {
                    makeStep2();

                    if (null == pCurrentElement)
                    {
                        continue;
                    }

                    // get the geometry of element
                    RrxSolidConst pSolidConst = getSolidConst(pCurrentElement);

                    if (null == pSolidConst)
                    {
                        continue;
                    }

                    // An invalid element solid is not subtracted; the element is still recorded on
                    // every box its bounding box overlaps.
                    bool bIsValid = pSolidConst.isValid();

                    // get element's bounding box to work with smaller amount of data
                    RrxBoundingBoxXYZ pElementBoundingBoxXYZ = pSolidConst.BoundingBox;

                    if (null == pElementBoundingBoxXYZ)
                    {
                        continue;
                    }

                    // compute which boxes the element is intersecting (if it is)
                    double dMinX, dMaxX, dMinY, dMaxY, dMinZ, dMaxZ;

                    // Each axis gets an index range: the floor of the min offset and the ceiling
                    // of the max offset, each passed to checkRange with 0 and mnLength. The loops
                    // below stop before the max. For example, with cell length 4, an element from
                    // 6 to 13 past Min gives floor(1.5) = 1 and ceil(3.25) = 4, so cells 1, 2 and
                    // 3.
                    dMinX = pElementBoundingBoxXYZ.Min.X - mBoxMax.Min.X;
                    nRangeXMin = (int)Math.Floor(dMinX / mLength.X);
                    RrxUtil.checkRange(0, mnLength, ref nRangeXMin);

                    dMaxX = pElementBoundingBoxXYZ.Max.X - mBoxMax.Min.X;
                    nRangeXMax = (int)Math.Ceiling(dMaxX / mLength.X);
                    RrxUtil.checkRange(0, mnLength, ref nRangeXMax);


                    dMinY = pElementBoundingBoxXYZ.Min.Y - mBoxMax.Min.Y;
                    nRangeYMin = (int)Math.Floor(dMinY / mLength.Y);
                    RrxUtil.checkRange(0, mnLength, ref nRangeYMin);

                    dMaxY = pElementBoundingBoxXYZ.Max.Y - mBoxMax.Min.Y;
                    nRangeYMax = (int)Math.Ceiling(dMaxY / mLength.Y);
                    RrxUtil.checkRange(0, mnLength, ref nRangeYMax);


                    dMinZ = pElementBoundingBoxXYZ.Min.Z - mBoxMax.Min.Z;
                    nRangeZMin = (int)Math.Floor(dMinZ / mLength.Z);
                    RrxUtil.checkRange(0, mnLength, ref nRangeZMin);

                    dMaxZ = pElementBoundingBoxXYZ.Max.Z - mBoxMax.Min.Z;
                    nRangeZMax = (int)Math.Ceiling(dMaxZ / mLength.Z);
                    RrxUtil.checkRange(0, mnLength, ref nRangeZMax);


                    // process element
                    RrxBoxData pCurrentBoxData;
                    RrxSolid pResultSolid;

                    // Every cell in the ranges is visited. getBoxData creates missing boxes and
                    // returns null for a box whose solid is no longer valid, so such boxes are
                    // skipped.
                    for (nIndexX = nRangeXMin; nIndexX < nRangeXMax; ++nIndexX)
                    {
                        for (nIndexY = nRangeYMin; nIndexY < nRangeYMax; ++nIndexY)
                        {
                            for (nIndexZ = nRangeZMin; nIndexZ < nRangeZMax; ++nIndexZ)
                            {
                                pCurrentBoxData = getBoxData(nIndexX, nIndexY, nIndexZ, true, true);

                                if (null == pCurrentBoxData)
                                {
                                    continue;
                                }

                                if (bIsValid)
                                {
                                    pResultSolid = RrxSolidConst.boolOper(pCurrentBoxData.Solid, pSolidConst,
                                        RrxBoolOperType.kBoolOperSubtract /* boolean type */);

                                    // The cut is kept only when it gives a valid solid of smaller
                                    // volume. An element whose bounding box overlaps the cell but
                                    // whose solid misses it leaves the box and its element list
                                    // unchanged.
                                    if (RrxSolid.isValid(pResultSolid)
                                        && RrxUtilDb.isSmaller(pResultSolid.Volume, pCurrentBoxData.Solid.Volume))
                                    {
                                        pCurrentBoxData.Solid.setSolid(pResultSolid.getSolid());
                                        pCurrentBoxData.ElementIds.add(pCurrentElement);
                                    }
                                }
                                else
                                {
                                    pCurrentBoxData.ElementIds.add(pCurrentElement);
                                }
                            }
                        }
                    }
                }

                completeProgressBar2();
                makeStep();

                pTime.stop();
            }
        }

        #endregion

        #region Internal Methods



        /// <summary>
        /// The method finds and add all wall, roof, floor and ceiling elements to a list
        /// </summary>
        protected ResultStatus operationCollectElementToCompute(RrxElementIdArray elementIds)
        {
            // A null list gives kInvalidInput; otherwise the list is emptied and the four
            // categories are appended in turn.
            if (null == elementIds)
            {
                return ResultStatus.kInvalidInput;
            }

            // Only the ceilings call's status is returned; the results of the three earlier calls
            // are not checked.
            elementIds.clear();

            // walls
            RrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Walls, true, false, elementIds);

            // roofs
            RrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Roofs, true, false, elementIds);

            // floors
            RrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Floors, true, false, elementIds);

            // ceilings
            return RrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Ceilings, true, false, elementIds);
        }

        /// <summary>
        /// A method used for debug: it draws boxes and grid lines
        /// </summary>
        /// <param name="bDrawBoxes">if true, draw boxes otherwise don't</param>
        /// <param name="bDrawRoomBoxes">if true, draw only room boxes otherwise don't</param>
        /// <param name="bDrawGrid">if true, draw grid lines otherwise don't</param>
        protected void drawBoxes2(
            [MarshalAs(UnmanagedType.U1)] bool bDrawBoxes,
            [MarshalAs(UnmanagedType.U1)] bool bDrawRoomBoxes,
            [MarshalAs(UnmanagedType.U1)] bool bDrawGrid)
        {
            int nMaxProgressBarPosition = 0;

            Colors eRoomColor = Colors.kRed;

            RrxTime pTime = new RrxTime();

            pTime.start();

            // The progress bar spans the box slots and the room boxes to be drawn, which matches
            // the makeStep2 calls made in the two loops below.
            if (true == bDrawBoxes)
            {
                nMaxProgressBarPosition = mnArraySize;
            }
            if (true == bDrawRoomBoxes)
            {
                nMaxProgressBarPosition += mRoomBoxArray.Count;
            }

            resetProgressBar2(nMaxProgressBarPosition, "Draw boxes");

            if (true == bDrawBoxes)
            {
                int nIndex;

                for (nIndex = 0; nIndex < mnArraySize; ++nIndex)
                {
                    makeStep2();

                    RrxBoxData pBoxData;

                    pBoxData = mBoxArray[nIndex];

                    // Only boxes that some element touched are drawn. The colour moves on with
                    // each drawn box and wraps back to kRed once its integer value reaches 9.
                    if (null != pBoxData && pBoxData.ElementIds.Size > 0)
                    {
                        drawBox(pBoxData, eRoomColor);
                        eRoomColor++;

                        if ((int)eRoomColor >= 9)
                        {
                            eRoomColor = Colors.kRed;
                        }
                    }
                }
            }

            if (true == bDrawRoomBoxes)
            {
                int nIndex;
                int nMax = mRoomBoxArray.Count;

                for (nIndex = 0; nIndex < nMax; ++nIndex)
                {
                    makeStep2();

                    RrxBoxData pBoxData;

                    pBoxData = mRoomBoxArray[nIndex];
                    if (null != pBoxData)
                    {
                        drawBox(pBoxData, Colors.kBlack);
                    }
                }
            }

            if (true == bDrawGrid)
            {
                // draw grid lines
                using (CurveArray pCurveArray = new CurveArray())
                {
                    Line pLine = null;
                    List<ElementId> pGroupMemberIds = new List<ElementId>();

                    int nMax = mCoordinates.Count;
                    int i;
                    Plane pPlane;

                    // start and end coordinates of the grid
                    XYZ pStart = mCoordinates[0];
                    // The first and last diagonal points are the grid's Min and its far corner,
                    // and they bound every grid line.
                    XYZ pEnd = mCoordinates[nMax - 1];

                    // the XY plane
                    for (i = 0; i < nMax; i++)
                    {
                        // In the XY plane, one unit below the grid, each coordinate gives one line
                        // along Y at that X and one line along X at that Y.
                        if (RrxGeometryUtils.createNewLine(new XYZ(mCoordinates[i].X, pStart.Y, pStart.Z - 1.0), new XYZ(mCoordinates[i].X, pEnd.Y, pStart.Z - 1), ref pLine) == ResultStatus.kOk
                         && null != pLine)
                        {
                            pCurveArray.Append(pLine);
                        }

                        if (RrxGeometryUtils.createNewLine(new XYZ(pStart.X, mCoordinates[i].Y, pStart.Z - 1.0), new XYZ(pEnd.X, mCoordinates[i].Y, pStart.Z - 1), ref pLine) == ResultStatus.kOk
                         && null != pLine)
                        {
                            pCurveArray.Append(pLine);
                        }
                    }

                    // The sketch plane sits one unit below Min, matching the lines' Z.
                    pPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, pStart - XYZ.BasisZ);
                    RrxGeometryUtils.addPlanarCurvesToProject(pCurveArray, pPlane, pGroupMemberIds);

                    // The new line elements are coloured black in the current view and grouped; an
                    // empty id list makes no group.
                    if (pGroupMemberIds.Count > 0)
                    {
                        RrxUtil.setElementsColor(pGroupMemberIds, Colors.kBlack, RrxContext.currentContext().view());
                        RrxContext.currentContext().document().Create.NewGroup(pGroupMemberIds);
                    }

                    // Both lists are emptied so that the next plane's lines and ids don't mix with
                    // this plane's.
                    pCurveArray.Clear();
                    pGroupMemberIds.Clear();

                    // the XZ plane
                    for (i = 0; i < nMax; i++)
                    {
                        // The XZ plane sits one unit past the grid on the -Y side, with lines
                        // along Z at each X and along X at each Z.
                        if (RrxGeometryUtils.createNewLine(new XYZ(mCoordinates[i].X, pStart.Y - 1.0, pStart.Z), new XYZ(mCoordinates[i].X, pStart.Y - 1, pEnd.Z), ref pLine) == ResultStatus.kOk
                         && null != pLine)
                        {
                            pCurveArray.Append(pLine);
                        }

                        if (RrxGeometryUtils.createNewLine(new XYZ(pStart.X, pStart.Y - 1.0, mCoordinates[i].Z), new XYZ(pEnd.X, pStart.Y - 1, mCoordinates[i].Z), ref pLine) == ResultStatus.kOk
                         && null != pLine)
                        {
                            pCurveArray.Append(pLine);
                        }
                    }

                    pPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisY, pStart - XYZ.BasisY);
                    RrxGeometryUtils.addPlanarCurvesToProject(pCurveArray, pPlane, pGroupMemberIds);

                    if (pGroupMemberIds.Count > 0)
                    {
                        RrxUtil.setElementsColor(pGroupMemberIds, Colors.kBlack, RrxContext.currentContext().view());
                        RrxContext.currentContext().document().Create.NewGroup(pGroupMemberIds);
                    }
                    pCurveArray.Clear();
                    pGroupMemberIds.Clear();

                    // the YZ plane
                    for (i = 0; i < nMax; i++)
                    {
                        // The YZ plane sits one unit past the grid on the -X side, with lines
                        // along Y at each Z and along Z at each Y.
                        if (RrxGeometryUtils.createNewLine(new XYZ(pStart.X - 1.0, pStart.Y, mCoordinates[i].Z), new XYZ(pStart.X - 1, pEnd.Y, mCoordinates[i].Z), ref pLine) == ResultStatus.kOk
                         && null != pLine)
                        {
                            pCurveArray.Append(pLine);
                        }

                        if (RrxGeometryUtils.createNewLine(new XYZ(pStart.X - 1.0, mCoordinates[i].Y, pStart.Z), new XYZ(pStart.X - 1, mCoordinates[i].Y, pEnd.Z), ref pLine) == ResultStatus.kOk
                         && null != pLine)
                        {
                            pCurveArray.Append(pLine);
                        }
                    }

                    pPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisX, pStart - XYZ.BasisX);
                    RrxGeometryUtils.addPlanarCurvesToProject(pCurveArray, pPlane, pGroupMemberIds);

                    if (pGroupMemberIds.Count > 0)
                    {
                        RrxUtil.setElementsColor(pGroupMemberIds, Colors.kBlack, RrxContext.currentContext().view());
                        RrxContext.currentContext().document().Create.NewGroup(pGroupMemberIds);
                    }
                }
            }

            pTime.stop();
        }

        /// <summary>
        /// Gets the box data (index x, index y, index z, box data)
        /// </summary>
        protected RrxBoxData getBoxData(int nIndexX, int nIndexY, int nIndexZ,
            [MarshalAs(UnmanagedType.U1)] bool bCreateIfNotExist,
            [MarshalAs(UnmanagedType.U1)] bool bCheckIfSolidIsValid)
        {
            RrxBoxData pAux;
            int nMax = mnLength;
            // The flat index is (nMax * x + y) * nMax + z; with nMax 10, cell (2, 3, 4) maps to
            // slot 234.
            int nIndex = nMax * nIndexX + nIndexY;

            nIndex *= nMax;
            nIndex += nIndexZ;

            // Each index must lie in 0..nMax-1 on its own. The flat index check alone would let
            // (0, 0, 12) alias slot 12, which belongs to cell (0, 1, 2).
            if ((nIndexX >= 0 && nIndexX < nMax)
              && (nIndexY >= 0 && nIndexY < nMax)
              && (nIndexZ >= 0 && nIndexZ < nMax)
              && (nIndex >= 0 && nIndex < mBoxArray.Count))
            {
                pAux = mBoxArray[nIndex];

                using (RrxBoundingBoxXYZ pBoundingBoxXYZ = new RrxBoundingBoxXYZ())
                {
                    if (null == pAux)
                    {
                        // Without creation, a missing box comes back as null.
                        if (false == bCreateIfNotExist)
                        {
                            return pAux;
                        }

                        pAux = new RrxBoxData();

                        // cache the grid position
                        pAux.IndexX = nIndexX;
                        pAux.IndexY = nIndexY;
                        pAux.IndexZ = nIndexZ;

                        // store pAux
                        mBoxArray[nIndex] = pAux;

                        // The box spans from Min + length × index to Min + length × (index + 1) on
                        // each axis; with Min.X 0 and length 4, index 2 covers X from 8 to 12.
                        pBoundingBoxXYZ.add(
                            mBoxMax.Min.X + (mLength.X * nIndexX),
                            mBoxMax.Min.Y + (mLength.Y * nIndexY),
                            mBoxMax.Min.Z + (mLength.Z * nIndexZ));
                        pBoundingBoxXYZ.add(
                            mBoxMax.Min.X + (mLength.X * (nIndexX + 1)),
                            mBoxMax.Min.Y + (mLength.Y * (nIndexY + 1)),
                            mBoxMax.Min.Z + (mLength.Z * (nIndexZ + 1)));

                        Solid pSolid = RrxGeometryUtils.createSolid(pBoundingBoxXYZ);

                        if (null == pSolid)
                        {
                            return null;
                        }

                        pAux.Solid.setSolid(pSolid);
                    }

                    // With the check on, a box whose solid is not valid is treated as absent,
                    // which stops both the subtraction and the room flood at it.
                    if (true == bCheckIfSolidIsValid && false == RrxSolid.isValid(pAux.Solid))
                    {
                        pAux = null;
                    }
                }
                return pAux;
            }

            return null;
        }

        /// <summary>
        /// A method used to compute the room distinct solid area
        /// </summary>
        protected ResultStatus computeRoomSpace(RrxRoomSpaceContextData contextData)
        {
            RrxPlane pRrxPlane = new RrxPlane();
            int nIndex = 0, count;
            RrxBoxData pBoxData, pBoxDataAux;
            RrxDirectionData pDirectionData;
            List<RrxBoxData> boxesToProcess;
            List<RrxDirectionData> directionDataArray;
            ResultStatus eRs = ResultStatus.kOk;

            using (pRrxPlane)
            {
                boxesToProcess = new List<RrxBoxData>();
                directionDataArray = RrxDirectionData.getDirectionDataArray();

                if (null == contextData)
                {
                    return ResultStatus.kInvalidInput;
                }

                if (null == directionDataArray)
                {
                    return ResultStatus.kInvalidInput;
                }

                // Level counts the recursion depth, one per wave of boxes.
                int level = contextData.Level;

                level++;
                contextData.Level = level;

                if (null == contextData.RoomBoxData)
                {
                    return ResultStatus.kInvalidInput;
                }

                // The current wave is BoxesToProcess; the neighbours accepted from it form the
                // next wave in boxesToProcess.
                count = contextData.BoxesToProcess.Count;

                for (nIndex = 0; nIndex < count; ++nIndex)
                {
                    pBoxData = contextData.BoxesToProcess[nIndex];

                    if (null == pBoxData)
                    {
                        continue;
                    }

                    int nEnd = directionDataArray.Count;
                    int nIndexAux;

                    // process the neighbors
                    for (nIndexAux = 0; nIndexAux < nEnd; ++nIndexAux)
                    {
                        pDirectionData = directionDataArray[nIndexAux];

                        if (null == pDirectionData)
                        {
                            continue;
                        }

                        // The neighbour is found by adding the direction's increments to the box's
                        // grid indices; neighbours off the grid or without a valid solid come back
                        // null.
                        pBoxDataAux = getBoxData(
                            pDirectionData.IncrementX + pBoxData.IndexX,
                            pDirectionData.IncrementY + pBoxData.IndexY,
                            pDirectionData.IncrementZ + pBoxData.IndexZ,
                            true /* create if it doesn't exist */,
                            true /* check if solid is valid */);

                        // Processed boxes are skipped, so each box joins a wave at most once per
                        // room.
                        if (null == pBoxDataAux || true == pBoxDataAux.Processed)
                        {
                            continue;
                        }
                        // The plane depends on the direction and the current box's cell. The
                        // neighbour's getSolidFromDistinctSolidArray takes it together with the
                        // room box, and only a kOk result lets the flood continue through that
                        // neighbour.
                        pDirectionData.setPlane(pRrxPlane, mBoxMax.Min, mLength, pBoxData);
                        eRs = pBoxDataAux.getSolidFromDistinctSolidArray(pRrxPlane, contextData.RoomBoxData);

                        // A neighbour that fails stays unprocessed, so another box can still reach
                        // it later in this room's flood.
                        if (ResultStatus.kOk != eRs)
                        {
                            continue;
                        }

                        boxesToProcess.Add(pBoxDataAux);
                        pBoxDataAux.Processed = true;
                    }

                    // BoxesProcessed gathers every box the flood has passed through.
                    contextData.BoxesProcessed.Add(pBoxData);
                }

                // The next wave replaces the current one, and the recursion ends when a wave adds
                // no new box.
                contextData.BoxesToProcess.Clear();

                count = boxesToProcess.Count;

                if (count > 0)
                {
                    int i;

                    for (i = 0; i < count; ++i)
                    {
                        pBoxData = boxesToProcess[i];
                        if (null != pBoxData)
                        {
                            contextData.BoxesToProcess.Add(pBoxData);
                        }
                    }

                    // The result of the recursive call is not used. The status returned is the
                    // last neighbour status from this call, or kOk when no neighbour reached that
                    // step.
                    computeRoomSpace(contextData);
                }
            }

            return eRs;
        }

        /// <summary>
        /// A method used to draw a box
        /// </summary>
        protected void drawBox(RrxBoxData boxData, Colors color)
        {
            // Null boxes and boxes without a valid solid are skipped.
            if (null != boxData && RrxSolid.isValid(boxData.Solid))
            {
                Solid pSolid = boxData.Solid.getSolid();

                if (null != pSolid)
                {
                    RrxGeometryUtils.drawSolid(pSolid, color);
                }
            }
        }

        /// <summary>
        /// cleanup internal resources and optionally the managed resource
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool isDeterministic)
        {
            // Deterministic disposal releases the base first, then mElementIds and mBoxMax. The
            // nested finally blocks make each later release run even if an earlier one throws. The
            // other path disposes only the base.
            if (true == isDeterministic)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    try
                    {
                        mElementIds.Dispose();
                    }
                    finally
                    {
                        mBoxMax.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// This is the number of cells per axis, which runAlgorithmStandard sets to 10.
        /// </summary>
        protected int mnLength = 0;
        /// <summary>
        /// This is the slot count of mBoxArray, mnLength cubed.
        /// </summary>
        protected int mnArraySize = 0;

        /// <summary>
        /// mBoxArray is a flat grid of boxes, null where no box has been created yet, and is
        /// indexed as in getBoxData.
        /// </summary>
        protected readonly List<RrxBoxData> mBoxArray = new List<RrxBoxData>(); // holds the boxes
        protected readonly List<RrxBoxData> mRoomBoxArray = new List<RrxBoxData>(); // holds the space boxes
        /// <summary>
        /// This is the bounding box of every kept element solid; its Min is the grid origin.
        /// </summary>
        protected readonly RrxBoundingBoxXYZ mBoxMax = new RrxBoundingBoxXYZ(); // the maximum range of the boxes

        // custom data
        protected XYZ mLength = null;
        /// <summary>
        /// This holds mnLength + 1 points on the grid's diagonal, one per grid line on each axis.
        /// </summary>
        protected readonly List<XYZ> mCoordinates = new List<XYZ>();
        /// <summary>
        /// These are the collected walls, roofs, floors and ceilings; entries without a solid are
        /// removed before subtraction.
        /// </summary>
        protected readonly RrxElementIdArray mElementIds = new RrxElementIdArray();

        #endregion

        /// <summary>
        /// The element's geometry without subtractions (a host's without the cuts its doors and
        /// windows make, so that a room's air ends at its walls) as a constant solid.
        /// </summary>
        private static RrxSolidConst getSolidConst(Element element)
        {
            // Hosts try the solid without inserts first. Any other element, or a host for which
            // that gives null, falls back to its body geometry, and null is returned when that
            // fails too.
            Solid withoutInserts = element is HostObject host ? RrxAlgorithmDetectRoomElements.getSolidWithoutInserts(host) : null;
            RrxBody body = new RrxBody();
            if (withoutInserts == null && (body.setGeometry(element) != ResultStatus.kOk || body.getSolid() == null))
                return null;
            // Whichever solid was found is wrapped in a new RrxSolid and handed to a new
            // RrxSolidConst.
            RrxSolid solid = new RrxSolid();
            solid.setSolid(withoutInserts ?? body.getSolid());
            return new RrxSolidConst(solid);
        }
    }
}
