/*
 * Builds quantity records for curtain mullions. runAlgorithmStandard walks the mullion elements
 * listed in the calculation context and builds one mullion record per usable element, holding its
 * name, level, material and cached solid, then passes it to computeSubareas. computeSubareas turns
 * the element's location-curve length and solid volume into a single subarea. groupSubarea then
 * either merges that subarea into an equal one already in the mullion's subarea array or appends
 * it. Finished records are added to the current calculation's building data, and the whole mullion
 * collection is then updated against the previous calculation's mullions. registerData puts the
 * algorithm in the algorithm cache, and init declares a one-step run.
 */
namespace Jalranix.BrxDataManagers
{
    using System;
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using Jalranix.BrxData;
    using Jalranix.BrxDiagnosis;
    using Jalranix.BrxEnums;
    using Jalranix.BrxGeometry;
    using Jalranix.BrxUi;
    using Jalranix.BrxUtils;
    using Autodesk.Revit.DB.Structure;
    using BElement = Autodesk.Revit.DB.Element;

    /// <summary>
    /// Curtain mullion algorithm class
    /// </summary>
    public class BrxAlgorithmCurtainMullion : BrxAlgorithmStandard
    {
        /// <summary>
        /// Resource Clean
        /// </summary>
        /// <param name="isDisposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            bool isDisposing)
        {
            // When isDisposing is true, the return inside try still runs the finally block, so
            // base.Dispose(true) is called once and the base.Dispose(false) call below is skipped;
            // only a call with false reaches that last call.
            if (isDisposing)
            {
                try
                {
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }


            }
            base.Dispose(false);


        }


        /// <summary>
        /// Create New 
        /// </summary>
        /// <param name="newDataType"></param>
        /// <returns></returns>
        public override object createNew(NewDataType newDataType)
        {
            // The data type argument is ignored; each call yields a new instance of this
            // algorithm.
            return new BrxAlgorithmCurtainMullion();
        }
        /// <summary>
        /// Register algorithm
        /// </summary>
        /// <param name="registerContextData"></param>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            // registerData has two modes. A non-null context only answers a priority query, and
            // ignores any other request type. A null context registers a new instance under the
            // curtain mullion algorithm type, if the cache algorithm data exists.
            if (registerContextData is not null)
            {
                if (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
                {
                    registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
                }
            }
            else
            {
                BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
                if (cacheAlgorithmData is not null)
                {
                    cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiCurtainMullion, new BrxAlgorithmCurtainMullion());
                }
            }
        }
        /// <summary>
        /// Init Algorithm
        /// </summary>
        /// <returns></returns>
        public override ResultStatus init()
        {
            // One step matches the single makeStep call at the end of runAlgorithmStandard.
            mStepNumber = 1;
            return ResultStatus.kOk;
        }
        /// <summary>
        /// End Algorithm
        /// </summary>
        /// <returns></returns>
        public override ResultStatus end()
        {
            // The base clean-up runs first, and kOk is returned whatever it does.
            base.end();

            return ResultStatus.kOk;
        }
        /// <summary>
        /// run Algorithm
        /// </summary>
        /// <returns></returns>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public override ResultStatus runAlgorithmStandard()
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmCurtainMullion::runAlgorithmStandard");

            // Per-element calls overwrite this status repeatedly; the value returned is the status
            // of the final collection update after the loop.
            var resultStatus = ResultStatus.kOk;
            Level curLevel = null;
            Material material = null;
            int nFamily = 0;
            string name = null;
            BrxIntArray pPropertyValueBackupArray = null;
            BrxQuantityDataArray quantityDataArray = null;


            var calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            // A missing context, calculation type or mullion id list is a failure, but an empty id
            // list is not: it returns kOk before the progress bar is touched.
            if (calculationContextData is null)
            {
                return ResultStatus.kFail;
            }
            var pType = calculationContextData.CurrentCalculationType;
            if (pType is null)
            {
                return ResultStatus.kFail;
            }
            var curtainMullionIds = calculationContextData.CurtainMullionIds;
            if (curtainMullionIds is null)
            {
                return ResultStatus.kFail;
            }
            int nElementCount = curtainMullionIds.Size;
            if (0 >= nElementCount)
            {
                return ResultStatus.kOk;
            }

