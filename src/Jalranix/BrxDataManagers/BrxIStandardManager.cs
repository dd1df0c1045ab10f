/*
 * Contract for a module's standard manager. It creates data and algorithms by type, holds a
 * working custom manager, and registers data managers for imports.
 */
using Jalranix.BrxEnums ;

namespace Jalranix.BrxDataManagers
{
   public interface BrxIStandardManager : BrxIModuleProjectResourceHandler
   {
      /// <summary>
      /// data is passed by ref, so an implementation can replace the caller's object.
      /// </summary>
      ResultStatus                        createData                    ( ref Jalranix.BrxData.BrxIData data , DataType dataType ) ;
          
      ResultStatus                        createAlgorithm               ( ref BrxAlgorithmStandard standardAlgorithm , int algorithmType ) ;

      BrxICustomManager                   getWorkingCustomManager       () ;
      void                                setWorkingCustomManager       ( BrxICustomManager mgr ) ;

      ResultStatus                        readOptionsDataFromPreviousVersion( ref Modules previousModuleVersion ) ;
      ResultStatus registerDataManagers( WorkingElementDataContext context , BrxImportDataInstance importDataInstance ) ;
   } ;
}
