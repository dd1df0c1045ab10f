/*
 * Routes building-book output and gathers the data the Excel output is built from, through one
 * process-wide BrxOutputManager obtained from instance(). initData and doOutput forward to the
 * manager of the current standard, found by getOutputManagerForStandard. getExcelTemplates fills a
 * template list from the folder that getOutputFullPath builds out of the export path, the current
 * standard's prefix and the UI culture. The two compute methods walk the walls or stacked walls of
 * a calculation type and group them by level and type name, and walls also by structural usage.
 * Repeated entries are merged into a shared BrxOutputExtraData that counts them and collects their
 * ids and labelled strings. reset only empties the template list and leaves computed data
 * untouched.
 */
using System;
using Jalranix;
using Autodesk.Revit.DB;

using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers {
	/// <summary>
    /// BrxOutputManager is a singleton instance to manage the output.
    /// Only one instance exists.
    /// </summary>
    public partial class BrxOutputManager
        : BrxIBuildingBookOutputManager, IDisposable
    {
        /// <summary>
        /// Initialise this instance.
        /// </summary>
        public virtual void initData()
        {
            // The work is done by the manager for the standard selected in the options; when none
            // is found, initialisation is silently skipped.
            BrxIBuildingBookOutputManager lOutputManagerForStandard = getOutputManagerForStandard();

            if (null != lOutputManagerForStandard)
                lOutputManagerForStandard.initData();
        }

        /// <summary>
        /// Write the output.
        /// The output manager of the current standard does the work.
        /// </summary>
        /// <param name="fileName">Name of the file to be written.</param>
        /// <param name="typeData">Calculation type data to be written.</param>
        /// <param name="summaryData">Calculation summary data to be written.</param>
        /// <returns>Returns ResultStatus.</returns>
        public virtual ResultStatus doOutput(
            string                             fileName,
            BrxBuildingBookCalculationTypeData typeData,
            BrxCalculationSummaryData          summaryData
        ) {
            // Unlike initData, a missing manager for the standard is reported to the caller as
            // kInvalidInput rather than ignored.
            BrxIBuildingBookOutputManager lOutputManagerForStandard = getOutputManagerForStandard();
            if (null == lOutputManagerForStandard)
                return ResultStatus.kInvalidInput;

            // The status from the standard's manager is passed back unchanged, so the caller sees
            // that manager's result for the written file.
            return lOutputManagerForStandard.doOutput(fileName, typeData, summaryData);
        }

        /// <summary>
        /// Static method to get the only instance of BrxOutputManager.
        /// </summary>
        /// <returns>Returns the only instance of BrxOutputManager.</returns>
        public static BrxOutputManager instance() {
            // The instance is created lazily on the first call, and the stored object is returned
            // on later calls.
            if (null == mInstance) {
				mInstance = new BrxOutputManager();
				if (null == mInstance)
					return null;
            }
            return mInstance;
        }

        /// <summary>
        /// Local copy of collected excel templates.
        /// </summary>
        private readonly BrxArray mExcelTemplates = new BrxArray();

        /// <summary>
        /// Request a list of available EXCEL templates from the configurator.
        /// </summary>
        public void getExcelTemplates()
        {
            // The templates are gathered into a fresh array first and copied into mExcelTemplates
            // afterwards, so the member receives only entries that pass the type check below.
            BrxArray       lExcelTemplates = null;
            BrxFileInfo    lTemplateToUse;

            // The search folder depends on the current standard and UI culture; if no options data
            // is set this is null, and that null is passed on to the UI manager.
            string lOutputPath = getOutputFullPath();

            // The old list is cleared before the request, so if the UI manager fails or finds
            // nothing, mExcelTemplates ends up empty rather than keeping templates from an earlier
            // folder.
            mExcelTemplates.removeAll();

            lExcelTemplates = new BrxArray();

            if (ResultStatus.kOk == BrxUiManagerBase.instanceBase().getExcelTemplates(lOutputPath, ref lExcelTemplates)) {
                for (int index = 0, lster = lExcelTemplates.size(); index < lster; ++index)
                {
                    // Only items that are BrxFileInfo are kept; any other object in the returned
                    // array is dropped without error.
                    lTemplateToUse = lExcelTemplates.getAt(index) as BrxFileInfo;
                    if (null != lTemplateToUse)
                        mExcelTemplates.add(lTemplateToUse);
                }
            }
        }

        /**
        Get output full path to be written
        */
        public string getOutputFullPath()
        {
            // Without options data the current standard is unknown, so no path can be built and
            // null is returned.
            if (null == BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData)
                return null;

            // The last folder name is the configuration text for the current UI culture, so each
            // UI language reads its own template folder.
            string outputDirectory = BrxLocalisation.getTextForConfigFromCulture(BrxLocalisation.getUiCulture());

            string standardType = BrxBuildingBookInternationalizationManager.instance().convertStandardToPrefixString(
                BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData.CurrentStandard
            );

            // No separator is inserted after the export path, so with export path P, standard
            // prefix S and culture folder F the result is P followed by Excel\S\F\, always ending
            // in a backslash.
            return (BrxUtil.getExportPath() + "Excel" + "\\" + standardType + "\\" + outputDirectory + "\\");
        }

        /*
        Resets all member variables.
        */
        public void reset()
        {
            // Only the template list is cleared; level arrays filled by the compute methods belong
            // to the caller and are not touched here.
            mExcelTemplates.removeAll();
        }

        /*
        Calculate the Wall Output data.
        */
        public ResultStatus computeWallOutputData(
            BrxBuildingBookCalculationTypeData typeData,
            BrxOutputLevelDataArray            wallDataArr
        ) {
            // Groups the walls of typeData into wallDataArr as level, then wall type name, then
            // structural usage, then wall data. Entries the quantity array reports as already
            // present are merged, so their shared extra data counts them and gathers their ids and
            // strings. wallDataArr is not cleared first, so results are added to whatever it
            // already holds. Walls whose field 6 flag is set are skipped.
            BrxOutputExtraData lExtraData2;
            ResultStatus lResultStatus = ResultStatus.kOk;

            BrxOutputLevelData lTempLevelData = null;
            BrxOutputItemData lTempData = null;

            BrxWallData lWallAreaTypeData;
            BrxWallData lWallAreaTypeData2 = null;

            BrxQuantityDataArray lLayerSubareaDataArr = null;
            BrxQuantityDataArray lLayerSubareaDataArr2 = null;

            BrxWallLayerSubareaData lLayerSubareaData;
            BrxWallLayerSubareaData lLayerSubareaData2 = null;

            BrxQuantityDataArray lLayerDataArr = null;
            BrxQuantityDataArray lLayerDataArr2 = null;
            BrxWallLayerData lLayerData;
            BrxWallLayerData lLayerData2 = null;

            BrxOutputItemData lOutputItemData;

            Element lCurrentElement;
            Element lElementVariant = null;

            BrxIntArray lSurfaceIds = null,
                     lHostIds = null;

            BrxBbiQuantityIdData lBbiQuantityIdData = null;

            string lWallLevelName = null;
            string lWallVariantName = null;
            string lLayerName = null;
            string lSurfaceName = null;
            string lSurfaceType = null;
            string lStructuralUsage = null;

            int lCalculationLevel = -1;

            // Every container read below must exist; a null typeData, building data, wall list or
            // target array stops the method before anything is added.
            if (null == typeData)
                return ResultStatus.kInvalidInput;

            if (null == typeData.BuildingData)
                return ResultStatus.kInvalidInput;

            if (null == typeData.BuildingData.Walls)
                return ResultStatus.kInvalidInput;

            if (null == wallDataArr)
                return ResultStatus.kInvalidInput;

            lResultStatus = ResultStatus.kOk;
            lLayerSubareaData = null;
            int lIndex2 = 0;

            bool lAreaTypeDataExists = false;
            bool lIsNewData;

            // Both resource managers must be available, though only the Excel one is read here,
            // for the text that labels deleted elements.
            BrxResourceManager lResourceManagerBrxOutputV3 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational_Excel);
            BrxResourceManager lResourceManagerBrxCommon   = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);

            if(null == lResourceManagerBrxOutputV3)
                return ResultStatus.kInvalidInput;
            if (null == lResourceManagerBrxCommon)
                return ResultStatus.kInvalidInput;

            for (int lIndex = 0, lster = typeData.BuildingData.Walls.size(); lIndex < lster; ++lIndex)
            {
                lWallAreaTypeData = typeData.BuildingData.Walls.getAt(lIndex) as BrxWallData;

                if (lWallAreaTypeData != null)
                {
                    // Field 6 is a flag read into lAreaTypeDataExists; walls where it is true are
                    // left out of the output entirely.
                    lResultStatus = lWallAreaTypeData.getFieldValue(6, ref lAreaTypeDataExists);

                    if (!lAreaTypeDataExists)
                    {
                        // For an element still in the model, the level and type name come from the
                        // element; otherwise both take the localised deleted-element text, so all
                        // deleted walls share one level group and one type group.
                        lCurrentElement = lWallAreaTypeData.ElementId.getElement();
                        if (lCurrentElement != null)
                        {
                            lWallLevelName = Jalranix.BrxUtils.BrxUtil.getLevelAsString(lCurrentElement);
                            lElementVariant = BrxElementId.getElement(lCurrentElement.GetTypeId());
                            if (lElementVariant != null)
                                lWallVariantName = lElementVariant.Name;
                        }
                        else
                        {
                            lWallLevelName   = lResourceManagerBrxOutputV3.getString("FieldValue_DeletedElement");
                            lWallVariantName = lResourceManagerBrxOutputV3.getString("FieldValue_DeletedElement");
                        }

                        // Levels are found by name and appended when missing, so walls on the same
                        // level share one BrxOutputLevelData; lIndex2 is reused as the out index
                        // for each lookup below.
                        if (wallDataArr.find(lWallLevelName, ref lIndex2))
                            lTempLevelData = wallDataArr.getAt(lIndex2) as BrxOutputLevelData;
                        else
                        {
                            lTempLevelData = new BrxOutputLevelData(lWallLevelName);
                            wallDataArr.add(lTempLevelData);
                        }
                        if (null != lTempLevelData && null != lTempLevelData.Items)
                        {
                            // A type entry is created only the first time its name is seen on this
                            // level, so its function and description come from the first wall of
                            // that type.
                            if (lTempLevelData.Items.find(lWallVariantName, ref lIndex2))
                                lTempData = lTempLevelData.Items.getAt(lIndex2) as BrxOutputItemData;
                            else
                            {
                                if (null != lElementVariant)
                                {
                                    // The wall function becomes the entry's surface type:
                                    // converted text when the parameter has a value, an empty
                                    // string when it exists but is unset, and "---" when the type
                                    // has no such parameter.
                                    Parameter elemTypeParam = lElementVariant.get_Parameter(BuiltInParameter.FUNCTION_PARAM);
                                    if (null != elemTypeParam)
                                    {
                                        if(elemTypeParam.HasValue)
                                            BrxUtil.convertWallFunctionToString((WallFunction)elemTypeParam.AsInteger(), ref lSurfaceType);
                                        else
                                            lSurfaceType = "";
                                    }
                                    else
                                        lSurfaceType = "---";

                                    // The type description is used as the entry's layer name, with
                                    // "---" when the parameter is missing.
                                    Parameter elemMark = lElementVariant.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION);
                                    if (null != elemMark)
                                        lLayerName = elemMark.AsString();
                                    else
                                        lLayerName = "---";
                                }
                                else
                                {
                                    // With no type element both texts fall back to "---".
                                    lLayerName = lSurfaceType = "---";
                                }

                                lTempData = new BrxOutputItemData(lWallVariantName, lLayerName, lSurfaceType);
                                lTempLevelData.Items.add(lTempData);
                            }

                            // Only actual Wall elements have a structural usage; deleted or other
                            // elements are grouped under "---".
                            Wall elemWall = lCurrentElement as Wall;
                            if (null != elemWall)
                                BrxUtil.convertStructuralWallUsageToString(elemWall.StructuralUsage, ref lStructuralUsage);
                            else
                                lStructuralUsage = "---";

                            // Within a type entry, walls are split again by structural usage text,
                            // one BrxOutputItemData per distinct usage.
                            if (lTempData.QuantityDataArray.find(lStructuralUsage, ref lIndex2))
                                lOutputItemData = lTempData.QuantityDataArray.getAt(lIndex2) as BrxOutputItemData;
                            else
                            {
                                lOutputItemData = new BrxOutputItemData(lStructuralUsage);
                                lTempData.QuantityDataArray.add(lOutputItemData);
                            }
                            // A status other than kOk is taken to mean an equal entry is already
                            // stored at lIndex2; this wall then counts toward that stored entry,
                            // whose extra data and layers receive its values, while kOk means this
                            // wall is the stored entry itself.
                            lResultStatus = lOutputItemData.QuantityDataArray.add(lWallAreaTypeData, ref lIndex2);
                            if (ResultStatus.kOk != lResultStatus)
                            {
                                lWallAreaTypeData2 = lOutputItemData.QuantityDataArray.getAt(lIndex2) as BrxWallData;
                                lIsNewData = false;
                                lExtraData2 = lWallAreaTypeData2.ExtraData as BrxOutputExtraData;
                            }
                            else
                            {
                                lWallAreaTypeData2 = null;
                                lIsNewData = true;
                                lExtraData2 = lWallAreaTypeData.ExtraData as BrxOutputExtraData;
                            }

                            // Extra data is created on demand and attached to whichever entry owns
                            // the totals, the new wall or the stored one.
                            if (null == lExtraData2)
                            {
                                lExtraData2 = new BrxOutputExtraData();
                                if(lIsNewData)
                                    lWallAreaTypeData.ExtraData  = lExtraData2;
                                else
                                    lWallAreaTypeData2.ExtraData = lExtraData2;
                                
                                if (null == lExtraData2)
                                    continue;
                            }

                            // A newly stored wall may still carry extra data from an earlier run,
                            // so it is reset before counting starts; merged entries keep their
                            // running totals.
                            if (lIsNewData)
                                lExtraData2.reset();
                            
                            // Each wall that reaches here adds one to Count; for example, three
                            // equal walls on one level with one type and one usage give a single
                            // stored entry with Count 3.
                            int lCount = lExtraData2.Count + 1;
                            lExtraData2.Count = lCount;

                            // Field 8 feeds HostIDs and field 7 feeds IDs. A new entry replaces
                            // both lists, a merged one appends to them, and a null array clears
                            // the list even if earlier walls filled it.
                            lResultStatus = lWallAreaTypeData.getFieldValue(8, ref lSurfaceIds);
                            lResultStatus = lWallAreaTypeData.getFieldValue(7, ref lHostIds);
                            
                            if(lIsNewData) {
                                if(null != lSurfaceIds) {
                                    lExtraData2.HostIDs.Clear();
                                    lExtraData2.HostIDs.addRange(lSurfaceIds, true);
                                }
                                else
                                    lExtraData2.HostIDs.Clear();

                                if(null != lHostIds) {
                                    lExtraData2.IDs.Clear();
                                    lExtraData2.IDs.addRange(lHostIds, true);
                                }
                                else
                                    lExtraData2.IDs.Clear();
                                
                                // Strings is emptied only for a new entry, so merged walls add
                                // their names to the stored entry's sorted list.
                                lExtraData2.Strings.clear();
                            }
                            else {
                                if(null != lSurfaceIds)
                                    lExtraData2.HostIDs.addRange(lSurfaceIds, true);
                                else
                                    lExtraData2.HostIDs.Clear();
                                
                                if(null != lHostIds)
                                    lExtraData2.IDs.addRange(lHostIds, true);
                                else
                                    lExtraData2.IDs.Clear();
                            }

                            // The wall's field 0 name is inserted in sorted order, paired with its
                            // quantity id when one is found and with null otherwise.
                            lResultStatus = lWallAreaTypeData.getFieldValue(0, ref lSurfaceName);

                            lResultStatus = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(lWallAreaTypeData.ElementId.ElementId, ref lBbiQuantityIdData);
                            if(lResultStatus == ResultStatus.kOk && null != lBbiQuantityIdData)
                                lExtraData2.Strings.insertSorted(lSurfaceName, lBbiQuantityIdData.Id, BrxStringArray.getStringComparer());
                            else
                                lExtraData2.Strings.insertSorted(lSurfaceName, null, BrxStringArray.getStringComparer());

                            // lSurfaceType is reused here for the instance comments, defaulting to
                            // a single space when the element is gone or the comment is unset.
                            lSurfaceType = " ";
                            if(null != lCurrentElement) {
                                Parameter lElemWallTypeParam = lCurrentElement.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                if (null != lElemWallTypeParam && lElemWallTypeParam.HasValue)
                                    lSurfaceType = lElemWallTypeParam.AsString();
                            }

                            // lResultStatus still holds the quantity id lookup's status here, so
                            // the comment is stored in ExtraStrings only for walls that have a
                            // quantity id.
                            if(ResultStatus.kOk == lResultStatus && null != lBbiQuantityIdData)
                                lExtraData2.ExtraStrings.insertSorted(lSurfaceType, lBbiQuantityIdData.Id, BrxStringArray.getStringComparer());

                            // Field 1 holds the wall's layers; a wall without them is still
                            // counted but contributes no layer data.
                            lResultStatus = lWallAreaTypeData.getFieldValue(1, ref lLayerDataArr);

                            if(null == lLayerDataArr)
                                continue;

                            // For a merged wall the stored entry's layers are read as well, and
                            // both lists are walked by the same index so each layer is paired with
                            // the stored layer at that position.
                            if(null != lWallAreaTypeData2) {
                                lResultStatus = lWallAreaTypeData2.getFieldValue(1, ref lLayerDataArr2);
                                if(null == lLayerDataArr2)
                                    continue;
                            }
                            else
                                lLayerDataArr2 = null;

                            for (int lLayerIndex = 0, lLayerCount = lLayerDataArr.size(); lLayerIndex < lLayerCount; ++lLayerIndex)
                            {
                                lLayerData = lLayerDataArr.getAt(lLayerIndex) as BrxWallLayerData;
                                if(null == lLayerData)
                                    continue;

                                // When the stored list is shorter, the extra layers have no
                                // partner and are handled with their own subareas' extra data.
                                if(null != lLayerDataArr2 && lLayerDataArr2.size() > lLayerIndex) {
                                    lLayerData2 = lLayerDataArr2.getAt(lLayerIndex) as BrxWallLayerData;
                                    if(null == lLayerData2 )
                                        continue;
                                }
                                else
                                    lLayerData2 = null;

                                // Field 1 of a layer gives its subareas, paired by index with the
                                // stored layer's subareas in the same way.
                                lResultStatus = lLayerData.getFieldValue(1, ref lLayerSubareaDataArr);
                                if(null == lLayerSubareaDataArr)
                                    continue;

                                if(null != lLayerData2) {
                                    lResultStatus = lLayerData2.getFieldValue(1, ref lLayerSubareaDataArr2);
                                    if(null == lLayerSubareaDataArr2)
                                        continue;
                                }
                                else
                                    lLayerSubareaDataArr2 = null;

                                for (int lSubareaIndex = 0, lSubareaCount = lLayerSubareaDataArr.size(); lSubareaIndex < lSubareaCount; ++lSubareaIndex)
                                {
                                    lLayerSubareaData = lLayerSubareaDataArr.getAt(lSubareaIndex) as BrxWallLayerSubareaData;
                                    if(null == lLayerSubareaData)
                                        continue;

                                    if(null != lLayerSubareaDataArr2 && lLayerSubareaDataArr2.size() > lSubareaIndex) {
                                        lLayerSubareaData2 = lLayerSubareaDataArr2.getAt(lSubareaIndex) as BrxWallLayerSubareaData;
                                        if(null == lLayerSubareaData2)
                                            continue;
                                    }
                                    else
                                        lLayerSubareaData2 = null;

                                    // For a new wall each subarea gets fresh extra data whose
                                    // Count is the number of field 10 ids, for example 4 ids
                                    // giving Count 4. For a merged wall the ids go to the paired
                                    // stored subarea's extra data, so a second wall with 2 ids
                                    // raises that Count to 6; a null array resets Count to 0 and
                                    // empties IDs.
                                    if(lIsNewData) {
                                        lExtraData2 = new BrxOutputExtraData();

                                        lResultStatus = lLayerSubareaData.getFieldValue(10, ref lHostIds);
                                        if(null != lHostIds) {
                                            lExtraData2.Count = lHostIds.Count;
                                            lExtraData2.IDs.Clear();
                                            lExtraData2.IDs.addRange(lHostIds, true);
                                        }
                                        else {
                                            lExtraData2.Count = 0;
                                            lExtraData2.IDs.Clear();
                                        }
                                        lLayerSubareaData.ExtraData = lExtraData2;
                                    }
                                    else {
                                        if(null != lLayerSubareaData2)
                                            lExtraData2 = lLayerSubareaData2.ExtraData as BrxOutputExtraData;
                                        else
                                            lExtraData2 = lLayerSubareaData.ExtraData as BrxOutputExtraData;
                                        
                                        // A merged subarea without extra data is skipped, since
                                        // none is created in this branch.
                                        if(null == lExtraData2)
                                            continue;
                                        
                                        lLayerSubareaData.getFieldValue(10, ref lHostIds);
                                        if(null != lHostIds) {
                                            lExtraData2.Count = lHostIds.Count + lExtraData2.Count;
                                            lExtraData2.IDs.addRange(lHostIds, true);
                                        }
                                        else {
                                            lExtraData2.Count = 0;
                                            lExtraData2.IDs.Clear();
                                        }
                                    }

                                    // Field 12 gives the calculation level; at level 3 a single
                                    // "---" entry with id -1 is added instead of per-element
                                    // names.
                                    lResultStatus = lLayerSubareaData.getFieldValue(12,  ref lCalculationLevel);
                                    if(3 == lCalculationLevel)
                                        lExtraData2.Strings.insertSorted("---", -1, BrxStringArray.getStringComparer());
                                    else
                                    {
                                        // Otherwise each element of the subarea adds its instance
                                        // comment, or a single space, but only when it has a
                                        // quantity id; elements without one add nothing.
                                        for (int lIndex4 = 0, lster3 = lLayerSubareaData.ElementIds.Size; lIndex4 < lster3; ++lIndex4)
                                        {
                                            // lCurrentElement is reused for the subarea's
                                            // elements; it is read again from the next wall before
                                            // any use, so the outer loop is not affected.
                                            lCurrentElement = lLayerSubareaData.ElementIds.getElementAt(lIndex4);
                                            if (null != lCurrentElement)
                                            {
                                                Parameter elemSurfaceTypeParam = lCurrentElement.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                if (null != elemSurfaceTypeParam && elemSurfaceTypeParam.HasValue)
                                                    lSurfaceName = elemSurfaceTypeParam.AsString();
                                                else
                                                    lSurfaceName = " ";
                                                
                                                lResultStatus = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(lCurrentElement.Id, ref lBbiQuantityIdData);
                                                if(lResultStatus == ResultStatus.kOk && null != lBbiQuantityIdData)
                                                    lExtraData2.Strings.insertSorted(lSurfaceName, lBbiQuantityIdData.Id, BrxStringArray.getStringComparer());
                                            }
                                        }
                                    }
                                }
                            }
                            
                        }
                    }
                }
            }
            // This is the status of the last assignment, such as a field read or the quantity id
            // lookup for the final element, not a summary over all walls; with no walls it is kOk.
            return lResultStatus;
        }

        /*
        Calculate the Stacked Wall Output data.
        */
        public ResultStatus computeStackedWallOutputData(
            BrxBuildingBookCalculationTypeData typeData,
            BrxOutputLevelDataArray            stackedWallDataArr
        ) {
            // Does the same grouping as computeWallOutputData for stacked walls, but by level,
            // then type name, then wall data, with no structural usage step, and with
            // subcomponents in place of layers and subareas. Unlike the wall method it empties
            // stackedWallDataArr first, so each call rebuilds the groups from scratch. Field
            // indices differ: 5 is the skip flag, 6 and 8 are the id arrays, 0 the name and 7 the
            // subcomponent list.
            BrxOutputExtraData     lOutputExtraData;
            BrxOutputExtraData     lOutputExtraData2;
            BrxStackedWallData     lStackedWallAreaTypeData;
            BrxStackedWallData     lStackedWallAreaTypeData2 = null;
            BrxOutputLevelData     lTempLevelData            = null;
            BrxOutputItemData      lTempOutputItemData;
            BrxQuantityDataArray   lLayerSubareaDataArr      = null;
            BrxQuantityDataArray   lLayerSubareaDataArr2     = null;
            BrxSubcomponentData    lLayerSubareaData;
            BrxSubcomponentData    lLayerSubareaDataNext     = null;
            BrxIntArray            lTempArray2               = null;
            BrxIntArray            lTempArray                = null;
            ResultStatus           lResultStatus             = ResultStatus.kOk;
            Element                lElement;
            bool                   lAreaTypeDataExists       = false;
            bool                   lIsNewData;
            string                 lStackedWallLevelName     = null;
            string                 lStackedWallVariantName   = null;
            string                 lStackedWallCategoryName  = null;
            string                 lSubAreaName              = null;
            BrxBbiQuantityIdData   lBbiQuantityIdData        = null;

            // As for walls, any missing container ends the method with kInvalidInput before the
            // target array is cleared.
            if (null == typeData)
                return ResultStatus.kInvalidInput;

            if (null == typeData.BuildingData)
                return ResultStatus.kInvalidInput;

            if (null == typeData.BuildingData.StackedWalls)
                return ResultStatus.kInvalidInput;

            if (null == stackedWallDataArr)
                return ResultStatus.kInvalidInput;

            // Clearing here means the result holds only the stacked walls of this call.
            stackedWallDataArr.removeAll();

            lResultStatus = ResultStatus.kOk;
            int index = 0;

            BrxResourceManager lResourceManagerBrxOutputV3 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational_Excel);
            BrxResourceManager lResourceManagerBrxCommon   = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);

            if(null == lResourceManagerBrxOutputV3)
                return ResultStatus.kInvalidInput;
            if (null == lResourceManagerBrxCommon)
                return ResultStatus.kInvalidInput;

            for (int lIndex = 0, lster = typeData.BuildingData.StackedWalls.size(); lIndex < lster; ++lIndex)
            {
                lStackedWallAreaTypeData = typeData.BuildingData.StackedWalls.getAt(lIndex) as BrxStackedWallData;
                if (lStackedWallAreaTypeData != null)
                {
                    lResultStatus = lStackedWallAreaTypeData.getFieldValue(5, ref lAreaTypeDataExists);
                    // Stacked walls whose field 5 flag is true are left out of the output.
                    if (!lAreaTypeDataExists)
                    {
                        // A deleted element falls under the localised deleted-element level, and
                        // further down under the same text as its type name.
                        lElement = lStackedWallAreaTypeData.ElementId.getElement();
                        if (lElement != null)
                        {
                            lStackedWallLevelName = Jalranix.BrxUtils.BrxUtil.getLevelAsString(lElement);
                        }
                        else
                        {
                            lStackedWallLevelName = lResourceManagerBrxOutputV3.getString("FieldValue_DeletedElement");
                        }

                        if (stackedWallDataArr.find(lStackedWallLevelName, ref index))
                            lTempLevelData = stackedWallDataArr.getAt(index) as BrxOutputLevelData;
                        else
                        {
                            lTempLevelData = new BrxOutputLevelData(lStackedWallLevelName);
                            stackedWallDataArr.add(lTempLevelData);
                        }

                        if (null != lTempLevelData && null != lTempLevelData.Items)
                        {
                            if (null != lElement)
                            {
                                Element lcurrentElementType = BrxElementId.getElement(lElement.GetTypeId());
                                if (null != lcurrentElementType)
                                    lStackedWallVariantName = lcurrentElementType.Name;
                            }
                            else
                                lStackedWallVariantName   = lResourceManagerBrxOutputV3.getString("FieldValue_DeletedElement");

                            if (lTempLevelData.Items.find(lStackedWallVariantName, ref index))
                                lTempOutputItemData = lTempLevelData.Items.getAt(index) as BrxOutputItemData;
                            else
                            {
                                // New type entries get empty category and surface texts, as no
                                // type parameters are read for stacked walls.
                                lStackedWallCategoryName = "";
                                lTempOutputItemData = new BrxOutputItemData(lStackedWallVariantName, lStackedWallCategoryName, lStackedWallCategoryName);
                                lTempLevelData.Items.add(lTempOutputItemData);
                            }

                            // As for walls, a status other than kOk means an equal entry is stored
                            // at index and this stacked wall is merged into it.
                            lResultStatus = lTempOutputItemData.QuantityDataArray.add(lStackedWallAreaTypeData, ref index);
                            if (ResultStatus.kOk != lResultStatus)
                            {
                                lStackedWallAreaTypeData2 = lTempOutputItemData.QuantityDataArray.getAt(index) as BrxStackedWallData;
                                lIsNewData = false;
                                lOutputExtraData = lStackedWallAreaTypeData2.ExtraData as BrxOutputExtraData;
                            }
                            else
                            {
                                lStackedWallAreaTypeData2 = null;
                                lIsNewData = true;
                                lOutputExtraData = lStackedWallAreaTypeData.ExtraData as BrxOutputExtraData;
                            }
                            if (null == lOutputExtraData)
                            {
                                lOutputExtraData = new BrxOutputExtraData();
                                if (lIsNewData)
                                {
                                    lStackedWallAreaTypeData.ExtraData = lOutputExtraData;
                                }
                                else
                                {
                                    lStackedWallAreaTypeData2.ExtraData = lOutputExtraData;
                                }
                                if (null == lOutputExtraData)
                                    continue;
                            }
                            // A newly stored entry is reset so extra data left from an earlier run
                            // does not add to its Count.
                            if (lIsNewData)
                            {
                                lOutputExtraData.reset();
                            }
                            // Count grows by one per stacked wall, so two equal stacked walls
                            // yield one stored entry with Count 2.
                            int itemCount = lOutputExtraData.Count + 1;
                            lOutputExtraData.Count = itemCount;

                            // Field 6 feeds IDs and field 8 feeds HostIDs; a new entry replaces
                            // both lists and also clears Strings and ExtraStrings, a merged entry
                            // appends, and a null array clears the list.
                            lResultStatus = lStackedWallAreaTypeData.getFieldValue(6, ref lTempArray);
                            lResultStatus = lStackedWallAreaTypeData.getFieldValue(8, ref lTempArray2);
                            if (lIsNewData)
                            {
                                if (null != lTempArray)
                                {
                                    lOutputExtraData.IDs.Clear();
                                    lOutputExtraData.IDs.addRange(lTempArray, true);
                                }
                                else
                                {
                                    lOutputExtraData.IDs.Clear();
                                }
                                if (null != lTempArray2)
                                {
                                    lOutputExtraData.HostIDs.Clear();
                                    lOutputExtraData.HostIDs.addRange(lTempArray2, true);
                                }
                                else
                                {
                                    lOutputExtraData.HostIDs.Clear();
                                }

                                lOutputExtraData.Strings.clear();
                                lOutputExtraData.ExtraStrings.clear();
                            }
                            else {
                                if (null != lTempArray)
                                    lOutputExtraData.IDs.addRange(lTempArray, true);
                                else
                                    lOutputExtraData.IDs.Clear();
                                
                                if (null != lTempArray2)
                                    lOutputExtraData.HostIDs.addRange(lTempArray2, true);
                                else
                                    lOutputExtraData.HostIDs.Clear();
                            }

                            // lTempArray2 now keeps the field 6 array read above, so that array is
                            // added to every subcomponent's HostIDs below, while lTempArray is
                            // reused for each subcomponent's own field 1 ids.
                            lTempArray2 = lTempArray;

                            // The field 0 name goes into Strings in sorted order, with the
                            // quantity id when the lookup succeeds and null otherwise; stacked
                            // walls add nothing to ExtraStrings.
                            lResultStatus = lStackedWallAreaTypeData.getFieldValue(0, ref lSubAreaName);

                            if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(lStackedWallAreaTypeData.ElementId.ElementId, ref lBbiQuantityIdData) == ResultStatus.kOk && null != lBbiQuantityIdData)
                                lOutputExtraData.Strings.insertSorted(lSubAreaName, lBbiQuantityIdData.Id, BrxStringArray.getStringComparer());
                            else
                                lOutputExtraData.Strings.insertSorted(lSubAreaName, null, BrxStringArray.getStringComparer());

                            // Field 7 lists the subcomponents; for a merged stacked wall the
                            // stored entry's list is read too and the two are paired by index, and
                            // the subcomponent step is skipped when either list is missing.
                            lResultStatus = lStackedWallAreaTypeData.getFieldValue(7, ref lLayerSubareaDataArr);

                            if (null == lLayerSubareaDataArr)
                                continue;

                            if (null != lStackedWallAreaTypeData2)
                            {
                                lResultStatus = lStackedWallAreaTypeData2.getFieldValue(7, ref lLayerSubareaDataArr2);
                                if (null == lLayerSubareaDataArr2)
                                    continue;
                            }
                            else
                                lLayerSubareaDataArr2 = null;

                            for (int index2 = 0, lster2 = lLayerSubareaDataArr.size(); index2 < lster2; ++index2)
                            {
                                lLayerSubareaData = lLayerSubareaDataArr.getAt(index2) as BrxSubcomponentData;
                                if(null == lLayerSubareaData)
                                    continue;

                                if (null != lLayerSubareaDataArr2 && lLayerSubareaDataArr2.size() > index2) {
                                    lLayerSubareaDataNext = lLayerSubareaDataArr2.getAt(index2) as BrxSubcomponentData;
                                    if(null == lLayerSubareaDataNext)
                                        continue;
                                }
                                else
                                    lLayerSubareaDataNext = null;

                                // Totals go to the paired stored subcomponent when there is one,
                                // otherwise to this subcomponent's own extra data, which is
                                // created if missing.
                                if (null != lLayerSubareaDataNext)
                                    lOutputExtraData2 = lLayerSubareaDataNext.ExtraData as BrxOutputExtraData;
                                else
                                    lOutputExtraData2 = lLayerSubareaData.ExtraData as BrxOutputExtraData;

                                if (null == lOutputExtraData2) {
                                    lOutputExtraData2 = new BrxOutputExtraData();

                                    if (null != lLayerSubareaDataNext)
                                        lLayerSubareaDataNext.ExtraData = lOutputExtraData2;
                                    else
                                        lLayerSubareaData.ExtraData = lOutputExtraData2;

                                    if(null == lOutputExtraData2)
                                        continue;
                                }
                                // For a new entry the subcomponent's extra data is reset, dropping
                                // totals from an earlier run, before this call's ids are added.
                                if (lIsNewData)
                                    lOutputExtraData2.reset();

                                // Field 1 ids are added to Count and IDs, so a subcomponent with 3
                                // ids merged into one that had 5 ends with Count 8; a null array
                                // resets Count to 0 and empties IDs.
                                lResultStatus = lLayerSubareaData.getFieldValue(1, ref lTempArray);
                                if (null != lTempArray) 
                                {
                                    lOutputExtraData2.Count += lTempArray.Count;
                                    lOutputExtraData2.IDs.addRange(lTempArray, true);
                                }
                                else 
                                {
                                    lOutputExtraData2.Count = 0;
                                    lOutputExtraData2.IDs.Clear();
                                }
                                // The stacked wall's field 6 ids are appended to HostIDs; when
                                // that array was null the list is cleared.
                                if (null != lTempArray2)
                                    lOutputExtraData2.HostIDs.addRange(lTempArray2, true);
                                else
                                    lOutputExtraData2.HostIDs.Clear();
                            }
                        }
                    } 
                }
            }
            // As in the wall method, this is the last status assigned, such as a subcomponent's
            // field 1 read, and kOk when there are no stacked walls.
            return lResultStatus;
        }
    }
}
