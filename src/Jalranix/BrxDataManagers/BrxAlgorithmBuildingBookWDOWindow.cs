/*
 * Registers window steps with the algorithm cache and, when run, passes the building book
 * calculation context's window ids to the shared window/door calculation manager together with a
 * window data factory. The context is read from the building book manager singleton at run time.
 * The step counter is reset by init and advanced after each run.
 */
namespace Jalranix.BrxDataManagers
{
    using Jalranix.BrxData;
    using Jalranix.BrxDiagnosis;
    using Jalranix.BrxEnums;
    using Jalranix.BrxUtils;
    using Autodesk.Revit.DB;
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;

    /// <summary>
    /// Window step of the building book workflow; each instance is registered under
    /// ALG_BLDG_BOOK_WDO_WINDOW.
    /// </summary>
    public class BrxAlgorithmBuildingBookWDOWindow : BrxAlgorithmStandard
    {
        public BrxAlgorithmBuildingBookWDOWindow()
        {
        }

        private void releaseResources()
        {
        }

        public override object createNew(NewDataType newDataType)
        {
            // The data type argument is ignored, so every call yields a new, independent window
            // step.
            return new BrxAlgorithmBuildingBookWDOWindow();
        }

        public override void registerData(BrxRegisterContextData registerContextData)
        {
            // A context of type 0 only gets its priority set; any other context, or a null one,
            // registers a fresh instance with the algorithm cache.
            if (registerContextData != null && registerContextData.Type == 0)
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
            }
            else
            {
                BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
                if (cacheAlgorithmData != null)
                {
                    // A fresh instance is registered, not this one, so the cache never holds the
                    // object that received the call.
                    cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiWDOWindow, new BrxAlgorithmBuildingBookWDOWindow());
                }
            }
        }

        public override ResultStatus init()
        {
            // The step counter restarts at 1 on every init.
            mStepNumber = 1;
            return ResultStatus.kOk;
        }

        public override ResultStatus end()
        {
            // Whatever base.end returns is dropped, so this step always reports kOk.
            base.end();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The calculation's windows, each with its opening's measures.
        /// </summary>
        public override ResultStatus runAlgorithmStandard()
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmBuildingBookWDOWindow::runAlgorithmStandard");
            BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            // Without a context nothing is computed and makeStep is skipped, leaving the step
            // counter where it was.
            if (contextData == null)
            {
                return ResultStatus.kNotFound;
            }
            // No per-element callback is passed, whereas the door step passes one that writes each
            // door's DIN field.
            ResultStatus status = BrxWDOCalculationManager.instance().computeWindowsDoors(contextData.WindowIds, EElementCategory.kWindows, BrxWDOWindowData.createInstance, null);
            // The step advances even when computeWindowsDoors fails; its status is still returned
            // to the caller.
            base.makeStep();
            return status;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The finally block makes base disposal run even if releaseResources throws.
                try
                {
                    this.releaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
