/*
 * Builds and drives the full building-book calculation as one chained algorithm. init asks
 * BrxBuildingBookManager for each sub-algorithm by its AlgorithmType or SubOperation code. It
 * appends the ones it gets in a fixed order: element detection, dynamic extraction, contexts and
 * revisions, quantity clearing and caching, per-category quantities, parameter names, tags, view
 * quantities, quantity IDs, correction and schedule export. The base class then initialises the
 * chain. run executes the chain once through the base class and, depending on the status, checks
 * definition parameters and computes host quantity-ID parameters. registerData makes the class
 * available under kBbiBuildingBookCalculation in the algorithm cache.
 */
using System;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;

using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Jalranix.BrxApplication;
using Jalranix.BrxUi;

namespace Jalranix.BrxDataManagers
{
    public class BrxAlgorithmBuildingBookCalculation : BrxAlgorithmStandard
    {
        // Global static default object
        public static BrxAlgorithmBuildingBookCalculation mDefaultData = new BrxAlgorithmBuildingBookCalculation();

        public BrxAlgorithmBuildingBookCalculation() : base()
        {
        }

        #region BrxAlgorithm
        /// <summary>
        /// Returns a new, empty instance whatever newDataType asks for; its chain is only filled
        /// when init is called on it.
        /// </summary>
        public override object createNew(NewDataType newDataType)
        {
            return new BrxAlgorithmBuildingBookCalculation();
        }

        /// <summary>
        /// Two modes. With no context, or with any context type other than
        /// kGetRegistrationPriority, a new instance is registered in the cache algorithm data as
        /// kBbiBuildingBookCalculation; nothing is registered if that cache is null. For a priority
        /// query it only reports kAlgorithm and registers nothing.
        /// </summary>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if (registerContextData == null || registerContextData.Type != BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
                if (cacheAlgorithmData != null)
                {
                    cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiBuildingBookCalculation, new BrxAlgorithmBuildingBookCalculation());
                }
            }
            else
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
            }
        }

        public override ResultStatus init()
        {
            // One variable is reused for every request through ref, and each block reads what
            // createAlgorithm left in it, so the order of these blocks is the order in which
            // sub-algorithms are appended to the chain.
            BrxAlgorithmStandard subOp = null;

            // Extract en calculation.
            // Extract calculation solver parameters (volume, area and so on).
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)AlgorithmType.kBbiDetectElements);
            // A null result leaves that sub-algorithm out of the chain and the remaining requests
            // go on.
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)BrxAlgorithmDynamicData.SubOperation.ExtractDynamicCalculation);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)BrxAlgorithmDynamicData.SubOperation.ExportExtractData);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }

            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)BrxAlgorithmDynamicData.SubOperation.PrepareContexts);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)BrxAlgorithmDynamicData.SubOperation.ComputeRevisions);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)BrxAlgorithmDynamicData.SubOperation.ClearQuantitiesPA);

            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)BrxAlgorithmDynamicData.SubOperation.CacheDataCalculation);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            // Extract quantities
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)BrxAlgorithmDynamicData.SubOperation.ComputeGirt);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)BrxAlgorithmDynamicData.SubOperation.ComputeDownspout);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)AlgorithmType.kBbiWDODoor);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)AlgorithmType.kBbiWDOWindow);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)BrxAlgorithmDynamicData.SubOperation.ComputeLouver);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)AlgorithmType.kBbiWDOOpening);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)BrxAlgorithmDynamicData.SubOperation.ComputeSpecialPart);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)AlgorithmType.kBbiWall);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)AlgorithmType.kBbiColumn);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            // The column algorithm is requested a second time and this copy has ComputeColumns
            // switched off; the as-test skips both a null result and one that is not a
            // BrxAlgorithmColumn.
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)AlgorithmType.kBbiColumn);
            if ((subOp as BrxAlgorithmColumn) != null)
            {
                (subOp as BrxAlgorithmColumn).ComputeColumns = false;
                addAlgorithm(subOp);
            }
            // The two ceiling algorithms are accepted by the kOk status of createAlgorithm rather
            // than by a null check on subOp.
            if (BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)AlgorithmType.kBbiBasicCeiling) == ResultStatus.kOk)
            {
                addAlgorithm(subOp);
            }

            if (BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)AlgorithmType.kBbiCeiling) == ResultStatus.kOk)
            {
                addAlgorithm(subOp);
            }

            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)AlgorithmType.kBbiFloor);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)AlgorithmType.kBbiFoundationSlab);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)AlgorithmType.kBbiRoof);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)BrxAlgorithmDynamicData.SubOperation.ComputeHostFrieze);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            // Apply DefinitionParameterNames
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)BrxAlgorithmDynamicData.SubOperation.ApplyDefinitionParameterNames);
            addAlgorithm(subOp);
            // Compute Sheet Tags
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)BrxAlgorithmDynamicData.SubOperation.ComputeMeasureTag);
            addAlgorithm(subOp);
            // Process Views Quantities
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)BrxAlgorithmDynamicData.SubOperation.ProcessViewsQuantities);
            addAlgorithm(subOp);
            // Clean Unused Parameters information
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)AlgorithmType.kBbiQuantityIDs);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)BrxAlgorithmDynamicData.SubOperation.CorrectingTool);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            // Export to schedule
            BrxBuildingBookManager.instance().createAlgorithm(ref subOp, (int)AlgorithmType.kBbiScheduleExport);
            if (subOp != null)
            {
                addAlgorithm(subOp);
            }
            base.init();

            // The progress dialog is set up only after base.init, so it uses whatever step count
            // mStepNumber holds once the whole chain is initialised.
            BrxUiManager.instance().UpdateProgressDialog(false, null, 0, mStepNumber, 0);
            return ResultStatus.kOk;
        }


        public override ResultStatus run()
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmBuildingBookCalculation::run");
            // The chain runs once; its status is read twice (running it again counted every
            // element twice).
            ResultStatus runStatus = base.run();
            // A chain aborted by its transaction is reported as success, and neither the
            // definition-parameter check nor the host quantity-ID step runs.
            if (runStatus == ResultStatus.kTransactionAborted)
            {
                return ResultStatus.kOk;
            }
            // Definition parameters are checked after the chain run.
            BrxBuildingBookScheduleParametersManager.instance().checkDefinitionParameter();
            // kFail is returned only after checkDefinitionParameter has run, so the check happens
            // for a failed chain too.
            if (runStatus == ResultStatus.kFail)
            {
                return ResultStatus.kFail;
            }
            // Every other chain status, kOk included, is replaced by the result of computing the
            // host quantity-ID parameter.
            return BrxBuildingBookManager.instance().computeHostQuantityIdParameter();
        }

        /// <summary>
        /// Forwards to the base class and reports kOk regardless of that call.
        /// </summary>
        public override ResultStatus end()
        {
            base.end();
            return ResultStatus.kOk;
        }
        #endregion
    }
}
