/*
 * Computes quantity data for every stair in the current calculation and adds it to the building
 * data. runAlgorithmStandard sorts the stair ids into multistory and other stairs and prepares
 * each group. It then builds stair data for each stair, in the original id order, through the
 * Module1 builders. Those builders receive mStairRunsToPostProcess, and
 * postProcessStairSubcomponents later reads whatever they queue there to fill in missing
 * materials. Finally the stairs collection is updated against the previous calculation's stairs,
 * with the property backup array attached.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BrxProcessUtils;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmStair : BrxAlgorithmStandard
    {
        /// <summary>
        /// Shared between the Module1 builders and postProcessStairSubcomponents. It may hold
        /// duplicates, which are dropped when it is read through the comparer.
        /// </summary>
        private readonly List<BrxStairSubcomponentPostProcessData> mStairRunsToPostProcess = new List<BrxStairSubcomponentPostProcessData>();

        public BrxAlgorithmStair()
        {
        }

        /// <summary>
        /// Ignores newDataType; every call returns a fresh stair algorithm instance.
        /// </summary>
        public override object createNew(Jalranix.BrxEnums.NewDataType newDataType)
        {
            return new BrxAlgorithmStair();
        }

        public override void registerData(Jalranix.BrxData.BrxRegisterContextData registerContextData)
        {
            // A priority query only sets the algorithm priority and returns without registering.
            // Any other request, including a null context, registers a new instance under
            // kBbiStair if the cache exists.
            if (registerContextData != null && registerContextData.Type == Jalranix.BrxData.BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                registerContextData.Priority = Jalranix.BrxData.BrxRegisterContextData.EPriority.kAlgorithm;
                return;
            }

            Jalranix.BrxData.BrxCacheAlgorithmData cacheAlgorithmData = Jalranix.BrxUtils.BrxCacheManager.instance().getCacheAlgorithmData();
            if (cacheAlgorithmData != null)
            {
                cacheAlgorithmData.registerAlgorithm(Jalranix.BrxEnums.AlgorithmType.kBbiStair, new BrxAlgorithmStair());
            }
        }

        public override Jalranix.BrxEnums.ResultStatus init()
        {
            base.init();
            mStepNumber = 1;
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        public override Jalranix.BrxEnums.ResultStatus runAlgorithmStandard()
        {
            Jalranix.BrxData.BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            var currentCalculationType = calculationContextData.CurrentCalculationType;
            Jalranix.BrxData.BrxElementIdArray stairIds = calculationContextData.StairIds;
            // With no stairs, the method returns before touching the progress bar, the old stair
            // data or the post-process list.
            if (stairIds.Count == 0)
            {
                return Jalranix.BrxEnums.ResultStatus.kOk;
            }

            // The secondary progress bar is sized to the stair count and gets one makeStep2 tick
            // per stair in the build loop.
            resetProgressBar2(stairIds.Size, Jalranix.BrxUi.BrxUiConvertBuildingBook.progressOperationString(Jalranix.BrxData.EProgressOperations.kComputeStairs));
            // Taken before any new data is added, so the final update can compare against the
            // previous calculation's stairs.
            var oldStairData = calculationContextData.OldCalculationType.BuildingData.Stairs;

            // Cleared on each run that has stairs, so queued entries from an earlier run are not
            // post-processed again.
            mStairRunsToPostProcess.Clear();
            var stairsElementProcessList = new List<BrxStairProcessData>();
            var multilevelStairsProcessList = new List<BrxStairProcessData>();
            var linearStairsProcessList = new List<BrxStairProcessData>();
            // Every stair goes into the full list, and also into exactly one of the multistory or
            // linear lists, depending on isMultiStoryStair.
            for (int index = 0; index < stairIds.Size; index++)
            {
                var processData = new BrxStairProcessData(stairIds.getElementAt(index));
                stairsElementProcessList.Add(processData);
                if (Jalranix.BrxUtils.BrxUtil.isMultiStoryStair(processData.StairElement))
                {
                    multilevelStairsProcessList.Add(processData);
                }
                else
                {
                    linearStairsProcessList.Add(processData);
                }
            }

            // Both groups are prepared before any data is built. Sorting the multistory list does
            // not reorder the full list, which the build loop walks.
            Module1.SortProcessMultistairs(multilevelStairsProcessList);
            Module1.prepareRegularStairs(linearStairsProcessList);

            for (int index = 0; index < stairsElementProcessList.Count; ++index)
            {
                // Ticks before building, so a stair whose builder returns null still advances the
                // bar.
                makeStep2();
                var stairProcessData = stairsElementProcessList[index];
                Jalranix.BrxData.BrxStairData stairData;
                // A stair with a Stair object goes to the component builder, and any other goes to
                // the sketched builder. Both receive the stair's position in the full list and the
                // shared post-process list.
                if (stairProcessData.Stair != null)
                {
                    stairData = Module1.createComponentStairData(index, stairProcessData, calculationContextData, mStairRunsToPostProcess);
                }
                else
                {
                    stairData = Module1.createSketchedStairData(index, stairProcessData, calculationContextData, mStairRunsToPostProcess);
                }

                // A builder can return null; such a stair adds no quantity data.
                if (stairData != null)
                {
                    currentCalculationType.BuildingData.addQuantityData(Jalranix.BrxData.EElementCategory.kStairs, stairData);
                }
            }

            // Runs only after every stair has been built, so each queued entry points at finished
            // stair data.
            postProcessStairSubcomponents(calculationContextData);

            // The properties context hands the update the property value backup array, and it is
            // disposed once the update and progress calls finish.
            using (var propertiesContext = new Jalranix.BrxData.BrxPropertiesContext())
            {
                propertiesContext.ExtraData = calculationContextData.PropertyValueBackupArray;
                calculationContextData.CurrentCalculationType.BuildingData.Stairs.update(oldStairData, propertiesContext);
                completeProgressBar2();
                makeStep();
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
        /// <summary>
        /// The queued subcomponents whose type leaves a material parameter unset: their
        /// quantity entries (in their stair's components) that carry no material take the
        /// material the subcomponent shows by its category. Each subcomponent is handled once.
        /// </summary>
        protected Jalranix.BrxEnums.ResultStatus postProcessStairSubcomponents(Jalranix.BrxData.BrxBuildingBookCalculationContextData calculationContextData)
        {
            // A null context returns kInvalidInput before the queue is read; apart from this
            // check, the context is not used here.
            if (calculationContextData == null)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

            // Distinct with the custom comparer keeps the first of each group of equal entries, so
            // the same subcomponent is not applied twice.
            foreach (BrxStairSubcomponentPostProcessData data in System.Linq.Enumerable.Distinct(mStairRunsToPostProcess, new BrxStairPostprocessDataEqComparer()))
            {
                // Entries missing either the subcomponent or its owning stair data are skipped.
                if (data.Subcomponent == null || data.StairData == null)
                    continue;

                Material material = null;
                // The flags passed are false and true; if no material comes back, this entry
                // changes nothing.
                Jalranix.BrxUtils.BrxUtil.getElementMaterial(data.Subcomponent, false, true, ref material);
                if (material == null)
                    continue;

                Jalranix.BrxData.BrxQuantityDataArray components = null;
                data.StairData.getFieldValue((int)Jalranix.BrxData.BrxStairData.EFields.kComponents, ref components);
                // A missing components array skips the loop. Only subcomponent entries whose
                // ElementIds contain this subcomponent's id are considered.
                for (int i = 0; components != null && i < components.size(); i++)
                {
                    Jalranix.BrxData.BrxStairSubcomponentData component = components.getAt(i) as Jalranix.BrxData.BrxStairSubcomponentData;
                    int index = -1;
                    if (component == null || !component.ElementIds.find(data.Subcomponent.Id, ref index))
                        continue;

                    ElementId materialId = null;
                    component.getFieldValueExt((int)Jalranix.BrxData.BrxStairSubcomponentData.EFields.kMaterial, ref materialId);
                    // An existing valid material is kept, and only a null or InvalidElementId
                    // material is overwritten. For example, a component already holding a real
                    // material id stays as it is.
                    if (materialId != null && materialId != ElementId.InvalidElementId)
                        continue;
                    component.setFieldValue((int)Jalranix.BrxData.BrxStairSubcomponentData.EFields.kMaterial, material.Id);
                }
            }
            // Returns kOk even when no component was changed.
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
    }
}
