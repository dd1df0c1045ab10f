/*
 * Contract for objects that register their data through a registration context.
 */
namespace Jalranix.BrxData
{
   public interface BrxIRegisterData
   {
      void   registerData( BrxRegisterContextData registerContextData );
   } ;
}
