/*
 * Base for room-like data that carries a name, a circumference, five area totals and the id of the
 * schedule tag it was last exported to. Totals are read and written per calculation type through
 * the Area indexer, summed from other data with addArea, and copied with copyFrom. Here
 * computeArea, getParameters and setParameters return kNotImplementedYet. exportToSchedule takes
 * its pass, flags and used tag ids from a surface persistency context and writes the totals onto a
 * schedule tag.
 */
using Jalranix.DrxEnums;

namespace Jalranix.DrxData
{
    public abstract class DrxRoomBaseData : DrxParametersData
    {
        protected string mName;
        protected double mLivingArea;
        protected double mLivingNoReductionArea;
        protected double mUnfinishedArea;
        protected double mUnfinishedFixedReductionArea;
        protected double mRealArea;
        protected double mCircumference;
        /// <summary>
        /// exportToSchedule reuses the tag this id names and stores here the tag it wrote; the
        /// holder is disposed last.
        /// </summary>
        protected readonly DrxElementId mScheduleElementId = new DrxElementId();

        private void ReleaseResources()
        {
        }

        public override ResultStatus getParameters(DrxPersistencyContext context)
        {
            return ResultStatus.kNotImplementedYet;
        }

        public override ResultStatus setParameters(DrxPersistencyContext context)
        {
            return ResultStatus.kNotImplementedYet;
        }

        public virtual void copyFrom(DrxParametersData data)
        {
            // The cast gives null for data of another type; then only the base part is copied.
            var drxRoomBaseData = (object)data as DrxRoomBaseData;
            base.copyFrom(data, -1);
            if (drxRoomBaseData != null)
            {
                mName = drxRoomBaseData.mName;
                mLivingArea = drxRoomBaseData.mLivingArea;
                mLivingNoReductionArea = drxRoomBaseData.mLivingNoReductionArea;
                mUnfinishedArea = drxRoomBaseData.mUnfinishedArea;
                mUnfinishedFixedReductionArea = drxRoomBaseData.mUnfinishedFixedReductionArea;
                mRealArea = drxRoomBaseData.mRealArea;
                mCircumference = drxRoomBaseData.mCircumference;
                // The tag id goes into this object's own holder, so each object disposes only its
                // own holder.
                mScheduleElementId.setElement(drxRoomBaseData.mScheduleElementId.ElementId);
            }
        }

        /// <summary>
        /// The data's row of the area schedules, for the export to schedule of a calculation type
        /// (context kSchedule, DrxAlgorithmExportToSchedule) that generates project data of this
        /// kind: counted in the counting pass; in the export pass written to its schedule tag
        /// (the one the data knows, else the project's tag holding the owner's id in idParameter
        /// that this export has not taken yet, else one placed by the owner), with the owner's id and level and the data's areas;
        /// the tag is kept from the export's purge.
        /// </summary>
        protected ResultStatus exportToSchedule(DrxSurfacePersistencyContext context, AreaBookExportToSchedule kind,
            AreaBookScheduleTagType tagType, Parameters idParameter, Parameters levelParameter, ref Autodesk.Revit.DB.Element tag)
        {
            // tag is cleared first, so every return that writes nothing leaves the caller holding
            // null: bad input, skipped kinds, the counting pass, other passes and a failed tag
            // creation.
            tag = null;
            if (context == null || context.AreaCalculationType == null || context.Element == null)
                return ResultStatus.kInvalidInput;
            DrxUtils.DrxBitFlag flags = context.AreaCalculationType.ExportToSchedule;
            // Both the generate-project-data flag and this caller's own kind must be set; if
            // either is missing the data is skipped with kOk.
            if (!flags.isSetFlag((uint)AreaBookExportToSchedule.kGenerateProjectData) || !flags.isSetFlag((uint)kind))
                return ResultStatus.kOk;
            // In the counting pass only the total grows. For example, three data objects that pass
            // the flag check leave ExportToScheduleItemNumber at 3, and nothing is written.
            if (context.ExportToScheduleType == DrxSurfacePersistencyContext.EExportToScheduleType.kCountItems)
            {
                context.ExportToScheduleItemNumber++;
                return ResultStatus.kOk;
            }
            // kUpdateExportData and kInvalid also end here with kOk and no change.
            if (context.ExportToScheduleType != DrxSurfacePersistencyContext.EExportToScheduleType.kExportData)
                return ResultStatus.kOk;

            DrxDataManagers.DrxAreaTagManager tagManager = DrxDataManagers.DrxAreaTagManager.instance();
            // The stored id is tried first. The manager's lookup runs only when the stored id
            // yields no element, and it is given the ids already taken in this export.
            tag = mScheduleElementId.getElement() ?? tagManager.getScheduleTag(context.Element, idParameter, context.ElementIdArray);
            // A tag that is found is moved into place; when none is found a new one is placed.
            if (tag == null)
                tagManager.createScheduleTag(context.Element, tagType, ref tag);
            else
                tagManager.repositionScheduleTag(context.Element, tagType, false, false, tag);
            // If no tag could be created, this data's export fails with kFail.
            if (tag == null)
                return ResultStatus.kFail;
            // The tag is recorded so that the next export goes straight to it.
            mScheduleElementId.setElement(tag);
            context.ElementIdArray.add(tag.Id);
            if (context.ExportToScheduleAlgorithm != null)
            {
                // Both step calls run once for every tag written in the data pass.
                context.ExportToScheduleAlgorithm.makeStep();
                context.ExportToScheduleAlgorithm.makeStep2();
            }

            DrxParameters.DrxParametersManager manager = DrxParameters.DrxParametersManager.instance();
            Autodesk.Revit.DB.Level level = null;
            // When no level is found, the level parameter gets an empty string.
            DrxUtils.DrxUtil.getLevel(context.Element, true, ref level);
            manager.setParameter(tag, idParameter, context.Element.Id.IntegerValue);
            manager.setParameter(tag, levelParameter, level != null ? level.Name : string.Empty);
            manager.setParameter(tag, Parameters.kABLivingArea, mLivingArea);
            manager.setParameter(tag, Parameters.kABUnfinishedArea, mUnfinishedArea);
            manager.setParameter(tag, Parameters.kABRealArea, mRealArea);
            // Only the result of the last write is returned; the earlier setParameter results are
            // not checked.
            return manager.setParameter(tag, Parameters.kABCircumference, mCircumference);
        }

