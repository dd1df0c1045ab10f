/*
 * Contract for a read-only flag, with each bool marshalled as one byte.
 */
using System.Runtime.InteropServices ;

namespace Jalranix.BrxData
{
   public interface BrxIModifiable
   {
      [return: MarshalAs(UnmanagedType.U1)]
      bool   isReadOnly   () ;
      void   setIsReadOnly( [MarshalAs(UnmanagedType.U1)] bool value ) ;
   } ;
}
