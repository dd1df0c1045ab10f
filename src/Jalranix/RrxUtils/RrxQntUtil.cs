using System.Reflection;

using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
  /// <summary>
  /// This is the RrxQntUtil class is to provide usefull RoomQuantities global functions
  /// </summary>
  public class RrxQntUtil
  {
    /// <summary>
    /// This function should be called for first time load of the RQ assembly.
    /// </summary>
    public static ResultStatus roomQuantitiesOnStartup()
    {
      // Check for the first time load
      if (Module1.s_booFirstTimeLoad)
        return ResultStatus.kOk;
      // The flag is set before setup, so a later call returns Ok without initializing again.
      Module1.s_booFirstTimeLoad = true;

      // Get and initialize the resource manager of this module
      RrxResourceManager resMgr = RrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities, Assembly.GetExecutingAssembly());

      return ResultStatus.kOk;
    }
  }
}
