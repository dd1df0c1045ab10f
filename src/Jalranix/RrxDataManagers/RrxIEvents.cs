using System;
using System.Runtime.InteropServices;

namespace Jalranix.RrxDataManagers {
  #region Events
  /// <summary>
  /// Contract for event handlers; the id returned identifies the handler, so each implementation
  /// should keep it stable across calls.
  /// </summary>
  public interface RrxIEvents {
    /// <summary>Called when the event is triggered.</summary>
    RrxEnums.ResultStatus onEvent (object obj, EventArgs args, RrxEnums.EventType eventType);
    /// <summary>Get the id corresponding to the event handler. 
    /// This id is registered with the create.</summary>
    Guid getEventHandlerId ();
  };
  #endregion // Events
}
