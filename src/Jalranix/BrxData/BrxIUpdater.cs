/*
 * Contract for a node in an update tree, made up of a status, a parent link and an update step
 * driven by a context.
 */
using Jalranix.BrxEnums ;

namespace Jalranix.BrxData
{
   public interface BrxIUpdater
   {
      UpdateStatus          getUpdateStatus   () ;
      void                  setUpdateStatus   ( UpdateStatus status ) ;

      ResultStatus          update            ( BrxUpdateContextData updateContext ) ;

      BrxIUpdater           getUpdateParent   () ;
      void                  setUpdateParent   ( BrxIUpdater updater ) ;
   } ;
}
