/*
 * Caches data for one door for room computations: its host, the opening body it cuts into the host
 * wall, up to two inner reveal bodies each tied to the room that asked for it, and measured values
 * set from outside. computeOpeningBody picks, from the wall cache's opening bodies, the one that
 * interferes with this element's body, and asks the wall cache to derive them first if its list is
 * empty. getInnerRevealBody builds on that result: it stores a copy of the opening body per room
 * and collects the profiles where the opening touches the wall. correctInnerRevealBody trims a
 * given body to extrusions of such profiles across the wall width. The reveal bodies are created
 * lazily and released by clear during Dispose.
 */
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace Jalranix.RrxData
{
    public class RrxCacheDoorData : RrxCacheElementData
    {
        /// <summary>
        /// Creates the member containers.
        /// </summary>
        public RrxCacheDoorData()
        {
            mHost = new RrxElementId();
            mOpeningBody = new RrxBody();
            mWallOfOpeningBody = new RrxElementId();
            mRoomInnerReveal1 = new RrxElementId();
            mRoomInnerReveal2 = new RrxElementId();
            mNicheData = new RrxSurfaceSubareaHiddenData();
        }

        private readonly RrxElementId mHost;
        private readonly RrxBody mOpeningBody;
        private readonly RrxElementId mWallOfOpeningBody;
        /// <summary>
        /// Reveal bodies created by getInnerRevealBody and owned here; clear disposes them and sets
        /// them to null.
        /// </summary>
        private RrxBody mBodyInnerReveal1;
        private RrxBody mBodyInnerReveal2;
        /// <summary>
        /// The room recorded for each reveal slot; an unset or invalid id in the first one marks
        /// slot one as free.
        /// </summary>
        private readonly RrxElementId mRoomInnerReveal1;
        private readonly RrxElementId mRoomInnerReveal2;
        /// <summary>
        /// Set once a reveal has been stored; nothing in this class reads it.
        /// </summary>
        private bool mbInnerRevealComputed;
        private double mdArea;
        private double mdHeight;
        private double mdLength;
        private bool mbIsNiche;
        /// <summary>
        /// Set by computeOpeningBody once its input checks pass, even if no opening is then found,
        /// so getInnerRevealBody asks for the opening body only once.
        /// </summary>
        private bool mbOpeningBodyComputed;
        private XYZ mNormal;
        private XYZ mLocation;
        private bool mbRoomIdCalculatedSpecific;
        /// <summary>
        /// Held only as a reference: clear drops it without disposing it.
        /// </summary>
        private RrxWallSurfaceSubareaData mRoomIdCalculatedSpecificSubarea;
        private readonly RrxSurfaceSubareaHiddenData mNicheData;

        /// <summary>
        /// Releases what this object creates lazily. Both reveal bodies are disposed and set to
        /// null, so a second call finds nothing to dispose; the subarea reference is only dropped.
        /// </summary>
        private void clear()
        {
            RrxBody innerReveal1 = this.mBodyInnerReveal1;
            if (innerReveal1 != null)
            {
                innerReveal1.Dispose();
                this.mBodyInnerReveal1 = null;
            }
            RrxBody innerReveal2 = this.mBodyInnerReveal2;
            if (innerReveal2 != null)
            {
                innerReveal2.Dispose();
                this.mBodyInnerReveal2 = null;
            }
            this.mRoomIdCalculatedSpecificSubarea = null;
        }

        public override object createNew()
        {
            return new RrxCacheDoorData();
        }

        /// <summary>
        /// Trims body in place to where it overlaps the extrusions of the touching profiles: each
        /// profile in bodyTouchDataArray is extruded by the wall width, the extrusions are united,
        /// and body is intersected with that union. Any null argument gives kInvalidInput and
        /// leaves body unchanged. Entries that are not RrxBodyTouchData are skipped, and if no
        /// extrusion is made, body stays as it was. The status returned is the one from the last
        /// step that set it.
        /// </summary>
        public ResultStatus correctInnerRevealBody(RrxArray bodyTouchDataArray, XYZ facingOrientation, double dWallWidth, RrxRoomCacheData roomCacheData, RrxBody body)
        {
            using (CurveArrArray curveArrArray = new CurveArrArray())
            {
                XYZ offset = null;
                XYZ startPoint = null;
                if (bodyTouchDataArray == null)
                    return ResultStatus.kInvalidInput;
                if (facingOrientation == null)
                    return ResultStatus.kInvalidInput;
                if (roomCacheData == null)
                    return ResultStatus.kInvalidInput;
                if (body == null)
                    return ResultStatus.kInvalidInput;
                ResultStatus resultStatus = ResultStatus.kOk;
                RrxBody unitedBody = null;
                int count = bodyTouchDataArray.size();
                for (int index = 0; index < count; index++)
                {
                    RrxBodyTouchData touchData = bodyTouchDataArray.getAt(index) as RrxBodyTouchData;
                    if (touchData == null)
                        continue;
                    // The curves are gathered into the shared array, which is cleared after each
                    // extrusion.
                    resultStatus = touchData.get3DCurves(curveArrArray);
                    // The extrusion direction is fixed once, from the first profile that yields a
                    // start point, and is reused for every later profile.
                    if (offset == null)
                    {
                        if (curveArrArray.Size > 0)
                        {
                            CurveArray curveArray = curveArrArray[0];
                            if (curveArray != null && curveArray.Size > 0)
                            {
                                Curve curve = curveArray[0];
                                if (curve != null)
                                    startPoint = curve.GetEndPoint(0);
                            }
                        }
                        if (startPoint == null)
                            continue;
                        // The offset points along the facing direction by the wall width and is
                        // reversed when that end lands inside the room's closed shell, so
                        // extrusions run away from the room. Example: facing (0,2,0) and width 0.5
                        // give (0,0.5,0); if the start point plus that offset lies inside the
                        // shell, the offset becomes (0,-0.5,0).
                        offset = facingOrientation.Normalize() * dWallWidth;
                        if (roomCacheData.RoomClosedShell.contains(startPoint + offset))
                            offset = offset.Negate();
                    }
                    RrxBody extrudedBody = new RrxBody();
                    resultStatus = extrudedBody.extrude(curveArrArray, offset, 0);
                    curveArrArray.Clear();
                    // The first extrusion becomes the union itself; each later one is united into
                    // it and then disposed.
                    if (unitedBody == null)
                    {
                        unitedBody = extrudedBody;
                    }
                    else
                    {
                        unitedBody.boolOper2(extrudedBody, RrxBoolOperType.kBoolOperUnite);
                        extrudedBody.Dispose();
                    }
                }
                // Body is intersected only when at least one extrusion exists; the union is
                // disposed afterwards.
                if (unitedBody != null)
                {
                    resultStatus = body.boolOper2(unitedBody, RrxBoolOperType.kBoolOperIntersect);
                    unitedBody.Dispose();
                }
                return resultStatus;
            }
        }

        /// <summary>
        /// Takes from the host wall's opening bodies the one this door or window cuts. The wall's
        /// openings are derived on first use.
        /// </summary>
        public ResultStatus computeOpeningBody(RrxCacheWallData wallCacheData)
        {
            // Without a wall cache or its element there is nothing to search, and the computed
            // flag stays unset.
            if (wallCacheData == null || wallCacheData.Element == null)
                return ResultStatus.kInvalidInput;
            // From here on the opening body counts as computed, whether or not a match is found.
            mbOpeningBodyComputed = true;
            // The wall's opening list is derived on the first request that finds it empty; if that
            // derivation yields nothing, it stays empty and is tried again next time.
            if (wallCacheData.OpeningBodies.size() == 0)
                wallCacheData.getOpeningBodies();
            // Body is this element's own body, taken from the base cache.
            RrxBody body = Body;
            if (body == null)
                return ResultStatus.kNullReference;
            // The first opening that interferes with this element's body, within the tolerance
            // passed, is copied into OpeningBody together with the wall's id. Later matches are
            // ignored, and no match gives kNotFound with OpeningBody unchanged.
            for (int index = 0; index < wallCacheData.OpeningBodies.size(); index++)
            {
                RrxBody opening = wallCacheData.OpeningBodies.getAt(index) as RrxBody;
                if (opening != null && opening.bodyInterfere(body, 0.001, 0.0, false, false) != RrxBodyInterferenceType.kBodiesDoNotInterfere)
                    return setOpeningBody(opening, wallCacheData.Element.Id);
            }
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// The reveal of the opening on the room's side: a copy of the opening body, with its
        /// touching profiles on the wall in bodyTouchDataArray (bAllFaces false leaves out the
        /// horizontal ones). The first room asking gets the first reveal, another room the second.
        /// </summary>
        public RrxBody getInnerRevealBody(Room room, ref RrxArray bodyTouchDataArray, RrxCacheWallData wallCacheData, bool bAllFaces)
        {
            // The opening body is looked up only once; after a failed lookup it stays invalid, and
            // every later call returns null.
            if (!mbOpeningBodyComputed)
                computeOpeningBody(wallCacheData);
            if (!RrxGeometryUtils.isValidSolid(mOpeningBody) || wallCacheData == null)
                return null;
            // A caller that passes null gets back, through the ref parameter, a new array holding
            // the profiles.
            if (bodyTouchDataArray == null)
                bodyTouchDataArray = new RrxArray(false, false, -1);
            mOpeningBody.getTouchingProfiles(wallCacheData.BodyWithoutSubtractions, bodyTouchDataArray,
                bAllFaces ? BodyTouchComputeMode.kDefault : BodyTouchComputeMode.kIgnoreHorizontal, false);
            RrxBody reveal = new RrxBody(mOpeningBody);
            // Slot one is used when it holds no valid room or already holds this room; otherwise
            // slot two is used. Example: room A asks first and fills slot one, room B then fills
            // slot two, and A asking again replaces the slot-one body. A null room, when slot one
            // is already set, goes to slot two.
            if (mRoomInnerReveal1.ElementId == null || mRoomInnerReveal1.ElementId == ElementId.InvalidElementId
                || (room != null && mRoomInnerReveal1.ElementId == room.Id))
            {
                mRoomInnerReveal1.setElement(room);
                mBodyInnerReveal1 = reveal;
            }
            else
            {
                mRoomInnerReveal2.setElement(room);
                mBodyInnerReveal2 = reveal;
            }
            mbInnerRevealComputed = true;
            // The caller gets its own copy to own and dispose; the stored reveal stays with this
            // object until clear.
            return new RrxBody(reveal);
        }

        /// <summary>
        /// Assigns the given body into the existing OpeningBody instance instead of replacing the
        /// field, and records the wall it came from.
        /// </summary>
        public ResultStatus setOpeningBody(RrxBody pOpeningBody, ElementId wallId)
        {
            this.mOpeningBody.op_Assign(pOpeningBody);
            this.mWallOfOpeningBody.setElement(wallId);
            return ResultStatus.kOk;
        }

        public RrxElementId Host
        {
            get { return this.mHost; }
        }

        public RrxBody OpeningBody
        {
            get { return this.mOpeningBody; }
        }

        public RrxElementId WallOfOpeningBody
        {
            get { return this.mWallOfOpeningBody; }
        }

        public double Area
        {
            get { return this.mdArea; }
            set { this.mdArea = value; }
        }

        public double Height
        {
            get { return this.mdHeight; }
            set { this.mdHeight = value; }
        }

        public double Length
        {
            get { return this.mdLength; }
            set { this.mdLength = value; }
        }

        public bool IsNiche
        {
            get { return this.mbIsNiche; }
            set { this.mbIsNiche = value; }
        }

        public bool RoomIdCalculatedSpecific
        {
            get { return this.mbRoomIdCalculatedSpecific; }
            set { this.mbRoomIdCalculatedSpecific = value; }
        }

        public RrxWallSurfaceSubareaData RoomIdCalculatedSpecificSubarea
        {
            get { return this.mRoomIdCalculatedSpecificSubarea; }
            set { this.mRoomIdCalculatedSpecificSubarea = value; }
        }

        public RrxSurfaceSubareaHiddenData NicheData
        {
            get { return this.mNicheData; }
        }

        /// <summary>
        /// clear runs first, so the lazily created reveal bodies are released before the base. The
        /// fixed members are then disposed in reverse order of creation, each one attempted even if
        /// an earlier one throws; the finalizer path only reaches the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.clear();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        RrxCacheDisposeUtil.disposeInOrder(
                            this.mNicheData,
                            this.mRoomInnerReveal2,
                            this.mRoomInnerReveal1,
                            this.mWallOfOpeningBody,
                            this.mOpeningBody,
                            this.mHost);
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
