/*
 * Turns each compound ceiling selected for the building book into a ceiling quantity record. Each
 * record holds one layer record per cached layer part, and each layer record holds subarea
 * records. runAlgorithmStandard walks the element ids from the calculation context and chooses one
 * of four outcomes per ceiling: skip it, add a placeholder record, build a record from the
 * ceiling's type and material data, or run the full per-layer geometric computation. The layer
 * path goes computeCeilingLayer, then computeSubareas, then computeCeilingLayerGeometry, and
 * groupSubarea and addSubarea merge or append the resulting subareas. The instance keeps
 * per-category subarea counters and a per-ceiling layer counter across these calls, so one
 * instance serves one run.
 */
namespace Jalranix.BrxDataManagers
{
    using Jalranix;
    using Jalranix.BrxData;
    using Jalranix.BrxDiagnosis;
    using Jalranix.BrxEnums;
    using Jalranix.BrxGeometry;
    using Jalranix.BrxUi;
    using Jalranix.BrxUtils;
    using Autodesk.Revit.DB;
    using System;
    using System.Collections.Generic;

    public partial class BrxAlgorithmBuildingBookCeiling : BrxAlgorithmStandard
    {
        /// <summary>
        /// Running per-category totals, looked up by the category's display name in groupSubarea.
        /// Each subarea that is not merged into an existing one raises the count, and the new count
        /// numbers its name.
        /// </summary>
        protected readonly BrxMap mSubareaNames = new BrxMap();
        /// <summary>
        /// Ceiling whose layer records are currently being numbered by getCeilingLayerPartIndex;
        /// when a different id arrives, numbering restarts.
        /// </summary>
        protected ElementId mLayerIndexCeilingId;
        /// <summary>
        /// Last layer number handed out for mLayerIndexCeilingId; starts at 0, so the first number
        /// returned for a ceiling is 1.
        /// </summary>
        protected int mLayerIndexParts;

        /// <summary>
        /// Factory hook: returns a fresh, empty instance whatever the requested data type, so the
        /// new object shares no counters or maps with this one.
        /// </summary>
        public override object createNew(NewDataType newDataType) =>
            new BrxAlgorithmBuildingBookCeiling();

