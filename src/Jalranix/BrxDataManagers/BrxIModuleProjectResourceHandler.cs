using Jalranix.BrxData                ;
using Jalranix.BrxEnums               ;
using System.Runtime.InteropServices;

namespace Jalranix.BrxDataManagers
{
   public interface BrxIModuleProjectResourceHandler
   {
      /////////////////////////////////////////////////////////////////////////////////////////////
      //  Function Name:  registerProjectResourceHandler
      //
      //  Return Value:   ResultStatus
      //
      //  Description: This function will fill projectResourceHandlerArray with all 
      //               the resource handlers the module uses.
      //
      //  Arguments:  projectResourceHandlerArray - [in/out] the project resource handlers arrays should be filled
      //                                              with this function
      //
      ResultStatus registerProjectResourceHandler( BrxProjectResourceHandlerArray projectResourceHandlerArray ) ;

      /////////////////////////////////////////////////////////////////////////////////////////////
      //  Function Name:  purgeProjectResourceData
      //
      //  Return Value:   ResultStatus
      //
      //  Description:    This function will purge resource data
      //
      //  Arguments:  module - [in]
      //
      ResultStatus purgeProjectResourceData( Modules module ) ;

      /////////////////////////////////////////////////////////////////////////////////////////////
      //  Function Name:  areProjectResourceCreated
      //
      //  Return Value:   ResultStatus
      //
      //  Arguments:  bCheckForCurrentCulture - [in]
      //              culture         - [in]
      //
      ResultStatus areProjectResourceCreated( [MarshalAsAttribute(UnmanagedType.U1)] bool bCheckForCurrentCulture , Culture culture ) ;

   } ;
}
