/*
 * Contract for a project resource that can be reset, purged, set to a culture and checked for
 * creation.
 */
using System.Runtime.InteropServices ;
using Jalranix.BrxEnums                  ;

namespace Jalranix.BrxData
{
   public interface BrxIProjectResourceHandler : BrxIModifiable
   {
      ResultStatus            resetProjectResource      () ;
      ResultStatus            purgeProjectResource      () ;

      ResultStatus            setCultureToProjectResource   ( Culture culture ) ;

      /// <summary>
      /// The culture goes by ref, so an implementation can hand a culture back to the caller.
      /// </summary>
      [return: MarshalAs(UnmanagedType.U1)]
      bool                    isCreated                     ( [MarshalAs(UnmanagedType.U1)] bool bCheckForOneCulture , ref Culture culture ) ;
   } ;
}
