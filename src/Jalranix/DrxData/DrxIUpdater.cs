using Jalranix.DrxEnums;

namespace Jalranix.DrxData
{
   /// <summary>
   /// Data that keeps an update status and passes a needed update on to its parent.
   /// </summary>
   public interface DrxIUpdater
   {
      UpdateStatus getUpdateStatus();
      void setUpdateStatus(UpdateStatus status);
      ResultStatus update(DrxUpdateContextData updateContext);
      DrxIUpdater getUpdateParent();
      void setUpdateParent(DrxIUpdater updater);
   }
}