        public virtual ResultStatus computeArea(DrxAreaCalculationContext context)
        {
            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Null data adds nothing. The type picks which totals receive the other data's values. For
        /// example, with kUnfinishedLivingReal, data with living 10, unfinished 4 and real 12 adds
        /// to all three totals, while kLiving adds only the 10.
        /// </summary>
        public void addArea(AreaCalculationType type, DrxRoomBaseData data)
        {
            if (data != null)
            {
                switch (type)
                {
                    case AreaCalculationType.kLiving:
                    case AreaCalculationType.kLivingNoReduction:
                    case AreaCalculationType.kLivingReal:
                    case AreaCalculationType.kUnfinishedLivingReal:
                        // Every living kind, including the combined one, adds to the living total;
                        // mLivingNoReductionArea is not summed here.
                        mLivingArea = data.mLivingArea + mLivingArea;
                        break;
                }

                if (type == AreaCalculationType.kUnfinished || type == AreaCalculationType.kUnfinishedLivingReal)
                {
                    // The unfinished kinds also add the fixed-reduction total along with the
                    // unfinished total.
                    mUnfinishedArea = data.mUnfinishedArea + mUnfinishedArea;
                    mUnfinishedFixedReductionArea = data.mUnfinishedFixedReductionArea +
                                                    mUnfinishedFixedReductionArea;
                }

                if (type == AreaCalculationType.kReal || type == AreaCalculationType.kUnfinishedLivingReal ||
                    type == AreaCalculationType.kLivingReal)
                    mRealArea = data.mRealArea + mRealArea;
            }
        }
        /// <summary>
        /// reset leaves mLivingNoReductionArea and the schedule tag id as they are.
        /// </summary>
        public virtual void reset()
        {
            mName = string.Empty;
            mLivingArea = 0.0;
            mUnfinishedArea = 0.0;
            mUnfinishedFixedReductionArea = 0.0;
            mRealArea = 0.0;
            mCircumference = 0.0;
        }
        
        [System.Runtime.CompilerServices.IndexerName("Area")]
        public double this[AreaCalculationType type]
        {
            get
            {
                if (type == AreaCalculationType.kLiving) return mLivingArea;
                if (type == AreaCalculationType.kLivingNoReduction) return mLivingNoReductionArea;
                if (type == AreaCalculationType.kUnfinished) return mUnfinishedArea;
                if (type == AreaCalculationType.kUnfinishedFixedReduction) return mUnfinishedFixedReductionArea;
                // Any kind without its own field reads as 0.0, including kLivingReal and
                // kUnfinishedLivingReal.
                return type == AreaCalculationType.kReal ? mRealArea : 0.0;
            }
            set
            {
                if (type == AreaCalculationType.kLiving) mLivingArea = value;
                else if (type == AreaCalculationType.kLivingNoReduction) mLivingNoReductionArea = value;
                else if (type == AreaCalculationType.kUnfinished) mUnfinishedArea = value;
                else if (type == AreaCalculationType.kUnfinishedFixedReduction) mUnfinishedFixedReductionArea = value;
                else if (type == AreaCalculationType.kReal) mRealArea = value;
                else
                {
                    // The combined kind writes one value into real, unfinished and living. Setting
                    // 25 makes all three 25, yet reading that kind back gives 0.0. Any other kind
                    // not listed, such as kLivingReal, is ignored.
                    if (type != AreaCalculationType.kUnfinishedLivingReal) return;
                    mRealArea = value;
                    mUnfinishedArea = value;
                    mLivingArea = value;
                }
            }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public double LivingArea
        {
            get { return mLivingArea; }
            set { mLivingArea = value; }
        }

        public double LivingNoReductionArea
        {
            get { return mLivingNoReductionArea; }
            set { mLivingNoReductionArea = value; }
        }

        public double UnfinishedArea
        {
            get { return mUnfinishedArea; }
            set { mUnfinishedArea = value; }
        }

        public double UnfinishedFixedReductionArea
        {
            get { return mUnfinishedFixedReductionArea; }
            set { mUnfinishedFixedReductionArea = value; }
        }

        public double RealArea
        {
            get { return mRealArea; }
            set { mRealArea = value; }
        }

        public double Circumference
        {
            get { return mCircumference; }
            set { mCircumference = value; }
        }

        /// <summary>
        /// This returns the holder itself, so changing it changes which tag exportToSchedule
        /// reuses.
        /// </summary>
        public DrxElementId ScheduleElementId
        {
            get { return mScheduleElementId; }
        }

        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    // The base is disposed in finally after ReleaseResources, and the tag id
                    // holder is disposed last, even if an earlier step throws.
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        ((System.IDisposable) mScheduleElementId).Dispose();
                    }
                }
            }
            else
            {
                // Finalizer path: the holder is left alone and only the base gets false.
                base.Dispose(false);
            }
        }
    }
}
