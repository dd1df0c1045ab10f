/*
 * Keeps the state of one room quantity calculation run: per-room caches, per-element geometry
 * caches (one array per document), the calculation options with the room book standard and custom
 * manager, progress counters and slab bodies built around faces. computeRoomQuantityCalculation
 * prepares a run and shows the progress dialog that runs the algorithm. updateCalculationStyle
 * merges the style copy back and can only work between that call and
 * completeRoomQuantityCalculation, which commits and clears the run state. Measure helpers read
 * element and type parameters and fall back to cached door data; body helpers cut walls, floors
 * and other elements out of room shells. One shared instance comes from instance(); reset clears
 * per-run data, and closing a document drops that document's element cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Jalranix.RrxData;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Jalranix.RrxGeometry;
using Jalranix.RrxEnums;
using Jalranix.RrxParameters;
using Jalranix.RrxDataManagers.RrxDeu;
using Jalranix.RrxDiagnosis;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Body = Jalranix.RrxUtils.RrxBody;
using BuiltInParameter = Autodesk.Revit.DB.BuiltInParameter;
using Document = Autodesk.Revit.DB.Document;

namespace Jalranix.RrxDataManagers
{
    public partial class RrxRoomQuantityCalculationManager 
        : RrxIEvents, RrxIStandardManager, RrxIProjectResourceHandler, IDisposable
    {
        /// <summary>
        /// Creates the member containers.
        /// </summary>
        public RrxRoomQuantityCalculationManager()
        {
            // Every container is created here, and most fields holding them are readonly, so later
            // methods use them without null checks; mFaceBodyMap is created at its declaration
            // instead.
            mRoomCacheData = new RrxArray();
            mCacheElementDataMap = new RrxDocumentMap();
            mCacheFloorsSortedMap = new RrxMap();
            // One bit for each EStatus value below kSize, which is two bits; get_Status and
            // set_Status read and write them and reset clears them all.
            mStatus = new RrxBitFlag((uint)EStatus.kSize);
            mRoomProfiles = new RrxArray();
            mRoomProfilesAtComputationHeight = new RrxArray();
        }

        /// <summary>
        /// Chooses the class getElementCacheData creates for a new entry: kFloor and kCeiling both
        /// give floor/ceiling data, kColumn gives wall-base data, and kElement or any unlisted
        /// value gives the plain base class.
        /// </summary>
        public enum ECacheDataType
        {
            kElement = 0,
            kWall,
            kFloor,
            kDoor,
            kShaftOpening,
            kCeiling,
            kColumn,
            kRevealSweep
        }

        /// <summary>
        /// kFloorSurfacesDetected shares value 0 with kFirst, so
        /// kInitRoomParametersFromAreaCalculation is 1 and kSize is 2, the bit count of mStatus.
        /// </summary>
        public enum EStatus
        {
            kFirst = 0,
            kFloorSurfacesDetected = kFirst,
            kInitRoomParametersFromAreaCalculation,
            kSize,
        }

        #region IEvents implementation
        /// <summary>
        /// On document closing the element cache kept for that document is dropped, and the
        /// current-document reference cleared so CacheElementData reloads it for whichever document
        /// is active next.
        /// </summary>
        public virtual ResultStatus onEvent(object obj, EventArgs args, EventType eventType)
        {
            // Every event other than document closing is answered with kOk and changes nothing.
            if (eventType == EventType.kDocumentClosing)
            {
                DocumentClosingEventArgs closingArgs = args as DocumentClosingEventArgs;
                if (closingArgs == null)
                    return ResultStatus.kInvalidInput;

                Document document = closingArgs.Document;
                if (document == null)
                    return ResultStatus.kInvalidInput;

                // Only the closing document's entry leaves the map; element caches of other open
                // documents stay.
                mCacheElementDataMap.remove(document);

                // Cleared whatever document is closing, because the field alone cannot tell which
                // document its array belongs to; the next CacheElementData access looks the active
                // document up again.
                mCacheElementData = null;
            }

            return ResultStatus.kOk;
        }

        public virtual Guid getEventHandlerId()
        {
            return mId;
        }
        #endregion


        #region RrxIProjectResourceHandler implementation
        /// <summary>
        /// Surface materials are reset only when not asked to keep them.
        /// </summary>
        public virtual ResultStatus resetProjectResource()
        {
            if (!mbKeepSurfaceMaterials)
                RrxMaterialsManager.instance().RoomMaterialStyleFamilyGroupDefaultFamily.resetProjectResource();
            // The quantity id manager, the extended-data parameter definition and the schedule
            // parameters are reset whatever mbKeepSurfaceMaterials says.
            RrxQuantityIdManager.instance().resetProjectResource();
            RrxParameterDefinition parameterDefinition = null;
            RrxParametersManager.instance().ParameterDefinitionGroupArray.getDefinition(Parameters.kParRbiQuantityIdExtendedData, ref parameterDefinition);
            // Only a definition of the shared kind has project resources of its own; a missing
            // definition or another kind is left alone.
            if (RrxParametersManager.instance().ParameterDefinitionGroupArray.getDefinition(Parameters.kParRbiQuantityIdExtendedData, ref parameterDefinition) == ResultStatus.kOk && parameterDefinition is RrxParameterDefinitionShared)
                ((RrxParameterDefinitionShared)parameterDefinition).resetProjectResource();
            RrxScheduleParametersManager.instance().resetProjectResource();

            // Always kOk, since none of the individual resets above report back here.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Calculation style dictionary items are deleted and saved before culture update, so
        /// styles are rebuilt in the new language.
        /// </summary>
        public virtual ResultStatus setCultureToProjectResource(Culture culture)
        {
            // A missing dictionary, or one of another class, skips the clearing and goes straight
            // on to the culture update.
            RrxDictionaryRoomQuantityCalculationStyle dictionary = RrxDictionaryManager.instance().getDictionary("DACH_DICTIONARY_RBI_CALCULATION_STYLE") as RrxDictionaryRoomQuantityCalculationStyle;
            if (dictionary != null)
            {
                dictionary.DictionaryItems.deleteAll();
                dictionary.save();
            }
            // Its result is that of updateCultureToProjectResource, which always returns kOk.
            return updateCultureToProjectResource(culture);
        }
        #endregion


        #region RrxIStandardManager implementation
        /// <summary>
        /// Data types 0, 2 and 3 create options, wall subarea and floor subarea data; others give
        /// kInvalidInput. The subarea types pick the German manager from the current options, not
        /// from roomBookStandard.
        /// </summary>
        public virtual ResultStatus createData(ref RrxStandardData data, int dataType, RoomBookStandard roomBookStandard)
        {
            // The custom manager is only used to let it attach its data to the new object; the
            // standard data itself is created for types 0, 2 and 3 whatever manager is found.
            RrxICustomManager customManager;
            switch (dataType)
            {
                case 0:
                    data = new RrxCalculationOptions();
                    // getCustomManager returns a manager already cached even when roomBookStandard
                    // names a different standard.
                    customManager = getCustomManager(roomBookStandard);
                    break;
                case 2:
                    data = new RrxWallSurfaceSubareaData();
                    // Reading CalculationOptions may load the options for the first time, which
                    // calls the two-argument createData with type 0, not this branch again.
                    if (CalculationOptions.CalculationStandard == RoomBookStandard.kDeu)
                        customManager = RrxManagerDeu.instance();
                    else
                        customManager = null;
                    break;
                case 3:
                    data = new RrxFloorSlabSurfaceSubareaData();
                    if (CalculationOptions.CalculationStandard == RoomBookStandard.kDeu)
                        customManager = RrxManagerDeu.instance();
                    else
                        customManager = null;
                    break;
                default:
                    return ResultStatus.kInvalidInput;
            }
            RrxStandardData standardData = data;
            if (standardData == null)
                return ResultStatus.kInvalidInput;

            RrxCustomData customData = null;
            // The custom manager's status and customData are not passed on; kOk is reported as
            // soon as the standard data exists.
            if (customManager != null)
                customManager.createData(standardData, ref customData, dataType);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Same as the three-argument form, except that options use the working custom manager,
        /// whose standard comes from the loaded options, the model or the application settings in
        /// that order.
        /// </summary>
        public virtual ResultStatus createData(ref RrxStandardData standardData, int dataType)
        {
            RrxICustomManager customManager;
            switch (dataType)
            {
                case 0:
                    standardData = new RrxCalculationOptions();
                    customManager = getWorkingCustomManager();
                    break;
                case 2:
                    standardData = new RrxWallSurfaceSubareaData();
                    if (CalculationOptions.CalculationStandard == RoomBookStandard.kDeu)
                        customManager = RrxManagerDeu.instance();
                    else
                        customManager = null;
                    break;
                case 3:
                    standardData = new RrxFloorSlabSurfaceSubareaData();
                    if (CalculationOptions.CalculationStandard == RoomBookStandard.kDeu)
                        customManager = RrxManagerDeu.instance();
                    else
                        customManager = null;
                    break;
                default:
                    return ResultStatus.kInvalidInput;
            }
            RrxStandardData data = standardData;
            if (data == null)
                return ResultStatus.kInvalidInput;

            RrxCustomData customData = null;
            if (customManager != null)
                customManager.createData(data, ref customData, dataType);

            return ResultStatus.kOk;
        }
        #endregion


        #region RrxStandardRoomQuantityCalculationManager specific interface
        // Custom managers
        public virtual RrxICustomManager getWorkingCustomManager()
        {
            // Resolved once and cached until reset or setWorkingCustomManager; for kInternational
            // or any standard without a manager the field stays null, so the lookup runs again on
            // every call.
            if (mRoomBookCustomManager == null)
            {
                RoomBookStandard standard;
                if (mCalculationOptions != null)
                    standard = mCalculationOptions.CalculationStandard;
                else
                {
                    // Here we need to read the room book standard data from model. We 
                    // don't know yet it's is a deutsch or international standard model.
                    using (RrxCalculationOptions RoomBookStandardCheck = new RrxCalculationOptions())
                    {
                        // getParameters(null) reads the options stored in the model into the
                        // temporary object; when that yields kInvalid the application setting
                        // decides instead.
                        RoomBookStandardCheck.getParameters(null);
                        if (RoomBookStandardCheck.CalculationStandard == RoomBookStandard.kInvalid)
                            standard = RoomBookStandardByApplication;
                        else
                            standard = RoomBookStandardCheck.CalculationStandard;
                    }
                }
                // Only kDeu produces a manager; any other standard that is not international also
                // leaves the field null.
                if (standard != RoomBookStandard.kInternational)
                {
                    if (standard == RoomBookStandard.kDeu)
                        mRoomBookCustomManager = RrxManagerDeu.instance();

                    // The dependency check runs only when a manager has just been assigned in this
                    // call.
                    if (mRoomBookCustomManager != null)
                        mRoomBookCustomManager.checkCustomDataDependencies();
                }
            }

            return mRoomBookCustomManager;
        }

        public virtual void setWorkingCustomManager(RrxICustomManager mgr)
        {
            // A null argument is ignored, so this setter cannot clear the cached manager; only
            // reset does that.
            if (mgr != null)
                mRoomBookCustomManager = mgr;
        }

        /// <summary>
        /// Unlike getWorkingCustomManager, uses the given standard, but still returns any manager
        /// already cached.
        /// </summary>
        public virtual RrxICustomManager getCustomManager(RoomBookStandard roomBookStandard)
        {
            if (mRoomBookCustomManager == null && roomBookStandard != RoomBookStandard.kInternational)
            {
                if (roomBookStandard == RoomBookStandard.kDeu)
                {
                    mRoomBookCustomManager = RrxManagerDeu.instance();
                }

                if (mRoomBookCustomManager != null)
                    mRoomBookCustomManager.checkCustomDataDependencies();
            }

            return mRoomBookCustomManager;
        }

        /// <summary>
        /// Created on the first call and then returned unchanged; reset clears its caches but never
        /// replaces the instance.
        /// </summary>
        public static RrxRoomQuantityCalculationManager instance()
        {
            if (mpManager == null)
                mpManager = new RrxRoomQuantityCalculationManager();

            return mpManager;
        }
        /// <summary>
        /// Drops every per-calculation cache, flag and progress counter. Calculation options are
        /// kept unless resetCalcOptions is true; the per-document element cache stays in
        /// mCacheElementDataMap, only the current-document reference is cleared.
        /// </summary>
        public void reset(bool resetCalcOptions)
        {
            // Room cache entries go away, so room data of an earlier run is never reused by
            // getRoomCacheData.
            mRoomCacheData.deleteAll();

            // Clearing the array also empties the entry held in mCacheElementDataMap for the
            // current document, since both refer to the same array.
            RrxArray arr = mCacheElementData;
            if (arr != null)
                arr.deleteAll();
            mCacheElementData = null;

            // Sorted floors, both status bits, the quantity id cache and the room group data are
            // cleared so the next run rebuilds them.
            mCacheFloorsSortedMap.removeAll();
            mStatus.setAllFlags(false);

            RrxQuantityIdManager.instance().resetIdsCache();
            RrxRoomGroupManagerBase.instanceBase().reset();

            // Forgets the gathered room list, so the next getAllRoomsInProject collects again with
            // the includeLink it is then given.
            mAllRoomsInProject = null;

            if (resetCalcOptions)
            {
                // The options release their parameter definition before the reference is dropped;
                // the CalculationOptions getter then reloads them from the model on next access.
                if (mCalculationOptions != null)
                    mCalculationOptions.resetParameterDefinition();
                mCalculationOptions = null;
            }

            mbUpdateInProgress = false;
            mRoomProfiles.deleteAll();
            mRoomProfilesAtComputationHeight.deleteAll();

            // kInvalid makes RoomBookStandardByApplication read the XML file again, and a null
            // custom manager makes getWorkingCustomManager resolve it again.
            mRoomBookStandardByApplication = RoomBookStandard.kInvalid;
            mRoomBookCustomManager = null;

            // -1 marks the counts as not yet taken, so the Progress properties count again for the
            // next running style.
            mnProgressRoomNumber = -1;
            mnProgressRoomBoundarySegmentArrayNumber = -1;
            mnProgressRoomBoundarySegmentNumber = -1;

            // Walks the map backwards, unlinking each face from its body and disposing the body
            // before the map is emptied.
            Object obj = null;
            IComparable key = null;
            for (int i = mFaceBodyMap.size() - 1; i >= 0; --i)
            {
                // Keys are the slab bodies and values the faces that own them, as added by
                // getFaceBody.
                mFaceBodyMap.getAt(i, ref key, ref obj);
                RrxFaceData faceData = obj as RrxFaceData;
                if (faceData != null)
                    faceData.BodyIndex = -1;

                Body body = key as Body;
                if (body != null)
                    body.Dispose();
            }
            mFaceBodyMap.removeAll();
        }

        /// <summary>
        /// Logs the settings and selection, attaches the German algorithm for the RB-Richtlinie
        /// standard, then runs the algorithm inside a modal progress dialog for the none, CSV and
        /// QTO outputs. A copy of the input style is kept in mRoomQuantityCalculationStyleTmp for
        /// updateCalculationStyle before its quantity data is cleared.
        /// </summary>
        public ResultStatus computeRoomQuantityCalculation(RrxRoomQuantityCalculationStyle roomQuantityCalculationStyle)
        {
            // The algorithm is disposed when this method returns, so everything that uses it, the
            // modal progress dialog included, has to run inside this block.
            using (RrxAlgorithmRoomQuantityCalculation roomQuantityCalculationAlgorithm = new RrxAlgorithmRoomQuantityCalculation())
            {
                RrxResourceManager projectResourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities);
                RrxAlgorithmCustom algorithmCustom = null;
                string roomGroup = null;
                string roomSep = null;
                ResultStatus resultStatus;

                // Both checks come before any field is touched, so invalid input leaves the
                // manager as it was.
                if (projectResourceManager == null)
                    return ResultStatus.kInvalidInput;
                if (roomQuantityCalculationStyle == null)
                    return ResultStatus.kInvalidInput;

                RrxBodyManager.instance().TempView3DBox = null;

                mRoomQuantityCalculationStyleTmp = new RrxRoomQuantityCalculationStyle();
                if (mRoomQuantityCalculationStyleTmp == null)
                    return ResultStatus.kInvalidInput;
                // Kept in a field because completeRoomQuantityCalculation, a separate call, logs
                // the time elapsed since this moment.
                DateTime startTime = DateTime.Now;
                mCurrentCalculationStartTime = startTime;

                // Everything written from here to the closing '>' lists the range settings of the
                // style, followed by the room groups and the selected rooms.
                RrxLogManager.instance().WriteLine("**************** START RoomQuantityCalculation *****************");
                RrxLogManager.instance().WriteLine(RrxContext.currentContext().document().PathName);
                RrxLogManager.instance().WriteLine("<Calculation settings");

                string output = roomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kWall) ? "Yes" : "No";
                RrxLogManager.instance().WriteLine("Wall surfaces: " + output);

                output = roomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kCeiling) ? "Yes" : "No";
                RrxLogManager.instance().WriteLine("Floor surfaces: " + output);

                output = roomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kCeiling) ? "Yes" : "No";
                RrxLogManager.instance().WriteLine("Ceiling surfaces: " + output);

                output = roomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kRoomCircumference) ? "Yes" : "No";
                RrxLogManager.instance().WriteLine("Room circumferences: " + output);

                output = roomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kFurnitureObjects) ? "Yes" : "No";
                RrxLogManager.instance().WriteLine("Furniture elements: " + output);

                // Reading CalculationOptions here may be the first access and load the options
                // from the model.
                RrxLogManager.instance().WriteLine("Standard: " + RrxApplicationOptions.getIdFromRoomBookStandard(CalculationOptions.CalculationStandard));
                RrxLogManager.instance().WriteLine("Detail level: " + RrxUiConvertRmq.detailLevelToString(roomQuantityCalculationStyle.CalculationRangeStyle.DetailLevel));
                RrxLogManager.instance().WriteLine("Computation height: " + RrxUiConvertRmq.computationHeightToString(roomQuantityCalculationStyle.CalculationRangeStyle.ComputationHeight));
                RrxLogManager.instance().WriteLine("Considered height width: " + RrxUiConvertRmq.consideredHeightWidthToString(roomQuantityCalculationStyle.CalculationRangeStyle.ConsideredHeightWidth));
                RrxLogManager.instance().WriteLine("Consider materials: " + RrxUiConvertRmq.considerMaterialsToString(roomQuantityCalculationStyle.CalculationRangeStyle.ConsiderMaterials));
                RrxLogManager.instance().WriteLine("Top ceiling factor: " + roomQuantityCalculationStyle.CalculationRangeStyle.TopCeilingFactor);

                RrxLogManager.instance().WriteLine(">");

                RrxLogManager.instance().WriteLine("<Room groups");
                foreach (Element element in roomQuantityCalculationStyle.Selection.RoomGroups)
                {
                    if (element == null)
                        continue;
                    resultStatus = RrxRoomGroupManagerBase.instanceBase().getRoomGroupDataParameters(element, ref roomGroup, ref roomSep);
                    RrxLogManager.instance().WriteLine(roomGroup + " " + roomSep);
                }

                RrxLogManager.instance().WriteLine("<Total rooms selection");
                foreach (Element element in roomQuantityCalculationStyle.Selection.RoomSelection)
                {
                    if (element == null)
                        continue;
                    // Only Room elements are listed, each with its name and integer element id;
                    // other selected elements are passed over.
                    Room room = element as Room;
                    if (room == null)
                        continue;

                    RrxLogManager.instance().WriteLine(room.Name + " (Element id = " + room.Id.IntegerValue + ")");
                }

                // The project standard decides what the log gets: international writes a fixed
                // note, kDeu lets the German manager write its settings, any other standard writes
                // nothing.
                if (RoomBookStandardByProject == RoomBookStandard.kInternational)
                {
                    RrxLogManager.instance().WriteLine("<International Standard");
                    RrxLogManager.instance().WriteLine("The international standard doesn't contain any settings");
                    RrxLogManager.instance().WriteLine(">");
                }
                else if (RoomBookStandardByProject == RoomBookStandard.kDeu)
                {
                    RrxManagerDeu.instance().writeSettingsToJournalFile();
                }

                // Only kDeu adds a custom algorithm; with any other standard the base algorithm
                // runs alone.
                RoomBookStandard standard = RoomBookStandardByProject;
                if (roomQuantityCalculationAlgorithm != null)
                {
                    algorithmCustom = null;
                    if (standard != RoomBookStandard.kInvalid)
                    {
                        if (standard == RoomBookStandard.kDeu)
                            algorithmCustom = new RrxAlgorithmDeu(roomQuantityCalculationAlgorithm);
                    }
                }
                if (algorithmCustom != null)
                    roomQuantityCalculationAlgorithm.AlgorithmCustomArray.addAlgorithm(algorithmCustom);

                // The copy must come before deleteAll, otherwise the kept style has no earlier
                // room data to merge back.
                mRoomQuantityCalculationStyleTmp.copyFrom(roomQuantityCalculationStyle, -1);
                roomQuantityCalculationStyle.RoomQuantityDataArray.deleteAll();

                // Only the already loaded current-document cache is cleaned; if it has not been
                // loaded there is nothing from a previous run to clear.
                cleanCacheDataForNewCalculation();

                // The body manager takes the detail level of the options, not the one in the
                // style's range settings that was logged above.
                RrxBodyManager.instance().DetailLevel = CalculationOptions.CalculationDetailLevel;

                // This status becomes the method result, since the dialog's outcome is not read.
                resultStatus = roomQuantityCalculationStyle.updateCalculationOptions(CalculationOptions);
                // Set before the dialog runs, so the algorithm, updateCalculationStyle and the
                // getLength/getHeight helpers see the running style.
                mCurrentRoomQuantityCalculationStyle = roomQuantityCalculationStyle;

                // For any other output type the style is only prepared: no dialog is shown, and
                // the run state stays set until completeRoomQuantityCalculation.
                if (roomQuantityCalculationStyle.OutputType == RrxRoomQuantityCalculationStyle.EOutputType.kExcel ||
                    roomQuantityCalculationStyle.OutputType == RrxRoomQuantityCalculationStyle.EOutputType.kCSV ||
                    roomQuantityCalculationStyle.OutputType == RrxRoomQuantityCalculationStyle.EOutputType.kQTO)
                {
                    RrxUiProgressTaskDialog progressDialog = new RrxUiProgressTaskDialog(projectResourceManager.getString("TaskDialog_Title_Progress_RQT_Calculation"),
                                                                          projectResourceManager.getString("TaskDialog_Progess_RQT_Calculation"),
                                                                          "",
                                                                          roomQuantityCalculationAlgorithm);
                    // ShowDialog is modal, so it returns only after the dialog has closed and
                    // before the algorithm is disposed.
                    progressDialog.ShowDialog(null);
                }
                return resultStatus;
            }
        }

        /// <summary>
        /// Ends a run: marks the style updated, frees the temporary copy, refreshes the view and
        /// commits. A failed commit resets all caches but keeps the calculation options.
        /// </summary>
        public ResultStatus completeRoomQuantityCalculation()
        {
            string calculationTime;
            RrxLogWriter refreshActiveViewWriter = null;
            RrxLogWriter transactionComitAndNewWriter = null;

            // The finished style is marked as calculated and no longer an imported type waiting
            // for an update.
            if (mCurrentRoomQuantityCalculationStyle != null)
            {
                mCurrentRoomQuantityCalculationStyle.IsTypeImportedAndNotUpdated = false;
                mCurrentRoomQuantityCalculationStyle.CalculationUpdated = true;
            }
            // Cleared so the length and height helpers stop using this style's range settings, and
            // a later updateCalculationStyle returns kInvalidInput.
            mCurrentRoomQuantityCalculationStyle = null;
            if (mRoomQuantityCalculationStyleTmp != null)
            {
                // The copy taken at the start of the run is disposed here, so it lives for exactly
                // one run.
                mRoomQuantityCalculationStyleTmp.Dispose();
                mRoomQuantityCalculationStyleTmp = null;
            }
            // Refresh and commit each run inside a log writer scope named after the step.
            using (refreshActiveViewWriter = new RrxLogWriter("RBI Refresh active view"))
                RrxContext.currentContext().uiDocument().RefreshActiveView();

            ResultStatus resultStatus;
            using (transactionComitAndNewWriter = new RrxLogWriter("RBI Commit transaction"))
                resultStatus = RrxUtil.transactionComitAndNew(RrxUiCmnStringResources.getTransactionName("TransactionRoombookCalculations"));

            RrxLogManager.instance().WriteLine("**************** END RoomQuantityCalculation *****************");
            TimeSpan elapsed = DateTime.Now - mCurrentCalculationStartTime;
            calculationTime = String.Empty;
            // Example: 3725 seconds logs as 1 hours, 2 minutes, 5 seconds; days appear only when
            // at least one.
            if (elapsed.Days > 0)
                calculationTime += elapsed.Days + " days, ";
            calculationTime += elapsed.Hours + " hours, ";
            calculationTime += elapsed.Minutes + " minutes, ";
            calculationTime += elapsed.Seconds + " seconds";
            RrxLogManager.instance().WriteLine(calculationTime);
            // Rounded to whole seconds; for example 3725.6 seconds logs as 3726.
            RrxLogManager.instance().WriteLine("Total seconds = " + Math.Round(elapsed.TotalSeconds));

            if (resultStatus != ResultStatus.kOk)
                reset(false);

            return resultStatus;
        }

        /// <summary>
        /// Merges the kept copy into the current style and writes the options back. Requires a
        /// running calculation; both styles must be set or kInvalidArgument is returned.
        /// </summary>
        public ResultStatus updateCalculationStyle()
        {
            RrxRoomQuantityCalculationStyle calculationStyle = mCurrentRoomQuantityCalculationStyle;
            if (calculationStyle == null)
                return ResultStatus.kInvalidInput;

            RrxRoomQuantityCalculationStyle calculationStyleCashe = mRoomQuantityCalculationStyleTmp;
            if (calculationStyleCashe == null)
                return ResultStatus.kInvalidInput;

            // Raised for the merge and the write-back below; other code can read it through
            // UpdateInProgress.
            mbUpdateInProgress = true;

            // First the kept copy is merged into the running style, then a second update runs with
            // no source and true as second argument.
            calculationStyle.update(calculationStyleCashe, false);
            mCurrentRoomQuantityCalculationStyle.update(null, true);

            // The parameter listing is written only while that debug flag is set; it names the
            // text file after the document.
            if (RrxUtilDb.getDebugFlags().isSetFlag(2u))
            {
                using (RrxStreamWriterText streamWriter = new RrxStreamWriterText())
                {
                    string fileName = @"C:\work\revit 2012 RBI CalculationTypeListAllParameters ";
                    fileName += RrxUtil.getFileNameWithoutExtension(RrxUtil.getFileNameFromPath(RrxContext.currentContext().document().PathName));
                    fileName += ".txt";
                    streamWriter.createText(fileName);
                    mCurrentRoomQuantityCalculationStyle.listAllParameters(streamWriter);
                    streamWriter.close();
                }
            }

            // mCalculationOptions is used without a null check, so the options must already be
            // loaded, which computeRoomQuantityCalculation does by reading CalculationOptions.
            ResultStatus resultStatus = mCalculationOptions.setParameters(null);

            mbUpdateInProgress = false;

            return resultStatus;
        }

        /// <summary>
        /// Creates and registers a room's cache entry on request; returns null for a null room.
        /// </summary>
        public RrxRoomCacheData getRoomCacheData(Room room, bool bCreateIfNotFound)
        {
            if (room == null)
                return null;
            // The lookup is by the room itself, so a room has at most one entry while the array is
            // not emptied.
            RrxRoomCacheData roomCacheData = mRoomCacheData.get(room) as RrxRoomCacheData;
            if (roomCacheData == null && bCreateIfNotFound)
            {
                roomCacheData = new RrxRoomCacheData();
                if (roomCacheData == null)
                    return null;
                roomCacheData.Room = room;
                // Entries created here stay until reset deletes the room cache.
                mRoomCacheData.add(roomCacheData);
            }
            return roomCacheData;
        }

        public RrxCacheWallData getWallCacheData(Element elem)
        {
            RrxCacheWallData wallCacheData = getElementCacheData(elem, ECacheDataType.kWall) as RrxCacheWallData;
            if (wallCacheData == null)
                return null;

            return wallCacheData;
        }
        /// <summary>
        /// Curtain walls embedded in a wall are cached under a different data class; their door
        /// data hangs from ExtraData and is created on first access.
        /// </summary>
        public RrxCacheDoorData getDoorCacheData(Element elem)
        {
            RrxCacheElementData elementCacheData = getElementCacheData(elem, ECacheDataType.kDoor);
            RrxCacheDoorData doorCacheData = elementCacheData as RrxCacheDoorData;
            if (doorCacheData == null)
            {
                // Only an embedded curtain wall gets a door entry hung from ExtraData; any other
                // element already cached as another kind gives null.
                if (elementCacheData != null && RrxUtil.isElementEmbededCurtainWall(elem))
                {
                    // If ExtraData holds something that is not door data, the cast yields null and
                    // the method returns null.
                    if (elementCacheData.ExtraData != null)
                        doorCacheData = elementCacheData.ExtraData as RrxCacheDoorData;
                    else
                    {
                        // Created once and stored in ExtraData, so later calls for the same
                        // curtain wall return the same object.
                        doorCacheData = new RrxCacheDoorData();
                        if (doorCacheData == null)
                            return null;
                        doorCacheData.ElementId = elem.Id;
                        elementCacheData.ExtraData = doorCacheData;
                    }
                }
                if (doorCacheData == null)
                    return null;
            }

            return doorCacheData;
        }
        public RrxCacheShaftOpeningData getShaftOpeningCacheData(Element elem)
        {
            RrxCacheShaftOpeningData shaftOpeningCacheData = getElementCacheData(elem, ECacheDataType.kShaftOpening) as RrxCacheShaftOpeningData;
            if (shaftOpeningCacheData == null)
                return null;

            return shaftOpeningCacheData;
        }
        public RrxCacheFloorCeilingData getFloorCeilingCacheData(Element elem)
        {
            // Floors and ceilings share one class, so an element first cached with kFloor is
            // returned here too.
            RrxCacheFloorCeilingData floorCeilingCacheData = getElementCacheData(elem, ECacheDataType.kCeiling) as RrxCacheFloorCeilingData;
            if (floorCeilingCacheData == null)
                return null;

            return floorCeilingCacheData;
        }
        public RrxCacheWallBaseData getColumnCacheData(Element elem)
        {
            // Columns are cached as wall-base data, so this typed read and the column creation in
            // getElementCacheData match.
            RrxCacheWallBaseData columnCacheData = getElementCacheData(elem, ECacheDataType.kColumn) as RrxCacheWallBaseData;
            if (columnCacheData == null)
                return null;

            return columnCacheData;
        }
        /// <summary>
        /// Returns the cache entry for elem, creating one of the class matching type if absent. The
        /// entry is found by element, not by type, so an element first cached as one kind is
        /// returned as that kind; typed callers then get null from their cast.
        /// </summary>
        private RrxCacheElementData getElementCacheData(Element elem, ECacheDataType type)
        {
            if (elem == null)
                return null;

            RrxCacheElementData cacheElementData;
            if (mCacheElementData == null)
            {
                // Reading the property loads or creates the active document's array into
                // mCacheElementData.
                _ = CacheElementData;

                // Still null only if no array could be made; then no entry is created.
                if (mCacheElementData == null)
                    return null;
            }

            cacheElementData = mCacheElementData.get(elem) as RrxCacheElementData;
            if (cacheElementData == null)
            {
                if (type == ECacheDataType.kWall)
                    cacheElementData = new RrxCacheWallData();
                else if (type == ECacheDataType.kDoor)
                    cacheElementData = new RrxCacheDoorData();
                else if (type == ECacheDataType.kShaftOpening)
                    cacheElementData = new RrxCacheShaftOpeningData();
                else if (type == ECacheDataType.kCeiling || type == ECacheDataType.kFloor)
                    cacheElementData = new RrxCacheFloorCeilingData();
                else if (type == ECacheDataType.kColumn)
                    cacheElementData = new RrxCacheWallBaseData();
                else if (type == ECacheDataType.kRevealSweep)
                    cacheElementData = new RrxCacheRevealSweepData();
                else
                    cacheElementData = new RrxCacheElementData();

                if (cacheElementData == null)
                    return null;
                // The element id is stored on the entry before it joins the document's array.
                cacheElementData.ElementId = elem.Id;
                mCacheElementData.add(cacheElementData);
            }

            return cacheElementData;
        }
        /// <summary>
        /// Creates a plain entry only when the element has none; an entry of any kind created
        /// earlier is returned unchanged.
        /// </summary>
        public RrxCacheElementData getElementCacheData(Element elem)
        {
            RrxCacheElementData cacheElementData = getElementCacheData(elem, ECacheDataType.kElement);

            if (cacheElementData == null)
                return null;
            return cacheElementData;
        }
        public RrxCacheRevealSweepData getRevealSweepCacheData(Element elem)
        {
            RrxCacheRevealSweepData revealSweepCacheData = getElementCacheData(elem, ECacheDataType.kRevealSweep) as RrxCacheRevealSweepData;
            if (revealSweepCacheData == null)
                return null;

            return revealSweepCacheData;
        }

        public ResultStatus getOutputTemplateFiles(RrxArray arr)
        {
            // The output array is emptied first, so it stays empty whenever a later step fails.
            if (arr == null)
                return ResultStatus.kInvalidInput;
            arr.removeAll();

            string outputFullPath = RrxRoomOutputManager.instance().getOutputFullPath();
            if (outputFullPath == null)
                return ResultStatus.kInvalidInput;

            RrxArray templateFiles = new RrxArray();
            ResultStatus resultStatus = RrxUiManagerBase.instanceBase().getExcelTemplates(outputFullPath, ref templateFiles);

            if (ResultStatus.kOk == resultStatus)
            {
                int size = templateFiles.size();
                for (int i = 0; i < size; ++i)
                {
                    // Only display names are returned, not paths; entries that are not file info
                    // are skipped.
                    RrxFileInfo templateFileInfo = templateFiles.getAt(i) as RrxFileInfo;
                    if (templateFileInfo != null)
                        arr.add(templateFileInfo.DisplayName);
                }
            }

            return resultStatus;
        }

        /// <summary>
        /// The room quantity data of the style to export, in the style's order; bIncludeIgnored
        /// false leaves out the rooms whose surfaces are all ignored.
        /// </summary>
        public ResultStatus getExcelExportData(RrxRoomQuantityCalculationStyle style, bool bIncludeIgnored, RrxArray arr)
        {
            if (style == null || arr == null)
                return ResultStatus.kInvalidInput;
            // Items that are not room quantity data are skipped; arr is appended to and not
            // cleared first.
            for (int index = 0; index < style.RoomQuantityDataArray.size(); index++)
            {
                RrxRoomQuantityData data = style.RoomQuantityDataArray.getAt(index) as RrxRoomQuantityData;
                if (data != null)
                    arr.add(data);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The measures of an element as a room surface of the given type: its area (twice: with
        /// and without reductions), length, width (thickness), and height, from the element's own
        /// parameters. The room-side touching faces are left to the algorithms that hold the
        /// room's body, so touchedElements stays as given.
        /// </summary>
        public ResultStatus getElementSurfaceAreaByRoomSurfaceType(Element elem, RoomSurfaceType surfaceType, bool bConsiderOpenings, bool bConsiderMaterials,
            ref double dArea, ref double dAreaWoReduction, ref double dLength, ref double dWidth, ref double dPerimeter, ref double dHeight, RrxArray touchedElements)
        {
            if (elem == null)
                return ResultStatus.kInvalidInput;
            // getArea reads cached door data, so an element with no door entry gets one created
            // here and its area comes from that entry.
            dArea = getArea(elem);
            // No reduction is applied here, so both areas are always the same value.
            dAreaWoReduction = dArea;
            dLength = getLength(elem);
            Wall wall = elem as Wall;
            // Only walls report a width; every other element gets 0.
            dWidth = wall != null ? wall.Width : 0.0;
            dHeight = getHeight(elem);
            // Rectangle perimeter from length and width: length 4.0 and width 0.2 give 2 * 4.2 =
            // 8.4.
            dPerimeter = 2.0 * (dLength + dWidth);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The room's closed shell extruded along z without the slabs: the full closed shell,
        /// stretched up and down so no bottom wall face is missed.
        /// </summary>
        public ResultStatus computeFullRoomClosedShellNet(Room room, RrxRoomCacheData roomCacheData)
        {
            if (room == null || roomCacheData == null)
                return ResultStatus.kInvalidInput;
            // The full closed shell is preferred and the plain room closed shell is the fallback.
            RrxBody shell = roomCacheData.FullRoomClosedShell ?? roomCacheData.RoomClosedShell;
            if (shell == null)
                return ResultStatus.kNullReference;
            // A copy is stretched, so the cached shell keeps its size; the result replaces
            // FullRoomClosedShellNet.
            RrxBody net = new RrxBody(shell);
            net.stretch(XYZ.BasisZ, 1.1);
            net.stretch(-XYZ.BasisZ, 1.1);
            roomCacheData.FullRoomClosedShellNet = net;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The new standard of the project: the calculation options are made again for it and the
        /// project resources follow.
        /// </summary>
        public ResultStatus resetRoomBookStandardByProject(RoomBookStandard oldStandard, RoomBookStandard newStandard)
        {
            if (oldStandard == newStandard)
                return ResultStatus.kNotModified;
            // Project resources are reset first, then new options are created for the new standard
            // on top of them.
            resetProjectResource();
            // The status of createCalculationOptions is not passed on; kOk is reported whenever
            // the standards differ.
            createCalculationOptions(newStandard);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// A stacked wall is isolated together with the walls it is stacked from.
        /// </summary>
        private void getRelatedElementsForStackedWallForIsolate(ElementId elementId, RrxElementIdArray ids)
        {
            // Non-walls and ordinary walls add nothing; the stacked wall's own id has already been
            // added by the caller.
            Wall wall = RrxContext.currentContext().document().GetElement(elementId) as Wall;
            if (wall == null || !wall.IsStackedWall)
                return;
            foreach (ElementId memberId in wall.GetStackedWallMemberIds())
                ids.add(memberId);
        }

        /// <summary>
        /// Options of an earlier version stored outside the project: this version stores none, so
        /// there is nothing to import and the caller makes the defaults.
        /// </summary>
        private ResultStatus importOldOptions()
        {
            // Because this is never kOk, the CalculationOptions getter always goes on to
            // createCalculationOptions after a kFileNotFound read.
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Counts, once per calculation, the selected rooms, their boundary loops and boundary
        /// segments for the progress display.
        /// </summary>
        private void getProgressRoomBoundarySegmentNumber()
        {
            // A count of zero or more means this run was already counted; with no running style
            // all three counters stay -1.
            if (mnProgressRoomNumber >= 0 || mCurrentRoomQuantityCalculationStyle == null)
                return;
            mnProgressRoomNumber = 0;
            mnProgressRoomBoundarySegmentArrayNumber = 0;
            mnProgressRoomBoundarySegmentNumber = 0;
            foreach (Element element in mCurrentRoomQuantityCalculationStyle.Selection.RoomSelection)
            {
                Room room = element as Room;
                if (room == null)
                    continue;
                mnProgressRoomNumber++;
                // Loops use default boundary options; a room without loops still counts as a room.
                IList<IList<BoundarySegment>> loops = room.GetBoundarySegments(new SpatialElementBoundaryOptions());
                if (loops == null)
                    continue;
                // Example: one room with loops of 4 and 6 segments and another with one loop of 4
                // give 2 rooms, 3 loops and 14 segments.
                mnProgressRoomBoundarySegmentArrayNumber += loops.Count;
                foreach (IList<BoundarySegment> loop in loops)
                    mnProgressRoomBoundarySegmentNumber += loop.Count;
            }
        }

        public ResultStatus getExcelExportData(RrxRoomQuantityCalculationStyle style, RrxArray arr)
        {
            return getExcelExportData(style, false, arr);
        }

        /// <summary>
        /// The room list is gathered once; includeLink only applies to that first call until reset
        /// clears it.
        /// </summary>
        public ResultStatus getAllRoomsInProject(ElementArray rooms, bool includeLink)
        {
            if (rooms == null)
                return ResultStatus.kInvalidInput;

            if (mAllRoomsInProject == null)
            {
                mAllRoomsInProject = new ElementArray();
                if (mAllRoomsInProject == null)
                    return ResultStatus.kInvalidInput;
                RrxRoomManagerBase.instanceBase().getAllRoomsInProject(mAllRoomsInProject, includeLink);
            }
            return RrxUtil.copy(rooms, mAllRoomsInProject);
        }

        public ResultStatus getAllRoomsInProject(ElementArray rooms)
        {
            return getAllRoomsInProject(rooms, false);
        }

        /// <summary>
        /// Maps each link instance to the rooms of its loaded, non-family document, matched by full
        /// path. Links whose reference cannot be read, unloaded links and links without rooms are
        /// left out.
        /// </summary>
        public ResultStatus getRoomsFromLinked(Dictionary<RevitLinkInstance, List<Element>> linkedRooms)
        {
            ResultStatus resultStatus = ResultStatus.kOk;

            // Only link instances in the active document are considered; each one's link type is
            // fetched through its type id.
            FilteredElementCollector collector = new FilteredElementCollector(RrxContext.currentContext().document());
            if (collector == null)
                return ResultStatus.kInvalidInput;
            collector.WhereElementIsNotElementType();
            collector.OfCategory(BuiltInCategory.OST_RvtLinks);
            ICollection<Element> revitLinkInstances = collector.ToElements();
            foreach (Object obj in revitLinkInstances)
            {
                RevitLinkInstance linkInstance = obj as RevitLinkInstance;
                if (linkInstance == null)
                    continue;
                ElementId elementId = linkInstance.GetTypeId();
                RevitLinkType linkType = RrxContext.currentContext().document().GetElement(elementId) as RevitLinkType;
                if (linkType == null)
                    continue;
                // A link type that is not an external file reference has no path to match and is
                // skipped.
                if (linkType.IsExternalFileReference() == false)
                    continue;
                ExternalFileReference externalFileReference = null;
                // A throwing reference read is swallowed; the null check below then skips that
                // link.
                try
                {
                    externalFileReference = linkType.GetExternalFileReference();
                }
                catch (Exception)
                {
                }
                if (externalFileReference == null)
                    continue;
                // The absolute path in user-visible form is compared with PathName of each open
                // document, so a link whose document is not open gets no entry.
                string filePathName = ModelPathUtils.ConvertModelPathToUserVisiblePath(externalFileReference.GetAbsolutePath());
                if (filePathName != null)
                {
                    foreach (Document document in RrxContext.currentContext().application().Documents)
                    {
                        // Family documents never match, even with the same path.
                        if ((document.IsFamilyDocument == false) && (filePathName.Equals(document.PathName)))
                        {
                            List<Element> roomList = new List<Element>();
                            collector = new FilteredElementCollector(document);
                            if (collector == null)
                                continue;
                            collector.WhereElementIsNotElementType();
                            collector.OfCategory(BuiltInCategory.OST_Rooms);
                            revitLinkInstances = collector.ToElements();
                            foreach (Element element in revitLinkInstances)
                                roomList.Add(element);
                            // A matching document without rooms ends the search for this link
                            // without adding an entry.
                            if (roomList.Count == 0)
                                break;
                            linkedRooms.Add(linkInstance, roomList);
                            // Only the first matching open document is used for a link.
                            break;
                        }
                    }
                }
            }
            // Always kOk; links that could not be resolved are just absent from linkedRooms.
            return resultStatus;
        }

        public void setRoomsStatus(RrxRoomCacheData.EStatus status, bool value)
        {
            // Applies to every cached room of the current run, whether selected or not.
            int size = mRoomCacheData.size();
            for (int i = 0; i < size; ++i)
            {
                RrxRoomCacheData roomCacheData = mRoomCacheData.getAt(i) as RrxRoomCacheData;
                if (roomCacheData != null)
                    roomCacheData[status] = value;
            }
        }

        public string getXMLRoomBookStandardsFile()
        {
            string appExtensionPath = RrxUtilDb.getRevitExtendedApplicationPath();
            if (appExtensionPath == null)
                return null;

            // The file name is appended directly, so the extension path has to end with a
            // directory separator to give a valid path.
            return appExtensionPath + @"RoombookStandards.xml";
        }
        /// <summary>
        /// Clears localized strings and default custom data, then reloads options to choose the
        /// project culture. A mandatory-file status switches to the culture of the current options
        /// instead.
        /// </summary>
        public ResultStatus checkProjectResourceLanguage()
        {
            RrxCalculationOptions calculationOptions1 = null;
            // Both string caches are emptied so strings load again in the culture chosen below.
            RrxUiCmnStringResources.instance().resetStrings();
            RrxUiStringResources.resetStrings();
            // Default custom data of both subarea types is emptied before the custom manager is
            // resolved again.
            RrxWallSurfaceSubareaData.mDefaultData.CustomDataArray.deleteAll();
            RrxFloorSlabSurfaceSubareaData.mDefaultData.CustomDataArray.deleteAll();
            RrxDictionaryRoomQuantityCalculationStyle dictionary = RrxDictionaryManager.instance().getDictionary("DACH_DICTIONARY_RBI_CALCULATION_STYLE") as RrxDictionaryRoomQuantityCalculationStyle;
            // The default item name comes from the string resources just emptied, so it is read
            // anew.
            if (dictionary != null)
                dictionary.DefaultItemName = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_DefaultDictionaryItemName);
            // The result is not used; the call caches the working custom manager, which createData
            // then picks up.
            getWorkingCustomManager();
            RrxStandardData standardData = null;
            // A separate options object, not mCalculationOptions, is used only to read the culture
            // stored in the model.
            createData(ref standardData, 0);
            calculationOptions1 = standardData as RrxCalculationOptions;
            if (calculationOptions1 == null)
                return ResultStatus.kInvalidInput;
            // kFileNotFound falls back to the culture of the manager's own CalculationOptions,
            // which on first access may create defaults for the application standard.
            if (calculationOptions1.getParameters(null) == ResultStatus.kFileNotFound)
            {
                RrxResourceManagerProvider.reset();
                RrxResourceManagerProvider.setProjectCulture(CalculationOptions.FirstCalculationCulture);
                updateCultureToProjectResource(CalculationOptions.FirstCalculationCulture);
            }
            else
            {
                RrxResourceManagerProvider.setProjectCulture(calculationOptions1.FirstCalculationCulture);
                updateCultureToProjectResource(calculationOptions1.FirstCalculationCulture);
            }
            // The parameter definitions follow the project culture: the resolved ones are forgotten.
            RrxParametersManager.instance().reset(true);
            return ResultStatus.kOk;
        }

        public ResultStatus updateCultureToProjectResource(Culture culture)
        {
            RrxParameterDefinition parameterDefinition = null;
            // The base module's project resources in the target culture supply the material style
            // signature.
            RrxResourceManager projectResourceManager = RrxResourceManagerProvider.getProjectResourceManager(Modules.kRrxBase_Project, RrxUtil.getCommonAssembly(), culture);
            // A missing material style dictionary is skipped; otherwise it is reset, re-signed and
            // its default family moved to the new culture.
            RrxDictionaryFamilyGroupData dictionary = RrxDictionaryManager.instance().getDictionary("DACH_DICTIONARY_RBI_MATERIAL_STYLE", -1, false) as RrxDictionaryFamilyGroupData;
            if (dictionary != null)
            {
                dictionary.reset();
                dictionary.FamilyGroup.setSignature(projectResourceManager.getString("ParamRoomMaterialTypeDachSignature"));
                dictionary.FamilyGroup.DefaultFamily.setCultureToProjectResource(culture, null);
            }
            RrxQuantityIdManager.instance().setCultureToProjectResource(culture);
            parameterDefinition = null;
            // The extended-data definition follows the culture only when it is found, is shared,
            // and a resource manager exists.
            if (RrxParametersManager.instance().ParameterDefinitionGroupArray.getDefinition(Parameters.kParRbiQuantityIdExtendedData, ref parameterDefinition) == ResultStatus.kOk && parameterDefinition is RrxParameterDefinitionShared && projectResourceManager != null)
                ((RrxParameterDefinitionShared)parameterDefinition).setCultureToProjectResource(culture);
            RrxScheduleParametersManager.instance().setCultureToProjectResource(culture);
            // Always kOk, whatever the individual updates above did.
            return ResultStatus.kOk;
        }

        public double getArea(Element elem)
        {
            if (elem == null)
                return 0.0;
            // An element not cached yet gets a door entry created here, so calling getArea fixes
            // its cache kind as door data.
            RrxCacheDoorData doorCacheData = getDoorCacheData(elem);
            if (doorCacheData == null)
                return 0.0;

            return doorCacheData.Area;
        }
        /// <summary>
        /// Doors and windows read height from their type. ConstructionDependent tries the window
        /// height first, otherwise the door height first; a zero or missing value falls back to the
        /// cached door height. Shaft openings use their user height unless it is zero.
        /// </summary>
        public double getHeight(Element elem)
        {
            Parameter parameter;
            // Doors and windows are handled by the type lookup further down; every other element
            // is handled by kind in this block.
            if (!RrxUtil.isDoor(elem) && !RrxUtil.isWindow(elem))
            {
                if (RrxUtil.isShaftOpening(elem))
                {
                    // A missing parameter gives 0 with no fallback; a value equal to 0 within
                    // isEqual's tolerance falls back to the cached door height.
                    parameter = elem.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                    if (parameter == null)
                        return 0.0;
                    if (!RrxUtilDb.isEqual(parameter.AsDouble(), 0.0))
                        return parameter.AsDouble();
                    else
                    {
                        // If the element is already cached as another kind the door read returns
                        // null, and 0 is returned at the end of this branch.
                        RrxCacheDoorData doorCacheData = getDoorCacheData(elem);
                        if (doorCacheData != null)
                            return doorCacheData.Height;
                    }
                }
                else if (RrxUtil.isGenericModelOpening(elem) || RrxUtil.isWallOpening(elem) || RrxUtil.isElementEmbededCurtainWall(elem))
                {
                    RrxCacheDoorData doorCacheData = getDoorCacheData(elem);
                    if (doorCacheData == null)
                        return 0.0;
                    return doorCacheData.Height;
                }
                return 0.0;
            }
            // Door and window heights are read from the element's type, never from the instance.
            Element elementType = RrxContext.currentContext().document().GetElement(elem.GetTypeId());
            if (elementType == null)
                return 0.0;
            // With kHeightWidth the window height is tried first; without a running style, or with
            // another setting, the door height comes first.
            if (mCurrentRoomQuantityCalculationStyle != null && mCurrentRoomQuantityCalculationStyle.CalculationRangeStyle.ConsideredHeightWidth == ConsideredHeightWidth.kHeightWidth)
            {
                parameter = elementType.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
                // Only values greater than 0 per isBigger count; for example a window height of 0
                // and a door height of 2.1 give 2.1.
                if (parameter != null && RrxUtilDb.isBigger(parameter.AsDouble(), 0.0))
                    return parameter.AsDouble();
                parameter = elementType.get_Parameter(BuiltInParameter.DOOR_HEIGHT);
                if (parameter != null && RrxUtilDb.isBigger(parameter.AsDouble(), 0.0))
                    return parameter.AsDouble();
            }
            else
            {
                parameter = elementType.get_Parameter(BuiltInParameter.DOOR_HEIGHT);
                if (parameter != null && RrxUtilDb.isBigger(parameter.AsDouble(), 0.0))
                    return parameter.AsDouble();
                parameter = elementType.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
                if (parameter != null && RrxUtilDb.isBigger(parameter.AsDouble(), 0.0))
                    return parameter.AsDouble();
            }

            // Reached when neither type parameter is positive; the cached door height is the last
            // resort, otherwise 0.
            RrxCacheDoorData doorCacheData1 = getDoorCacheData(elem);
            if (doorCacheData1 != null)
                return doorCacheData1.Height;
            return 0.0;
        }

        /// <summary>
        /// Reveals and sweeps return REVEAL_WIDTH. Doors and windows try the instance width then
        /// the type width, window before door when ConstructionDependent and door before window
        /// otherwise, and below 1E-07 fall back to the cached length. Room boundaries return the
        /// curve length; anything else gives 0.
        /// </summary>
        public double getLength(Element elem)
        {
            if (elem == null)
                return 0.0;

            double length = 0.0;
            // Reveals and sweeps read REVEAL_WIDTH on the instance; a missing parameter gives 0.
            if (RrxUtil.isReveal(elem) || RrxUtil.isSweep(elem))
            {
                Parameter parameter = elem.get_Parameter(BuiltInParameter.REVEAL_WIDTH);
                if (parameter == null)
                    return 0.0;
                return parameter.AsDouble();
            }
            else
            {
                if (RrxUtil.isWindow(elem) || RrxUtil.isDoor(elem))
                {
                    // The type is read once and serves as fallback for both widths.
                    ElementType elementType = RrxUtil.getElementType(elem);
                    Parameter parameter;
                    // kHeightWidth tries window width then door width; otherwise door then window;
                    // each on the instance first and then on the type.
                    if (mCurrentRoomQuantityCalculationStyle != null && mCurrentRoomQuantityCalculationStyle.CalculationRangeStyle.ConsideredHeightWidth == ConsideredHeightWidth.kHeightWidth)
                    {
                        parameter = elem.get_Parameter(BuiltInParameter.WINDOW_WIDTH);
                        // A parameter counts as unusable when it is absent or compares equal to 0,
                        // so a zero instance width moves on to the type.
                        if (parameter == null || RrxUtilDb.compare(parameter.AsDouble(), 0.0) == CompareStatus.kEquals || parameter == null)
                        {
                            if (elementType != null)
                                parameter = elementType.get_Parameter(BuiltInParameter.WINDOW_WIDTH);
                        }
                        if (parameter == null || RrxUtilDb.compare(parameter.AsDouble(), 0.0) == CompareStatus.kEquals || parameter == null)
                        {
                            parameter = elem.get_Parameter(BuiltInParameter.DOOR_WIDTH);
                            if (parameter == null || RrxUtilDb.compare(parameter.AsDouble(), 0.0) == CompareStatus.kEquals || parameter == null)
                            {
                                if (elementType != null)
                                    parameter = elementType.get_Parameter(BuiltInParameter.DOOR_WIDTH);
                            }
                        }
                    }
                    else
                    {
                        parameter = elem.get_Parameter(BuiltInParameter.DOOR_WIDTH);
                        if (parameter == null || RrxUtilDb.compare(parameter.AsDouble(), 0.0) == CompareStatus.kEquals || parameter == null)
                        {
                            if (elementType != null)
                                parameter = elementType.get_Parameter(BuiltInParameter.DOOR_WIDTH);
                        }
                        if (parameter == null || RrxUtilDb.compare(parameter.AsDouble(), 0.0) == CompareStatus.kEquals || parameter == null)
                        {
                            parameter = elem.get_Parameter(BuiltInParameter.WINDOW_WIDTH);
                            if (parameter == null || RrxUtilDb.compare(parameter.AsDouble(), 0.0) == CompareStatus.kEquals || parameter == null)
                            {
                                if (elementType != null)
                                    parameter = elementType.get_Parameter(BuiltInParameter.WINDOW_WIDTH);
                            }
                        }
                    }
                    // When every lookup failed the last parameter tried may still be a non-null
                    // zero one; only a null parameter returns 0 here.
                    if (parameter == null)
                        return 0.0;
                    length = parameter.AsDouble() + 0.0;
                    // Values below 1E-07 fall back to the cached door length; for example a width
                    // of 0 with a cached length of 0.9 gives 0.9.
                    if (length < 1E-07)
                    {
                        RrxCacheDoorData doorCacheData = getDoorCacheData(elem);
                        if (doorCacheData != null)
                            length = doorCacheData.Length;
                    }
                }
                else if (RrxUtil.isRoomBoundary(elem))
                {
                    // Room boundary elements that are not model curves, or have no curve, give 0.
                    ModelCurve modelCurve = elem as ModelCurve;
                    if (modelCurve == null)
                        return 0.0;
                    if (modelCurve.GeometryCurve == null)
                        return 0.0;
                    length = modelCurve.GeometryCurve.Length;

                }
                else if (RrxUtil.isGenericModelOpening(elem) || RrxUtil.isWallOpening(elem) || RrxUtil.isElementEmbededCurtainWall(elem))
                {
                    // These openings carry no usable width parameter here, so their length comes
                    // from the door cache only.
                    RrxCacheDoorData doorCacheData = getDoorCacheData(elem);
                    if (doorCacheData == null)
                        return 0.0;
                    length = doorCacheData.Length;
                }
            }
            return length;
        }

        /// <summary>
        /// Builds, once per face, a slab around the face's first touching profile: the curves are
        /// shifted by dWidth along the perpendicular of its plane direction and extruded back by
        /// 2*dWidth. Example: dWidth 0.1 shifts +0.1 and extrudes -0.2, giving a slab 0.2 thick
        /// centred on the face. The body is cached in mFaceBodyMap and the face stores its index
        /// there.
        /// </summary>
        public ResultStatus getFaceBody(RrxFaceData faceData, double dWidth, ref Body body)
        {
            if (faceData == null)
                return ResultStatus.kInvalidInput;

            // A negative index means no slab has been built for this face yet.
            if (faceData.BodyIndex < 0)
            {
                using (CurveArrArray curvesArray = new CurveArrArray())
                {
                    // Only the first touching profile is used; an empty list fails before anything
                    // is cached.
                    if (faceData.TouchingProfile.size() == 0)
                        return ResultStatus.kInvalidInput;

                    RrxBodyTouchData touchData = faceData.TouchingProfile.getAt(0) as RrxBodyTouchData;
                    if (touchData == null)
                        return ResultStatus.kInvalidInput;
                    touchData.get3DCurves(curvesArray);

                    // The shift direction is perpendicular to the profile's plane direction; a
                    // null result fails without caching anything.
                    XYZ perpendicular = RrxUtil.perpendicular(touchData.PlaneDirection);
                    if (perpendicular == null)
                        return ResultStatus.kInvalidInput;
                    perpendicular = perpendicular.Normalize() * dWidth;

                    Transform translate = Transform.CreateTranslation(perpendicular);
                    if (translate == null)
                        return ResultStatus.kInvalidInput;

                    RrxGeometryUtils.transformCurves(curvesArray, translate);

                    Body faceBody = new Body();
                    if (faceBody == null)
                        return ResultStatus.kInvalidInput;

                    perpendicular = perpendicular * -2;
                    faceBody.extrude(curvesArray, perpendicular, 0.0);

                    // The index is taken before add, so it equals the new entry's position; reset
                    // clears the map and sets every face's index back to -1 so stale indexes are
                    // never used.
                    faceData.BodyIndex = mFaceBodyMap.size();
                    // From here the map owns the body; reset disposes it and sets the face's index
                    // back to -1.
                    mFaceBodyMap.add(faceBody, faceData);
                }
            }
            // An index outside the map, e.g. from a face kept across a reset, yields kInvalidInput
            // instead of a wrong body.
            if (0 <= faceData.BodyIndex && faceData.BodyIndex < mFaceBodyMap.size())
            {
                // The body is found again by the stored index, so a later call returns the slab
                // built with the first dWidth even if another width is passed.
                Body returnBody = mFaceBodyMap.getAt(faceData.BodyIndex) as Body;
                body = returnBody;
                return (returnBody != null) ? ResultStatus.kOk : ResultStatus.kInvalidInput;
            }
            return ResultStatus.kInvalidInput;
        }

        /// <summary>
        /// Walks entries backwards and sets state 4 on every quantity id of each surface; the array
        /// itself is not changed.
        /// </summary>
        public ResultStatus removeTagsFromElements(RrxArray arr)
        {
            if (arr == null)
                return ResultStatus.kInvalidInput;

            RrxQuantityIdData quantityIdData = null;
            for (int i = arr.size() - 1; i >= 0; --i)
            {
                // Entries that are not property data info, or whose data is not surface data, are
                // skipped.
                RrxPropertyDataInfo currPropDataInfo = arr.getAt(i) as RrxPropertyDataInfo;
                if (currPropDataInfo != null)
                {
                    RrxSurfaceBaseData surfaceBaseData = currPropDataInfo.Data as RrxSurfaceBaseData;
                    if (surfaceBaseData != null && surfaceBaseData.QuantityIds != null)
                    {
                        for (int n = 0, nn = surfaceBaseData.QuantityIds.Count; n < nn; n++)
                        {
                            // Each quantity id of the surface is resolved through the quantity id
                            // manager and its data marked.
                            RrxQuantityIdManager.instance().getQuantityIdDataFromId(surfaceBaseData.QuantityIds[n], ref quantityIdData);
                            if (quantityIdData != null)
                                quantityIdData.State = 4;
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }

        // Surface data
        public double getTotalArea(RrxArray dataArray)
        {
            if (dataArray == null)
                return 0.0;
            double totalArea = 0.0;
            int size = dataArray.size();
            for (int i = 0; i < size; ++i)
            {
                // Ignored surfaces add nothing, and neither do items that are not surface data.
                RrxSurfaceBaseData surfaceBaseData = dataArray.getAt(i) as RrxSurfaceBaseData;
                if (surfaceBaseData != null && !surfaceBaseData.Ignore)
                {
                    RrxSurfaceData surfaceData = surfaceBaseData as RrxSurfaceData;
                    if (surfaceData != null)
                    {
                        // A surface with faces sums its non-ignored faces instead of its own area:
                        // faces of 3.0 and 2.5 with the second ignored give 3.0.
                        if (surfaceData.FaceArray != null && surfaceData.FaceArray.size() >= 1)
                        {
                            for (int n = 0; n < surfaceData.FaceArray.size(); ++n)
                            {
                                RrxFaceData faceData = surfaceData.FaceArray.getAt(n) as RrxFaceData;
                                if (faceData != null && !faceData.Ignore)
                                    totalArea += faceData.Area;
                            }
                        }
                        else
                            totalArea += surfaceData.Area;
                    }
                    else
                    {
                        // Face data placed directly in the array counts with its area; its ignore
                        // flag was already checked above through the base data.
                        RrxFaceData faceData = surfaceBaseData as RrxFaceData;
                        if (faceData != null)
                            totalArea += faceData.Area;
                    }
                }
            }
            return totalArea;
        }

        // Curve data
        public double getTotalLength(RrxArray dataArray)
        {
            if (dataArray == null)
                return 0.0;
            double totalLength = 0.0;
            for (int i = 0, size = dataArray.size(); i < size; ++i)
            {
                RrxRoomCircumferenceData circumferenceData = dataArray.getAt(i) as RrxRoomCircumferenceData;
                if (circumferenceData != null && !circumferenceData.Ignore)
                {
                    // Items with SignPositive kYes add and all others subtract: 10.0 positive and
                    // 2.5 not positive give 7.5.
                    int signPositive = (circumferenceData.SignPositive == YesNo.kYes) ? 1 : -1;
                    totalLength += circumferenceData.Length * signPositive;
                }
            }
            return totalLength;
        }

        // Furnishin object. data
        public int getTotalNumber(RrxArray dataArray)
        {
            if (dataArray == null)
                return 0;
            int totalNumber = 0;
            for (int i = 0, size = dataArray.size(); i < size; ++i)
            {
                // Sums Number over non-ignored furnishing objects; items of any other kind are
                // skipped.
                RrxFurnishingObjectData furnishingObjectData = dataArray.getAt(i) as RrxFurnishingObjectData;
                if (furnishingObjectData != null && !furnishingObjectData.Ignore)
                    totalNumber += furnishingObjectData.Number;
            }
            return totalNumber;
        }

        public ResultStatus getElementsForIsolate(RrxElementIdArray elements, RrxElementIdArray ids)
        {
            if (elements == null)
                return ResultStatus.kInvalidInput;
            if (ids == null)
                return ResultStatus.kInvalidInput;
            // Null elements are skipped; ids is appended to, not cleared, so the caller's earlier
            // ids stay.
            for (int i = 0, size = elements.Size; i < size; ++i)
            {
                Element element = elements.getElementAt(i);
                if (element != null)
                {
                    ids.add(element.Id);
                    getRelatedElementsForStackedWallForIsolate(element.Id, ids);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Marks each surface and its faces, and records the ignore field as modified so the choice
        /// survives later updates. An empty array reports kInvalidContext.
        /// </summary>
        public ResultStatus setIgnoreFlag(RrxSurfaceDataArray arrSurfaces, bool bIgnored)
        {
            if (arrSurfaces == null)
                return ResultStatus.kInvalidInput;
            // An empty array returns kInvalidInput before anything is marked.
            if (arrSurfaces.size() <= 0)
                return ResultStatus.kInvalidInput;
            for (int i = 0, size = arrSurfaces.size(); i < size; ++i)
            {
                RrxSurfaceData surfaceData = arrSurfaces.getAt(i) as RrxSurfaceData;
                if (surfaceData != null)
                {
                    surfaceData.Ignore = bIgnored;
                    // The modified flag is set for both true and false, so clearing ignore is
                    // recorded as a change as well.
                    surfaceData[RoomSurfaceModifiedFields.kIgnore] = true;
                    if (surfaceData.FaceArray != null && surfaceData.FaceArray.size() > 0)
                    {
                        for (int n = 0, nn = surfaceData.FaceArray.size(); n < nn; ++n)
                        {
                            RrxFaceData faceData = surfaceData.FaceArray.getAt(n) as RrxFaceData;
                            if (faceData != null)
                            {
                                faceData.Ignore = bIgnored;
                                faceData[RoomSurfaceModifiedFields.kIgnore] = true;
                            }
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }

        public ResultStatus setIgnoreFlag(RrxRoomQuantityData roomData, bool bIgnored)
        {
            if (roomData == null)
                return ResultStatus.kInvalidInput;
            // Each of the five groups is marked independently; an empty group's error is not
            // checked, so the method still reports kOk.
            setIgnoreFlag(roomData.WallSurfaces, bIgnored);
            setIgnoreFlag(roomData.FloorSurfaces, bIgnored);
            setIgnoreFlag(roomData.SlabSurfaces, bIgnored);
            setIgnoreFlag(roomData.Circumferences, bIgnored);
            setIgnoreFlag(roomData.FurnishingObjects, bIgnored);

            return ResultStatus.kOk;
        }
        /// <summary>
        /// Cuts away from bodyElemInRoom every element body listed in elementIds before elemId, so
        /// elements earlier in the list keep shared volume. The loop stops at elemId itself, so
        /// order in elementIds decides precedence.
        /// </summary>
        public ResultStatus computeElementBody(ref Body bodyElemInRoom, ElementId elemId, RrxObjectInstance objectInstance, RrxElementIdArray elementIds)
        {
            Body bodyElemInRoomPart = null;
            if (bodyElemInRoom == null)
                return ResultStatus.kInvalidInput;
            if (elemId == null)
                return ResultStatus.kInvalidInput;
            if (elementIds == null)
                return ResultStatus.kInvalidInput;
            bool boolFirstNoneMatchingElement = false;
            foreach (Element element in elementIds)
            {
                if (element != null)
                {
                    if (elemId.IntegerValue == element.Id.IntegerValue)
                        break;
                    // Element bodies come from the shared element cache; elements not cached, or
                    // cached without a body, are passed over.
                    RrxCacheElementData elementData = RrxRoomQuantityCalculationManager.instance().getElementCacheData(element);
                    if (elementData == null)
                        continue;
                    if (elementData.Body == null)
                        continue;
                    Body bodyNextElement = elementData.Body;

                    // Only elements whose body really intersects are subtracted; the intersection
                    // result is only a test and is disposed at once.
                    if (bodyElemInRoom.boolOperSolid(bodyNextElement, RrxBoolOperType.kBoolOperIntersect, ref bodyElemInRoomPart) == ResultStatus.kOk
                        && RrxGeometryUtils.isValidSolid(bodyElemInRoomPart) == true)
                    {
                        if (bodyElemInRoomPart != null)
                        {
                            // The using block disposes the test result, and setting it to null
                            // frees the ref variable for the next boolean call.
                            using (bodyElemInRoomPart) { bodyElemInRoomPart = null; }
                        }

                        // The first subtraction creates a new body that replaces bodyElemInRoom
                        // and is handed to objectInstance; later ones modify that body in place.
                        // If the first difference fails the element is skipped and the next one
                        // may become the first.
                        if ((boolFirstNoneMatchingElement == false) && (objectInstance != null))
                        {
                            // Without an objectInstance every subtraction takes the in-place path
                            // below instead.
                            if (bodyElemInRoom.boolOperSolid(bodyNextElement, RrxBoolOperType.kBoolOperSubtract, ref bodyElemInRoomPart) == ResultStatus.kOk
                                && RrxGeometryUtils.isValidSolid(bodyElemInRoomPart) == true)
                            {
                                bodyElemInRoom = bodyElemInRoomPart;
                                objectInstance.Instance = bodyElemInRoomPart;
                            }
                            else
                            {
                                if (bodyElemInRoomPart != null)
                                {
                                    using (bodyElemInRoomPart) { bodyElemInRoomPart = null; }
                                }
                                continue;
                            }
                        }
                        else
                        {
                            // boolOperSolid2 changes bodyElemInRoom itself, and its result is not
                            // checked.
                            bodyElemInRoom.boolOperSolid2(bodyNextElement, RrxBoolOperType.kBoolOperSubtract);
                        }
                        boolFirstNoneMatchingElement = true;
                    }
                    else
                    {
                        if (bodyElemInRoomPart != null)
                        {
                            using (bodyElemInRoomPart) { bodyElemInRoomPart = null; }
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }
        #endregion


        #region Private methods
        /// <summary>
        /// Appends to roomsToCompute the rooms that are both in the style selection and not yet in
        /// roomsComputed, matching by element id and the project's unique id so linked and host
        /// rooms with equal ids stay apart. Rooms added to the group are appended to roomsComputed,
        /// so a room is counted in only one group.
        /// </summary>
        private ResultStatus addRoomGroupDataToArray(RrxRoomQuantityCalculationStyle style, ElementArray styleRoomSelection, RevitLinkInstance linkInstance, ElementArray rooms, ElementArray roomsComputed, ElementArray roomsToCompute, RrxRoomGroupQuantityData roomGroupQuantityData)
        {
            if (style == null)
                return ResultStatus.kInvalidInput;

            if (roomGroupQuantityData == null)
                return ResultStatus.kInvalidInput;

            // roomsToCompute is emptied first and then filled as this group's output list.
            roomsToCompute.Clear();
            for (int i = 0, size = rooms.Size; i < size; ++i)
            {
                if (rooms[i] != null)
                {
                    bool found = false;
                    foreach (Element selectedRoom in styleRoomSelection)
                    {
                        if ((selectedRoom.Id.IntegerValue == rooms[i].Id.IntegerValue) && (selectedRoom.Document.ProjectInformation.UniqueId == rooms[i].Document.ProjectInformation.UniqueId))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found == true)
                    {
                        bool found2 = false;
                        foreach (Element computedRoom in roomsComputed)
                        {
                            if ((computedRoom.Id.IntegerValue == rooms[i].Id.IntegerValue) && (computedRoom.Document.ProjectInformation.UniqueId == rooms[i].Document.ProjectInformation.UniqueId))
                            {
                                found2 = true;
                                break;
                            }
                        }
                        if (found2 == false)
                        {
                            roomsToCompute.Append(rooms[i]);
                        }
                    }
                }
            }

            // An empty result reports kInvalidContext so the caller can skip the group.
            if (roomsToCompute.Size == 0)
                return ResultStatus.kInvalidInput;

            // The same context value is passed to the sorted array made below, so the replacement
            // keeps it.
            roomGroupQuantityData.RoomDataArray.Context = -4;
            // The array's sort mode is fixed when it is made, so an unsorted one is replaced by a
            // sorted one holding the same rooms.
            if (roomGroupQuantityData.RoomDataArray.IsSorted == false)
            {
                RrxArray sortedRooms = new RrxArray(true, false, -4);
                for (int n = 0; n < roomGroupQuantityData.RoomDataArray.size(); n++)
                    sortedRooms.add(roomGroupQuantityData.RoomDataArray.getAt(n));
                roomGroupQuantityData.RoomDataArray = sortedRooms;
            }

            for (int m = 0, size = roomsToCompute.Size; m < size; m++)
            {
                if (roomsToCompute[m] != null)
                {
                    // Rooms for which the style gives no data are neither added nor marked
                    // computed, so a later group can still take them.
                    RrxRoomQuantityData roomData = style.getRoomQuantityData(roomsToCompute[m] as Room, linkInstance, false);
                    if (roomData != null)
                    {
                        roomGroupQuantityData.RoomDataArray.add(roomData);
                        // Marking the room in the shared roomsComputed list keeps it out of every
                        // later group that uses the same list.
                        roomsComputed.Append(roomsToCompute[m]);
                    }
                }
            }
            return ResultStatus.kOk;
        }

        private ResultStatus addRoomGroupDataToArray(RrxRoomQuantityCalculationStyle style, ElementArray styleRoomSelection, ElementArray rooms, ElementArray roomsComputed, ElementArray roomsToCompute, RrxRoomGroupQuantityData roomGroupQuantityData)
        {
            // For host-document rooms: no link instance is passed.
            return addRoomGroupDataToArray(style, styleRoomSelection, null, rooms, roomsComputed, roomsToCompute, roomGroupQuantityData);
        }
        /// <summary>
        /// Only niche data of door entries is cleared; other cached geometry is reused across runs.
        /// </summary>
        private ResultStatus cleanCacheDataForNewCalculation()
        {
            // Uses the field, not the property, so an element cache that is not loaded is never
            // created just to be cleaned.
            if (mCacheElementData != null)
            {
                for (int i = mCacheElementData.size() - 1; i >= 0; --i)
                {
                    RrxCacheDoorData doorCacheData = mCacheElementData.getAt(i) as RrxCacheDoorData;
                    if (doorCacheData != null)
                        doorCacheData.NicheData.reset();
                }
            }
            return ResultStatus.kOk;
        }
        private ResultStatus createRoomBookStandardAlgorithm(RrxAlgorithmStandard algorithmStandard, RoomBookStandard roomBookStandard, ref RrxAlgorithmCustom algorithmCustom)
        {
            ResultStatus resultStatus = ResultStatus.kOk;
            if (algorithmStandard == null)
                return ResultStatus.kInvalidInput;

            algorithmCustom = null;

            // kInvalid gives kNotSet, kDeu wraps the standard algorithm in a German one, any other
            // standard gives kOk and no custom algorithm.
            if (roomBookStandard == RoomBookStandard.kInvalid)
                resultStatus = ResultStatus.kNotSet;
            else if (roomBookStandard == RoomBookStandard.kDeu)
            {
                RrxAlgorithmDeu algorithmDeu = new RrxAlgorithmDeu(algorithmStandard);
                algorithmCustom = algorithmDeu;
                if (algorithmCustom == null)
                    return ResultStatus.kInvalidInput;
            }
            return resultStatus;
        }

        /// <summary>
        /// Any previous options are disposed before replacement and the new ones reset to defaults
        /// for value.
        /// </summary>
        private ResultStatus createCalculationOptions(RoomBookStandard value)
        {
            if (mCalculationOptions != null)
            {
                mCalculationOptions.Dispose();
                mCalculationOptions = null;
            }
            RrxStandardData standardData = null;
            // With an explicit standard, createData picks the custom manager for value unless one
            // is already cached.
            ResultStatus resultStatus = createData(ref standardData, 0, value);
            mCalculationOptions = standardData as RrxCalculationOptions;
            if (mCalculationOptions == null)
                return ResultStatus.kInvalidInput;
            mCalculationOptions.CalculationStandard = value;
            mCalculationOptions.resetToDefault();

            return resultStatus;
        }

        /// <summary>
        /// Subtracts the given wall or floor/ceiling body from the room's net closed shell so later
        /// wall faces are computed against what remains. The net shell starts as a copy of the room
        /// closed shell (or the full room closed shell) and is replaced in place on each accepted
        /// subtraction, the old body being disposed first.
        /// </summary>
        private ResultStatus computeFullRoomClosedShellNetBody(Element elem, RrxCacheElementData cacheElementData, RrxGeRoomProfile roomProfile, RrxRoomCacheData roomCacheData, WallKind wallKind)
        {
            Body bodyFullRoomClosedShellNetPart = null;

            if (elem == null)
                return ResultStatus.kInvalidInput;
            if (roomCacheData == null)
                return ResultStatus.kInvalidInput;
            if (roomProfile == null)
                return ResultStatus.kInvalidInput;
            if (roomCacheData.FullRoomClosedShellNet == null)
            {
                // The net shell starts as a copy, so the cached room shells themselves are never
                // cut.
                if (roomCacheData.SpatialGeometry.UseRoomClosedShell)
                    roomCacheData.FullRoomClosedShellNet = new Body(roomCacheData.SpatialGeometry.RoomClosedShell);
                else if (roomCacheData.FullRoomClosedShell != null)
                    roomCacheData.FullRoomClosedShellNet = new Body(roomCacheData.FullRoomClosedShell);
            }
            // Without a shell to start from nothing can be subtracted.
            if (roomCacheData.FullRoomClosedShellNet == null)
                return ResultStatus.kInvalidInput;
            RrxCacheWallData wallCacheData = cacheElementData as RrxCacheWallData;
            if (wallCacheData != null)
            {
                // A wall that is neither on the outer contour nor referenced by the profile is
                // still treated as on the outer contour when it barely intersects the full closed
                // shell (intersection volume under 0.01 or no result).
                bool boolWallOnOuterContour = roomProfile.isReferenceOnOuterContour(elem);
                bool boolReferenceInOuterContour = false;
                if (boolWallOnOuterContour == false)
                {
                    boolReferenceInOuterContour = roomProfile.containsReference(elem.Id);
                    if (boolReferenceInOuterContour == false && roomCacheData.FullRoomClosedShell != null)
                    {
                        // The intersection is only a size test and is disposed right after.
                        Body bodyCheck = roomCacheData.FullRoomClosedShell.boolOper(wallCacheData.BodyWithoutSubtractions, RrxBoolOperType.kBoolOperIntersect);
                        if (bodyCheck == null || bodyCheck.Volume < 0.01)
                            boolWallOnOuterContour = true;
                        if (bodyCheck != null)
                            bodyCheck.Dispose();
                    }
                }
                // The wall is recorded on the room even when the net shell is not cut afterwards.
                if (boolWallOnOuterContour)
                    roomCacheData.WallOnOuterContourIds.add(elem);

                // With the room closed shell in use the net shell is never carved; only the
                // outer-contour bookkeeping above is kept.
                if (roomCacheData.SpatialGeometry.UseRoomClosedShell)
                    return ResultStatus.kOk;

                // Only basic walls are subtracted, and only if they lie on the outer contour, have
                // openings, or are not referenced by the profile; other walls are queued only when
                // listed in SWallElements.
                if ((boolWallOnOuterContour || wallCacheData.Openings.Size > 0 || boolReferenceInOuterContour == false) && wallKind == WallKind.Basic)
                {
                    // Only a wall that interferes with the current net shell is cut; a
                    // non-interfering wall is still queued below.
                    if (roomCacheData.FullRoomClosedShellNet.bodyInterfereConst(wallCacheData.BodyWithoutSubtractions) == RrxBodyInterferenceType.kBodiesInterfere)
                    {
                        // The stretched copy is disposed when this block ends, so the cached wall
                        // body keeps its shape.
                        using (Body bodyStretchedWallHeight = new Body(wallCacheData.BodyWithoutSubtractions))
                        {
                            bool boolDifferenceOK = true;
                            // The copy is stretched by 1.1 both up and down so the subtraction
                            // cuts the full shell height and leaves no thin slivers above or below
                            // the wall.
                            bodyStretchedWallHeight.stretch(XYZ.BasisZ, 1.1);
                            bodyStretchedWallHeight.stretch(-XYZ.BasisZ, 1.1);
                            Body bodyAfterBoolOper = roomCacheData.FullRoomClosedShellNet.boolOper(bodyStretchedWallHeight, RrxBoolOperType.kBoolOperSubtract);
                            // A failed subtraction leaves the shell as it was, and the wall is not
                            // queued.
                            if (bodyAfterBoolOper == null)
                                return ResultStatus.kOk;

                            // A difference that grew the volume is rejected. If the wall's
                            // location line crosses the room profile once (start point found, no
                            // end point) the cut is accepted; a second crossing rejects it.
                            if ((roomCacheData.FullRoomClosedShellNet.Volume >= bodyAfterBoolOper.Volume))
                            {
                                using (CurveArrArray curvesWallLine = new CurveArrArray())
                                {
                                    LocationCurve locationCurve = elem.Location as LocationCurve;
                                    XYZ pointStart = null, pointEnd = null;
                                    if (locationCurve != null)
                                    {
                                        roomCacheData.FullRoomProfile.getCurves(curvesWallLine);
                                        // When no crossing is found, either a failed call or a
                                        // null start point, the cut stays accepted.
                                        if (RrxGeometryUtils.intersectCurveWithCurveArray(locationCurve.Curve, curvesWallLine, ref pointStart, ref pointEnd) == ResultStatus.kOk
                                            && pointStart != null)
                                            boolDifferenceOK = boolDifferenceOK && (pointEnd == null);
                                    }
                                }
                            }
                            else
                                boolDifferenceOK = false;

                            // On rejection the new body is disposed and the previous net shell
                            // kept, so the wall is not queued for net-shell computation.
                            if (!boolDifferenceOK)
                            {
                                bodyAfterBoolOper.Dispose();
                                return ResultStatus.kOk;
                            }

                            if (roomCacheData.FullRoomClosedShellNet != null)
                            {
                                using (roomCacheData.FullRoomClosedShellNet) { roomCacheData.FullRoomClosedShellNet = null; }
                            }
                            roomCacheData.FullRoomClosedShellNet = bodyAfterBoolOper;
                        }
                    }
                    // Queued both after an accepted cut and when the wall did not interfere at
                    // all.
                    roomCacheData.WallIdsToComputeWithFullRoomClosedShellNet.add(elem);
                }
                else
                {
                    int findPosition = 0;
                    if (roomCacheData.SWallElements.find(elem, ref findPosition) == true)
                        roomCacheData.WallIdsToComputeWithFullRoomClosedShellNet.add(elem);
                }
            }
            else
            {
                RrxCacheFloorCeilingData floorCeilingData = cacheElementData as RrxCacheFloorCeilingData;
                if (floorCeilingData != null)
                {
                    // Floors and ceilings are cut with their own body, without stretching.
                    bodyFullRoomClosedShellNetPart = roomCacheData.FullRoomClosedShellNet.boolOper(floorCeilingData.Body, RrxBoolOperType.kBoolOperSubtract);
                    if (bodyFullRoomClosedShellNetPart != null)
                    {
                        // A floor or ceiling cut is kept only when it does not increase the
                        // volume; otherwise the result is disposed and the shell left unchanged.
                        if ((roomCacheData.FullRoomClosedShellNet.Volume >= bodyFullRoomClosedShellNetPart.Volume))
                        {
                            if (roomCacheData.FullRoomClosedShellNet != null)
                            {
                                using (roomCacheData.FullRoomClosedShellNet) { roomCacheData.FullRoomClosedShellNet = null; }
                            }
                            roomCacheData.FullRoomClosedShellNet = bodyFullRoomClosedShellNetPart;
                            roomCacheData.WallIdsToComputeWithFullRoomClosedShellNet.add(elem);
                            // Cleared so the new net shell, now owned by the room cache, is not
                            // disposed by this method.
                            bodyFullRoomClosedShellNetPart = null;
                            return ResultStatus.kOk;
                        }
                        else
                        {
                            bodyFullRoomClosedShellNetPart.Dispose();
                            return ResultStatus.kOk;
                        }
                    }
                    else
                        return ResultStatus.kOk;
                }
            }
            // Elements cached as neither wall data nor floor/ceiling data change nothing.
            return ResultStatus.kOk;
        }

        #endregion


        #region IDisposable Members
        /// <summary>
        /// Later disposals run even if disposing the face-body map throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // With disposing false nothing happens, since only the managed containers are released
            // here.
            if (disposing)
            {
                try
                {
                    mFaceBodyMap.Dispose();
                }
                finally
                {
                    // These run in order inside finally; an exception from one of them skips the
                    // ones after it.
                    mRoomProfilesAtComputationHeight.Dispose();
                    mRoomProfiles.Dispose();
                    mStatus.Dispose();
                    mCacheFloorsSortedMap.Dispose();
                    mCacheElementDataMap.Dispose();
                    mRoomCacheData.Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion


        #region Protected and private members, properties
        #region Members
        protected Guid mId;
        /// <summary>
        /// The shared instance created by instance().
        /// </summary>
        private static RrxRoomQuantityCalculationManager mpManager = null;

        /// <summary>
        /// Set by computeRoomQuantityCalculation and cleared by completeRoomQuantityCalculation;
        /// while set, getLength and getHeight follow its range settings.
        /// </summary>
        private RrxRoomQuantityCalculationStyle mCurrentRoomQuantityCalculationStyle = null;
        private RrxRoomQuantityCalculationStyle mEditedRoomQuantityCalculationStyle = null;
        /// <summary>
        /// Copy of the style taken at the start of a run, merged back by updateCalculationStyle and
        /// disposed at completion.
        /// </summary>
        private RrxRoomQuantityCalculationStyle mRoomQuantityCalculationStyleTmp = null;
        /// <summary>
        /// Room cache entries of the current run, emptied by reset.
        /// </summary>
        private readonly RrxArray mRoomCacheData;

        /// <summary>
        /// One element cache array per document; it survives reset and loses a document's entry
        /// when that document closes.
        /// </summary>
        private readonly RrxDocumentMap mCacheElementDataMap;
        /// <summary>
        /// The active document's array from the map, or null until CacheElementData loads it.
        /// </summary>
        private RrxArray mCacheElementData = null;

        private readonly RrxMap mCacheFloorsSortedMap = null;

        private readonly RrxBitFlag mStatus = null;

        private ElementArray mAllRoomsInProject = null;

        /// <summary>
        /// Null until the CalculationOptions getter loads it; reset(true) and
        /// createCalculationOptions replace it.
        /// </summary>
        private RrxCalculationOptions mCalculationOptions = null;

        private bool mbUpdateInProgress = false;
        /// <summary>
        /// When true, resetProjectResource leaves the surface material defaults alone.
        /// </summary>
        private bool mbKeepSurfaceMaterials = false;
        private readonly RrxArray mRoomProfiles = null;
        private readonly RrxArray mRoomProfilesAtComputationHeight = null;

        /// <summary>
        /// kInvalid means the application file has not been read yet.
        /// </summary>
        private RoomBookStandard mRoomBookStandardByApplication = RoomBookStandard.kInvalid;
        private RrxICustomManager mRoomBookCustomManager = null;

        /// <summary>
        /// -1 until the Progress properties count; reset sets all three back to -1.
        /// </summary>
        private int mnProgressRoomNumber = -1;
        private int mnProgressRoomBoundarySegmentArrayNumber = -1;
        private int mnProgressRoomBoundarySegmentNumber = -1;

        /// <summary>
        /// Slab bodies keyed by body with the owning face as value; a face's BodyIndex is its
        /// position here.
        /// </summary>
        private readonly RrxMap mFaceBodyMap = new RrxMap();

        /// <summary>
        /// Set at the start of each run; completeRoomQuantityCalculation measures the elapsed time
        /// from it.
        /// </summary>
        private DateTime mCurrentCalculationStartTime = DateTime.Now;

        #endregion

        #region Properties
        public RrxRoomQuantityCalculationStyle CurrentRoomQuantityCalculationStyle
        {// Dangerous cause it could be Nullpointer if processing is finished
            get { return mCurrentRoomQuantityCalculationStyle; }
            set { mCurrentRoomQuantityCalculationStyle = value; }
        }
        public RrxRoomQuantityCalculationStyle EditedRoomQuantityCalculationStyle
        {
            get { return mEditedRoomQuantityCalculationStyle; }
            set { mEditedRoomQuantityCalculationStyle = value; }
        }
        /// <summary>
        /// Loads the element cache for the active document lazily, creating and registering an
        /// empty array on first use. The field holds one document's array until reset or document
        /// closing clears it.
        /// </summary>
        public RrxArray CacheElementData
        {
            get
            {
                if (mCacheElementData == null)
                {
                    // An array already in the map is reused, even one that reset emptied, so the
                    // document keeps the same array object.
                    mCacheElementData = mCacheElementDataMap.getDocumentValue(RrxContext.currentContext().document()) as RrxArray;
                    if (mCacheElementData == null)
                    {
                        mCacheElementData = new RrxArray();
                        if (mCacheElementData == null)
                            return null;
                        // The new array is registered under the active document so a later reload
                        // finds this same object.
                        mCacheElementDataMap.setDocumentValue(RrxContext.currentContext().document(), mCacheElementData);
                    }
                }

                return mCacheElementData;
            }
        }
        public RrxMap CacheFloorsSortedMap
        { get { return mCacheFloorsSortedMap; } }

        /// <summary>
        /// Out-of-range status values read as false and are ignored when set.
        /// </summary>
        public bool get_Status(EStatus status)
        {
            // The value is cast to uint, so a negative enum value also fails the range check.
            if ((uint)status < (uint)EStatus.kSize)
                return mStatus.isModified((uint)status);
            return false;
        }

        public void set_Status(EStatus status, bool value)
        {
            if ((uint)status < (uint)EStatus.kSize)
                mStatus.setModified((uint)status, value);
        }

        /// <summary>
        /// Loaded lazily from the model. When a mandatory options file is reported, older options
        /// are imported, and failing that defaults for the application standard are created.
        /// </summary>
        public RrxCalculationOptions CalculationOptions
        {
            get
            {
                if (mCalculationOptions == null)
                {
                    RrxStandardData standardData = null;
                    // Made through createData so the working custom manager can attach its data to
                    // the new options.
                    createData(ref standardData, 0);
                    mCalculationOptions = standardData as RrxCalculationOptions;
                    if (mCalculationOptions == null)
                    {
                        return null;
                    }
                    // Any result other than kFileNotFound keeps the object as read from the model.
                    ResultStatus resultStatus = mCalculationOptions.getParameters(null);
                    if (resultStatus == ResultStatus.kFileNotFound)
                    {
                        // importOldOptions always returns kNotFound, so defaults for the
                        // application standard replace the object read above.
                        resultStatus = importOldOptions();
                        if (resultStatus != ResultStatus.kOk)
                            createCalculationOptions(RoomBookStandardByApplication);
                    }
                    // A temporary options object of the same standard calls getSolidMinimVolume
                    // and is disposed; nothing from it is kept here.
                    using (RrxCalculationOptions cp = new RrxCalculationOptions())
                    {
                        cp.CalculationStandard = mCalculationOptions.CalculationStandard;
                        cp.getSolidMinimVolume();
                    }
                }
                return mCalculationOptions;
            }
        }
        public bool UpdateInProgress
        {
            get { return mbUpdateInProgress; }
            set { mbUpdateInProgress = value; }
        }
        public RrxArray RoomProfiles
        { get { return mRoomProfiles; } }
        public RrxArray RoomProfilesAtComputationHeight
        { get { return mRoomProfilesAtComputationHeight; } }

        /// <summary>
        /// Touching CalculationOptions first fixes the standard; kUnconstrained is returned only
        /// when no options could be made.
        /// </summary>
        public RoomBookStandard RoomBookStandardByProject
        {
            get
            {
                // must be first cause it sets the roombook standard
                if (mCalculationOptions == null)
                    _ = CalculationOptions;
                RrxCalculationOptions calculationOptions = mCalculationOptions;
                // Null only when no options object could be created.
                if (calculationOptions == null)
                    return RoomBookStandard.kInvalid;
                return calculationOptions.CalculationStandard;
            }
        }
        /// <summary>
        /// Read once from the application XML file and cached until reset.
        /// </summary>
        public RoomBookStandard RoomBookStandardByApplication
        {
            get
            {
                // A file that yields kInvalid leaves the cache empty, so the file is read again on
                // the next access.
                if (mRoomBookStandardByApplication == RoomBookStandard.kInvalid)
                {
                    using (RrxApplicationOptions appOptions = new RrxApplicationOptions())
                    {
                        appOptions.initFromXMLfile();
                        mRoomBookStandardByApplication = appOptions.CalculationStandard;
                    }
                }
                return mRoomBookStandardByApplication;
            }
        }

        /// <summary>
        /// Each progress property triggers the one-time count for the running style, so the first
        /// read fixes all three numbers.
        /// </summary>
        public int ProgressRoomNumber
        { get { getProgressRoomBoundarySegmentNumber(); return mnProgressRoomNumber; } }
        public int ProgressRoomBoundarySegmentArrayNumber
        { get { getProgressRoomBoundarySegmentNumber(); return mnProgressRoomBoundarySegmentArrayNumber; } }
        public int ProgressRoomBoundarySegmentNumber
        { get { getProgressRoomBoundarySegmentNumber(); return mnProgressRoomBoundarySegmentNumber; } }
        public bool KeepSurfaceMaterials
        {
            get { return mbKeepSurfaceMaterials; }
            set { mbKeepSurfaceMaterials = value; }
        }

        /// <summary>
        /// Unlike the working custom manager, this maps the standard directly and caches nothing.
        /// </summary>
        public RrxICustomManager get_RoomBookCustomManager(RoomBookStandard std)
        {
            if (std == RoomBookStandard.kDeu)
                return RrxManagerDeu.instance();
            return null;
        }

        /// <summary>
        /// International is handled by this manager itself, RB-Richtlinie by the German manager,
        /// other standards by none.
        /// </summary>
        [IndexerName("ProjectResourceHandler")]
        public RrxIProjectResourceHandler this[RoomBookStandard std]
        {
            get
            {
                if (std == RoomBookStandard.kInternational)
                    return this;
                if (std == RoomBookStandard.kDeu)
                    return RrxManagerDeu.instance();
                // Any other standard, kInvalid included, gives null.
                return null;
            }
        }
        #endregion    
        #endregion
    }
}
