/*
 * Caches data for one floor or ceiling: the openings, roofs, windows and structural elements it
 * hosts, sorted by addHostedElement, and several bodies of the element. Only the offset lifted
 * body is built here, lazily by getOffsetLiftedBodyWithoutSubtractions from a scaled body of the
 * element; the other bodies are only exposed through properties. Dispose disposes the base and
 * then every member container in reverse order of creation, continuing past any member whose
 * Dispose throws.
 */
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.RrxData
{
    public class RrxCacheFloorCeilingData : RrxCacheElementData
    {
        /// <summary>
        /// Creates the member containers.
        /// </summary>
        public RrxCacheFloorCeilingData()
        {
            mOpenings = new RrxElementIdArray();
            mRoofs = new RrxElementIdArray();
            mWindows = new RrxElementIdArray();
            mBeamsColumns = new RrxElementIdArray();
            mBodyWithoutSubtractions = new RrxBody();
            mLiftedBodyWithoutSubtractions = new RrxBody();
            mLiftedBodyWithoutSubtractionsAsFloor = new RrxBody();
            mBodyWithoutColumns = new RrxBody();
            mOffsetLiftedBodyWithoutSubtractions = new RrxBody();
        }

        private readonly RrxElementIdArray mOpenings;
        private readonly RrxElementIdArray mRoofs;
        private readonly RrxElementIdArray mWindows;
        /// <summary>
        /// Holds columns, structural framing and walls alike, as sorted by addHostedElement.
        /// </summary>
        private readonly RrxElementIdArray mBeamsColumns;
        private readonly RrxBody mBodyWithoutSubtractions;
        private readonly RrxBody mLiftedBodyWithoutSubtractions;
        private readonly RrxBody mLiftedBodyWithoutSubtractionsAsFloor;
        private readonly RrxBody mBodyWithoutColumns;
        /// <summary>
        /// Stays empty until getOffsetLiftedBodyWithoutSubtractions fills it; a volume equal to
        /// zero is what marks it as not yet built.
        /// </summary>
        private readonly RrxBody mOffsetLiftedBodyWithoutSubtractions;
        /// <summary>
        /// Flags set from outside; nothing in this class reads them.
        /// </summary>
        private bool mbIsTopCeiling;
        private bool mbIsInsideRoomCeiling;

        /// <summary>
        /// There is nothing to release here beyond the members that Dispose handles.
        /// </summary>
        private void clear()
        {
        }

        public override object createNew()
        {
            return new RrxCacheFloorCeilingData();
        }

        /// <summary>
        /// Sorts one hosted element by kind, testing ceiling, shaft, roof or floor opening first,
        /// then column, structural framing or wall, then roof, then window; the first match wins. A
        /// roof opening is therefore stored in Openings even if it also counts as a roof. Elements
        /// whose category id equals the fixed value -2000151 are also put with the windows. A null
        /// element, or one without a category, gives kInvalidInput, and anything unmatched is
        /// dropped with kOk.
        /// </summary>
        public ResultStatus addHostedElement(Element elem)
        {
            if (elem == null)
                return ResultStatus.kInvalidInput;
            if (elem.Category == null)
                return ResultStatus.kInvalidInput;
            if (RrxUtil.isCeilingOpening(elem) || RrxUtil.isShaftOpening(elem) || RrxUtil.isRoofOpening(elem) || RrxUtil.isFloorOpening(elem))
            {
                this.mOpenings.add(elem);
            }
            else if (RrxUtil.isColumnorStructColumn(elem) || RrxUtil.isStructuralFraming(elem) || RrxUtil.isStructuralFramingSystem(elem) || RrxUtil.isWall(elem))
            {
                this.mBeamsColumns.add(elem);
            }
            else if (RrxUtil.isRoof(elem))
            {
                this.mRoofs.add(elem);
            }
            else
            {
                if (RrxUtil.isWindow(elem) || elem.Category.Id.IntegerValue == -2000151)
                    this.mWindows.add(elem);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Builds the cached body on first use: getBodyScaled is called with 0.003 and the element
        /// id, the result is lifted by 100, and the lifted solid is stored in the cached body. If
        /// either step fails, the still-empty body is returned and the next call tries again. The
        /// temporary scaled and lifted bodies are disposed here, while the cached body belongs to
        /// this object.
        /// </summary>
        public RrxBody getOffsetLiftedBodyWithoutSubtractions()
        {
            if (RrxUtilDb.isEqual(this.mOffsetLiftedBodyWithoutSubtractions.Volume, 0))
            {
                using (RrxBody scaledBody = new RrxBody())
                {
                    if (scaledBody.getBodyScaled(0.003, this.mElementId) != ResultStatus.kOk)
                        return this.mOffsetLiftedBodyWithoutSubtractions;

                    RrxBody liftedBody = scaledBody.getLiftedBody(100);
                    if (liftedBody == null)
                        return this.mOffsetLiftedBodyWithoutSubtractions;
                    this.mOffsetLiftedBodyWithoutSubtractions.setSolid(liftedBody.getSolid());
                    liftedBody.Dispose();
                }
            }
            return this.mOffsetLiftedBodyWithoutSubtractions;
        }

        public RrxElementIdArray Openings
        {
            get { return this.mOpenings; }
        }

        public RrxElementIdArray Roofs
        {
            get { return this.mRoofs; }
        }

        public RrxElementIdArray Windows
        {
            get { return this.mWindows; }
        }

        public RrxElementIdArray BeamsColumns
        {
            get { return this.mBeamsColumns; }
        }

        public RrxBody BodyWithoutSubtractions
        {
            get { return this.mBodyWithoutSubtractions; }
        }

        public RrxBody LiftedBodyWithoutSubtractions
        {
            get { return this.mLiftedBodyWithoutSubtractions; }
        }

        public RrxBody LiftedBodyWithoutSubtractionsAsFloor
        {
            get { return this.mLiftedBodyWithoutSubtractionsAsFloor; }
        }

        public RrxBody BodyWithoutColumns
        {
            get { return this.mBodyWithoutColumns; }
        }

        public bool IsTopCeiling
        {
            get { return this.mbIsTopCeiling; }
            set { this.mbIsTopCeiling = value; }
        }

        public bool IsInsideRoomCeiling
        {
            get { return this.mbIsInsideRoomCeiling; }
            set { this.mbIsInsideRoomCeiling = value; }
        }

        /// <summary>
        /// Follows the same order as the other caches: clear, then the base, then the members in
        /// reverse order of creation. The finalizer path only reaches the base.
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
                            this.mOffsetLiftedBodyWithoutSubtractions,
                            this.mBodyWithoutColumns,
                            this.mLiftedBodyWithoutSubtractionsAsFloor,
                            this.mLiftedBodyWithoutSubtractions,
                            this.mBodyWithoutSubtractions,
                            this.mBeamsColumns,
                            this.mWindows,
                            this.mRoofs,
                            this.mOpenings);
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
