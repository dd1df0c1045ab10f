/*
 * Contract for getting and setting parameters through a persistency context, each call reporting a
 * ResultStatus.
 */
using Jalranix.BrxEnums               ;

namespace Jalranix.BrxData
{
   public interface BrxIPersistency
   {
      ResultStatus            getParameters     (BrxPersistencyContext context) ;
      ResultStatus            setParameters     (BrxPersistencyContext context) ;
   } ;
}
