/*
 * Working element data that also validates and sets imported data within a context, with a
 * separate call to end the setting.
 */
using Jalranix.BrxData                ;
using Jalranix.BrxEnums               ;

namespace Jalranix.BrxDataManagers
{
   public interface BrxIImportData : BrxIWorkingElementData
   {
      ResultStatus validateData( WorkingElementDataContext context , object data ) ;
      ResultStatus setData     ( WorkingElementDataContext context , BrxImportData data ) ;
      ResultStatus endSetData  ( WorkingElementDataContext context ) ;
   } ;
}