        /// <summary>
        /// Serves two kinds of request. A priority query only reports the algorithm priority and
        /// registers nothing. Any other call, including a null context, registers a new instance
        /// under the compound-ceiling algorithm type if the algorithm cache exists.
        /// </summary>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if ((registerContextData != null) && (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority))
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
            }
            else
            {
                BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
                if (cacheAlgorithmData != null)
                {
                    cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiCeiling, new BrxAlgorithmBuildingBookCeiling());
                }
            }
        }

        /// <summary>
        /// The whole ceiling pass counts as one main progress step; runAlgorithmStandard calls
        /// makeStep once at its end.
        /// </summary>
        public override ResultStatus init()
        {
            this.mStepNumber = 1;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Only defers to the base cleanup and reports success whatever the base returns.
        /// </summary>
        public override ResultStatus end()
        {
            base.end();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Requires the international building-book resources, a calculation context, a current
        /// calculation type and a compound-ceiling id list, and returns kInvalidInput if any is
        /// missing. An empty id list returns kOk with no progress or records. Otherwise the result
        /// is that of merging the new compound-ceiling array with the previous one.
        /// </summary>
        public override ResultStatus runAlgorithmStandard()
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmBuildingBookCeiling::runAlgorithmStandard");
            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            Level level = null;
            // Quantity-id array of the ceiling record being built; filled from field 7 of that
            // record and handed to every layer computation of the same ceiling.
            BrxIntArray ceilingQIds = null;
            string elementTypeMark = null;
            CompoundStructure structure = null;
            // Both counters run over the whole loop and are shared by the placeholder,
            // invalid-ceiling and full paths. In-place ceilings and other ceilings are therefore
            // numbered separately and without gaps, in id-list order.
            int ceilingIndex = 0;
            int inPlaceIndex = 0;
            if (BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational) == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (calculationContextData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            BrxBuildingBookCalculationTypeData currentCalculationType = calculationContextData.CurrentCalculationType;
            if (currentCalculationType == null)
            {
                return ResultStatus.kInvalidInput;
            }
            BrxElementIdArray compoundCeilingIds = calculationContextData.CompoundCeilingIds;
            if (compoundCeilingIds == null)
            {
                return ResultStatus.kInvalidInput;
            }
            int size = compoundCeilingIds.Size;
            if (size > 0)
            {
                base.resetProgressBar2(size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kComputeCompoundCeilings));
                // The selection filter is checked only once ceilings exist; at that point the
                // secondary progress bar has already been reset.
                if (currentCalculationType.SelectionFilter == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                // Compound ceilings from the previous calculation type's building data; after the
                // loop they are passed to update so that the new array can be matched against the
                // old one.
                BrxQuantityDataArray ceilingsCompound = BrxBuildingBookManager.instance().CalculationContextData.OldCalculationType.BuildingData.CeilingsCompound;
                ceilingsCompound.size();
                for (int i = 0; i < size; i++)
                {
                    // The secondary progress advances once per list entry, also for entries that
                    // are then skipped because of a null id, element or cache entry.
                    base.makeStep2();
                    ElementId elementId = compoundCeilingIds.getElementIdAt(i);
                    if (elementId != null)
                    {
                        using (BrxLogWriter _ = new BrxLogWriter(string.Concat("compute ceiling=", " ElementId = ", elementId.ToString())))
                        {
                            Element element = compoundCeilingIds.getElementAt(i);
                            if (element != null)
                            {
                                // Only cache entries of the floor-like cache type are handled; any
                                // other cached kind makes the ceiling be skipped silently.
                                BrxCacheFloorData cacheElementData = calculationContextData.getElementCacheData(elementId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                                if (cacheElementData != null)
                                {
                                    Ceiling ceilingOrig = element as Ceiling;
                                    // Plausibility test, run only for ceilings that still count as
                                    // valid, are not void in-place elements, have a usable cached
                                    // solid and whose type has a single-layer compound structure.
                                    // A failed test marks the cache entry invalid, which sends the
                                    // ceiling down the invalid-ceiling path below.
                                    if ((cacheElementData.IsValid && !cacheElementData.IsVoidInPlace) && BrxSolid.isValid(cacheElementData.Solid))
                                    {
                                        CeilingType ceilingType = null;
                                        if (ceilingOrig != null)
                                        {
                                            ceilingType = BrxContext.currentContext().document().GetElement(ceilingOrig.GetTypeId()) as CeilingType;
                                        }
                                        if (((ceilingType != null) && (ceilingType.GetCompoundStructure() != null)) && (ceilingType.GetCompoundStructure().LayerCount == 1))
                                        {
                                            double actualArea = 0.0;
                                            double typicalThickness = 0.0;
                                            using (FaceArray topFaces = new FaceArray())
                                            {
                                                // Sums the area of the cached solid's faces chosen
                                                // by getFacesOnTopOfCurve with no curve or normal
                                                // given.
                                                cacheElementData.Solid.getFacesOnTopOfCurve(null, null, true, false, topFaces);
                                                foreach (Face face in topFaces)
                                                {
                                                    if (face != null)
                                                    {
                                                        actualArea += face.Area;
                                                    }
                                                }
                                                // The built-in HOST_AREA_COMPUTED value of the
                                                // ceiling is read into typicalThickness; it stays 0
                                                // when the parameter is absent, and in that case the
                                                // test cannot fail.
                                                Parameter parameter = ceilingOrig.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
                                                if (parameter != null)
                                                {
                                                    typicalThickness = parameter.AsDouble();
                                                }
                                                // Example: face areas summing to 8.0 against a
                                                // parameter value of 10.0 give 8.0 < 9.0, so the
                                                // entry becomes invalid; a sum of 9.5 passes. Values
                                                // at or below 1E-05 on either side never invalidate.
                                                if ((actualArea > 1E-05) && (typicalThickness > 1E-05) && (actualArea < (typicalThickness * 0.9)))
                                                {
                                                    cacheElementData.IsValid = false;
                                                }
                                            }
                                        }
                                    }
                                    // The block below is entered when the entry is invalid, or
                                    // when it is valid and not a void in-place element and
                                    // OriginalWithParts equals allPartsExcluded. A valid, non-void
                                    // ceiling with parts whose parts are all excluded is therefore
                                    // skipped by the second test inside. A valid ceiling without
                                    // parts and with parts not all excluded falls through to the
                                    // full computation.
                                    bool allPartsExcluded = cacheElementData.isAllPartsExcluded();
                                    if (!(((cacheElementData.OriginalWithParts != allPartsExcluded) || cacheElementData.IsVoidInPlace) && cacheElementData.IsValid))
                                    {
                                        // Invalid, non-void ceilings never reach the layer
                                        // geometry. Without any measurable material they become a
                                        // bare placeholder record; otherwise they get a record
                                        // built from type layers and element material quantities.
                                        if (!cacheElementData.IsValid && !cacheElementData.IsVoidInPlace)
                                        {
                                            if (!hasMaterialData(cacheElementData))
                                            {
                                                BrxCeilingData auxCeilingData = BrxCeilingData.createInstance();
                                                if (auxCeilingData != null)
                                                {
                                                    auxCeilingData.ElementId.setElement(elementId);
                                                    auxCeilingData.ElementTypeId.setElement(element.GetTypeId());
                                                    // The placeholder id is the next building-data id
                                                    // moved by a fixed offset, so placeholder ids are
                                                    // kept apart from the ids of regular records.
                                                    auxCeilingData.Id = currentCalculationType.BuildingData.NextDataID;
                                                    auxCeilingData.Id += 0x2DC6C0;
                                                    Element auxElement = auxCeilingData.ElementId.getElement();
                                                    // In-place elements are named through the manager
                                                    // with their own counter; others get a category,
                                                    // index, family and type name, here with the flag
                                                    // set to true, unlike the regular records below.
                                                    if (cacheElementData.IsInPlace)
                                                    {
                                                        inPlaceIndex++;
                                                        elementTypeMark = string.Empty;
                                                        BrxBuildingBookManager.instance().formatElementName(auxElement, inPlaceIndex, ref elementTypeMark);
                                                    }
                                                    else
                                                    {
                                                        ceilingIndex++;
                                                        elementTypeMark = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(auxElement, EElementCategory.kCeilingsCompound, true, ceilingIndex);
                                                    }
                                                    auxCeilingData.setFieldValue(0, elementTypeMark);
                                                    // Field 2 is given the constant -2.0; only
                                                    // placeholder records are set this way in this
                                                    // class.
                                                    auxCeilingData.setFieldValue(2, -2.0);
                                                    BrxUtil.getLevel(auxElement, ref level);
                                                    auxCeilingData.setSharedStringLevelType(auxElement, level, null, currentCalculationType.BuildingData);
                                                    auxCeilingData.ParentData = currentCalculationType.BuildingData;
                                                    // Computed is set before the record is added, as on
                                                    // every path that creates a record here.
                                                    cacheElementData.Computed = true;
                                                    currentCalculationType.BuildingData.addQuantityData(EElementCategory.kCeilingsCompound, auxCeilingData);
                                                    // Each placeholder raises the context's
                                                    // invalid-element tally at slot 0x11; no other path
                                                    // in this class touches that tally.
                                                    calculationContextData.InvalidElements[0x11] += 1;
                                                }
                                            }
                                            else
                                            {
                                                computeInvalidCeiling(cacheElementData, currentCalculationType.BuildingData, ref ceilingIndex);
                                            }
                                            // Both invalid-ceiling outcomes end the handling of
                                            // this element. An invalid void in-place element does
                                            // not take this branch and goes on to the full
                                            // computation below.
                                            continue;
                                        }
                                        if (allPartsExcluded && !cacheElementData.IsVoidInPlace)
                                        {
                                            continue;
                                        }
                                    }
                                    // Full computation: a ceiling record whose child layer records
                                    // are produced by computeCeilingLayer for every cached layer.
                                    BrxCeilingData ceilingData = BrxCeilingData.createInstance();
                                    if (ceilingData != null)
                                    {
                                        ceilingData.ElementId.setElement(elementId);
                                        ceilingData.ElementTypeId.setElement(element.GetTypeId());
                                        ceilingData.Id = currentCalculationType.BuildingData.NextDataID;
                                        Element ceilingElement = ceilingData.ElementId.getElement();
                                        if (cacheElementData.IsInPlace)
                                        {
                                            inPlaceIndex++;
                                            elementTypeMark = string.Empty;
                                            BrxBuildingBookManager.instance().formatElementName(ceilingElement, inPlaceIndex, ref elementTypeMark);
                                        }
                                        else
                                        {
                                            ceilingIndex++;
                                            elementTypeMark = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(ceilingElement, EElementCategory.kCeilingsCompound, false, ceilingIndex);
                                        }
                                        ceilingData.setFieldValue(0, elementTypeMark);
                                        BrxUtil.getLevel(ceilingElement, ref level);
                                        // The overload with structure also returns the compound
                                        // structure of the type; it is passed on to every
                                        // computeCeilingLayer call of this ceiling.
                                        ceilingData.setSharedStringLevelType(ceilingElement, level, null, currentCalculationType.BuildingData, ref structure);
                                        // setQuantityId must run before field 7 is read, because
                                        // field 7 supplies the quantity ids shared with the layer
                                        // subareas.
                                        ceilingData.setQuantityId(ceilingElement, true);
                                        ceilingData.getFieldValue(7, ref ceilingQIds);
                                        // The flag's old value is captured before it is set. On
                                        // the first computation of a cache entry the layers
                                        // receive false and each membrane type layer gets an extra
                                        // membrane part; later computations of the same entry
                                        // receive true and add none.
                                        bool membraneLayerSet = cacheElementData.MembraneLayerSet;
                                        if (!membraneLayerSet)
                                        {
                                            cacheElementData.MembraneLayerSet = true;
                                        }
                                        int nLayerIndex = 0;
                                        int count = cacheElementData.Layers.Count;
                                        // The layer count is read once before the loop;
                                        // computeCeilingLayer adds membrane parts inside a layer's
                                        // part list but never adds layers.
                                        while (nLayerIndex < count)
                                        {
                                            computeCeilingLayer(ceilingElement, ceilingData, cacheElementData, ceilingQIds, structure, membraneLayerSet, nLayerIndex, currentCalculationType);
                                            nLayerIndex++;
                                        }
                                        ceilingData.ParentData = currentCalculationType.BuildingData;
                                        // Quantity summation runs only after all layer records,
                                        // with their subareas, have been attached to the ceiling
                                        // record.
                                        ceilingData.process(ProcessType.kUpdateQuantitySummation, null);
                                        cacheElementData.Computed = true;
                                        currentCalculationType.BuildingData.addQuantityData(EElementCategory.kCeilingsCompound, ceilingData);
                                    }
                                }
                            }
                        }
                    }
                }
                ResultStatus benchmarkResult;
                // The property backup array from the context travels as extra data while the new
                // compound-ceiling array is updated against the previous one. The progress bar is
                // completed and the main step advanced before the result is returned.
                using (BrxPropertiesContext context = new BrxPropertiesContext())
                {
                    context.ExtraData = calculationContextData.PropertyValueBackupArray;
                    benchmarkResult = currentCalculationType.BuildingData.CeilingsCompound.update(ceilingsCompound, context);
                    base.completeProgressBar2();
                    base.makeStep();
                    BrxLogManager.instance().WriteLine("BrxAlgorithmBuildingBookCeiling::runAlgorithmStandard done");
                }
                return benchmarkResult;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Appends the subarea to the given array, then lets every custom algorithm attached to
        /// this algorithm pre-process and process it. Custom algorithms are visited from the last
        /// index to the first, so the returned status comes from the one at the lowest index.
        /// Without any custom algorithm, the status of the add is returned. Both null inputs return
        /// kInvalidInput before anything is added.
        /// </summary>
        public ResultStatus addSubarea(BrxCeilingLayerSubareaData subareaData, BrxQuantityDataArray quantityDataArray)
        {
            if (subareaData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (quantityDataArray == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ResultStatus status = quantityDataArray.add(subareaData);
            for (int i = this.mAlgorithmCustomArray.Size - 1; i >= 0; i--)
            {
                if (this.mAlgorithmCustomArray[i] is BrxAlgorithmCustom custom)
                {
                    custom.process(ProcessType.kPreProcessSubarea, subareaData);
                    status = custom.process(ProcessType.kProcessSubarea, subareaData);
                }
            }
            return status;
        }

        /// <summary>
        /// Grouping callback for subareas. A new subarea is merged into an existing one when both
        /// describe the same category, family and element name and their numeric fields 3 to 7
        /// agree within tolerance; the result is then kInClass. Otherwise the new subarea gets a
        /// numbered name if a running total exists for its category, is appended through
        /// addSubarea, and kReparent is returned.
        /// </summary>
        public ResultStatus groupSubarea(BrxCeilingLayerSubareaData ceilingLayerSubareaData, BrxQuantityDataArray quantityDataArray)
        {
            BrxOutputTotalsData totalsData;
            int subareaCount;
            string subareaName;
            // Only the first element of the incoming subarea takes part in the comparison; without
            // it, kInvalidInput is returned.
            Element e = ceilingLayerSubareaData.ElementIds.getElementAt(0);
            if (e == null)
            {
                return ResultStatus.kInvalidInput;
            }
            string familyName = null;
            BrxUiUtil.getElementFamilyName(e, ref familyName);
            int index = 0;
            int size = quantityDataArray.size();
            // Linear scan in array order; the first matching subarea takes the merge, so later
            // equal candidates are never considered.
            while (index < size)
            {
                BrxCeilingLayerSubareaData existingSubarea = quantityDataArray.getAt(index) as BrxCeilingLayerSubareaData;
                Element existingElement = existingSubarea.ElementIds.getElementAt(0);
                // Categories are compared by integer id value, then family name and element name
                // by case-sensitive ordinal comparison; null names compare equal only to null.
                if ((existingElement != null) && (e.Category.Id.IntegerValue == existingElement.Category.Id.IntegerValue))
                {
                    string existingFamilyName = null;
                    BrxUiUtil.getElementFamilyName(existingElement, ref existingFamilyName);
                    if ((string.Compare(familyName, existingFamilyName) == 0) && (string.Compare(e.Name, existingElement.Name) == 0))
                    {
                        double valueInternal = 0.0;
                        double existingValue = 0.0;
                        ceilingLayerSubareaData.getFieldValue(3, ref valueInternal);
                        existingSubarea.getFieldValue(3, ref existingValue);
                        // Field 5, which computeInvalidCeiling fills with volume, uses a tolerance
                        // of 1E-04, while fields 3, 4, 6 and 7 use 1E-05. Example: volumes 1.23450
                        // and 1.23455 still match, but thicknesses 0.20000 and 0.20002 do not.
                        if (Math.Abs((double) (valueInternal - existingValue)) <= 1E-05)
                        {
                            ceilingLayerSubareaData.getFieldValue(4, ref valueInternal);
                            existingSubarea.getFieldValue(4, ref existingValue);
                            if (Math.Abs((double) (valueInternal - existingValue)) <= 1E-05)
                            {
                                ceilingLayerSubareaData.getFieldValue(5, ref valueInternal);
                                existingSubarea.getFieldValue(5, ref existingValue);
                                if (Math.Abs((double) (valueInternal - existingValue)) <= 0.0001)
                                {
                                    ceilingLayerSubareaData.getFieldValue(6, ref valueInternal);
                                    existingSubarea.getFieldValue(6, ref existingValue);
                                    if (Math.Abs((double) (valueInternal - existingValue)) <= 1E-05)
                                    {
                                        ceilingLayerSubareaData.getFieldValue(7, ref valueInternal);
                                        existingSubarea.getFieldValue(7, ref existingValue);
                                        if (Math.Abs((double) (valueInternal - existingValue)) <= 1E-05)
                                        {
                                            // Merging moves the incoming element, its quantity ids
                                            // and its geometry into the existing subarea. The
                                            // incoming subarea is not added to any array.
                                            existingSubarea.ElementIds.add(e.Id);
                                            BrxIntArray dataSource = null;
                                            BrxIntArray existingQIds = null;
                                            ceilingLayerSubareaData.getFieldValue(8, ref dataSource);
                                            existingSubarea.getFieldValue(8, ref existingQIds);
                                            // Quantity ids are merged only when both sides have an
                                            // id list. A sorted list keeps its order through
                                            // addSorted; any other list simply gets the ids
                                            // appended, duplicates included.
                                            if ((dataSource != null) && (existingQIds != null))
                                            {
                                                BrxIntSortedArray sortedQIds = existingQIds as BrxIntSortedArray;
                                                if (sortedQIds != null)
                                                {
                                                    sortedQIds.addSorted(dataSource);
                                                }
                                                else
                                                {
                                                    existingQIds.AddRange(dataSource);
                                                }
                                            }
                                            // Faces and solids are taken over only when the
                                            // incoming lists have a non-null first entry; the
                                            // triangulated SolidSolids follow the solids in the
                                            // same step.
                                            if (((ceilingLayerSubareaData.Faces != null) && (ceilingLayerSubareaData.Faces.Count > 0)) && (ceilingLayerSubareaData.Faces[0] != null))
                                            {
                                                existingSubarea.Faces.copyFrom(ceilingLayerSubareaData.Faces);
                                            }
                                            if (((ceilingLayerSubareaData.Solids != null) && (ceilingLayerSubareaData.Solids.Count > 0)) && (ceilingLayerSubareaData.Solids[0] != null))
                                            {
                                                existingSubarea.Solids.copyFrom(ceilingLayerSubareaData.Solids);
                                                existingSubarea.SolidSolids.AddRange(ceilingLayerSubareaData.SolidSolids);
                                            }
                                            // Side-area faces are copied one by one into new face
                                            // data objects instead of sharing the incoming
                                            // objects.
                                            if (ceilingLayerSubareaData.FacesSideArea != null)
                                            {
                                                foreach (BrxFaceData sideFace in ceilingLayerSubareaData.FacesSideArea)
                                                {
                                                    if (sideFace != null)
                                                    {
                                                        BrxFaceData sideFaceCopy = new BrxFaceData();
                                                        if (sideFaceCopy != null)
                                                        {
                                                            sideFaceCopy.copyFrom(sideFace);
                                                            existingSubarea.FacesSideArea.Add(sideFaceCopy);
                                                        }
                                                    }
                                                }
                                            }
                                            // The existing subarea's grid-line array is created on
                                            // demand, so the incoming curves can be appended even
                                            // when the existing subarea had no circumference
                                            // lines.
                                            if (existingSubarea.FaceCircumference.GridLines == null)
                                            {
                                                existingSubarea.FaceCircumference.GridLines = new CurveArray();
                                            }
                                            if (ceilingLayerSubareaData.FaceCircumference.GridLines != null)
                                            {
                                                foreach (Autodesk.Revit.DB.Curve curve in ceilingLayerSubareaData.FaceCircumference.GridLines)
                                                {
                                                    existingSubarea.FaceCircumference.GridLines.Append(curve);
                                                }
                                            }
                                            // Field 0 counts how many elements the subarea stands
                                            // for; computeInvalidCeiling starts it at 1, and each
                                            // merge adds one.
                                            int quantity = 0;
                                            existingSubarea.getFieldValue(0, ref quantity);
                                            quantity++;
                                            existingSubarea.setFieldValue(0, quantity);
                                            return ResultStatus.kInClass;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                index++;
            }
            // Only categories that already have an entry in mSubareaNames get a numbered name in
            // field 1; for others, field 1 keeps whatever it had.
            if ((totalsData = BrxOutputTotalsData.getTotalFromMap(BrxUiCmnStringResources.instance().getElementNameByCategory(e), this.mSubareaNames)) != null)
            {
                subareaCount = totalsData.Count + 1;
                totalsData.Count = subareaCount;
                subareaName = null;
                BrxBuildingBookManager.instance().formatElementName(e, subareaCount, ref subareaName);
                ceilingLayerSubareaData.setFieldValue(1, subareaName);
            }
            // The status of addSubarea is dropped; kReparent tells the caller that the subarea now
            // lives in the array.
            this.addSubarea(ceilingLayerSubareaData, quantityDataArray);
            return ResultStatus.kReparent;
        }

        /// <summary>
        /// Builds one layer record per non-excluded cached part of the layer at nLayerIndex,
        /// attaches it to the ceiling record's child array (field 1), and fills its own child array
        /// (field 1) with subareas through computeSubareas. Null cache data, type data, layer entry
        /// or quantity-id array each return kInvalidInput before anything is added.
        /// </summary>
        protected ResultStatus computeCeilingLayer(Element elemCeiling, BrxCeilingData ceilingData, BrxCacheFloorData cacheCeilingData, BrxIntArray ceilingQIds, CompoundStructure structure, bool bMembraneLayerSet, int nLayerIndex, BrxBuildingBookCalculationTypeData typeData)
        {
            BrxCeilingLayerData layerData;
            BrxCachePartData cachePartData;
            BrxQuantityDataArray args = null;
            if (cacheCeilingData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (typeData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            BrxCacheLayerData cacheLayerData = cacheCeilingData.Layers[nLayerIndex];
            if (cacheLayerData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (ceilingQIds == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // A membrane type layer has no solid of its own, so a part marked as membrane is
            // appended; this happens only when the ceiling's membrane flag was still unset, which
            // keeps repeated computations of the same entry from adding another one.
            if (((cacheLayerData.TypeLayerData != null) && cacheLayerData.TypeLayerData.isMembraneLayer()) && !bMembraneLayerSet)
            {
                cachePartData = new BrxCachePartData();
                if (cachePartData == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                cachePartData.IsMembraneLayer = true;
                cacheLayerData.Parts.Add(cachePartData);
            }
            int index = 0;
            // The part count is read after the membrane part is added, so that part is included in
            // the loop.
            int count = cacheLayerData.Parts.Count;
            while (index < count)
            {
                cachePartData = cacheLayerData.Parts[index];
                if ((cachePartData != null) && !cachePartData.IsExcluded)
                {
                    layerData = BrxCeilingLayerData.createInstance();
                    if (layerData != null)
                    {
                        // args is reused: it first holds the ceiling's child array to attach the
                        // layer record, then is overwritten with the layer's own child array for
                        // the subareas. Each pass therefore reloads it from the ceiling record.
                        ceilingData.getFieldValue(1, ref args);
                        if (args != null)
                        {
                            layerData.Id = typeData.BuildingData.NextDataID;
                            layerData.IsFromOriginalPart = cacheCeilingData.OriginalWithParts;
                            layerData.IsInPlace = cacheCeilingData.IsInPlace;
                            // Layer numbers come from a per-ceiling counter, so the records of one
                            // ceiling are numbered 1, 2, 3 and so on across all its layers and
                            // parts, in processing order.
                            layerData.LayerIndex = this.getCeilingLayerPartIndex(elemCeiling.Id);
                            layerData.PartConstruction = "";
                            // Layers with type data carry the layer function; layers without type
                            // data carry the part's construction text.
                            if (cacheLayerData.TypeLayerData != null)
                            {
                                layerData.LayerFunction = (byte) cacheLayerData.TypeLayerData.Function;
                            }
                            else
                            {
                                layerData.PartConstruction = cachePartData.Construction;
                            }
                            // Material order: for a ceiling made of parts, the part's own
                            // material, with field 0 left unset when it has none. For an in-place
                            // ceiling, the part's material when present. Otherwise the material
                            // taken from the original part, and failing that the type layer's
                            // material, which may be null.
                            if (cacheCeilingData.OriginalWithParts)
                            {
                                if (cachePartData.Material != null)
                                {
                                    layerData.setFieldValue(0, cachePartData.Material.ElementId);
                                }
                            }
                            else if (cacheCeilingData.IsInPlace && (cachePartData.Material != null))
                            {
                                layerData.setFieldValue(0, cachePartData.Material.ElementId);
                            }
                            else
                            {
                                ElementId materialId;
                                if (cachePartData.MaterialFromOriginalPart != null)
                                {
                                    materialId = cachePartData.MaterialFromOriginalPart.ElementId;
                                }
                                else
                                {
                                    materialId = cacheLayerData.TypeLayerData?.MaterialId.ElementId;
                                }
                                layerData.setFieldValue(0, materialId);
                            }
                            layerData.setFieldValue(6, false);
                            layerData.setFieldValue(7, 2);
                            // For parts-based ceilings, the first part element id is kept as the
                            // layer's original part reference.
                            if ((cacheCeilingData.OriginalWithParts && (cachePartData.PartIds != null)) && (cachePartData.PartIds.Size > 0))
                            {
                                layerData.OriginalPartElement.setElement(cachePartData.PartIds.getElementIdAt(0));
                            }
                            layerData.ParentData = ceilingData;
                            args.add(layerData);
                            // From here on args is the layer's own child array, the target for its
                            // subareas.
                            layerData.getFieldValue(1, ref args);
                            if (args != null)
                            {
                                Level level = null;
                                BrxUtil.getLevel(elemCeiling, ref level);
                                // The ceiling's level is looked up again for every part.
                                this.computeSubareas(cacheCeilingData, layerData, cachePartData, args, cacheLayerData, level, ceilingQIds);
                                // Field values are computed only after the subareas exist, so the
                                // layer totals come from them.
                                layerData.calculateAllFieldValues(null, null);
                                if (layerData.IsInPlace)
                                {
                                    // In-place layers have the not-set flag of field 5 cleared
                                    // after the values are computed.
                                    layerData.reset_ValueNotSet_FieldFlag(5);
                                }
                            }
                        }
                    }
                }
                index++;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The part's gross subarea and one subtracted subarea per cutting insert, measured as for
        /// every floor-like layer (BrxLayerSubareaUtil.computeSubareas).
        /// </summary>
        protected ResultStatus computeSubareas(BrxCacheFloorData cacheCeilingData, BrxCeilingLayerData layerData, BrxCachePartData cachePartData, BrxQuantityDataArray quantityDataArray, BrxCacheLayerData cacheLayerData, Level level, BrxIntArray ceilingQIds)
        {
            // Geometry is produced lazily through the callback, with bIsSinglePartModified false,
            // so the layer's mid-plane slice is used. New subareas are created as ceiling subareas
            // and grouped through groupSubarea, which may merge them into existing entries.
            return BrxLayerSubareaUtil.computeSubareas(cacheCeilingData, layerData, cachePartData, quantityDataArray, cacheLayerData, ceilingQIds, ResultStatus.kInvalidInput, true,
                () => this.computeCeilingLayerGeometry(cacheCeilingData, cacheLayerData, cachePartData, false),
                BrxCeilingLayerSubareaData.createInstance, subarea => subarea.ElementIds, subarea => subarea.FacesSideArea, subarea => subarea.FaceCircumference, this.groupSubarea);
        }

        /// <summary>
        /// Cuts the part's solids at a plane parallel to the ceiling and stores the cut line, the
        /// cut normal, the kept solid halves and their faces on the cached part. Membrane parts,
        /// in-place ceilings and ceilings already marked as computed are left untouched and still
        /// return kOk. For other parts, a missing unsubtracted solid returns kInvalidInput.
        /// </summary>
        protected ResultStatus computeCeilingLayerGeometry(BrxCacheFloorData cacheCeilingData, BrxCacheLayerData cacheLayerData, BrxCachePartData cachePartData, bool bIsSinglePartModified)
        {
            XYZ origin = null;
            XYZ normal = null;
            BrxSolid first = null;
            BrxSolid solidSliced = null;
            BrxSolid solidWithoutSubstraction = null;
            BrxSolid solid = null;
            if (cacheCeilingData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (cachePartData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (cacheLayerData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (cacheCeilingData.Element == null)
            {
                return ResultStatus.kInvalidInput;
            }
            Ceiling element = cacheCeilingData.Element as Ceiling;
            if ((!cachePartData.IsMembraneLayer && !cacheCeilingData.IsInPlace) && !cacheCeilingData.Computed)
            {
                if (cachePartData.SolidWithoutSubstraction == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                // With bIsSinglePartModified the part's solid with openings is the reference;
                // otherwise the solid without subtractions is used.
                if (bIsSinglePartModified)
                {
                    first = cachePartData.Solid;
                }
                else
                {
                    first = cachePartData.SolidWithoutSubstraction;
                }
                origin = null;
                normal = null;
                // The vertical projection of the ceiling's unsubtracted solid gives a plane origin
                // and normal; it is taken at a point inside the reference solid, or, for a
                // modified single part, at a point inside the whole ceiling.
                if ((element != null) && (first != null))
                {
                    if (!bIsSinglePartModified)
                    {
                        cacheCeilingData.SolidWithoutSubtractions.getVerticalProjection(true, first.getPointInsideSolid(), ref origin, ref normal);
                    }
                    else
                    {
                        cacheCeilingData.SolidWithoutSubtractions.getVerticalProjection(true, cacheCeilingData.SolidWithoutSubtractions.getPointInsideSolid(), ref origin, ref normal);
                    }
                }
                double distance = 0.0;
                if ((origin != null) && (normal != null))
                {
                    if (first == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    // For ceilings not made of parts, the offset from the projection plane is half
                    // this layer's thickness plus the full thickness of every earlier layer with
                    // type data. Example: layers 0.05, 0.10 and 0.02 thick give 0.01 + 0.05 + 0.10
                    // = 0.16 for the third. Layers without type data add nothing.
                    if (!cacheCeilingData.OriginalWithParts && (cacheLayerData.TypeLayerData != null))
                    {
                        distance = cacheLayerData.TypeLayerData.Thickness * 0.5;
                        int index = 0;
                        int count = cacheCeilingData.Layers.Count;
                        while (index < count)
                        {
                            BrxCacheLayerData layerData = cacheCeilingData.Layers[index];
                            if ((layerData != null) && (layerData.TypeLayerData != null))
                            {
                                if (layerData == cacheLayerData)
                                {
                                    break;
                                }
                                distance += layerData.TypeLayerData.Thickness;
                            }
                            index++;
                        }
                    }
                    else
                    {
                        // For parts-based ceilings, or when the layer has no type data, the offset
                        // is the distance from the projection plane to the reference solid's
                        // centroid.
                        using (BrxPlane plane = new BrxPlane(normal, origin))
                        {
                            distance = plane.project(first.Centroid).DistanceTo(first.Centroid);
                        }
                    }
                    // The origin is moved against the normal by that offset; for a modified single
                    // part it is placed on the solid's centroid instead.
                    if (!bIsSinglePartModified)
                    {
                        origin = origin - (normal * distance);
                    }
                    else
                    {
                        origin = first.Centroid;
                    }
                    Plane slicePlane = Plane.CreateByNormalAndOrigin(normal, origin);
                    if (slicePlane == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    Line line = null;
                    // The cut line runs along the plane's X direction, centred on the origin, with
                    // half the bounding box's min-max distance on each side, so its total length
                    // equals that distance.
                    double halfLength = first.BoundingBox.MinMaxDistance * 0.5;
                    BrxGeometryUtils.createNewLine(origin + (slicePlane.XVec * halfLength), origin - (slicePlane.XVec * halfLength), ref line);
                    if (line == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    cachePartData.SliceCurve = line;
                    // The plane's Y direction is used as the slice normal for every slice below.
                    cachePartData.SliceNormal = slicePlane.YVec;
                    if (!bIsSinglePartModified)
                    {
                        solidWithoutSubstraction = null;
                        BrxSolid solidOut = null;
                        // Only the first half returned by the slice is kept as the unsubtracted
                        // sliced solid; an empty first half stops the computation with
                        // kInvalidInput.
                        cachePartData.SolidWithoutSubstraction.slice(cachePartData.SliceCurve, cachePartData.SliceNormal, false, ref solidWithoutSubstraction, ref solidOut);
                        if (solidWithoutSubstraction == null)
                        {
                            return ResultStatus.kInvalidInput;
                        }
                        cachePartData.SolidWithoutSubstractionSliced = solidWithoutSubstraction;
                    }
                    solidSliced = null;
                    if (cachePartData.Solid != null)
                    {
                        solid = null;
                        // When slicing the solid with openings reports kNotExecutable and gives
                        // only one half, the halves are rebuilt: the openings are derived as the
                        // unsubtracted solid minus the solid, the unsubtracted solid is sliced,
                        // and the openings are subtracted from each half. If any of these steps
                        // fails, the single half stays as it was.
                        if ((cachePartData.Solid.slice(cachePartData.SliceCurve, cachePartData.SliceNormal, false, ref solidSliced, ref solid) == ResultStatus.kNotExecutable) && (solidSliced != null) && (solid == null))
                        {
                            BrxSolid openings = cachePartData.SolidWithoutSubstraction.boolOper(cachePartData.Solid, BrxBoolOperType.kBoolOperSubtract);
                            if (openings != null)
                            {
                                BrxSolid left = null;
                                BrxSolid right = null;
                                if (((cachePartData.SolidWithoutSubstraction.slice(cachePartData.SliceCurve, cachePartData.SliceNormal, false, ref left, ref right) == ResultStatus.kOk) && (left != null)) && (right != null) && (left.boolOper2(openings, BrxBoolOperType.kBoolOperSubtract) == ResultStatus.kOk) && (right.boolOper2(openings, BrxBoolOperType.kBoolOperSubtract) == ResultStatus.kOk))
                                {
                                    solidSliced = left;
                                    solid = right;
                                }
                            }
                        }
                        // The larger half is kept. Example: halves of 0.3 and 0.5 volume keep the
                        // 0.5 one; a missing first half always gives the second.
                        if ((solidSliced == null) || ((solid != null) && (solidSliced.Volume < solid.Volume)))
                        {
                            solidSliced = solid;
                        }
                    }
                    if (solidSliced != null)
                    {
                        cachePartData.SolidSliced = solidSliced;
                        // The faces stored as sliced faces are those of the kept half whose
                        // surface lies on the cut line and normal.
                        solidSliced.getFacesWithSurfaceOnTopOfCurve(cachePartData.SliceCurve, cachePartData.SliceNormal, cachePartData.FacesSliced);
                    }
                }
                else
                {
                    // Without a projection nothing is cut: the slice data are cleared and the
                    // unsubtracted solid counts as its own sliced form.
                    cachePartData.SliceCurve = null;
                    cachePartData.SliceNormal = null;
                    cachePartData.SolidWithoutSubstractionSliced = cachePartData.SolidWithoutSubstraction;
                }
                if (!bIsSinglePartModified)
                {
                    // Faces of the unsubtracted sliced solid are collected also when no cut was
                    // made; the slice curve and normal are then null.
                    cachePartData.SolidWithoutSubstractionSliced.getFacesWithSurfaceOnTopOfCurve(cachePartData.SliceCurve, cachePartData.SliceNormal, cachePartData.FacesWithoutSubstractionSliced);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// A ceiling counts as having material data when some layer shows a volume above 1E-06.
        /// Only the first part of a layer with parts is looked at; a layer without parts uses the
        /// element's volume for the type layer's material. A null entry returns false.
        /// </summary>
        protected bool hasMaterialData(BrxCacheFloorData cacheCeilingData)
        {
            if (cacheCeilingData == null)
            {
                return false;
            }
            Element element = cacheCeilingData.Element;
            foreach (BrxCacheLayerData cacheLayerData in cacheCeilingData.Layers)
            {
                if (cacheLayerData != null)
                {
                    if (cacheLayerData.Parts.Count > 0)
                    {
                        if (cacheLayerData.Parts[0].Volume > 1E-06)
                        {
                            return true;
                        }
                    }
                    else if (((cacheLayerData.TypeLayerData != null) && (cacheLayerData.TypeLayerData.MaterialId != null)) && (element.GetMaterialVolume(cacheLayerData.TypeLayerData.MaterialId.ElementId) > 1E-06))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a ceiling record for an invalid ceiling from cached part quantities or element
        /// material quantities instead of sliced geometry. Each non-null cached layer gets one
        /// layer record carrying exactly one subarea. The subareas are added through addSubarea
        /// without grouping, and the addQuantityData result is returned.
        /// </summary>
        protected ResultStatus computeInvalidCeiling(BrxCacheFloorData cacheCeilingData, BrxBuildingData buildingData, ref int ceilingIndex)
        {
            if (cacheCeilingData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (buildingData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            BrxQuantityDataArray args = null;
            Element element = cacheCeilingData.Element;
            Level level = null;
            BrxIntArray dataSource = null;
            CompoundStructure structure = null;
            BrxCeilingData ceilingData = BrxCeilingData.createInstance();
            if (ceilingData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ceilingData.ElementId.setElement(cacheCeilingData.ElementId);
            ceilingData.ElementTypeId.setElement(element.GetTypeId());
            ceilingData.Id = buildingData.NextDataID;
            element = ceilingData.ElementId.getElement();
            // The shared ceiling counter is advanced by reference, so the names stay in sequence
            // with those made in runAlgorithmStandard; in-place ceilings are not named separately
            // on this path.
            ceilingIndex++;
            int castIndex = ceilingIndex;
            string str = BrxBuildingbookUtil.formatNameParameterCategoryIndexFamilyType(element, EElementCategory.kCeilingsCompound, false, castIndex);
            ceilingData.setFieldValue(0, str);
            BrxUtil.getLevel(element, ref level);
            ceilingData.setSharedStringLevelType(element, level, null, buildingData, ref structure);
            ceilingData.setQuantityId(element, true);
            ceilingData.getFieldValue(7, ref dataSource);
            // The same built-in parameter is read once and its value is copied into field 7 of
            // every subarea of this ceiling.
            Parameter parameter = element.get_Parameter((BuiltInParameter)(-1001953));
            int index = 0;
            int count = cacheCeilingData.Layers.Count;
            while (index < count)
            {
                BrxCacheLayerData cacheLayerData = cacheCeilingData.Layers[index];
                if (cacheLayerData != null)
                {
                    BrxCeilingLayerData layerData = BrxCeilingLayerData.createInstance();
                    if (layerData != null)
                    {
                        ceilingData.getFieldValue(1, ref args);
                        if (args != null)
                        {
                            layerData.Id = buildingData.NextDataID;
                            layerData.IsFromOriginalPart = cacheCeilingData.OriginalWithParts;
                            layerData.IsInPlace = cacheCeilingData.IsInPlace;
                            // Layer records here also draw their numbers from the per-ceiling
                            // counter, so they follow the same 1, 2, 3 sequence as
                            // computeCeilingLayer.
                            layerData.LayerIndex = this.getCeilingLayerPartIndex(element.Id);
                            layerData.PartConstruction = "";
                            if (cacheLayerData.TypeLayerData != null)
                            {
                                layerData.LayerFunction = (byte) cacheLayerData.TypeLayerData.Function;
                            }
                            if (cacheLayerData.TypeLayerData != null)
                            {
                                layerData.setFieldValue(0, cacheLayerData.TypeLayerData.MaterialId.ElementId);
                            }
                            layerData.setFieldValue(6, false);
                            layerData.setFieldValue(7, 2);
                            layerData.ParentData = ceilingData;
                            args.add(layerData);
                            layerData.getFieldValue(1, ref args);
                            if (args != null)
                            {
                                BrxCeilingLayerSubareaData subareaData = BrxCeilingLayerSubareaData.createInstance();
                                if (subareaData != null)
                                {
                                    subareaData.Id = buildingData.NextDataID;
                                    subareaData.ElementIds.add(element.Id);
                                    double area = 0.0;
                                    double volume = 0.0;
                                    double parameterValue = 0.0;
                                    double thickness = 0.0;
                                    subareaData.Id = buildingData.NextDataID;
                                    subareaData.ElementIds.add(element.Id);
                                    // Quantities come from the first cached part when the layer
                                    // has parts; otherwise from the element's area and volume for
                                    // the type layer's material. Area and volume stay 0 when
                                    // neither is available.
                                    if (cacheLayerData.Parts.Count > 0)
                                    {
                                        BrxCachePartData cachePartData = cacheLayerData.Parts[0];
                                        area = cachePartData.Area;
                                        volume = cachePartData.Volume;
                                    }
                                    else if ((cacheLayerData.TypeLayerData != null) && (cacheLayerData.TypeLayerData.MaterialId != null))
                                    {
                                        area = element.GetMaterialArea(cacheLayerData.TypeLayerData.MaterialId.ElementId, false) + 0.0;
                                        volume = element.GetMaterialVolume(cacheLayerData.TypeLayerData.MaterialId.ElementId) + 0.0;
                                    }
                                    if (parameter != null)
                                    {
                                        parameterValue = parameter.AsDouble();
                                    }
                                    if (cacheLayerData.TypeLayerData != null)
                                    {
                                        thickness = cacheLayerData.TypeLayerData.Thickness;
                                    }
                                    // Field layout as used by groupSubarea: 0 element count
                                    // starting at 1, 1 display name, 3 thickness, 4 area, 5
                                    // volume, 6 zero, 7 parameter value, 8 the ceiling's quantity
                                    // ids.
                                    subareaData.setFieldValue(0, 1);
                                    BrxUiCmnStringResources.instance();
                                    subareaData.setFieldValue(1, BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kCeilingSubarea));
                                    subareaData.setFieldValue(2, true);
                                    subareaData.setFieldValue(3, thickness);
                                    subareaData.setFieldValue(4, area);
                                    subareaData.setFieldValue(5, volume);
                                    subareaData.setFieldValue(6, (double) 0.0);
                                    subareaData.setFieldValue(7, parameterValue);
                                    subareaData.setFieldValue(8, dataSource);
                                    subareaData.setFieldValue(9, false);
                                    subareaData.setFieldValue(10, 3);
                                    subareaData.ParentData = layerData;
                                    // The custom algorithms see each subarea before the layer
                                    // totals are calculated from it.
                                    this.addSubarea(subareaData, args);
                                    layerData.calculateAllFieldValues(null, null);
                                }
                            }
                        }
                    }
                }
                index++;
            }
            // As on the regular path, the summation runs after all layers are attached, and
            // Computed is set before the record is handed to the building data.
            ceilingData.ParentData = buildingData;
            ceilingData.process(ProcessType.kUpdateQuantitySummation, null);
            cacheCeilingData.Computed = true;
            return buildingData.addQuantityData(EElementCategory.kCeilingsCompound, ceilingData);
        }

        /// <summary>
        /// Returns 1, 2, 3 and so on for consecutive calls with the same id and restarts at 1
        /// whenever the id differs from the remembered one. A ceiling that comes back after another
        /// one therefore starts again at 1.
        /// </summary>
        protected int getCeilingLayerPartIndex(ElementId elId)
        {
            if (elId != this.mLayerIndexCeilingId)
            {
                this.mLayerIndexParts = 0;
                this.mLayerIndexCeilingId = elId;
            }
            this.mLayerIndexParts++;
            return this.mLayerIndexParts;
        }

        /// <summary>
        /// On explicit disposal the subarea-name map is disposed after the base, even if the base
        /// throws; the finalizer path disposes only the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    ((IDisposable)this.mSubareaNames).Dispose();
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
