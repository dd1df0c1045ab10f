/*
 * Working element data that can also fix up the data of cloned elements.
 */
using Jalranix.BrxEnums ;

namespace Jalranix.BrxDataManagers
{
   public interface BrxIClonedElements : BrxIWorkingElementData
   {
      ResultStatus fixClonedElementData( Jalranix.BrxData.BrxParametersData data ) ;
   } ;
}
