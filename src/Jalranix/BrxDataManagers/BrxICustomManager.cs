/*
 * Contract for a module's custom manager. It builds custom data and algorithms from standard ones,
 * checks custom data dependencies, resets, and reads options from an earlier module version, on
 * top of project resource handling.
 */
using Jalranix.BrxEnums                  ;

namespace Jalranix.BrxDataManagers
{
   public interface BrxICustomManager : BrxIModuleProjectResourceHandler
   {
      ResultStatus   createData  ( Jalranix.BrxData.BrxIData data , ref Jalranix.BrxData.BrxCustomData customData , DataType dataType ) ;

      ResultStatus   createAlgorithm( BrxAlgorithmStandard standardAlgorithm 
                , ref BrxAlgorithmCustom algorithm , int algorithmType ) ;

      ResultStatus   checkCustomDataDependencies() ;
      void           reset() ;

      ResultStatus   readOptionsDataFromPreviousVersion(ref Modules previousModuleVersion );
   } ;
}
