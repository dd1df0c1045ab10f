/*
 * Computes quantity records for basic roofs in a building book calculation, and registers itself
 * as the algorithm for AlgorithmType.kBbiRoof. runAlgorithmStandard walks the roof ids of the
 * current calculation context and looks up each roof's cached geometry. Depending on the cache's
 * validity, part and material flags, it writes a full record, a geometry-free record or a record
 * without material into the current building data. A full record is built top-down: computeRoof
 * sets slope, ridge height and edge lengths, computeRoofLayer adds layer records per part, and
 * computeSubareas adds the part's subarea plus one per cutting insert, which groupSubarea merges
 * or appends. The subarea name counters in mSubareaNames and the part counter behind
 * getRoofLayerPartIndex live on the instance and carry over between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmBuildingBookRoof : BrxAlgorithmStandard
    {
        /// <summary>
        /// Ignores newDataType and always returns a new instance of this roof algorithm.
        /// </summary>
        public override object createNew(Jalranix.BrxEnums.NewDataType newDataType)
        {
            return new BrxAlgorithmBuildingBookRoof();
        }

        /// <summary>
        /// Works in two modes. A priority query only reports that this step registers at algorithm
        /// priority, then returns. Any other call, including one with a null context, puts a new
        /// instance into the cached algorithm table under kBbiRoof. If the cache manager has no
        /// algorithm table, nothing is registered and no error is reported.
        /// </summary>
        public override void registerData(Jalranix.BrxData.BrxRegisterContextData registerContextData)
        {
            if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
                return;
            }
            else
            {
                BrxCacheAlgorithmData pCacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();

                if (pCacheAlgorithmData != null)
                {
                    pCacheAlgorithmData.registerAlgorithm(Jalranix.BrxEnums.AlgorithmType.kBbiRoof, new BrxAlgorithmBuildingBookRoof());
                }
            }
        }

        /// <summary>
        /// Sets the base step counter to 1 before a run and always reports kOk.
        /// </summary>
        public override Jalranix.BrxEnums.ResultStatus init()
        {
            mStepNumber = 1;

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Lets the base class finish its own teardown, then reports kOk whatever the base did.
        /// </summary>
        public override Jalranix.BrxEnums.ResultStatus end()
        {
            base.end();

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// On explicit disposal, the nested finally blocks make sure the subarea name map is
        /// disposed even if the base class throws while disposing. On the finalizer path only the
        /// base class is disposed and the map is left alone.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bIsDisposing)
        {
            if (bIsDisposing)
            {
                try
                {
                }
                finally
                {
                    try
                    {
                        base.Dispose(bIsDisposing);
                    }
                    finally
                    {
                        mSubareaNames.Dispose();
                    }
                }
            }
            else
                base.Dispose(bIsDisposing);
        }

        /// <summary>
        /// Returns kFail when the building book resource manager, the calculation context, its
        /// current calculation type, the roof id list or the selection filter is missing, and kOk
        /// early when there are no roofs. Otherwise the result is the status of the final update of
        /// the new roof list against the old one. nRoofIndex and nInPlaceRoofIndex number regular
        /// and in-place roofs in separate sequences. computeInvalidRoof also advances nRoofIndex
        /// through its ref parameter.
        /// </summary>
        public override Jalranix.BrxEnums.ResultStatus runAlgorithmStandard()
        {
            BrxBuildingBookCalculationContextData pBuildingBookCalculationContextData = null;
            BrxBuildingBookCalculationTypeData pCalculationTypeData = null;
            BrxCacheRoofData pCacheRoofData = null;
            BrxRoofData pNewRoofData = null;
            BrxQuantityDataArray pQuantityDataArray = null;
            BrxIntArray pRoofIndexIds = null;
            string strRoofName = null;
            BrxElementIdArray pRoofIds = null;
            Element pRoof = null;
            Element pRoofType = null;
            Level pRoofLevel = null;
            ElementId rRoofId;
            int nRoofIndex = 0;
            int nInPlaceRoofIndex = 0;
            int i, j;
            int nIds;
            ResultStatus iRet;
            CompoundStructure pStructure = null;
            bool bMembraneLayerSet;
            bool bAllPartsExcluded;
            int nLayers;

            BrxLogManager.instance().WriteLine("BrxAlgorithmBuildingBookRoof::runAlgorithmStandard");

            pBuildingBookCalculationContextData = BrxBuildingBookManager.instance().CalculationContextData;

            pRoofLevel = null;
            pRoofIndexIds = null;
            strRoofName = null;
            pStructure = null;

            nRoofIndex = 0;
            nInPlaceRoofIndex = 0;


            if (BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational) == null)
                return ResultStatus.kFail;

            if (pBuildingBookCalculationContextData == null)
                return ResultStatus.kFail;


            pCalculationTypeData = pBuildingBookCalculationContextData.CurrentCalculationType;

            if (pCalculationTypeData == null)
                return ResultStatus.kFail;


            pRoofIds = pBuildingBookCalculationContextData.BasicRoofIds;
            if (pRoofIds == null)
                return ResultStatus.kFail;

            nIds = pRoofIds.Size;

            // An empty id list counts as success and returns before the progress bar is touched.
            if (nIds <= 0)
                return ResultStatus.kOk;

            // The secondary progress bar is sized to the number of roof ids. makeStep2 advances it
            // once per id, including ids that are later skipped.
            resetProgressBar2(nIds, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kComputeBasicRoofs));


            // This check runs after the progress bar was reset, so a missing filter returns kFail
            // with the bar already sized.
            if (pCalculationTypeData.SelectionFilter == null)
                return ResultStatus.kFail;

            // The roof list of the previous calculation type is kept aside here. It is only used
            // after the loop, as the reference when the new list is updated.
            pQuantityDataArray = BrxBuildingBookManager.instance().CalculationContextData.OldCalculationType.BuildingData.RoofsBasic;

            for (i = 0; i < nIds; i++)
            {
                makeStep2();

                // Both the id and the element are read by index; either being null just skips that
                // roof without a record.
                rRoofId = pRoofIds.getElementIdAt(i);

                if (rRoofId == null)
                    continue;

                // The log writer scopes log output to this roof. Leaving the using block, also
                // through continue, disposes it.
                using (BrxLogWriter pLog = new BrxLogWriter("compute roof=" + " ElementId = " + rRoofId.ToString()))
                {
                    pRoof = pRoofIds.getElementAt(i);

                    if (pRoof == null)
                        continue;

                    // Only roofs with a cached entry of the element kind that is roof cache data
                    // are measured. Anything else is skipped without a record.
                    pCacheRoofData = pBuildingBookCalculationContextData.getElementCacheData(rRoofId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheRoofData;

                    if (pCacheRoofData == null)
                        continue;

                    // The level is reset first so a roof without a level does not inherit the
                    // previous roof's level.
                    pRoofLevel = null;

                    BrxUtil.getLevel(pRoof, ref pRoofLevel);

                    {
                        RoofBase roofBase = pRoof as RoofBase;
                        if(roofBase != null)
                        {
                            if( roofBase.SlabShapeEditor != null)
                            {
                                var b = roofBase.SlabShapeEditor.IsEnabled;
                            }
                        }
                    }

                    // The four branches decide how the roof is recorded. A valid cache whose parts
                    // flag differs from the all-excluded flag, or a valid void in-place roof, is
                    // computed in full. Otherwise a valid or void in-place cache is skipped when
                    // every part is excluded and it is not void in place; if not skipped, it is
                    // also computed in full. An invalid cache gets a geometry-free record when it
                    // still has material volume, and a record without material otherwise. Example:
                    // OriginalWithParts true, all parts excluded, valid, not void: the first test
                    // fails (true equals true) and the second branch skips the roof.
                    bAllPartsExcluded = pCacheRoofData.isAllPartsExcluded();
                    if ((pCacheRoofData.OriginalWithParts != bAllPartsExcluded || pCacheRoofData.IsVoidInPlace) && pCacheRoofData.IsValid)
                    {
                        // recompute roof from scratch
                    }
                    else if (pCacheRoofData.IsValid || pCacheRoofData.IsVoidInPlace)
                    {
                        if (bAllPartsExcluded && !pCacheRoofData.IsVoidInPlace)
                            continue;
                    }
                    else if (hasMaterialData(pCacheRoofData))
                    {
                        // computeInvalidRoof writes and adds its own record, marks the cache
                        // computed and advances nRoofIndex, so the loop moves on at once.
                        computeInvalidRoof(pCacheRoofData, pCalculationTypeData.BuildingData, ref nRoofIndex);
                        continue;
                    }
                    else
                    { // set roof data without material
                        // Record for a roof with neither valid geometry nor material volume. It
                        // gets a name, the level and type strings, and the fixed value -2.0 in
                        // fields 2 and 3, but no layers.
                        pNewRoofData = BrxRoofData.createInstance();

                        if (pNewRoofData == null)
                            continue;

                        {
                            pNewRoofData.ElementId.setElement(rRoofId);
                            pNewRoofData.ElementTypeId.setElement(pRoof.GetTypeId());

                            pNewRoofData.Id = pCalculationTypeData.BuildingData.NextDataID;
                            // Unlike the full path, this id is NextDataID plus the
                            // kFirstViewportFormsId offset.
                            pNewRoofData.Id += (int)ReservedId.kFirstViewportFormsId;
                        }

                        {
                            // Resolves the element behind the id just stored, so pRoofType holds
                            // the roof element itself and is what the naming calls receive.
                            pRoofType = pNewRoofData.ElementId.getElement();

                            // In-place roofs take the next in-place number and are named by
                            // formatElementName. Others take the next regular number and the
                            // category, family and type format, here with the flag true where the
                            // full path passes false.
                            if (pCacheRoofData.IsInPlace) {
                                nInPlaceRoofIndex = nInPlaceRoofIndex + 1;
                                strRoofName = "";
                                BrxBuildingBookManager.instance().formatElementName(pRoofType, nInPlaceRoofIndex, ref strRoofName);
                            }
                            else
                            {
                                nRoofIndex = nRoofIndex + 1;

                                strRoofName = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(pRoofType, EElementCategory.kRoofsBasic, true, nRoofIndex);
                            }
                        }

                        pNewRoofData.setFieldValue(0, strRoofName);
                        
                        pNewRoofData.setFieldValue(2, -2.0);
                        pNewRoofData.setFieldValue(3, -2.0);
                        
                        pNewRoofData.setSharedStringLevelType(pRoofType, pRoofLevel, null, pCalculationTypeData.BuildingData);
                        
                        pNewRoofData.ParentData = pCalculationTypeData.BuildingData;

                        pCacheRoofData.Computed = true;
                        pCalculationTypeData.BuildingData.addQuantityData(EElementCategory.kRoofsBasic, pNewRoofData);
                        
                        // Each roof recorded without material increments the context's
                        // InvalidElements counter at index 18.
                        pBuildingBookCalculationContextData.InvalidElements[18] = pBuildingBookCalculationContextData.InvalidElements[18]+1;

                        continue;
                    }

                    // Full computation is reached from the first branch and from the non-skipping
                    // case of the second.
                    pNewRoofData = BrxRoofData.createInstance();

                    if (pNewRoofData == null)
                        continue;

                    { // set roof data
                        pNewRoofData.ElementId.setElement(rRoofId);
                        pNewRoofData.ElementTypeId.setElement(pRoof.GetTypeId());

                        // The id comes straight from NextDataID, without the offset used for the
                        // record without material.
                        pNewRoofData.Id = pCalculationTypeData.BuildingData.NextDataID;

                        pRoofType = pNewRoofData.ElementId.getElement();

                        if (pCacheRoofData.IsInPlace)
                        {
                            nInPlaceRoofIndex = nInPlaceRoofIndex + 1;
                            strRoofName = "";
                            BrxBuildingBookManager.instance().formatElementName(pRoofType, nInPlaceRoofIndex, ref strRoofName);
                        }
                        else
                        {
                            nRoofIndex = nRoofIndex + 1;

                            strRoofName = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(pRoofType, EElementCategory.kRoofsBasic, false, nRoofIndex);
                        }

                        pNewRoofData.setFieldValue(0, strRoofName);

                        // This overload also receives pStructure by reference. pStructure is later
                        // passed on to every layer of this roof.
                        pNewRoofData.setSharedStringLevelType(pRoofType, pRoofLevel, null, pCalculationTypeData.BuildingData, ref pStructure);
                    }

                    // The array read from field 6 after setQuantityId is shared by every layer and
                    // subarea of this roof. computeRoofLayer returns kFail for each layer when
                    // that array is null.
                    pNewRoofData.setQuantityId(pRoofType, true);

                    pNewRoofData.getFieldValue(6, ref pRoofIndexIds);

                    // Slope, ridge height and edge lengths come first. The status of computeRoof
                    // is not checked, so a roof without a valid solid still gets its layers.
                    computeRoof(pRoofType, pNewRoofData, pCacheRoofData, pCalculationTypeData);

                    // The flag is read before it is set. The first run over this cache therefore
                    // passes false, which lets computeRoofLayer add one membrane part to each
                    // membrane layer. Later runs over the same cache pass true and do not add it
                    // again.
                    bMembraneLayerSet = pCacheRoofData.MembraneLayerSet;
                    if (!bMembraneLayerSet)
                        pCacheRoofData.MembraneLayerSet = true;

                    nLayers = pCacheRoofData.Layers.Count;
                    // Layers are processed by index in cache order, and each call adds its layer
                    // records under this roof record.
                    for (j = 0; j < nLayers; j++)
                        computeRoofLayer(pRoofType, pNewRoofData, pCacheRoofData, pRoofIndexIds, pStructure, bMembraneLayerSet, j, pCalculationTypeData);

                    pNewRoofData.ParentData = pCalculationTypeData.BuildingData;

                    // Processes with kCheckForChanges here, whereas computeInvalidRoof processes
                    // with kCreate.
                    pNewRoofData.process(ProcessType.kCheckForChanges, null);

                    // The cache is marked computed and the record added only after all layers are
                    // in place.
                    pCacheRoofData.Computed = true;
                    pCalculationTypeData.BuildingData.addQuantityData(EElementCategory.kRoofsBasic, pNewRoofData);
                }
            }

            // After all roofs, the new roof list is updated against the previous run's list, with
            // the context's property value backup as extra data. The progress bar is completed and
            // the main step advanced even when the update fails.
            using (BrxPropertiesContext pPropertyContext = new BrxPropertiesContext())
            {
                pPropertyContext.ExtraData = pBuildingBookCalculationContextData.PropertyValueBackupArray;

                iRet = pCalculationTypeData.BuildingData.RoofsBasic.update(pQuantityDataArray, pPropertyContext);

                completeProgressBar2();

                makeStep();

                BrxLogManager.instance().WriteLine("BrxAlgorithmBuildingBookRoof::runAlgorithmStandard done");
            }

            return iRet;
        }

        /// <summary>
        /// Appends without any grouping. Fails when either argument is null, otherwise returns the
        /// array's add status.
        /// </summary>
        public ResultStatus addSubarea(Jalranix.BrxData.BrxRoofLayerSubareaData subareaData, Jalranix.BrxData.BrxQuantityDataArray quantityDataArray)
        {
            if (subareaData == null)
                return ResultStatus.kFail;

            if (quantityDataArray == null)
                return ResultStatus.kFail;

            return quantityDataArray.add(subareaData);
        }

        /// <summary>
        /// Merges a new subarea into an existing one when both come from elements of the same
        /// category, family name and element name, their fields 3 to 5 agree within 1e-5, and field
        /// 6 agrees within 1e-4. Example: 0.30000 and 0.300008 in field 3 differ by 8e-6 and still
        /// match, while 0.3 and 0.3002 in field 6 differ by 2e-4 and do not. On a merge it returns
        /// kAreaMerged. Otherwise the subarea is named, appended, and kAreaIncreased is returned.
        /// </summary>
        public ResultStatus groupSubarea(Jalranix.BrxData.BrxRoofLayerSubareaData roofLayerSubareaData, Jalranix.BrxData.BrxQuantityDataArray quantityDataArray)
        {
            BrxRoofLayerSubareaData pComputedRootLayerSubareaData = null;
            Element pRoofElement;
            Element pElementInQuantityArray;
            BrxOutputTotalsData pSubareaTotal;
            double dValue;
            double dComputedValue;
            int nIndex;
            BrxFaceData brxNewFaceData;
            BrxFaceData brxFaceData;
            int nRoofIndex;
            int nCount;
            string strElementName = null;
            string strFamilyType = null;
            BrxIntArray progressArray = null; BrxIntArray pElementIdsArrayInQuantityArray = null;
            ResultStatus iRet;

            // Only the first element of the new subarea is compared. computeSubareas puts exactly
            // one id in it: the roof for a part's own subarea, the insert for a cut.
            pRoofElement = roofLayerSubareaData.ElementIds.getElementAt(0);

            if (pRoofElement == null)
                return ResultStatus.kFail;

            strFamilyType = null;
            BrxUiUtil.getElementFamilyName(pRoofElement, ref strFamilyType);


            nRoofIndex = 0;

            // Linear search in which the first matching entry wins. The index stays below nCount
            // only when the final break was taken.
            nCount = quantityDataArray.size();


            for (; nRoofIndex < nCount; ++nRoofIndex)
            {

                pComputedRootLayerSubareaData = quantityDataArray.getAt(nRoofIndex) as BrxRoofLayerSubareaData;

                pElementInQuantityArray = pComputedRootLayerSubareaData.ElementIds.getElementAt(0);

                if (pElementInQuantityArray == null)
                    continue;

                // Category ids are compared first. Then family name and element name are compared
                // as strings, case-sensitive and culture-aware; two null family names count as
                // equal.
                if (pRoofElement.Category.Id.IntegerValue != pElementInQuantityArray.Category.Id.IntegerValue)
                    continue;

                strElementName = null;
                BrxUiUtil.getElementFamilyName(pElementInQuantityArray, ref strElementName);
                if (string.Compare(strFamilyType, strElementName) != 0 || string.Compare(pRoofElement.Name, pElementInQuantityArray.Name) != 0)
                    continue;

                // Field 6 is checked last and with the looser 1e-4 tolerance, and only its match
                // ends the search.
                dValue = 0.0;
                dComputedValue = 0.0;
                roofLayerSubareaData.getFieldValue(3, ref dValue);
                pComputedRootLayerSubareaData.getFieldValue(3, ref dComputedValue);

                if (Math.Abs(dValue - dComputedValue) > 1.0e-5)
                    continue;

                roofLayerSubareaData.getFieldValue(4, ref dValue);
                pComputedRootLayerSubareaData.getFieldValue(4, ref dComputedValue);

                if (Math.Abs(dValue - dComputedValue) > 1.0e-5)
                    continue;

                roofLayerSubareaData.getFieldValue(5, ref dValue);
                pComputedRootLayerSubareaData.getFieldValue(5, ref dComputedValue);

                if (Math.Abs(dValue - dComputedValue) > 1.0e-5)
                    continue;

                roofLayerSubareaData.getFieldValue(6, ref dValue);
                pComputedRootLayerSubareaData.getFieldValue(6, ref dComputedValue);

                if (Math.Abs(dValue - dComputedValue) <= 1.0e-4)
                    break;
            }

            if (nRoofIndex < nCount)
            {
                // The existing entry gains the new subarea's element id, so a grouped subarea
                // lists every contributing element.
                pComputedRootLayerSubareaData.ElementIds.add(pRoofElement.Id);

                progressArray = null; pElementIdsArrayInQuantityArray = null;
                // The field 7 int arrays are merged. A sorted target array takes the new ids with
                // addSorted to stay ordered; any other array has them appended. When either side
                // has no array, nothing is merged.
                roofLayerSubareaData.getFieldValue(7, ref progressArray);
                pComputedRootLayerSubareaData.getFieldValue(7, ref pElementIdsArrayInQuantityArray);
                if (progressArray != null && pElementIdsArrayInQuantityArray != null)
                {
                    BrxIntSortedArray intSortedArr = pElementIdsArrayInQuantityArray  as BrxIntSortedArray;
                    if(intSortedArr != null)
                        intSortedArr.addSorted(progressArray);
                    else
                        pElementIdsArrayInQuantityArray.AddRange(progressArray);
                }

                // Faces and solids are copied over only when the new subarea has at least one with
                // a non-null first entry. Copying the solids also appends the matching
                // SolidSolids.
                if (roofLayerSubareaData.Faces != null && roofLayerSubareaData.Faces.Count > 0 && roofLayerSubareaData.Faces[0] != null)
                {
                    pComputedRootLayerSubareaData.Faces.copyFrom(roofLayerSubareaData.Faces);
                }

                if (roofLayerSubareaData.Solids != null && roofLayerSubareaData.Solids.Count > 0 && roofLayerSubareaData.Solids[0] != null)
                {
                    pComputedRootLayerSubareaData.Solids.copyFrom(roofLayerSubareaData.Solids);
                    pComputedRootLayerSubareaData.SolidSolids.AddRange( roofLayerSubareaData.SolidSolids);
                }

                if (roofLayerSubareaData.FacesExteriorSurface != null)
                {
                    // Each exterior and interior face is added as a new BrxFaceData copied from
                    // the source face. nRoofIndex is reused as the counter because the search
                    // result is no longer needed on this path.
                    for (nRoofIndex = 0; nRoofIndex < roofLayerSubareaData.FacesExteriorSurface.Count; nRoofIndex++)
                    {
                        brxFaceData = roofLayerSubareaData.FacesExteriorSurface[nRoofIndex];

                        if (brxFaceData == null)
                            continue;

                        brxNewFaceData = new BrxFaceData();

                        if (brxNewFaceData == null)
                            continue;

                        brxNewFaceData.copyFrom(brxFaceData);

                        pComputedRootLayerSubareaData.FacesExteriorSurface.Add(brxNewFaceData);
                    }
                }

                if (roofLayerSubareaData.FacesInteriorSurface != null)
                {
                    for (nRoofIndex = 0; nRoofIndex < roofLayerSubareaData.FacesInteriorSurface.Count; nRoofIndex++)
                    {
                        brxFaceData = roofLayerSubareaData.FacesInteriorSurface[nRoofIndex];

                        if (brxFaceData == null)
                            continue;

                        brxNewFaceData = new BrxFaceData();

                        if (brxNewFaceData == null)
                            continue;

                        brxNewFaceData.copyFrom(brxFaceData);

                        pComputedRootLayerSubareaData.FacesInteriorSurface.Add(brxNewFaceData);
                    }
                }


                // Field 0 of the existing entry goes up by one per merge.
                nIndex = 0;
                pComputedRootLayerSubareaData.getFieldValue(0, ref nIndex);

                nIndex = nIndex+1;
                pComputedRootLayerSubareaData.setFieldValue(0, nIndex);

                return ResultStatus.kAreaMerged;
            }

            // For an unmatched subarea, the totals entry for the category's element name in
            // mSubareaNames counts the subareas that category has named. Its Count is raised first
            // and then used as the number in the name, so the first one gets 1. Without an entry,
            // field 1 is left as it was set.
            pSubareaTotal = BrxOutputTotalsData.getTotalFromMap(BrxUiCmnStringResources.instance().getElementNameByCategory(pRoofElement), mSubareaNames);

            if (pSubareaTotal != null)
            {
                strElementName = null;
                nIndex = pSubareaTotal.Count + 1;
                pSubareaTotal.Count = nIndex;
                BrxBuildingBookManager.instance().formatElementName(pRoofElement, nIndex, ref strElementName);

                roofLayerSubareaData.setFieldValue(1, strElementName);
            }

            // The add status in iRet is not passed on; kAreaIncreased is returned either way.
            iRet = addSubarea(roofLayerSubareaData, quantityDataArray);

            return ResultStatus.kAreaIncreased;
        }

        /// <summary>
        /// Builds the layer records for one cached layer in three steps. It adds a membrane part
        /// when needed and makes sure the layer's unsubtracted solid and its exterior and interior
        /// faces exist. It then writes one layer record with subareas for each part that is present
        /// and not excluded. Returns kFail on a missing roof cache, calculation type, layer entry
        /// or quantity id array, otherwise kOk, also when parts were skipped. nLayerIndex must be a
        /// valid index into cacheRoofData.Layers.
        /// </summary>
        protected ResultStatus computeRoofLayer(Element elemRoof, BrxRoofData roofData, BrxCacheRoofData cacheRoofData, BrxIntArray roofQIds, CompoundStructure structure, [MarshalAs(UnmanagedType.U1)] bool bMembraneLayerSet, int nLayerIndex, BrxBuildingBookCalculationTypeData typeData)
        {
            BrxCacheRoofLayerData pCacheRoofLayerData;
            BrxRoofLayerData pNewRoofLayerData;
            Level pRoofLevel = null;
            int nIndex;
            int nCount;
            BrxCachePartData cachePartData;
            BrxQuantityDataArray quantityDataArray = null;
            BrxCachePartData cacheMembraneLayerData;
            ElementId materialId;

            if (cacheRoofData == null)
                return ResultStatus.kFail;

            if (typeData == null)
                return ResultStatus.kFail;

            pCacheRoofLayerData = cacheRoofData.Layers[nLayerIndex];

            if (pCacheRoofLayerData == null)
                return ResultStatus.kFail;

            if (roofQIds == null)
                return ResultStatus.kFail;

            {   // add a membrane layer
                // A membrane layer gets one extra part flagged IsMembraneLayer. That part has no
                // solid, so its subarea carries zero areas and volume.
                if (pCacheRoofLayerData.TypeLayerData != null && pCacheRoofLayerData.TypeLayerData.isMembraneLayer() &&bMembraneLayerSet==false)
                {
                    cacheMembraneLayerData = new BrxCachePartData();

                    if (cacheMembraneLayerData == null)
                        return ResultStatus.kFail;

                    cacheMembraneLayerData.IsMembraneLayer  = true;

                    pCacheRoofLayerData.Parts.Add(cacheMembraneLayerData);
                }
            }

            {
                if (pCacheRoofLayerData.TypeLayerData != null && !pCacheRoofLayerData.TypeLayerData.isMembraneLayer())
                {
                    // Without a valid unsubtracted layer solid, it is built by uniting the part
                    // solids; while the layer has none yet, the first part's solid united with an
                    // empty solid gives a copy of it to start from.
                    if (!BrxSolid.isValid(pCacheRoofLayerData.SolidWithoutSubstraction) && pCacheRoofLayerData.Parts.Count > 0)
                    {
                        for (nIndex = 0, nCount = pCacheRoofLayerData.Parts.Count; nIndex < nCount; nIndex++)
                        {
                            cachePartData = pCacheRoofLayerData.Parts[nIndex];

                            if (cachePartData != null && cachePartData.SolidWithoutSubstraction != null)
                                pCacheRoofLayerData.SolidWithoutSubstraction = cachePartData.SolidWithoutSubstraction.boolOper(pCacheRoofLayerData.SolidWithoutSubstraction ?? new BrxSolid(), BrxEnums.BrxBoolOperType.kBoolOperUnite);
                        }
                    }

                    // The exterior and interior faces found here are what computeSubareas later
                    // measures each part and cut against. For a typed membrane layer none are
                    // computed.
                    if (BrxSolid.isValid(pCacheRoofLayerData.SolidWithoutSubstraction))
                    {
                        getSolidFaces(elemRoof, pCacheRoofLayerData.SolidWithoutSubstraction, pCacheRoofLayerData.TypeLayerData.Thickness, true, pCacheRoofLayerData.ExteriorFacesWS);
                        getSolidFaces(elemRoof, pCacheRoofLayerData.SolidWithoutSubstraction, pCacheRoofLayerData.TypeLayerData.Thickness, false, pCacheRoofLayerData.InteriorFacesWS);
                    }
                }
                else if (pCacheRoofLayerData.TypeLayerData == null)
                {
                    // A layer without type layer data only uses a solid it already has, and
                    // filters faces with zero thickness, which keeps faces by normal direction
                    // alone.
                    if (BrxSolid.isValid(pCacheRoofLayerData.SolidWithoutSubstraction))
                    {
                        getSolidFaces(elemRoof, pCacheRoofLayerData.SolidWithoutSubstraction, 0.0, true, pCacheRoofLayerData.ExteriorFacesWS);
                        getSolidFaces(elemRoof, pCacheRoofLayerData.SolidWithoutSubstraction, 0.0, false, pCacheRoofLayerData.InteriorFacesWS);
                    }
                }
            }

            {   // create part data

                // Parts.Count is taken once, after any membrane part was added above, so that part
                // gets its own layer record.
                for (nIndex = 0, nCount = pCacheRoofLayerData.Parts.Count; nIndex < nCount; nIndex++)
                {
                    cachePartData = pCacheRoofLayerData.Parts[nIndex];

                    if (cachePartData == null)
                        continue;

                    if (cachePartData.IsExcluded)
                        continue;


                    {       // set data
                        {
                            pNewRoofLayerData = BrxRoofLayerData.createInstance();

                            if (pNewRoofLayerData == null)
                                continue;
                        }


                        // quantityDataArray is re-read from the roof's field 1 for each part.
                        // Later in the same iteration it is overwritten with the new layer's own
                        // field 1 list, into which the subareas go.
                        roofData.getFieldValue(1, ref quantityDataArray);

                        if (quantityDataArray == null)
                            continue;

                        {
                            pNewRoofLayerData.Id = typeData.BuildingData.NextDataID;
                            pNewRoofLayerData.IsFromOriginalPart = cacheRoofData.OriginalWithParts;
                            pNewRoofLayerData.IsInPlace = cacheRoofData.IsInPlace;
                            // Layer numbers run on per roof across all its layers and parts, and
                            // restart when the roof changes; see getRoofLayerPartIndex.
                            pNewRoofLayerData.LayerIndex = getRoofLayerPartIndex( elemRoof.Id);
                            pNewRoofLayerData.PartConstruction = "";

                            // Typed layers record their layer function. Untyped layers record the
                            // part's construction string instead.
                            if (pCacheRoofLayerData.TypeLayerData != null)
                                pNewRoofLayerData.LayerFunction = (byte)pCacheRoofLayerData.TypeLayerData.Function;
                            else
                                pNewRoofLayerData.PartConstruction = cachePartData.Construction;

                            // Choosing the material: for roofs originally with parts, the part's
                            // material if it has one. For in-place roofs whose part has a
                            // material, that material. In every other case, the material from the
                            // original part, or else the type layer's material, which is null when
                            // there is no type layer.
                            if (cacheRoofData.OriginalWithParts)
                            {
                                if (cachePartData.Material != null)
                                    pNewRoofLayerData.setFieldValue(0, cachePartData.Material.ElementId);
                            }
                            else if (cacheRoofData.IsInPlace && cachePartData.Material != null)
                            {
                                pNewRoofLayerData.setFieldValue(0, cachePartData.Material.ElementId);
                            }
                            else
                            {
                                if (cachePartData.MaterialFromOriginalPart != null)
                                    materialId = cachePartData.MaterialFromOriginalPart.ElementId;
                                else
                                    materialId = pCacheRoofLayerData.TypeLayerData?.MaterialId.ElementId;

                                pNewRoofLayerData.setFieldValue(0, materialId);
                            }
                            
                            pNewRoofLayerData.setFieldValue(5, false);
                            pNewRoofLayerData.setFieldValue(6, 2);

                            // Parts of a roof originally with parts remember the first of their
                            // part element ids.
                            if (cacheRoofData.OriginalWithParts && cachePartData.PartIds != null && cachePartData.PartIds.Size > 0)
                                pNewRoofLayerData.OriginalPartElement.setElement( cachePartData.PartIds.getElementIdAt(0));
                        }

                        {
                            // The parent is set before the record is added to the roof's layer
                            // list and before subareas are computed under it.
                            pNewRoofLayerData.ParentData = roofData;


                            quantityDataArray.add(pNewRoofLayerData);

                            pNewRoofLayerData.getFieldValue(1, ref quantityDataArray);

                            if (quantityDataArray == null)
                                continue;
                        }

                        {   // set subareas
                            { 
                                // The level is fetched anew for each part from the roof element.
                                pRoofLevel = null;
                                BrxUtil.getLevel(elemRoof, ref pRoofLevel);

                                computeSubareas(cacheRoofData, pNewRoofLayerData, cachePartData, quantityDataArray, pCacheRoofLayerData, pRoofLevel, roofQIds);
                            }

                            // calculateAllFieldValues runs only once this part's subareas are
                            // added to the layer.
                            pNewRoofLayerData.calculateAllFieldValues(null, null);
                        }
                    }

                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Roof-wide values before the layers: the slope, the ridge height (highest point of the
        /// roof above its level) and the edge lengths of its upward faces. An edge on one face
        /// only is an eave when level and a gable when sloped; an edge shared by two faces is a
        /// ridge when level, else a hip where the faces meet convex and a valley where they meet
        /// concave.
        /// </summary>
        protected ResultStatus computeRoof(Element elemRoof, BrxRoofData roofData, BrxCacheRoofData cacheRoofData, BrxBuildingBookCalculationTypeData typeData)
        {
            // Any null argument gives kFail. A roof that is not a RoofBase keeps no slope but
            // still gets the geometric values.
            if (elemRoof == null || roofData == null || cacheRoofData == null || typeData == null)
                return ResultStatus.kFail;

            RoofBase roof = elemRoof as RoofBase;
            if (roof != null)
                roofData.setFieldValue((int)BrxRoofData.EFields.kSlope, BrxGeometryUtils.getSlopeAngle(roof));

            // The unsubtracted solid is preferred and the cut solid is the fallback. With neither
            // valid, the method returns kOk with only the slope set.
            BrxSolid solid = cacheRoofData.SolidWithoutSubtractions;
            if (!BrxSolid.isValid(solid))
                solid = cacheRoofData.Solid;
            if (!BrxSolid.isValid(solid))
                return ResultStatus.kOk;

            Level level = null;
            BrxUtil.getLevel(elemRoof, ref level);
            // Example: a solid reaching Z = 12.5 on a level at elevation 3.0 gives 9.5. Without a
            // level, the absolute top Z is stored.
            roofData.setFieldValue((int)BrxRoofData.EFields.kRidgeHeight, solid.BoundingBox.Max.Z - (level != null ? level.Elevation : 0.0));

            // Gable, eave, ridge, hip and valley, in this order.
            double[] lengths = new double[5];
            BrxFaceData[] edgeFaces = { roofData.FaceGableLength, roofData.FaceEaveLength, roofData.FaceRidgeLength, roofData.FaceHipRafterLength, roofData.FaceValleyLength };
            foreach (BrxFaceData edgeFace in edgeFaces)
            {
                // Each edge kind collects its curves in the GridLines of its face record. Missing
                // lists are created first, so the Append calls below do not meet null.
                if (edgeFace.GridLines == null)
                    edgeFace.GridLines = new CurveArray();
            }
            using (FaceArray faces = new FaceArray())
            using (CurveArrArray loops = new CurveArrArray())
            {
                // One loop list per face, with the face it came from.
                List<Face> loopFaces = new List<Face>();
                // Every loop of each face is appended to loops, and its face to loopFaces at the
                // same index, so loops[i] belongs to loopFaces[i].
                solid.getTopBottomSolidFaces(true, faces);
                foreach (Face face in faces)
                {
                    CurveArrArray faceLoops = new CurveArrArray();
                    BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, false, ref faceLoops);
                    foreach (CurveArray loop in faceLoops)
                    {
                        loops.Append(loop);
                        loopFaces.Add(face);
                    }
                }
                for (int i = 0; i < loops.Size; i++)
                {
                    foreach (Curve curve in loops[i])
                    {
                        // An edge is level when both end points and the midpoint have equal Z
                        // under BrxUtilDb.compare. Checking the midpoint keeps an arc that rises
                        // between equal-height ends from counting as level.
                        bool bLevel = BrxUtilDb.compare(curve.GetEndPoint(0).Z, curve.GetEndPoint(1).Z) == CompareStatus.kEquals && BrxUtilDb.compare(curve.GetEndPoint(0).Z, curve.Evaluate(0.5, true).Z) == CompareStatus.kEquals;
                        int nOther = -1;
                        // Looks for the same edge on any other loop with a 0.01 tolerance. The
                        // first matching loop is taken and the search stops there.
                        for (int j = 0; j < loops.Size && nOther < 0; j++)
                        {
                            if (j == i)
                                continue;
                            foreach (Curve otherCurve in loops[j])
                            {
                                if (BrxGeometryUtils.areCurvesEqualTol(curve, otherCurve, 0.01))
                                {
                                    nOther = j;
                                    break;
                                }
                            }
                        }
                        int nKind;
                        if (nOther < 0)
                            nKind = bLevel ? 1 : 0;
                        else if (nOther < i)
                            continue; // a shared edge is counted from the first of its two faces
                        else if (bLevel)
                            nKind = 2;
                        else
                        {
                            // The faces meet convex when this face lies below the other face's plane.
                            Face otherFace = loopFaces[nOther];
                            // The convex test takes the vector from the edge midpoint to this
                            // face's point at its UV-box centre and dots it with the other face's
                            // normal at its UV-box centre. Example: edge midpoint (0,0,10), face
                            // point (-2,0,8), other normal (0.7,0,0.7): (-2,0,-2)·n = -2.8 < 0, so
                            // the edge is a hip (3). A positive or zero product makes it a valley
                            // (4).
                            BoundingBoxUV box = loopFaces[i].GetBoundingBox();
                            BoundingBoxUV otherBox = otherFace.GetBoundingBox();
                            XYZ point = loopFaces[i].Evaluate(0.5 * (box.Min + box.Max));
                            XYZ otherNormal = otherFace.ComputeNormal(0.5 * (otherBox.Min + otherBox.Max));
                            nKind = (point - curve.Evaluate(0.5, true)).DotProduct(otherNormal) < 0.0 ? 3 : 4;
                        }
                        // The curve joins its kind's grid lines and its length is added to that
                        // kind's total. For example, an unshared level edge 6.0 long adds 6.0 to
                        // the eave length.
                        edgeFaces[nKind].GridLines.Append(curve);
                        lengths[nKind] += curve.Length;
                    }
                }
            }
            roofData.setFieldValue((int)BrxRoofData.EFields.kGableLength, lengths[0]);
            roofData.setFieldValue((int)BrxRoofData.EFields.kEaveLength, lengths[1]);
            roofData.setFieldValue((int)BrxRoofData.EFields.kRidgeLength, lengths[2]);
            roofData.setFieldValue((int)BrxRoofData.EFields.kHipRafterLength, lengths[3]);
            roofData.setFieldValue((int)BrxRoofData.EFields.kValleyLength, lengths[4]);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The part's own subarea (its solid without subtractions), then one subtracted subarea per
        /// insert whose opening body cuts the part. The exterior and interior surfaces are where each
        /// solid touches the layer's exterior and interior faces. A membrane part has no solid and
        /// keeps zero values.
        /// </summary>
        protected ResultStatus computeSubareas(BrxCacheRoofData cacheRoofData, BrxRoofLayerData layerData, BrxCachePartData cachePartData, BrxQuantityDataArray quantityDataArray, BrxCacheRoofLayerData cacheLayerData, Level level, BrxIntArray roofQIds)
        {
            if (cacheRoofData == null || layerData == null || cachePartData == null || quantityDataArray == null || cacheLayerData == null)
                return ResultStatus.kFail;

            // The roof element and the current building data are taken from the cache and the
            // global calculation context, not from the arguments.
            Element elemRoof = cacheRoofData.Element;
            BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (elemRoof == null || contextData == null || contextData.CurrentCalculationType == null)
                return ResultStatus.kFail;
            BrxBuildingData buildingData = contextData.CurrentCalculationType.BuildingData;

            // Untyped layers record thickness 0.
            double dThickness = 0.0;
            if (cacheLayerData.TypeLayerData != null)
                dThickness = cacheLayerData.TypeLayerData.Thickness;

            // The part itself first, then the cut of each insert inside it.
            List<BrxSolid> solids = new List<BrxSolid>();
            List<ElementId> elementIds = new List<ElementId>();
            // Index 0 always holds the part's own solid. It is added even when null or invalid, so
            // a membrane part still gets a subarea with zeros. Cuts are only sought for a valid
            // solid.
            solids.Add(cachePartData.SolidWithoutSubstraction);
            elementIds.Add(elemRoof.Id);
            if (BrxSolid.isValid(cachePartData.SolidWithoutSubstraction))
            {
                // Each cut is paired with its insert's element id, so groupSubarea groups the cut
                // subarea by the insert element rather than the roof.
                foreach ((BrxCacheInsertData insertData, BrxSolid cut) in BrxLayerSubareaUtil.getInsertCuts(cacheRoofData.Inserts, cachePartData.SolidWithoutSubstraction))
                {
                    solids.Add(cut);
                    elementIds.Add(insertData.Element.Id);
                }
            }

            for (int n = 0; n < solids.Count; n++)
            {
                BrxRoofLayerSubareaData subareaData = BrxRoofLayerSubareaData.createInstance();
                if (subareaData == null)
                    continue;
                subareaData.Id = buildingData.NextDataID;
                subareaData.ElementIds.add(elementIds[n]);
                subareaData.ParentData = layerData;

                double dExterior = 0.0, dInterior = 0.0, dVolume = 0.0;
                if (BrxSolid.isValid(solids[n]))
                {
                    // Side 0 measures against the layer's exterior faces and side 1 against its
                    // interior faces. Each side starts its area at 0.0 because
                    // getTouchingFacesSurface adds to it.
                    for (int side = 0; side < 2; side++)
                    {
                        bool bExterior = side == 0;
                        double dArea = 0.0;
                        List<CurveArrArray> faceCurvesTouching = new List<CurveArrArray>();
                        List<Curve> faceCurves = new List<Curve>();
                        List<XYZ> faceNormals = new List<XYZ>();
                        FaceArray extraFaces = new FaceArray();
                        getTouchingFacesSurface(solids[n], bExterior ? cacheLayerData.ExteriorFacesWS : cacheLayerData.InteriorFacesWS, ref dArea, faceCurvesTouching, faceCurves, faceNormals, extraFaces);
                        for (int i = 0; i < faceCurvesTouching.Count && i < faceCurves.Count; i++)
                        {
                            // Entries with a null reference curve or normal are not added as face
                            // records, but their area is still in dArea.
                            if (faceCurves[i] != null && faceNormals[i] != null)
                                subareaData.addFacesSurface(faceCurvesTouching[i], faceCurves[i], faceNormals[i], EFaceType.kElementSlice, bExterior);
                        }
                        // Faces returned as extra have no reference curve and are added with a
                        // null loop list; their area is also in dArea.
                        foreach (Face extraFace in extraFaces)
                            subareaData.addFacesSurfaceExtra(null, extraFace, EFaceType.kElementSlice, bExterior);
                        if (bExterior)
                            dExterior = dArea;
                        else
                            dInterior = dArea;
                    }
                    dVolume = solids[n].Volume;
                    subareaData.setGeometry(solids[n], false);
                }

                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kCount, 1);
                // An opening is subtracted from the layer total.
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kSign, n == 0);
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kThickness, dThickness);
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kExteriorSurface, dExterior);
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kInteriorSurface, dInterior);
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kVolume, dVolume);
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kQuantityId, roofQIds);
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kIgnore, false);
                // Quantity type 3 marks the part's own subarea and 5 an insert cut;
                // computeInvalidRoof also uses 3 for its default subarea.
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kQuantityType, n == 0 ? 3 : 5);
                // groupSubarea either merges into an equal subarea already under this layer or
                // appends a newly named one; its status is not checked.
                groupSubarea(subareaData, quantityDataArray);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Only checks its inputs and creates nothing. It returns kFail for any null argument or
        /// roof element. It also fails for a part that is not a membrane part and has no
        /// unsubtracted solid, on a roof that is neither in place nor computed. Otherwise it
        /// returns kOk.
        /// </summary>
        protected ResultStatus computeRoofLayerGeometry(BrxCacheRoofData cacheRoofData, BrxCacheRoofLayerData cacheLayerData, BrxCachePartData cachePartData, [MarshalAs(UnmanagedType.U1)] bool bIsSinglePartModified)
        {

            if (cacheRoofData == null)
                return ResultStatus.kFail;

            if (cachePartData == null)
                return ResultStatus.kFail;

            if (cacheLayerData == null)
                return ResultStatus.kFail;

            if (cacheRoofData.Element == null)
                return ResultStatus.kFail;

            Element element = cacheRoofData.Element;

        

            if (!cachePartData.IsMembraneLayer && !cacheRoofData.IsInPlace && !cacheRoofData.Computed && cachePartData.SolidWithoutSubstraction == null)
                return ResultStatus.kFail;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes a record for a roof that cannot be measured geometrically, as the roof soffit
        /// step does: each layer gets one default subarea filled from the cached part values or
        /// from the roof's material area and volume (the area stands for both layer faces). The
        /// shared index is pre-incremented to number the name.
        /// </summary>
        protected ResultStatus computeInvalidRoof(BrxCacheRoofData cacheRoofData, BrxBuildingData buildingData, ref int roofIndex)
        {
            // A null cache or building data returns kError, not the kFail used by the other
            // methods.
            if (cacheRoofData == null || buildingData == null)
                return ResultStatus.kError;

            BrxQuantityDataArray quantityDataArray = null;
            BrxIntArray arrAffectedIndexes = null;
            CompoundStructure structure = null;
            Level level = null;
            Element element = cacheRoofData.Element;
            BrxRoofData roofData = BrxRoofData.createInstance();
            if (roofData == null || element == null)
                return ResultStatus.kError;

            roofData.ElementId.setElement(element.Id);
            roofData.ElementTypeId.setElement(element.GetTypeId());
            roofData.Id = buildingData.NextDataID;
            // In-place roofs are numbered and named here like regular ones, through the shared
            // regular index.
            string name = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(element, EElementCategory.kRoofsBasic, false, ++roofIndex);
            roofData.setFieldValue((int)BrxRoofData.EFields.kName, name);
            BrxUtil.getLevel(element, ref level);
            roofData.setSharedStringLevelType(element, level, null, buildingData, ref structure);
            roofData.setQuantityId(element, true);
            // The quantity ids read here go to every default subarea of this roof.
            roofData.getFieldValue((int)BrxRoofData.EFields.kQuantityId, ref arrAffectedIndexes);

            foreach (BrxCacheRoofLayerData cacheLayerData in cacheRoofData.Layers)
            {
                if (cacheLayerData == null)
                    continue;
                BrxRoofLayerData layerData = BrxRoofLayerData.createInstance();
                if (layerData == null)
                    continue;
                // Re-read for each layer because the same variable is switched to the layer's
                // subarea list further down.
                roofData.getFieldValue((int)BrxRoofData.EFields.kLayers, ref quantityDataArray);
                if (quantityDataArray == null)
                    continue;
                layerData.Id = buildingData.NextDataID;
                layerData.IsFromOriginalPart = cacheRoofData.OriginalWithParts;
                layerData.IsInPlace = cacheRoofData.IsInPlace;
                layerData.LayerIndex = getRoofLayerPartIndex(element.Id);
                layerData.PartConstruction = "";
                if (cacheLayerData.TypeLayerData != null)
                {
                    layerData.LayerFunction = (byte)cacheLayerData.TypeLayerData.Function;
                    layerData.setFieldValue((int)BrxRoofLayerData.EFields.kMaterial, cacheLayerData.TypeLayerData.MaterialId.ElementId);
                }
                layerData.setFieldValue((int)BrxRoofLayerData.EFields.kIgnore, false);
                layerData.setFieldValue((int)BrxRoofLayerData.EFields.kQuantityType, 2);
                layerData.ParentData = roofData;
                quantityDataArray.add(layerData);
                layerData.getFieldValue((int)BrxRoofLayerData.EFields.kSubareas, ref quantityDataArray);
                if (quantityDataArray == null)
                    continue;

                BrxRoofLayerSubareaData subareaData = BrxRoofLayerSubareaData.createInstance();
                if (subareaData == null)
                    continue;
                subareaData.Id = buildingData.NextDataID;
                subareaData.ElementIds.add(element.Id);
                double dArea = 0.0;
                double dVolume = 0.0;
                double dThickness = 0.0;
                // Only the first cached part's area and volume are used. Without parts, the area
                // and volume for the type layer's material are read from the roof element, with
                // paint materials not counted. With neither, both stay 0.0.
                if (cacheLayerData.Parts.Count > 0)
                {
                    dArea = cacheLayerData.Parts[0].Area;
                    dVolume = cacheLayerData.Parts[0].Volume;
                }
                else if (cacheLayerData.TypeLayerData != null && cacheLayerData.TypeLayerData.MaterialId != null)
                {
                    dArea = element.GetMaterialArea(cacheLayerData.TypeLayerData.MaterialId.ElementId, false);
                    dVolume = element.GetMaterialVolume(cacheLayerData.TypeLayerData.MaterialId.ElementId);
                }
                if (cacheLayerData.TypeLayerData != null)
                    dThickness = cacheLayerData.TypeLayerData.Thickness;

                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kCount, 1);
                BrxUiCmnStringResources.instance();
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kName, BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kBbDefaultSubareaLabel));
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kSign, true);
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kThickness, dThickness);
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kExteriorSurface, dArea);
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kInteriorSurface, dArea);
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kVolume, dVolume);
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kQuantityId, arrAffectedIndexes);
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kIgnore, false);
                subareaData.setFieldValue((int)BrxRoofLayerSubareaData.EFields.kQuantityType, 3);
                subareaData.ParentData = layerData;
                // addSubarea appends without grouping, so each layer record made here holds one
                // default subarea.
                addSubarea(subareaData, quantityDataArray);
                layerData.calculateAllFieldValues(null, null);
            }
            roofData.ParentData = buildingData;
            // Processes with kCreate, while the full path uses kCheckForChanges. The cache is
            // marked computed before the record is added, and the add status is returned.
            roofData.process(ProcessType.kCreate, null);
            cacheRoofData.Computed = true;
            return buildingData.addQuantityData(EElementCategory.kRoofsBasic, roofData);
        }

        /// <summary>
        /// Returns true as soon as one layer shows material. A layer with parts counts only through
        /// its first part's volume above 1e-6. A layer without parts needs type layer data with a
        /// material other than the book's no-material element, and roof volume for that material
        /// above 1e-6. Example: a single layer whose first part has volume 5e-7 gives false even if
        /// its type material has volume. Empty or null layers give false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool hasMaterialData(BrxCacheRoofData cacheRoofData)
        {
            if (cacheRoofData == null)
                return false;

            BrxCacheLayerData cacheLayerData;

            // elemRoof is only read for layers without parts.
            Element elemRoof = cacheRoofData.Element;

            foreach (BrxCacheRoofLayerData layerCacheData in cacheRoofData.Layers)
            {
                cacheLayerData = layerCacheData;

                if (cacheLayerData == null)
                    continue;

                if (cacheLayerData.Parts.Count > 0)
                {
                    if (cacheLayerData.Parts[0].Volume > 1.0e-6)
                        return true;
                }
                else if (cacheLayerData.TypeLayerData != null && cacheLayerData.TypeLayerData.MaterialId != null && cacheLayerData.TypeLayerData.MaterialId.ElementId.IntegerValue != BrxBuildingBookManager.instance().NoMaterialElement.Id.IntegerValue && elemRoof.GetMaterialVolume(cacheLayerData.TypeLayerData.MaterialId.ElementId) > 1.0e-6)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The faces of a roof layer solid on its exterior (upward) or interior (downward) side.
        /// Faces narrower than the layer thickness (the edge faces across the layer) are left out.
        /// </summary>
        protected ResultStatus getSolidFaces(Element elemRoof, BrxSolid solid, double dThickness, bool bExterior, FaceArray faces)
        {
            if (elemRoof == null || solid == null || faces == null)
                return ResultStatus.kInvalidInput;
            FaceArray solidFaces = solid.getFaceArray();
            if (solidFaces == null)
                return ResultStatus.kInvalidInput;
            foreach (Face face in solidFaces)
            {
                if (face == null)
                    continue;
                BoundingBoxUV box = face.GetBoundingBox();
                // The normal is taken at the centre of the face's UV box. Under
                // BrxUtilDb.isBigger, exterior faces need a Z component greater than 0 and
                // interior faces one less than 0, so vertical faces belong to neither side.
                XYZ normal = face.ComputeNormal(0.5 * (box.Min + box.Max));
                if (bExterior ? !BrxUtilDb.isBigger(normal.Z, 0.0) : !BrxUtilDb.isBigger(0.0, normal.Z))
                    continue;
                if (dThickness > 0.0)
                {
                    // Area divided by the longest edge approximates the face's width. Example: a
                    // 10 by 0.2 edge face has area 2 and width 0.2, so it is dropped for thickness
                    // 0.25; a 10 by 5 face gives 5 and is kept. Faces with no measurable edge are
                    // kept.
                    double dLongestEdge = 0.0;
                    foreach (EdgeArray loop in face.EdgeLoops)
                        foreach (Edge edge in loop)
                            dLongestEdge = Math.Max(dLongestEdge, edge.ApproximateLength);
                    if (dLongestEdge > 0.0 && !BrxUtilDb.isBigger(face.Area / dLongestEdge, dThickness))
                        continue;
                }
                // Faces are appended, so anything already in the array stays.
                faces.Append(face);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Measures where solid1 touches faces2. dArea is increased, not set, by each touching
        /// face's area and each extra face's area. faceCurvesTouching, faceCurves and faceNormals
        /// are cleared and refilled in step, one entry per touching face; extraFaces is filled by
        /// the helper and not cleared here. Returns kFail on null inputs, otherwise the helper's
        /// status.
        /// </summary>
        public ResultStatus getTouchingFacesSurface(BrxSolid solid1, FaceArray faces2, ref double dArea, IList<CurveArrArray> faceCurvesTouching, IList<Curve> faceCurves, IList<XYZ> faceNormals, FaceArray extraFaces)
        {
            if (solid1 == null)
                return ResultStatus.kFail;

            if (faces2 == null)
                return ResultStatus.kFail;

            if (faceCurvesTouching == null)
                return ResultStatus.kFail;

            if (faceCurves == null)
                return ResultStatus.kFail;

            if (faceNormals == null)
                return ResultStatus.kFail;


            faceCurvesTouching.Clear();
            faceCurves.Clear();
            faceNormals.Clear();


            List<double> faceAreaTouching;
            CurveArrArray faceCurvesTouchingEnt;
            Curve faceCurvesEnt;
            XYZ faceNormal;
            Line line;
            ResultStatus iRet;


            faceAreaTouching = new List<double>();

            iRet = BrxGeometryUtils.keepFirstFacesThatAreOnSecondFacesTouching(solid1, faces2, faceAreaTouching, faceCurvesTouching, extraFaces);

            // Touching areas and per-face data are used only when the helper returned as many
            // areas as curve lists; otherwise only the extra faces add area.
            if (faceAreaTouching.Count == faceCurvesTouching.Count)
            {
                for (int nFace = 0, nCount = faceAreaTouching.Count; nFace < nCount; nFace++)
                {
                    dArea += faceAreaTouching[nFace];

                    faceCurvesTouchingEnt = faceCurvesTouching[nFace];

                    faceCurvesEnt = null;
                    faceNormal = null;

                    // A reference curve and an in-plane normal are built only when the first loop
                    // has at least two curves. Otherwise null entries keep the three lists aligned
                    // by index.
                    if (faceCurvesTouchingEnt != null && faceCurvesTouchingEnt.Size > 0 && faceCurvesTouchingEnt[0].Size > 1)
                    {
                        BrxGeometryUtils.getPlaneNormalFromCurves(faceCurvesTouchingEnt, ref faceNormal);

                        faceCurvesEnt = faceCurvesTouchingEnt[0][0];

                        // An arc lying in the face plane, with its normal parallel to the face
                        // normal, is replaced by the straight chord between its end points, so the
                        // direction below is the chord's.
                        if (faceCurvesEnt.GetType() == typeof(Arc))
                        {
                            if (BrxGeometryUtils.isVectorsParallel(faceNormal, ((Arc)faceCurvesEnt).Normal))
                            {
                                line = null;
        
                                BrxGeometryUtils.createNewLine(faceCurvesEnt.GetEndPoint(0), faceCurvesEnt.GetEndPoint(1), ref line);

                                if (line != null)
                                    faceCurvesEnt = line;
                            }
                        }

                        // The reference curve's direction crossed with the plane normal gives a
                        // unit vector in the face plane at right angles to that curve. Example: a
                        // curve along X in a plane with normal Z gives X × Z = -Y.
                        faceNormal = (faceCurvesEnt.GetEndPoint(1) - faceCurvesEnt.GetEndPoint(0)).Normalize().CrossProduct(faceNormal).Normalize();
                    }

                    faceCurves.Add(faceCurvesEnt);
                    faceNormals.Add(faceNormal);
                }
            }

            // Faces that the helper returned as extra add their full area.
            foreach (Face extraFace in extraFaces)
            {
                dArea += extraFace.Area;
            }

            return iRet;
        }

        /// <summary>
        /// Returns 1, 2, 3 and so on for consecutive calls with the same element id, and restarts
        /// at 1 when the id changes. Example: ids A, A, A, B, A give 1, 2, 3, 1, 1. The first call
        /// on a new instance compares against the initial null id and starts at 1.
        /// </summary>
        protected int getRoofLayerPartIndex(ElementId elId)
        {
            // the element is different - reset the part index to create new names
            if (elId != mLayerIndexRoofId)
            {
                mLayerIndexParts = 0;
                mLayerIndexRoofId = elId;
            }

            return mLayerIndexParts+=1;
        }


        /// <summary>
        /// Shared by groupSubarea across all roofs and layers handled by this instance. An entry
        /// looked up by a category's element name holds the count used to number new subarea names.
        /// Disposed in Dispose(true).
        /// </summary>
        protected  readonly Jalranix.BrxUtils.BrxMap mSubareaNames = new Jalranix.BrxUtils.BrxMap();    // list of total surface/volume per subarea type
        /// <summary>
        /// Only getRoofLayerPartIndex changes this field and mLayerIndexParts.
        /// </summary>
        protected ElementId mLayerIndexRoofId;                 // current roof in array of Roof parts 
        protected int mLayerIndexParts;                    // next roof part index 
    };

}
