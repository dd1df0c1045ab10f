/*
 * Contract for handling an event by its type, returning a status, and exposing the handler's Guid.
 */
using System.Runtime.InteropServices ;
using Jalranix.BrxEnums                  ;

namespace Jalranix.BrxDataManagers
{
   public interface BrxIEvents
   {
      ResultStatus            onEvent           ( object obj , System.EventArgs args , EventType eventType ) ;

      System.Guid             getEventHandlerId () ;
   } ;
}
