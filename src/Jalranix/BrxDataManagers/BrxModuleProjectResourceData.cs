/*
 * Tracks whether one module's project resources exist for the current document, and caches that
 * answer. Each method looks up the same cache entry: the cache manager's data for the current
 * context's document, then that document's module data for mModule, which holds "checked" and
 * "created" flags. Queries answer from those flags once they are set, and otherwise ask the
 * handler array and store its result. Purging and undo reset the flags.
 */
using System;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    public class BrxModuleProjectResourceData : BrxIModuleProjectResourceHandler, IDisposable
    {
        /// <summary>
        /// Starts as kNone and is the key for the module data lookup, so set it through Module
        /// before querying.
        /// </summary>
        protected Modules mModule;
        protected readonly BrxProjectResourceHandlerArray mProjectResourceHandlerArray = new BrxProjectResourceHandlerArray();

        public BrxModuleProjectResourceData() { mModule = Modules.kNone; }
        /// <summary>
        /// The base version registers nothing and reports kNotImplementedYet.
        /// </summary>
        public virtual ResultStatus registerProjectResourceHandler(BrxProjectResourceHandlerArray projectResourceHandlerArray) { return ResultStatus.kNotImplementedYet; }
        public virtual ResultStatus purgeProjectResourceData(Modules module)
        {
            // The flags are then marked as checked but not created, so later queries return kFail
            // without asking the handlers.
            ResultStatus result = mProjectResourceHandlerArray.purgeProjectResource();
            BrxDocumentData docData = BrxCacheManager.instance().DocumentDataArray?.getDocumentValue(BrxContext.currentContext().document()) as BrxDocumentData;
            BrxModuleData moduleData = docData?.ModuleDataArray.get(mModule, true);
            moduleData?.setProjectResources(true, false);
            return result;
        }

        public virtual ResultStatus areProjectResourceCreated(bool bCheckForCurrentCulture, Culture culture)
        {
            BrxDocumentData docData = BrxCacheManager.instance().DocumentDataArray?.getDocumentValue(BrxContext.currentContext().document()) as BrxDocumentData;
            BrxModuleData moduleData = docData?.ModuleDataArray.get(mModule, true);
            // A cached answer is used even when the culture arguments differ from the ones that
            // produced it.
            if (moduleData != null && moduleData.AreProjectResourcesChecked)
                return moduleData.AreProjectResourcesCreated ? ResultStatus.kFound : ResultStatus.kFail;
        
            // Any change the array makes to culture stays local, because culture reaches this
            // method by value.
            bool success = mProjectResourceHandlerArray.isCreated(bCheckForCurrentCulture, ref culture);
            moduleData?.setProjectResources(true, success);

            return success ? ResultStatus.kFound : ResultStatus.kFail;
        }

        public void add(BrxIProjectResourceHandler data)
        {
            // Null handlers are skipped; stored ones are made read-only first.
            if (data != null)
            {
                data.setIsReadOnly(true);
                mProjectResourceHandlerArray.add(data);
            }
        }

        public ResultStatus onUndoOperation()
        {
            BrxDocumentData docData = BrxCacheManager.instance().DocumentDataArray?.getDocumentValue(BrxContext.currentContext().document()) as BrxDocumentData;
            BrxModuleData moduleData = docData?.ModuleDataArray.get(mModule, true);
            // The cache is cleared unless resources existed on document open, so resources that an
            // undo may have removed are checked again.
            if (moduleData != null && moduleData.AreProjectResourcesCreatedOnDocumentOpen != YesNo.kYes)
                moduleData.setProjectResources(false, false);

            return ResultStatus.kOk;
        }

        public Modules Module
        {
            get { return mModule; }
            set { mModule = value; }
        }

        protected virtual void Dispose(bool disposing) { }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
