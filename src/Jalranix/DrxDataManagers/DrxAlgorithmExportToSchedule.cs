/*
 * Writes the last calculated area calculation type into schedule data, then deletes schedule tags
 * left behind for rooms or room groups that no longer exist. init sizes the step count from the
 * type's selection. run makes a counting pass and then an export pass through the type's
 * setParameters with one shared surface persistency context, driving a second progress bar while
 * exporting, and finally passes the ids the export wrote to purgeUnusedExportToScheduleElements.
 * Both init and run read the type from DrxAreaCalculationManager, so it must be set before either
 * is called.
 */
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxDataManagers
{
    public partial class DrxAlgorithmExportToSchedule : DrxAlgorithmStandard
    {
        public DrxAlgorithmExportToSchedule()
            : base()
        {
        }

        /// <summary>
        /// Only the base holds resources here; disposing with true returns right after base
        /// disposal and never reaches the second base call.
        /// </summary>
        override protected void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                    // add your cleanup here
                }
                finally
                {
                    //cleanup base
                    base.Dispose(bDisposing);
                }

                return;
            }

            base.Dispose(false);
        }

        override public DrxEnums.ResultStatus init()
        {
            DrxAreaCalculationType areaCalculationType = DrxAreaCalculationManager.instance().LastCalculatedAreaCalculationType;

            if (areaCalculationType == null)
            {
                return DrxEnums.ResultStatus.kInvalidInput;
            }

            // With project data generation the step count is rooms plus room groups, for example
            // 12 rooms and 3 groups give 15; otherwise there is a single step, which run takes
            // through makeStep.
            if (areaCalculationType.ExportToSchedule.isSetFlag(
                (uint)DrxEnums.AreaBookExportToSchedule.kGenerateProjectData))
            {
                // the calculation
                mStepNumber = areaCalculationType.Selection.Rooms.Size
                    + areaCalculationType.Selection.RoomGroups.Size;
            }
            else
            {
                mStepNumber = 1;
            }

            return (DrxEnums.ResultStatus.kOk);
        }

        override public DrxEnums.ResultStatus run()
        {
            DrxPersistencyContext persistencyContext = null;
            DrxData.DrxSurfacePersistencyContext exportToSchedulePersistencyContext = null;

            DrxLogManager.instance().WriteLine("DrxAlgorithmExportToSchedule::run");

            bool bProgress = true;

            DrxAreaCalculationType areaCalculationType = DrxAreaCalculationManager.instance().LastCalculatedAreaCalculationType;

            if (areaCalculationType == null)
            {
                return DrxEnums.ResultStatus.kInvalidInput;
            }

            // The room selection is refreshed before anything is counted or exported.
            areaCalculationType.Selection.updateRoomSelection();

            DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(DrxEnums.Modules.kAreaCalculationInternational);

            if (resourceManager == null)
            {
                return DrxEnums.ResultStatus.kInvalidInput;
            }

            // bProgress mirrors the same project data flag init used, so the progress bar steps
            // and mStepNumber agree.
            if (areaCalculationType.ExportToSchedule.isSetFlag(
                (uint)DrxEnums.AreaBookExportToSchedule.kGenerateProjectData))
            {
                bProgress = true;
            }
            else
            {
                bProgress = false;
            }

            // The tag manager is prepared for export before either setParameters pass runs.
            DrxAreaTagManager.instance().initExport();

            DrxEnums.ResultStatus resultStatus;

            using (persistencyContext = new DrxPersistencyContext(DrxEnums.PersistencyType.kSchedule))
            {
                using (exportToSchedulePersistencyContext = new DrxData.DrxSurfacePersistencyContext(persistencyContext))
                {
                    // First pass only counts: setParameters fills ExportToScheduleItemNumber
                    // without exporting.
                    exportToSchedulePersistencyContext.ExportToScheduleType = DrxData.DrxSurfacePersistencyContext.EExportToScheduleType.kCountItems;
                    exportToSchedulePersistencyContext.AreaCalculationType = areaCalculationType;

                    areaCalculationType.setParameters(exportToSchedulePersistencyContext);

                    if (exportToSchedulePersistencyContext.ExportToScheduleItemNumber > 0)
                    {
                        // Second pass exports. The algorithm is handed over so setParameters can
                        // advance the progress bar sized by the counted items. With a count of
                        // zero no export pass runs, but the purge below still does.
                        exportToSchedulePersistencyContext.ExportToScheduleType = DrxData.DrxSurfacePersistencyContext.EExportToScheduleType.kExportData;
                        exportToSchedulePersistencyContext.ExportToScheduleAlgorithm = this;

                        if (bProgress)
                        {
                            resetProgressBar2(exportToSchedulePersistencyContext.ExportToScheduleItemNumber, resourceManager.getString("Progress_AlgorithmExportToSchedule"));
                        }

                        areaCalculationType.setParameters(exportToSchedulePersistencyContext);

                        if (bProgress)
                        {
                            completeProgressBar2();
                        }
                    }

                    // count
                    if (!bProgress)
                    {
                        // Without project data the whole export counts as the single step init
                        // set.
                        makeStep();
                    }

                    // ElementIdArray holds the ids the export wrote; the purge status becomes
                    // run's result, and both contexts are disposed, inner first, when the using
                    // blocks end.
                    resultStatus = purgeUnusedExportToScheduleElements(exportToSchedulePersistencyContext.ElementIdArray);
                }
            }

            return resultStatus;
        }

        override public DrxEnums.ResultStatus end()
        {
            base.end();
            return DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Deletes the export's schedule tags that this export did not write (used) and whose room
        /// or room group (the id the export wrote to the tag) is gone from the project; the
        /// project's other tags stay.
        /// </summary>
        protected DrxEnums.ResultStatus purgeUnusedExportToScheduleElements(DrxElementIdArray used)
        {
            DrxAreaTagManager tagManager = DrxAreaTagManager.instance();
            using (Autodesk.Revit.DB.ElementArray tags = new Autodesk.Revit.DB.ElementArray())
            {
                DrxEnums.ResultStatus resultStatus = tagManager.FinishMaterialFamily.getAllElementsInProject(tags);
                if (resultStatus != DrxEnums.ResultStatus.kOk)
                {
                    return resultStatus;
                }

                // Deletions are gathered first and done after the loop, so the tags array is not
                // changed while it is being enumerated.
                System.Collections.Generic.List<Autodesk.Revit.DB.Element> unused = new System.Collections.Generic.List<Autodesk.Revit.DB.Element>();
                foreach (Autodesk.Revit.DB.Element tag in tags)
                {
                    int index = -1;
                    // A tag is deleted only when it is absent from used and its room id or room
                    // group id points to a missing element; tags without such ids, or whose owners
                    // still exist, stay.
                    if (!used.find(tag.Id, ref index) && (isOwnerGone(tag, DrxEnums.Parameters.kABRoomID) || isOwnerGone(tag, DrxEnums.Parameters.kABRoomGroupID)))
                    {
                        unused.Add(tag);
                    }
                }

                foreach (Autodesk.Revit.DB.Element tag in unused)
                {
                    DrxUtil.deleteElement(tag, false);
                }
            }

            return DrxEnums.ResultStatus.kOk;
        }

        // Whether the tag holds an owner's id in idParameter and that element is no longer in the
        // project.
        private static bool isOwnerGone(Autodesk.Revit.DB.Element tag, DrxEnums.Parameters idParameter)
        {
            int id = 0;
            // False when the parameter cannot be read or holds 0 or a negative id; for example id
            // 512 whose element was deleted gives true, so the tag can be purged.
            return DrxParameters.DrxParametersManager.instance().getParameter(tag, idParameter, ref id) == DrxEnums.ResultStatus.kOk
                && id > 0 && tag.Document.GetElement(new Autodesk.Revit.DB.ElementId(id)) == null;
        }
    }
}
