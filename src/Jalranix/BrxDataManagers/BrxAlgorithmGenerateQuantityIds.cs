/*
 * Gathers the Revit element ids behind the quantity elements of the calculation type being edited,
 * sorts them and hands them to the quantity-id manager, then applies tag visibility and restores
 * the views. registerData either reports a priority or registers a fresh instance under
 * kBbiQuantityIDs. During run the manager's Algorithm points at this instance, and it is cleared
 * before the views are reset. Each element's process call can add further ids to a shared
 * ExtraData array, and those ids are merged in after every category has been walked.
 */
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Jalranix.BrxDataManagers
{
    public class BrxAlgorithmGenerateQuantityIds : BrxAlgorithmStandard
    {
        public BrxAlgorithmGenerateQuantityIds()
        {
        }

        public override object createNew(NewDataType newDataType)
        {
            return new BrxAlgorithmGenerateQuantityIds();
        }

        /// <summary>
        /// A priority query is answered with the algorithm priority and returns without
        /// registering. Any other call, including one with a null context, registers a new instance
        /// when the cache algorithm data exists.
        /// </summary>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if (registerContextData != null)
            {
                if (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
                {
                    registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
                    return;
                }
            }
            BrxCacheAlgorithmData cacheAlgorithmDatum = BrxCacheManager.instance().getCacheAlgorithmData();
            if (cacheAlgorithmDatum != null)
            {
                cacheAlgorithmDatum.registerAlgorithm(AlgorithmType.kBbiQuantityIDs, new BrxAlgorithmGenerateQuantityIds());
            }
        }

        public override ResultStatus init()
        {
            // The single step counted here matches the single makeStep call at the end of run.
            this.mStepNumber = 1;
            return ResultStatus.kOk;
        }

        public override ResultStatus run()
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmGenerateQuantityIds::run");
            BrxBbiQuantityIdManager.instance().Algorithm = this;
            // Holds the integer id values, kept unique by a linear Contains check. For example,
            // ids 7, 3, 7 become [7, 3], which is later sorted to [3, 7].
            List<int> nums = new List<int>();
            // The same context and ExtraData array are passed to every element's process call, so
            // ids appended by any element build up in one place.
            BrxProcessContextData brxProcessContextDatum = new BrxProcessContextData()
            {
                ExtraData = new BrxElementIdArray()
            };
            // Paired with resetToOriginalView near the end of run, so the views open now are
            // returned to once flushing and visibility are done.
            BrxViewsManager.instance().cacheOpenViews();
            BrxBuildingBookCalculationTypeData currentEditedCalculationType = BrxBuildingBookManager.instance().CurrentEditedCalculationType;
            // With no edited calculation type, nums stays empty and an empty list is still
            // flushed.
            if (currentEditedCalculationType != null)
            {
                BrxBuildingData buildingData = currentEditedCalculationType.BuildingData;
                // Walks category values from kFirst up to, but not including, integer value 31,
                // skipping categories whose array is null.
                for (EElementCategory i = EElementCategory.kFirst; (int)i < 31; i++)
                {
                    BrxQuantityDataArray item = buildingData[i];
                    if (item != null)
                    {
                        int num = item.size();
                        for (int j = 0; j < num; j++)
                        {
                            if (item.getAt(j) is BrxQuantityElementBaseData brxQuantityElementBaseDatum)
                            {
                                if (brxQuantityElementBaseDatum.ElementId != null && brxQuantityElementBaseDatum.ElementId.ElementId != null && !nums.Contains(brxQuantityElementBaseDatum.ElementId.ElementId.IntegerValue))
                                {
                                    nums.Add(brxQuantityElementBaseDatum.ElementId.ElementId.IntegerValue);
                                }
                                // process runs even when the element has no id of its own, so it
                                // can still contribute ids through ExtraData.
                                brxQuantityElementBaseDatum.process(ProcessType.kGenerateQuantityIds, brxProcessContextDatum);
                            }
                        }
                    }
                }
                // Ids the elements collected are merged after all categories, skipping nulls and
                // ids already present.
                int size = (brxProcessContextDatum.ExtraData as BrxElementIdArray).Size;
                for (int k = 0; k < size; k++)
                {
                    ElementId elementIdAt = (brxProcessContextDatum.ExtraData as BrxElementIdArray).getElementIdAt(k);
                    if (elementIdAt != null && !nums.Contains(elementIdAt.IntegerValue))
                    {
                        nums.Add(elementIdAt.IntegerValue);
                    }
                }
            }
            nums.Sort();
            // This flush status is what run returns, but the visibility, view reset and step still
            // run whatever it reports.
            ResultStatus resultStatu = BrxBbiQuantityIdManager.instance().flushTagData(null, nums);
            BrxBbiTagsVisibilityChecker brxBbiTagsVisibilityChecker = new BrxBbiTagsVisibilityChecker();
            BrxBbiQuantityIdManager.instance().applyVisibility(false, true, brxBbiTagsVisibilityChecker);
            BrxBbiQuantityIdManager.instance().Algorithm = null;
            BrxViewsManager.instance().resetToOriginalView();
            this.makeStep();
            BrxLogManager.instance().WriteLine("BrxAlgorithmGenerateQuantityIds::run done");
            return resultStatu;
        }

        public override ResultStatus end()
        {
            base.end();
            return ResultStatus.kOk;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // No resources of its own; both branches only forward to the base Dispose with the
            // same flag.
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }
    }
}