            // The secondary progress bar is sized to the full element count. makeStep2 runs at the
            // top of every iteration, before any skip, so the bar advances once per index even for
            // elements that are dropped.
            resetProgressBar2(
                nElementCount,
                BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kComputeCurtainMullions)
            );

            // The previous calculation's mullion collection is taken before the loop and is later
            // passed to update as the baseline for the new records.
            var oldQuantityData = calculationContextData.OldCalculationType.BuildingData.CurtainMullions;

            for (int i = 0; i < nElementCount; i++)
            {
                // Each element is processed inside its own try block, and the empty catch swallows
                // any exception, so one failing mullion only drops that record and the loop
                // continues with the next index.
                try
                {
                    var subareaIdsArray = new BrxIntArray();
                    makeStep2();
                    var pElement = curtainMullionIds.getElementAt(i);

                    if (pElement is null)
                    {
                        continue;
                    }

                    // The using declaration scopes the log writer to one loop pass, so it is
                    // disposed at the end of each iteration, including every continue path.
                    using var pLogWriter = new BrxLogWriter("compute mullion="
                                                                              + " ElementId = " + pElement.Id);

                    // Only family instances that have cached host data and for which a record can
                    // be created go on; anything else is skipped without a record.
                    if (pElement is not FamilyInstance familyInstance)
                    {
                        continue;
                    }

                    //Find Cache Data
                    if (calculationContextData.getElementCacheData(
                            pElement.Id,
                            BrxBuildingBookCalculationContextData.ECacheDataType.kElement)
                        is not BrxCacheHostElementData pCacheHostElementData
                       )
                    {
                        continue;
                    }


                    if (BrxCurtainMullionData.createInstance() is not { } curtainMullionData)
                    {
                        continue;
                    }

                    curtainMullionData.ElementId.setElement(pElement.Id);
                    // Each record takes the building data's next data id as its Id.
                    curtainMullionData.Id = pType.BuildingData.NextDataID;

                    // nFamily counts only elements that reach naming, and it is passed to
                    // formatElementName as the running index. For example, if two earlier elements
                    // were skipped before this point, the third element that gets here is named
                    // with index 1.
                    ++nFamily;
                    name = string.Empty;
                    // 获取名称
                    resultStatus = BrxBuildingBookManager.instance().formatElementName(pElement, nFamily, ref name);

                    // curLevel is reset before each lookup so that an element whose host yields no
                    // level does not keep the previous element's level.
                    curLevel = null;

                    resultStatus = BrxUtil.getLevel(familyInstance.Host, ref curLevel);
                    resultStatus = curtainMullionData.setSharedStringLevelTypeFamily(
                        familyInstance,
                        curLevel,
                        null,
                        pType.BuildingData);

                    // A Mullion with no location curve is dropped at this point. Its record
                    // already has its id, level and shared strings set, but it is never added to
                    // the building data.
                    if (pElement is Mullion curtainGridLine
                        && curtainGridLine.LocationCurve is null
                       )
                    {
                        continue;
                    }

                    resultStatus = curtainMullionData.setQuantityId(pElement, true);

                    // The record's simple face ids are read into this array. The same array is
                    // later handed to computeSubareas, which stores it as the subarea's quantity
                    // id field.
                    resultStatus = curtainMullionData.getFieldValue((int)EFieldIndex.kCurtainMullionSimpleFaceIds, ref pPropertyValueBackupArray);

                    // 获取材质
                    material = null;
                    // Material lookup first tries the family symbol. If that gives nothing or
                    // gives the manager's "no material" element, it falls back to the instance
                    // itself, with the second argument true.
                    resultStatus = BrxQuantityElementBaseData.getElementMaterial(familyInstance.Symbol, false, ref material);
                    if (null == material
                        || material.Id.Compare(BrxBuildingBookManager.instance().NoMaterialElement.Id) == 0
                       )
                    {
                        resultStatus = BrxQuantityElementBaseData.getElementMaterial(familyInstance, true, ref material);
                    }
                    resultStatus = curtainMullionData.setFieldValue((int)BrxCurtainMullionData.EFields.kName, name);
                    resultStatus = curtainMullionData.setFieldValue((int)BrxCurtainMullionData.EFields.kMaterial, material.Id);
                    resultStatus = curtainMullionData.setFieldValue((int)BrxCurtainMullionData.EFields.kIgnore, false);
                    // set solid
                    curtainMullionData.setGeometry(pCacheHostElementData.Solid, false);

                    resultStatus = curtainMullionData.getFieldValue((int)BrxCurtainMullionData.EFields.kSubareas, ref quantityDataArray);
                    // A record without a subarea array is not added to the building data.
                    if (quantityDataArray is null)
                    {
                        continue;
                    }

                    // computeSubareas adds exactly one subarea to quantityDataArray, either merged
                    // into an equal entry or appended as a new one.
                    resultStatus = computeSubareas(pCacheHostElementData, curtainMullionData, quantityDataArray,pPropertyValueBackupArray);


                    // set calculate all cell value
                    resultStatus = curtainMullionData.calculateAllFieldValues(null, null);

                    // The parent link is set before the record is added to the mullions category
                    // of the current building data.
                    curtainMullionData.ParentData = pType.BuildingData;

                    resultStatus = pType.BuildingData.addQuantityData(EElementCategory.kCurtainMullions, curtainMullionData);

                }
                catch (System.Exception)
                {
                }
            }
            // The property context carries the calculation context's backup array into the
            // collection update. The using declaration disposes the context when the method
            // returns.
            using var propertyContext = new BrxPropertiesContext
            {
                ExtraData = calculationContextData.PropertyValueBackupArray
            };

            resultStatus = pType.BuildingData.CurtainMullions.update(
                oldQuantityData,
                propertyContext);

            completeProgressBar2();

            // This is the single main step declared in init.
            makeStep();

            BrxLogManager.instance().WriteLine("BrxAlgorithmCurtainMullion::runAlgorithmStandard end");
            return resultStatus;
        }
        /// <summary>
        /// One subarea for the mullion: its length along the location curve and the volume of its
        /// solid, grouped with equal mullions of the same family and type.
        /// </summary>
        protected ResultStatus computeSubareas(BrxCacheHostElementData pCacheHostElementData, BrxCurtainMullionData curtainMullionData, BrxQuantityDataArray quantityDataArray, BrxIntArray mullionQIds)
        {
            // Fails when any of the three inputs is null, when the cached element is null, when
            // there is no current calculation type, or when no subarea instance can be created.
            if (pCacheHostElementData is null || curtainMullionData is null || quantityDataArray is null)
            {
                return ResultStatus.kFail;
            }
            var pElement = pCacheHostElementData.Element;
            var pType = BrxBuildingBookManager.instance().CalculationContextData?.CurrentCalculationType;
            if (pElement is null || pType is null)
            {
                return ResultStatus.kFail;
            }
            if (BrxCurtainMullionSubareaData.createInstance() is not { } subarea)
            {
                return ResultStatus.kFail;
            }
            // The subarea's first element id is this mullion; groupSubarea matches subareas only
            // by the first element in each subarea's list.
            subarea.ElementIds.add(pElement.Id);
            subarea.Id = pType.BuildingData.NextDataID;
            subarea.ParentData = curtainMullionData;

            double length = 0.0;
            // Length is the location curve's length, or 0.0 when the element has no curve. For
            // example, a mullion whose curve measures 3.0 stores kLength 3.0.
            if (pElement.Location is LocationCurve locationCurve && locationCurve.Curve is not null)
            {
                length = locationCurve.Curve.Length;
            }
            double volume = 0.0;
            // Volume and geometry come only from a valid cached solid; otherwise volume stays 0.0
            // and the subarea gets no geometry.
            if (BrxSolid.isValid(pCacheHostElementData.Solid))
            {
                volume = pCacheHostElementData.Solid.Volume;
                subarea.setGeometry(pCacheHostElementData.Solid, false);
            }

            // A new subarea starts with count 1 and the default subarea label as its name.
            subarea.setFieldValue((int)BrxCurtainMullionSubareaData.EFields.kCount, 1);
            BrxUiCmnStringResources.instance();
            subarea.setFieldValue((int)BrxCurtainMullionSubareaData.EFields.kName, BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kBbDefaultSubareaLabel));
            subarea.setFieldValue((int)BrxCurtainMullionSubareaData.EFields.kSign, true);
            subarea.setFieldValue((int)BrxCurtainMullionSubareaData.EFields.kLength, length);
            subarea.setFieldValue((int)BrxCurtainMullionSubareaData.EFields.kVolume, volume);
            subarea.setFieldValue((int)BrxCurtainMullionSubareaData.EFields.kQuantityId, mullionQIds);
            subarea.setFieldValue((int)BrxCurtainMullionSubareaData.EFields.kIgnore, false);
            subarea.setFieldValue((int)BrxCurtainMullionSubareaData.EFields.kQuantityType, 3);
            // The grouping result is ignored, so kOk is returned whether the subarea was merged or
            // appended.
            groupSubarea(subarea, quantityDataArray);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// group Subarea
        /// </summary>
        /// <param name="curtainMullionSubareaData"></param>
        /// <param name="quantityDataArray"></param>
        /// <returns></returns>
        protected ResultStatus groupSubarea(BrxCurtainMullionSubareaData curtainMullionSubareaData, BrxQuantityDataArray quantityDataArray)
        {
            string name = null;
            string newName = null;
            BrxIntArray pPropertyValueBackupArray = null;
            BrxIntArray pElementIdList = null;
            BrxCurtainMullionSubareaData pSubarea = null;

            // The new subarea is compared through its first element only; if there is none,
            // nothing is grouped and kFail is returned.
            var subareaInfo = curtainMullionSubareaData.ElementIds.getElementAt(0);
            if (null == subareaInfo)
            {
                return ResultStatus.kFail;
            }

            name = null;
            // 获取名称
            BrxUiUtil.getElementFamilyName(subareaInfo, ref name);
            int nSubarea = 0;
            int nSubareaCount = quantityDataArray.size();
            // A linear scan stops at the first existing subarea that has the same category id, the
            // same family name and the same element Name as the new one.
            while (nSubarea < nSubareaCount)
            {
                pSubarea =
                    quantityDataArray.getAt(nSubarea) as BrxCurtainMullionSubareaData;
                var removeElement = pSubarea.ElementIds.getElementAt(0);
                if (removeElement != null)
                {
                    if (subareaInfo.Category.Id.IntegerValue == removeElement.Category.Id.IntegerValue)
                    {
                        newName = null;
                        BrxUiUtil.getElementFamilyName(removeElement, ref newName);
                        if (string.Compare(name, newName) == 0
                            && string.Compare(subareaInfo.Name, removeElement.Name) == 0)
                        {
                            // dWidth holds the new subarea's value and dHeight the existing one's.
                            // Lengths must agree within 1e-05, e.g. 3.000004 against 3.0 differs
                            // by 4e-6 and passes. Face widths must then agree within 1e-4.
                            double dWidth = 0, dHeight = 0;
                            curtainMullionSubareaData.getFieldValue(
                                (int)BrxCurtainMullionSubareaData.EFields.kLength, ref dWidth);
                            pSubarea.getFieldValue((int)BrxCurtainMullionSubareaData.EFields.kLength,
                                ref dHeight);
                            if (Math.Abs(dWidth - dHeight) <= 1e-05)
                            {
                                curtainMullionSubareaData.getFieldValue(
                                    (int)EFieldIndex.kCurtainMullionSubareaFaceWidth, ref dWidth);
                                pSubarea.getFieldValue(
                                    (int)EFieldIndex.kCurtainMullionSubareaFaceWidth, ref dHeight);
                                if (Math.Abs(dWidth - dHeight) <= 0.0001)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                ++nSubarea;
            }

            // The index is below the count only when the loop broke on a match.
            if (!(nSubarea >= nSubareaCount))
            {
                // Merging adds the new element's id to the matched subarea, appends the new
                // subarea's simple face ids when both id arrays exist, copies only the first face,
                // and copies the solids.
                pSubarea.ElementIds.add(subareaInfo.Id);

                pPropertyValueBackupArray = null;
                pElementIdList = null;
                curtainMullionSubareaData.getFieldValue(
                    (int)EFieldIndex.kCurtainMullionSubareaSimpleFaceIds, ref pPropertyValueBackupArray);
                pSubarea.getFieldValue((int)EFieldIndex.kCurtainMullionSubareaSimpleFaceIds,
                    ref pElementIdList);
                if (pPropertyValueBackupArray is not null && pElementIdList is not null)
                {
                    pElementIdList.AddRange(pPropertyValueBackupArray);
                }

                if (curtainMullionSubareaData.Faces is not null && curtainMullionSubareaData.Faces.Count > 0 &&
                    curtainMullionSubareaData.Faces[0] is not null)
                {
                    var newFaceData = new BrxFaceData();
                    newFaceData.copyFrom(curtainMullionSubareaData.Faces[0]);
                    pSubarea.Faces.Add(newFaceData);
                }

                if (curtainMullionSubareaData.Solids is not null && curtainMullionSubareaData.Solids.Count > 0 &&
                    curtainMullionSubareaData.Solids[0] is not null)
                {
                    pSubarea.Solids.copyFrom(curtainMullionSubareaData.Solids);
                }

                // Field index 0 is read, incremented and written back as the repeat counter, e.g.
                // 1 becomes 2 after the first merge.
                int repeatElementCount = 0;
                pSubarea.getFieldValue(0, ref repeatElementCount);
                ++repeatElementCount;
                pSubarea.setFieldValue(0, repeatElementCount);

                // kRemoved tells the caller that the new subarea was folded into an existing one
                // and was not stored itself.
                return ResultStatus.kRemoved;
            }

            // add new subarea data to array
            quantityDataArray.add(curtainMullionSubareaData);

            // kNotModified means no match was found and the new subarea was appended to the array
            // as its own entry.
            return ResultStatus.kNotModified;
        }
    }
}
