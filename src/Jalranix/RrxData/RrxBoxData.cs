/*
 * Holds one box of a spatial grid: a solid, two element id arrays, the box's X, Y and Z cell
 * indices and a processed flag. The solid is split once, on demand, into separate bodies kept in a
 * list. Three lookups each take a body out of that list: by a plane it shares with a room box, by
 * a line crossing it, or by a point inside it. The plane lookup fills the list itself, while the
 * line and point lookups only search what getDistinctSolidArray has already put there. Dispose
 * releases the solid and the id arrays.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using Jalranix.RrxApplication;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
    public class RrxBoxData : IDisposable
    {
        /// <summary>
        /// Creates the member containers.
        /// </summary>
        public RrxBoxData()
        {
            mSolid = new RrxSolid();
            mElementIds = new RrxElementIdArray();
            mRoomCheckIntersectionIds = new RrxElementIdArray();
            mDistinctSolidArray = new List<RrxSolid>();
        }

        #region Members

        /// <summary>
        /// Set before splitting, so the split runs at most once even when it yields no bodies.
        /// </summary>
        protected bool mbInitDistinctSolidArray;
        protected bool mbProcessed;

        protected readonly RrxSolid mSolid;
        protected readonly RrxElementIdArray mElementIds;
        protected readonly RrxElementIdArray mRoomCheckIntersectionIds;
        /// <summary>
        /// Grid cell indices of this box; RrxDirectionData.setPlane multiplies them by the cell
        /// size to place a plane on the box's faces.
        /// </summary>
        protected int mnIndexX;
        protected int mnIndexY;
        protected int mnIndexZ;

        /// <summary>
        /// Bodies split from mSolid; the lookups remove the bodies they return, and the plane
        /// lookup can also replace a body with its cut pieces.
        /// </summary>
        protected readonly List<RrxSolid> mDistinctSolidArray;

        #endregion

        #region Members

        /// <summary>
        /// Splits mSolid into its separate bodies and keeps only the entries that are RrxSolid;
        /// later calls do nothing, so bodies removed from the list are not restored.
        /// </summary>
        public void getDistinctSolidArray()
        {
            if (!mbInitDistinctSolidArray)
                using (RrxArray bodies = new RrxArray())
                {
                    mbInitDistinctSolidArray = true;
                    mSolid.splitInDistinctBodyArray(bodies);
                    int i = 0;
                    int iSize = bodies.size();
                    for (; i < iSize; ++i)
                    {
                        RrxSolid b = bodies.getAt(i) as RrxSolid;
                        if (b != null)
                            mDistinctSolidArray.Add(b);
                    }
                }
        }

        /// <summary>
        /// Walks the bodies from last to first and, for each one with faces in the plane, compares
        /// those faces with the room box's faces in that plane via findTouchingAreaOfPlanarFaces.
        /// On kFail the body is either replaced by pieces cut along a room separation line, or
        /// removed and united into the room box's solid. Returns kOk once any body has been united,
        /// or when the list is already built and empty; kFail when nothing is united or the room
        /// box has no face in the plane; kInvalidInput on null arguments.
        /// </summary>
        public ResultStatus getSolidFromDistinctSolidArray(RrxPlane plane, RrxRoomBoxData boxData)
        {
            if (plane == null)
                return ResultStatus.kInvalidInput;
            if (boxData  == null)
                return ResultStatus.kInvalidInput;
            if (mbInitDistinctSolidArray && mDistinctSolidArray.Count == 0)
                return ResultStatus.kOk;
            List<PlanarFace> faces = new List<PlanarFace>();
            List<PlanarFace> roomBoxFaces = new List<PlanarFace>();
            List<RrxSolid> roomSeparationSolids = new List<RrxSolid>();

            ResultStatus eStatus = ResultStatus.kFail;
            using (RrxPlane planeCopy = new RrxPlane())
            {
                getDistinctSolidArray();
                // Going backwards keeps the indices of unvisited bodies valid while the entry at i
                // is removed or replaced.
                for (int i = mDistinctSolidArray.Count - 1; i >= 0; --i)
                {
                    RrxSolid body = mDistinctSolidArray[i];
                    if (body == null)
                        continue;
                    body.getSolidFacesInPlane(plane, faces);
                    if (faces.Count > 0)
                    {
                        // Room box faces are fetched lazily and reused across bodies until the
                        // room box solid grows.
                        if (roomBoxFaces.Count == 0)
                            boxData.mSolid.getSolidFacesInPlane(plane, roomBoxFaces);
                        if (roomBoxFaces.Count == 0)
                            return ResultStatus.kFail;
                        ResultStatus eFaceFacesStatus = RrxGeometryUtils.findTouchingAreaOfPlanarFaces(faces, roomBoxFaces, plane);
                        if (eFaceFacesStatus == ResultStatus.kFail)
                        {
                            List<RrxSolid> subdividedBoxes = new List<RrxSolid>();
                            boxData.checkIntersectionWithRoomSeparationLines(this, i, subdividedBoxes);
                            if (subdividedBoxes.Count > 0)
                            {
                                // Example: with bodies [A, B, C] and C cut into C1 and C2, the
                                // list becomes [A, B, C1, C2] and i ends at 4, so the loop's
                                // decrement revisits C2 and then C1 before B.
                                mDistinctSolidArray.RemoveAt(i);
                                int iS, iSize = subdividedBoxes.Count;
                                for (iS = 0; iS < iSize; ++iS)
                                {
                                    RrxSolid body2 = subdividedBoxes[iS];
                                    if (body2 != null)
                                        mDistinctSolidArray.Insert(i++, body2);
                                }
                            }
                            else
                            {
                                // No room separation line cuts the body, so it is taken from the
                                // list and united into the room box's solid.
                                mDistinctSolidArray.RemoveAt(i);
                                boxData.mSolid.boolOper2(body, RrxBoolOperType.kBoolOperUnite);
                                eStatus = ResultStatus.kOk;
                                // Clearing forces the next body to be compared with the faces of
                                // the enlarged room box.
                                roomBoxFaces.Clear();
                                if (body.Info != null)
                                {
                                    RrxSolid roomSeparationSolid = body.Info as RrxSolid;
                                    if (roomSeparationSolid != null)
                                    {
                                        roomSeparationSolids.Add(roomSeparationSolid);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return eStatus;
        }

        /// <summary>
        /// Removes and returns the first body whose intersection with the line succeeds with at
        /// least one end point, or null; it does not call getDistinctSolidArray, so a box that was
        /// never split gives null.
        /// </summary>
        public RrxSolid getSolidFromDistinctSolidArray(Line line)
        {
            if (line == null)
                return null;
            XYZ xStart = null;
            XYZ xEnd = null;

            for (int i = 0, iSize = mDistinctSolidArray.Count; i < iSize; ++i)
            {
                RrxSolid body = mDistinctSolidArray[i];
                if (body == null)
                    continue;
                ResultStatus eStatus = body.intersectWithCurve(line, ref xStart, ref xEnd);
                if (eStatus  == ResultStatus.kOk && (xStart != null || xEnd != null))
                {
                    mDistinctSolidArray.RemoveAt(i);
                    return body;
                }
            }
            return null;
        }

        /// <summary>
        /// Same as the line lookup, but a body matches when the point lies inside it; only the
        /// first match is removed and returned.
        /// </summary>
        public RrxSolid getSolidFromDistinctSolidArray(XYZ point)
        {
            XYZ pointCopy = point;
            if (pointCopy == null)
                return null;

            for (int i = 0, iSize = mDistinctSolidArray.Count; i < iSize; ++i)
            {
                RrxSolid body = mDistinctSolidArray[i];
                if (body != null && body.isPointInsideSolid(pointCopy))
                {
                    mDistinctSolidArray.RemoveAt(i);
                    return body;
                }
            }
            return null;
        }

        #endregion

        #region Properties
        public RrxSolid Solid
        {
            get
            {
                return mSolid;
            }
        }

        public RrxElementIdArray ElementIds
        {
            get
            {
                return mElementIds;
            }
        }

        public RrxElementIdArray RoomCheckIntersectionIds
        {
            get
            {
                return mRoomCheckIntersectionIds;
            }
        }
        public int IndexX
        {
            get
            {
                return mnIndexX;
            }
            set
            {
                mnIndexX = value;
            }
        }
        public int IndexY
        {
            get
            {
                return mnIndexY;
            }
            set
            {
                mnIndexY = value;
            }
        }
        public int IndexZ
        {
            get
            {
                return mnIndexZ;
            }
            set
            {
                mnIndexZ = value;
            }
        }
        public bool Processed
        {
            get
            {
                return mbProcessed;
            }
            set
            {
                mbProcessed = value;
            }
        }
        public List<RrxSolid> DistinctSolidArray
        {
            get
            {
                return mDistinctSolidArray;
            }
        }
        #endregion

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Only the owned containers are released, and only on explicit disposal; disposing
            // false does nothing here.
            if (disposing)
            {
                mSolid.Dispose();
                mElementIds.Dispose();
                mRoomCheckIntersectionIds.Dispose();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
