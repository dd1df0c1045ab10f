using Autodesk.Revit.DB;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxDataManagers
{
   /// <summary>
   /// Computes the areas of the room groups read in the command, each top group with its nested
   /// groups first (one step a top group).
   /// </summary>
   public class DrxAlgorithmRoomGroupCompute : DrxAlgorithmStandard
   {
      public override ResultStatus init()
      {
         base.init();
         mStepNumber = DrxRoomGroupManager.instance().CacheRoomGroups.size();
         return ResultStatus.kOk;
      }

      public override ResultStatus run()
      {
         DrxSortedElementMap cache = DrxRoomGroupManager.instance().CacheRoomGroups;
         ResultStatus status = ResultStatus.kOk;
         for (int i = 0; i < cache.size(); ++i)
         {
            Element group = null;
            object info = null;
            cache.getAt(i, ref group, ref info);
            DrxCacheTreeRoomGroupData cachedData = info as DrxCacheTreeRoomGroupData;
            if (cachedData != null && cachedData.mTopGroups.Count == 0 && cachedData.computeArea() != ResultStatus.kOk)
               status = ResultStatus.kFail;
            makeStep();
         }
         return status;
      }
   }
}
