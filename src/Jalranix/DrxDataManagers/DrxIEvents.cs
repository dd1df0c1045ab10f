using System;
using Jalranix.DrxEnums;

namespace Jalranix.DrxDataManagers
{
   /// <summary>
   /// Receives the application's events.
   /// </summary>
   public interface DrxIEvents
   {
      ResultStatus onEvent(object obj, EventArgs args, EventType eventType);
      Guid getEventHandlerId();
   }
}
