/*
 * Turns the isolated foundations listed in the calculation context into quantity records and
 * registers itself as the kBbiIsolatedFoundation algorithm. runAlgorithmStandard walks the
 * foundation ids and builds a BrxIsolatedFoundationData for each top-level element.
 * computeIsolatedFoundation fills its name, counts and dimensions. Measurement takes one of two
 * paths: the bounding box of an in-place family that has no valid solid, or the element's parts
 * via computeIsolatedFoundationFields and computeIsolatedFoundationParts. The per-part records are
 * deduplicated by addSubcomponent. The resulting list then replaces the old one through an update
 * carrying the property backup values.
 */
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Jalranix.BrxGeometry;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmIsolatedFoundation : BrxAlgorithmStandard
    {
        public BrxAlgorithmIsolatedFoundation() { }
        /// <summary>
        /// Ignores newDataType and always hands back a fresh, empty algorithm object.
        /// </summary>
        public override object createNew(NewDataType newDataType)
        {
            return new BrxAlgorithmIsolatedFoundation();
        }

        /// <summary>
        /// Serves two requests: a priority query, answered with kAlgorithm without registering
        /// anything, and any other call, including a null context, which registers a new instance
        /// in the algorithm cache.
        /// </summary>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if (registerContextData != null)
            {
                // Only the priority query returns early, so a context of another type falls
                // through to the registration below.
                if (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
                {
                    registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
                    return;
                }
            }
            // When the cache holds no algorithm data the call silently registers nothing.
            BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
            if (cacheAlgorithmData != null)
            {
                cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiIsolatedFoundation, new BrxAlgorithmIsolatedFoundation());
            }
        }

        /// <summary>
        /// Declares a single outer progress step, matching the one makeStep call at the end of
        /// runAlgorithmStandard.
        /// </summary>
        public override ResultStatus init()
        {
            mStepNumber = 1;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reports kOk whatever the base class end returns.
        /// </summary>
        public override ResultStatus end()
        {
            base.end();
            return (ResultStatus.kOk);
        }

        /// <summary>
        /// Needs a resource manager, a calculation context, a current calculation type, an id array
        /// and a selection filter; each missing one gives kFail. An empty id array gives kOk with
        /// no work and no update of the stored list.
        /// </summary>
        public override ResultStatus runAlgorithmStandard()
        {
            BrxLogWriter logWriter = null;
            BrxIsolatedFoundationData isolatedFoundationData;
            int i;
            BrxPropertiesContext context = null;

            BrxLogManager.instance().WriteLine("BrxAlgorithmIsolatedFoundation::runAlgorithmStandard");
            BrxBuildingBookCalculationContextData calculationContext = BrxBuildingBookManager.instance().CalculationContextData;

            // New foundation records take their ids and parent from this building data and are
            // added to it, so an edited calculation type must be present before foundations are
            // computed.
            BrxBuildingData pOldBuildingData = null;
            BrxBuildingBookCalculationTypeData editedCalculationType = BrxBuildingBookManager.instance().CurrentEditedCalculationType;
            if (editedCalculationType != null)
            {
                pOldBuildingData = editedCalculationType.BuildingData;
            }

            if (BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational) == null)
            {
                return ResultStatus.kFail;
            }
            if (calculationContext == null)
            {
                return ResultStatus.kFail;
            }
            BrxBuildingBookCalculationTypeData calculationType = calculationContext.CurrentCalculationType;
            if (calculationType == null)
            {
                return ResultStatus.kFail;
            }
            BrxElementIdArray ids = calculationContext.IsolatedFoundationIds;
            if (ids == null)
            {
                return ResultStatus.kFail;
            }
            // A zero or negative count returns before the progress bar is reset and before the old
            // list is updated.
            int size = ids.Size;
            if (size <= 0)
            {
                return ResultStatus.kOk;
            }

            // The secondary progress bar gets one step per id, so it is advanced for every id,
            // including those skipped below.
            resetProgressBar2(size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kComputeIsolatedFoundations));
            if (calculationType.SelectionFilter == null)
            {
                return ResultStatus.kFail;
            }

            ResultStatus resultStatus;
            BrxQuantityDataArray oldIsolatedFoundations = BrxBuildingBookManager.instance().CalculationContextData.OldCalculationType.BuildingData.IsolatedFoundations;
            oldIsolatedFoundations.size();
            // Counts only foundations actually added; it numbers their names, so skipped or
            // aborted elements consume no number. For example, if the second of three elements
            // aborts, the third is named with number 2.
            int foundationIndex = 0;
            for (i = 0; i < size; i++)
            {
                // Advanced before any check so the bar reaches its full count even when ids are
                // null or skipped.
                makeStep2();
                ElementId elementId = ids.getElementIdAt(i);
                if (elementId != null)
                {
                    using (logWriter = new BrxLogWriter("compute floor=" + " ElementId = " + elementId.ToString()))
                    {
                        Element element = ids.getElementAt(i);
                        if (element != null)
                        {
                            FamilyInstance familyInstance = element as FamilyInstance;
                            // Elements nested in another family (non-null SuperComponent) are
                            // skipped, so only top-level foundations and non-family elements are
                            // measured.
                            if (familyInstance == null || familyInstance.SuperComponent == null)
                            {
                                isolatedFoundationData = BrxIsolatedFoundationData.createInstance();
                                isolatedFoundationData.ElementId.setElement(elementId);
                                isolatedFoundationData.ElementTypeId.setElement(element.GetTypeId());
                                // Id and parent are set before computing because
                                // computeIsolatedFoundationParts reads the parent's building data
                                // to number the subcomponents.
                                isolatedFoundationData.Id = pOldBuildingData.NextDataID;
                                isolatedFoundationData.ParentData = pOldBuildingData;
                                resultStatus = computeIsolatedFoundation(isolatedFoundationData, calculationType, foundationIndex);
                                // kTransactionAborted, returned when the sub transaction cannot
                                // start or no subcomponent was found, drops the record; any other
                                // status, including kFail, still adds it.
                                if (resultStatus != ResultStatus.kTransactionAborted)
                                {
                                    pOldBuildingData.addQuantityData(EElementCategory.kIsolatedFoundations, isolatedFoundationData);
                                    foundationIndex++;
                                }
                            }
                        }
                    }
                }
            }

            // The context carries the property backup array into the update and is disposed with
            // the using block once the update is done.
            using (context = new BrxPropertiesContext()
            {
                ExtraData = calculationContext.PropertyValueBackupArray
            })
            {
                // The stored isolated foundation list is updated against the old list; this status
                // becomes the method's result, replacing the per-element statuses.
                resultStatus = calculationType.BuildingData.IsolatedFoundations.update(oldIsolatedFoundations, context);
                completeProgressBar2();
                makeStep();
                BrxLogManager.instance().WriteLine("BrxAlgorithmIsolatedFoundation::runAlgorithmStandard done");
            }
            return resultStatus;
        }

        /// <summary>
        /// Adds the subcomponent to the array unless an existing entry matches it; a match absorbs
        /// the new one and returns kAlreadyInList.
        /// </summary>
        public ResultStatus addSubcomponent(BrxIsolatedFoundationSubcomponentData subcomponentData, BrxQuantityDataArray quantityDataArray)
        {
            BrxIsolatedFoundationSubcomponentData isolatedFoundationSubcomponentData;
            double existingValue;
            double newValue;
            int nData;
            int num;
            ElementId newMaterialId = null;
            ElementId existingMaterialId = null;
            int size = quantityDataArray.size();
            for (num = 0; num < size; num++)
            {
                isolatedFoundationSubcomponentData = (quantityDataArray.getAt(num) as BrxIsolatedFoundationSubcomponentData);
                newValue = 0.0;
                existingValue = 0.0;
                subcomponentData.getFieldValue(2, ref newValue);
                isolatedFoundationSubcomponentData.getFieldValue(2, ref existingValue);
                // Fields 2, 3, 4 and 6 must agree within 1E-05. A difference of 0.00002 in field 2
                // already makes the entries distinct.
                if (Math.Abs(newValue - existingValue) > 1E-05)
                {
                    continue;
                }
                subcomponentData.getFieldValue(3, ref newValue);
                isolatedFoundationSubcomponentData.getFieldValue(3, ref existingValue);
                if (Math.Abs(newValue - existingValue) > 1E-05)
                {
                    continue;
                }
                subcomponentData.getFieldValue(4, ref newValue);
                isolatedFoundationSubcomponentData.getFieldValue(4, ref existingValue);
                if (Math.Abs(newValue - existingValue) > 1E-05)
                {
                    continue;
                }
                subcomponentData.getFieldValue(6, ref newValue);
                isolatedFoundationSubcomponentData.getFieldValue(6, ref existingValue);
                if (Math.Abs(newValue - existingValue) > 1E-05)
                {
                    continue;
                }
                subcomponentData.getFieldValue(5, ref newValue);
                isolatedFoundationSubcomponentData.getFieldValue(5, ref existingValue);
                // Field 5 uses the looser 0.0001. For example, volumes 0.50003 and 0.5 differ by
                // 0.00003 and still match.
                if (Math.Abs(newValue - existingValue) > 0.0001)
                {
                    continue;
                }
                newMaterialId = null;
                existingMaterialId = null;
                subcomponentData.getFieldValue(0, ref newMaterialId);
                isolatedFoundationSubcomponentData.getFieldValue(0, ref existingMaterialId);
                // Materials are compared only when both ids are present; a null on either side
                // counts as a match.
                if ((newMaterialId != null) && (existingMaterialId != null) && (newMaterialId.IntegerValue != existingMaterialId.IntegerValue))
                {
                    continue;
                }

                // On a match the existing entry takes the new element ids. Its faces and solids
                // are copied only when the new entry has a non-null first item.
                isolatedFoundationSubcomponentData.ElementIds.add(subcomponentData.ElementIds);
                if (subcomponentData.Faces != null && subcomponentData.Faces.Count > 0 && subcomponentData.Faces[0] != null)
                {
                    isolatedFoundationSubcomponentData.Faces.copyFrom(subcomponentData.Faces);
                }
                if (subcomponentData.Solids != null && subcomponentData.Solids.Count > 0 && subcomponentData.Solids[0] != null)
                {
                    isolatedFoundationSubcomponentData.Solids.copyFrom(subcomponentData.Solids);
                }
                // Field 1 is the entry's multiplicity. An entry holding 2 becomes 3, and the new
                // object is not added.
                nData = 0;
                isolatedFoundationSubcomponentData.getFieldValue(1, ref nData);
                nData++;
                isolatedFoundationSubcomponentData.setFieldValue(1, nData);
                return ResultStatus.kAlreadyInList;
            }
            // No entry matched, so the subcomponent is appended and the array's own status is
            // returned.
            return quantityDataArray.add(subcomponentData);
        }

        /// <summary>
        /// Fills the record's name, component count and dimensions, and its area and volume when
        /// they were measured. Returns kFail for a null record or element, kTransactionAborted when
        /// part measurement aborts, and otherwise the status of setting the shared level, type and
        /// family strings.
        /// </summary>
        protected ResultStatus computeIsolatedFoundation(BrxIsolatedFoundationData isolatedFoundationData, BrxBuildingBookCalculationTypeData typeData, int nIndex)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmIsolatedFoundation::computeIsolatedFoundation");
            if (isolatedFoundationData == null)
            {
                return ResultStatus.kFail;
            }

            String elemNameBuffer = String.Empty;
            double dThickness = 0.0;
            double dLength = 0.0;
            double dWidth = 0.0;
            double dArea = 0.0;
            double dVolume = 0.0;

            Element element = isolatedFoundationData.ElementId.getElement();
            if (element == null)
            {
                return ResultStatus.kFail;
            }

            // The name uses the 1-based position, so foundationIndex 0 gives number 1.
            BrxBuildingBookManager.instance().formatElementName(element, nIndex + 1, ref elemNameBuffer);
            int componentCount = 0;
            Autodesk.Revit.DB.ElementId materialId = null;
            FamilyInstance familyInstance = element as FamilyInstance;
            bool IsInPlace = false;

            // An in-place family whose body yields no valid solid cannot be measured through
            // parts, so only its model bounding box is used.
            if (familyInstance != null && familyInstance.Symbol != null && familyInstance.Symbol.Family != null && familyInstance.Symbol.Family.IsInPlace &&
              !BrxSolid.isValid(BrxBodyManager.instance().getSolid(familyInstance)))
            {
                IsInPlace = true;
                // Extents map X to width, Y to length and Z to thickness. For example, Min (0,0,0)
                // and Max (2,3,0.5) give width 2, length 3 and thickness 0.5. A null box leaves
                // all three at 0.
                BoundingBoxXYZ boundingBoxXYZ = element.get_BoundingBox(null);
                if (boundingBoxXYZ != null)
                {
                    XYZ min = boundingBoxXYZ.Min;
                    XYZ max = boundingBoxXYZ.Max;
                    dWidth = max.X - min.X;
                    dLength = max.Y - min.Y;
                    dThickness = max.Z - min.Z;
                }
            }
            else
            {
                // Only an abort is passed on; other statuses from the part measurement are ignored
                // and the fields keep whatever was accumulated.
                if (computeIsolatedFoundationFields(element, ref componentCount, isolatedFoundationData, ref materialId, ref dArea, ref dVolume, ref dThickness, ref dWidth, ref dLength) == ResultStatus.kTransactionAborted)
                {
                    return ResultStatus.kTransactionAborted;
                }
            }

            isolatedFoundationData.setQuantityId(element, true);
            isolatedFoundationData.setFieldValue(0, elemNameBuffer);
            isolatedFoundationData.setFieldValue(1, componentCount);
            // The bounding box path yields no area or volume, so those fields are not written for
            // in-place elements.
            if (!IsInPlace)
            {
                isolatedFoundationData.setFieldValue(6, dArea);
                isolatedFoundationData.setFieldValue(5, dVolume);
            }
            isolatedFoundationData.setFieldValue(2, dThickness);
            isolatedFoundationData.setFieldValue(3, dWidth);
            isolatedFoundationData.setFieldValue(4, dLength);
            isolatedFoundationData.setFieldValue(7, false);
            // The data-changed processing is run only for records measured from parts.
            if (!IsInPlace)
            {
                isolatedFoundationData.process(ProcessType.kDataChanged, null);
            }
            // Type and level are looked up only to fill the shared strings below.
            Autodesk.Revit.DB.ElementType typeElement = BrxElementId.getElement(element.GetTypeId()) as Autodesk.Revit.DB.ElementType;
            Level levelNative = null;
            BrxUtil.getLevel(element, ref levelNative);

            return isolatedFoundationData.setSharedStringLevelTypeFamily(element, levelNative, typeElement, typeData.BuildingData);
        }

        /// <summary>
        /// The foundation's subcomponents, size, area and volume from its parts: its existing parts
        /// when the calculation considers them, otherwise parts made for the measurement inside a
        /// sub transaction that is rolled back. kTransactionAborted when that transaction cannot
        /// start.
        /// </summary>
        protected ResultStatus computeIsolatedFoundationFields(Element element, ref int componentCount, BrxIsolatedFoundationData isolatedFoundationData,
            ref ElementId materialId, ref double dArea, ref double dVolume, ref double dThickness, ref double dWidth, ref double dLength)
        {
            if (element == null)
            {
                return ResultStatus.kFail;
            }
            // Parts are queried and created in the document of the current context.
            Document document = BrxContext.currentContext().document();
            BrxBuildingBookCalculationTypeData calcType = BrxBuildingBookManager.instance().CalculationContextData.CurrentCalculationType;
            // With existing parts considered, those parts are measured directly, with no
            // transaction, and the subcomponents reference the part ids.
            if (calcType != null && calcType.ConsiderExistingParts && PartUtils.HasAssociatedParts(document, element.Id))
            {
                return computeIsolatedFoundationParts(element, true, ref componentCount, isolatedFoundationData, ref materialId, ref dArea, ref dVolume, ref dThickness, ref dLength, ref dWidth);
            }

            ResultStatus resultStatus;
            // The model must not keep parts made only for measuring, so they live inside a sub
            // transaction. If it cannot start, kTransactionAborted tells the caller to drop the
            // foundation.
            using (Jalranix.BrxApplication.BrxSubTransaction transaction = new Jalranix.BrxApplication.BrxSubTransaction())
            {
                if (transaction.start() != ResultStatus.kOk)
                {
                    return ResultStatus.kTransactionAborted;
                }
                try
                {
                    List<ElementId> ids = new List<ElementId> { element.Id };
                    // An element that already has parts, but whose calculation ignores existing
                    // parts, gets no new ones; its existing parts are measured, but the
                    // subcomponents reference the foundation itself.
                    if (!PartUtils.HasAssociatedParts(document, element.Id) && PartUtils.AreElementsValidForCreateParts(document, ids))
                    {
                        PartUtils.CreateParts(document, ids);
                        // Regeneration makes the new parts' geometry available before it is read.
                        BrxUtil.documentRegenerate(document);
                    }
                    resultStatus = computeIsolatedFoundationParts(element, false, ref componentCount, isolatedFoundationData, ref materialId, ref dArea, ref dVolume, ref dThickness, ref dLength, ref dWidth);
                }
                finally
                {
                    // The rollback runs in finally, so created parts are discarded even when
                    // measurement throws.
                    transaction.rollBack();
                }
            }
            return resultStatus;
        }

        /// <summary>
        /// Turns each usable part into a subcomponent record on the parent and accumulates totals
        /// into the ref arguments. bIsPart chooses whether records reference the part or the
        /// foundation and which category supplies a fallback material.
        /// </summary>
        protected ResultStatus computeIsolatedFoundationParts(Element elemFamInstance, bool bIsPart, ref int componentCount, BrxIsolatedFoundationData parent,
            ref ElementId materialId, ref double dArea, ref double dVolume, ref double dThickness, ref double dLength, ref double dWidth)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmIsolatedFoundation::computeIsolatedFoundationParts");

            if (elemFamInstance == null)
            {
                return ResultStatus.kFail;
            }

            BrxQuantityDataArray subcomponentArray = null;
            // Field 8 of the parent holds the subcomponent array that addSubcomponent fills.
            ResultStatus resultStatus = parent.getFieldValue(8, ref subcomponentArray);
            List<Solid> solidList = new List<Solid>();

            BrxBuildingData parentData;
            Options optionsGeom = BrxBodyManager.instance().getGeometryOptions();
            // Collects the edges of every measured part; its extents become the parent's width,
            // length and thickness.
            BrxCurveVectorBox box = new BrxCurveVectorBox();
            box.init(elemFamInstance);

            foreach (ElementId partId in Autodesk.Revit.DB.PartUtils.GetAssociatedParts(Jalranix.BrxUtils.BrxContext.currentContext().document(), elemFamInstance.Id, false, true))
            {
                Autodesk.Revit.DB.Part part = Jalranix.BrxUtils.BrxContext.currentContext().document().GetElement(partId) as Autodesk.Revit.DB.Part;
                if (part != null)
                {
                    // A merged part built from more than one original element is skipped entirely,
                    // adding nothing to the totals or the boxes.
                    if (Autodesk.Revit.DB.PartUtils.IsMergedPart(part))
                    {
                        using (BrxElementIdArray brxElementIdArray = new BrxElementIdArray())
                        {
                            Jalranix.BrxUtils.BrxUtil.getPartOriginalElementIds(part, brxElementIdArray);
                            if (brxElementIdArray.Size > 1)
                            {
                                continue;
                            }
                        }
                    }
                    // Excluded parts are ignored.
                    if (!part.Excluded)
                    {
                        Autodesk.Revit.DB.Material material = null;
                        // Falls back in order when no material is found. A single material id of
                        // -1 gives the Parts or Structural Foundations category material. After
                        // that comes the manager's NoMaterialElement when it is a Material.
                        resultStatus = Jalranix.BrxUtils.BrxUtil.getElementMaterial(part, false, false, ref material);
                        if (material == null)
                        {
                            ICollection<ElementId> materialIds = part.GetMaterialIds(false);
                            if (materialIds != null && materialIds.Count == 1)
                            {
                                foreach (ElementId elementId in materialIds)
                                {
                                    if (elementId.IntegerValue == -1)
                                    {
                                        Autodesk.Revit.DB.Category category = null;
                                        if (bIsPart)
                                            resultStatus = BrxCacheManager.instance().getCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Parts, ref category);
                                        else
                                            resultStatus = BrxCacheManager.instance().getCategory(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFoundation, ref category);
                                        if (category != null)
                                            material = category.Material;
                                    }
                                }
                            }
                            if (material == null)
                            {
                                material = BrxBuildingBookManager.instance().NoMaterialElement as Autodesk.Revit.DB.Material;
                            }
                        }
                        // When every fallback fails, materialId keeps its value from the previous
                        // part or from the caller.
                        if (material != null)
                        {
                            materialId = material.Id;
                        }
                        GeometryElement geometryElement = part.get_Geometry(optionsGeom);
                        solidList.Clear();
                        Jalranix.BrxUtils.BrxUtil.getSolids(geometryElement, solidList);
                        // partBox measures only this part and gives the subcomponent its size, while
                        // box collects every part for the parent's size.
                        BrxCurveVectorBox partBox = new BrxCurveVectorBox();
                        partBox.init(elemFamInstance);
                        BrxSolid brxSolid = new BrxSolid();
                        double partArea = 0.0;
                        double partVolume = 0.0;
                        // Volume and surface area are summed over every solid of the part, and
                        // each solid's edge curves feed both boxes.
                        foreach (Solid solid in solidList)
                        {
                            partVolume = solid.Volume + partVolume;
                            partArea = solid.SurfaceArea + partArea;
                            foreach (Face face in solid.Faces)
                            {
                                foreach (EdgeArray edgeArray in face.EdgeLoops)
                                {
                                    foreach (Edge edge in edgeArray)
                                    {
                                        Curve curve = edge.AsCurve();
                                        box.add(curve);
                                        partBox.add(curve);
                                    }
                                }
                            }
                            // The part's solids are united into one body, which becomes the
                            // subcomponent's geometry.
                            brxSolid.boolOper2(new BrxSolid(solid), BrxBoolOperType.kBoolOperUnite);
                        }
                        BrxIsolatedFoundationSubcomponentData foundationSubcomponentData = BrxIsolatedFoundationSubcomponentData.createInstance();
                        // A subcomponent starts with multiplicity 1 and refers to a single
                        // element.
                        if (bIsPart)
                            foundationSubcomponentData.ElementIds.add(partId);
                        else
                            foundationSubcomponentData.ElementIds.add(elemFamInstance.Id);
                        foundationSubcomponentData.IsPart = bIsPart;
                        // The index is 1-based and follows componentCount, so a merged duplicate
                        // leaves the next subcomponent's index unchanged.
                        foundationSubcomponentData.SubcomponentIndex = componentCount + 1;
                        foundationSubcomponentData.setGeometry(brxSolid, true);
                        foundationSubcomponentData.setGeometry(brxSolid, false);
                        resultStatus = foundationSubcomponentData.setFieldValue(0, materialId);
                        resultStatus = foundationSubcomponentData.setFieldValue(1, 1);
                        resultStatus = foundationSubcomponentData.setFieldValue(6, partArea);
                        resultStatus = foundationSubcomponentData.setFieldValue(5, partVolume);
                        resultStatus = foundationSubcomponentData.setFieldValue(2, partBox.Height);
                        resultStatus = foundationSubcomponentData.setFieldValue(3, partBox.Depth);
                        resultStatus = foundationSubcomponentData.setFieldValue(4, partBox.Width);
                        resultStatus = foundationSubcomponentData.setFieldValue(7, false);
                        foundationSubcomponentData.ParentData = parent;
                        parentData = parent.ParentData as BrxBuildingData;
                        if (parentData != null)
                        {
                            foundationSubcomponentData.Id = parentData.NextDataID;
                        }
                        // Only a newly appended subcomponent raises componentCount; a merge
                        // returns kAlreadyInList and does not.
                        resultStatus = addSubcomponent(foundationSubcomponentData, subcomponentArray);
                        if (resultStatus == ResultStatus.kOk)
                        {
                            componentCount++;
                        }
                        // Totals include every measured part, merged duplicates too. For example,
                        // two identical parts of volume 0.4 give a count of 1 but a volume of 0.8.
                        dVolume += partVolume;
                        dArea += partArea;
                    }
                }
            }

            // Width comes from the box width, length from its depth and thickness from its height.
            dWidth = box.Width;
            dLength = box.Depth;
            dThickness = box.Height;

            // With no subcomponent the foundation cannot be measured. kTransactionAborted makes
            // runAlgorithmStandard leave it out of the building data.
            if (subcomponentArray.size() == 0)
            {
                return ResultStatus.kTransactionAborted;
            }

            // Returns the last status assigned in the loop, which is kAlreadyInList when the last
            // part was merged.
            return resultStatus;
        }
    }
}
