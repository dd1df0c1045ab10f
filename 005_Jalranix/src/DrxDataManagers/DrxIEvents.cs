using System;
using Jalranix.DrxEnums;

namespace Jalranix.DrxDataManagers
{
   /// <summary>
   /// Receives the application's events (written after the Rrx family's RrxIEvents).
   /// </summary>
   public interface DrxIEvents
   {
      ResultStatus onEvent(object obj, EventArgs args, EventType eventType);
      Guid getEventHandlerId();
   }
}
