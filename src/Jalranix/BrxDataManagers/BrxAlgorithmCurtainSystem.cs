/*
 * Curtain system algorithm: this code only plugs into the algorithm framework. registerData either
 * answers a priority query or registers a new instance under the curtain system type. init
 * declares a single step, end defers to the base clean-up, and createNew yields fresh instances.
 */
namespace Jalranix.BrxDataManagers
{
    using System;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;
    using Jalranix.BrxData;

    using Jalranix.BrxDiagnosis;
    using Jalranix.BrxEnums;
    using Jalranix.BrxGeometry;
    using Jalranix.BrxUi;
    using Jalranix.BrxUtils;
    using BElement = Autodesk.Revit.DB.Element;

    /// <summary>
    /// Curtain system algorithm class
    /// </summary>
    public class BrxAlgorithmCurtainSystem : BrxAlgorithmStandard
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
            // With isDisposing true, the return still runs finally, so base.Dispose(true) runs and
            // the call below is skipped; only a false argument reaches base.Dispose(false).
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
            // The data type argument is ignored; every call returns a new instance.
            return new BrxAlgorithmCurtainSystem();
        }
        /// <summary>
        /// Register algorithm
        /// </summary>
        /// <param name="registerContextData"></param>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            // A non-null context only gets its priority set for a priority query; a null context
            // triggers registration in the cache, if the cache algorithm data exists.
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
                    cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiCurtainSystem, new BrxAlgorithmCurtainSystem());
                }
            }
        }
        /// <summary>
        /// Init Algorithm
        /// </summary>
        /// <returns></returns>
        public override ResultStatus init()
        {
            // One main step is declared for the run.
            mStepNumber = 1;
            return ResultStatus.kOk;
        }
        /// <summary>
        /// End Algorithm
        /// </summary>
        /// <returns></returns>
        public override ResultStatus end()
        {
            // kOk is returned regardless of what the base clean-up does.
            base.end();

            return ResultStatus.kOk;
        }
    }
}
