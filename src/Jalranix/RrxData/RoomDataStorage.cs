/*
 * Caches per-wall data for room computations: the doors, windows, openings, reveals and sweeps
 * that a wall hosts, sorted by addHostedElement, along with several bodies of the wall and the
 * opening bodies derived from them. getOpeningBodies subtracts the base wall body from
 * BodyWithRevealsSweeps, splits what remains into separate solids and unites the ones that touch.
 * The door cache reads that list and asks for it to be derived while it is still empty. Disposal
 * clears the opening list, disposes the base, then disposes every member container in reverse
 * order of creation through RrxCacheDisposeUtil, so one throwing Dispose does not stop the rest.
 */
using System;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.RrxData
{
    /// <summary>
    /// Disposes a list of members so that a failing Dispose on one never skips the later ones.
    /// </summary>
    internal static class RrxCacheDisposeUtil
    {
        /// <summary>
        /// Disposes the members from first to last; an empty array does nothing.
        /// </summary>
        public static void disposeInOrder(params IDisposable[] members)
        {
            disposeFrom(members, 0);
        }

        /// <summary>
        /// Each call disposes one member and then recurses from its finally block, so the next
        /// member is disposed whether or not this one threw. If several throw, the exception raised
        /// last replaces the earlier ones and is the one that escapes. A null entry throws a
        /// NullReferenceException but still lets the rest run. Recursion depth equals the member
        /// count.
        /// </summary>
        private static void disposeFrom(IDisposable[] members, int index)
        {
            if (index >= members.Length)
                return;
            try
            {
                members[index].Dispose();
            }
            finally
            {
                disposeFrom(members, index + 1);
            }
        }
    }

    public class RrxCacheWallData : RrxCacheWallBaseData
    {
        /// <summary>
        /// Creates the member containers.
        /// </summary>
        public RrxCacheWallData()
        {
            mWindows = new RrxElementIdArray();
            mDoors = new RrxElementIdArray();
            mOpenings = new RrxElementIdArray();
            mEmbededCurtainWalls = new RrxElementIdArray();
            mSweeps = new RrxElementIdArray();
            mReveals = new RrxElementIdArray();
            mNiches = new RrxElementIdArray();
            mBodyWithoutSubtractions = new RrxBody();
            mBodyWithRevealsSweeps = new RrxBody();
            mBodyWithoutRoofs = new RrxBody();
            mOpeningBodies = new RrxArray();
        }

        /// <summary>
        /// Ids of hosted elements grouped by kind and filled by addHostedElement; the curtain wall
        /// and niche arrays are not filled anywhere in this class.
        /// </summary>
        private readonly RrxElementIdArray mWindows;
        private readonly RrxElementIdArray mDoors;
        private readonly RrxElementIdArray mOpenings;
        private readonly RrxElementIdArray mEmbededCurtainWalls;
        private readonly RrxElementIdArray mSweeps;
        private readonly RrxElementIdArray mReveals;
        private readonly RrxElementIdArray mNiches;
        private readonly RrxBody mBodyWithoutSubtractions;
        private readonly RrxBody mBodyWithRevealsSweeps;
        private readonly RrxBody mBodyWithoutRoofs;
        /// <summary>
        /// Holds the separate opening solids appended by getOpeningBodies; clear empties it before
        /// the containers are disposed.
        /// </summary>
        private readonly RrxArray mOpeningBodies;
        /// <summary>
        /// Both flags are only stored and exposed through properties with setters; nothing in this
        /// class reads them.
        /// </summary>
        private bool mbOpeningBodyInitialised;
        private bool mbHasElemsWithMultipleHosts;

        /// <summary>
        /// Calls deleteAll on the opening-body list; Dispose runs this before the list and the
        /// other members are themselves disposed.
        /// </summary>
        private void clear()
        {
            this.mOpeningBodies.deleteAll();
        }

        public override object createNew()
        {
            return new RrxCacheWallData();
        }

        /// <summary>
        /// Sorts one hosted element into a list by kind, testing door, window, wall or generic
        /// model opening, reveal, then sweep, so an element that matches several tests lands only
        /// in the first. A null element, or one without a category, gives kInvalidInput. An element
        /// of any other kind is ignored and still gives kOk.
        /// </summary>
        public ResultStatus addHostedElement(Element elem)
        {
            if (elem == null)
                return ResultStatus.kInvalidInput;
            if (elem.Category == null)
                return ResultStatus.kInvalidInput;
            if (RrxUtil.isDoor(elem))
            {
                this.mDoors.add(elem);
            }
            else if (RrxUtil.isWindow(elem))
            {
                this.mWindows.add(elem);
            }
            else if (RrxUtil.isWallOpening(elem) || RrxUtil.isGenericModelOpening(elem))
            {
                this.mOpenings.add(elem);
            }
            else if (RrxUtil.isReveal(elem))
            {
                this.mReveals.add(elem);
            }
            else if (RrxUtil.isSweep(elem))
            {
                this.mSweeps.add(elem);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Fills the opening-body list with what is left when the base wall body is subtracted from
        /// BodyWithRevealsSweeps. The list is appended to, not cleared, and computeOpeningBody
        /// calls this only while the list is empty.
        /// </summary>
        public ResultStatus getOpeningBodies()
        {
            RrxBody rrxBody = this.mBodyWithRevealsSweeps.boolOper(this.mBody, RrxBoolOperType.kBoolOperSubtract);
            // An empty or invalid difference counts as no openings: it is reported as kOk and the
            // list stays empty, so a later computeOpeningBody call tries again.
            if (!RrxGeometryUtils.isValidSolid(rrxBody))
            {
                if (rrxBody != null)
                    rrxBody.Dispose();
                return ResultStatus.kOk;
            }

            // One difference body can hold several disconnected solids. They are split into the
            // list and then solids that touch each other are merged back together. The temporary
            // difference body is disposed either way, and the status of the merge is returned.
            rrxBody.splitInDistinctBodyArray(this.mOpeningBodies);
            ResultStatus result = RrxBody.boolOperUniteTouchingBodies(this.mOpeningBodies);
            if (rrxBody != null)
                rrxBody.Dispose();
            return result;
        }

        public RrxElementIdArray Windows
        {
            get { return this.mWindows; }
        }

        public RrxElementIdArray Doors
        {
            get { return this.mDoors; }
        }

        public RrxElementIdArray Openings
        {
            get { return this.mOpenings; }
        }

        public RrxElementIdArray EmbededCurtainWalls
        {
            get { return this.mEmbededCurtainWalls; }
        }

        public RrxElementIdArray Sweeps
        {
            get { return this.mSweeps; }
        }

        public RrxElementIdArray Reveals
        {
            get { return this.mReveals; }
        }

        public RrxElementIdArray Niches
        {
            get { return this.mNiches; }
        }

        public RrxBody BodyWithoutSubtractions
        {
            get { return this.mBodyWithoutSubtractions; }
        }

        public RrxBody BodyWithRevealsSweeps
        {
            get { return this.mBodyWithRevealsSweeps; }
        }

        public RrxBody BodyWithoutRoofs
        {
            get { return this.mBodyWithoutRoofs; }
        }

        public RrxArray OpeningBodies
        {
            get { return this.mOpeningBodies; }
        }

        public bool OpeningBodyInitialised
        {
            get { return this.mbOpeningBodyInitialised; }
            set { this.mbOpeningBodyInitialised = value; }
        }

        public bool HasElemsWithMultipleHosts
        {
            get { return this.mbHasElemsWithMultipleHosts; }
            set { this.mbHasElemsWithMultipleHosts = value; }
        }

        /// <summary>
        /// The nested try/finally blocks let base disposal and member disposal run even if clear or
        /// base.Dispose throws. On the finalizer path (disposing false), only the base is called
        /// and no member of this class is touched.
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
                            this.mOpeningBodies,
                            this.mBodyWithoutRoofs,
                            this.mBodyWithRevealsSweeps,
                            this.mBodyWithoutSubtractions,
                            this.mNiches,
                            this.mReveals,
                            this.mSweeps,
                            this.mEmbededCurtainWalls,
                            this.mOpenings,
                            this.mDoors,
                            this.mWindows);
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
