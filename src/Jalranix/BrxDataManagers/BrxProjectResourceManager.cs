/*
 * Keeps a process-wide list of per-module project resource data and routes module-specific
 * requests to the entry whose Module matches. instance lazily creates the one shared manager, and
 * init fills the list once. Until init has run, every lookup reports kNotFound and onUndoOperation
 * does nothing. Undo notifications go to every registered entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Jalranix.BrxEnums;

namespace Jalranix.BrxDataManagers
{
   public class BrxProjectResourceManager : IDisposable
   {
      //
      // members
      //
      protected bool mbInitialized;
      protected readonly List<BrxModuleProjectResourceData> mModuleDataArray = new List<BrxModuleProjectResourceData>();
      private static BrxProjectResourceManager mInstance = null;

      //
      // methods
      //

      // ctor - Constructor
      public BrxProjectResourceManager()
      {
         mbInitialized = false;
      }

      public ResultStatus init()
      {
         // A repeat call returns kOk without adding entries again. The flag is set before
         // registration, so a call made during registration also returns early.
         if (mbInitialized == true)
         {
            return ResultStatus.kOk;
         }
         mbInitialized = true;

         BrxModuleProjectResourceDataBuildingPartQuantities2014 moduleDataBuildingPartQuantities2014 = new BrxModuleProjectResourceDataBuildingPartQuantities2014();
         if (moduleDataBuildingPartQuantities2014 != null)
         {
            // Registered with a null argument before being added to the list.
            moduleDataBuildingPartQuantities2014.registerProjectResourceHandler(null);
            mModuleDataArray.Add(moduleDataBuildingPartQuantities2014);
         }

         return ResultStatus.kOk;
      }

      public ResultStatus areProjectResourceCreated(Modules module)
      {
         BrxModuleProjectResourceData moduleData = null;
         // The entry is reset to null on each mismatch, so when the loop finishes without a match,
         // moduleData is null and kNotFound is returned; the first matching entry wins.
         for (int ii = 0; ii < mModuleDataArray.Count; ++ii)
         {
            moduleData = mModuleDataArray[ii];
            if (moduleData != null)
            {
               if (moduleData.Module == module)
                  break;
               moduleData = null;
            }
         }
         if (moduleData == null)
            return ResultStatus.kNotFound;

         // Asks without restricting the check to one culture, passing false and Culture.kInvalid.
         return moduleData.areProjectResourceCreated(false, Culture.kInvalid);
      }

      public ResultStatus purgeProjectResourceData(Modules module)
      {
         BrxModuleProjectResourceData moduleData = null;
         for (int ii = 0; ii < mModuleDataArray.Count; ++ii)
         {
            moduleData = mModuleDataArray[ii];
            if (moduleData != null)
            {
               if (moduleData.Module == module)
                  break;
               moduleData = null;
            }
         }
         if (moduleData == null)
            return ResultStatus.kNotFound;

         return moduleData.purgeProjectResourceData(module);
      }

      /// <summary>
      /// Results from the entries are ignored, so this returns kOk whenever no entry throws.
      /// </summary>
      public ResultStatus onUndoOperation()
      {
         BrxModuleProjectResourceData moduleData;
         for (int ii = 0; ii < mModuleDataArray.Count; ++ii)
         {
            moduleData = mModuleDataArray[ii];
            if (moduleData != null)
            {
               moduleData.onUndoOperation();
            }
         }
         return ResultStatus.kOk;
      }

      /// <summary>
      /// Creates the manager on first call without running init, so module lookups find nothing
      /// until init is called.
      /// </summary>
      public static BrxProjectResourceManager instance()
      {
         if (mInstance == null)
         {
            mInstance = new BrxProjectResourceManager();
            if (mInstance == null)
               return null;
         }
         return mInstance;
      }

      /// <summary>
      /// Releases nothing; the module list and the static instance are left as they are.
      /// </summary>
      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
      {
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }
   }  // End of class BrxProjectResourceManager
}  // End of namespace Jalranix.BrxDataManagers
