using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace Jalranix.RrxDataManagers
{
  using RrxData;
  using RrxEnums;
  using RrxParameters;
  using RrxUtils;

  /**
   * This class provides the room group information needed for the operation of the
   * RoomQuantities module.
   */
  public class RrxRoomGroupManagerBase: IDisposable
  {
    /// <summary>
    /// This property is used to get the current RrxFamily of RoomGroup
    /// </summary>
    public RrxFamily RoomGroupFamily { get { return mRoomGroupFamily; } }

    /// <summary>
    /// Lazily creates the shared instance on first use; a manager installed earlier through
    /// setInstanceBase is returned instead.
    /// </summary>
    public static RrxRoomGroupManagerBase instanceBase()
    {
      if (mpManager == null)
        mpManager = new RrxRoomGroupManagerBase();

      return mpManager;
    }

    /// <summary>
    /// A null argument is ignored, so the shared instance once set can be replaced but never
    /// cleared here.
    /// </summary>
    public static void setInstanceBase(RrxRoomGroupManagerBase mgr)
    {
      if (mgr != null)
        mpManager = mgr;
    }

    public ResultStatus getRoomGroupDataParameters(Element group, ref string name, ref string number)
    {
      // The project culture is switched only while the resource manager is fetched and restored
      // straight after, so the returned manager carries this group's culture.
      Culture prevProjectCulture = RrxResourceManagerProvider.getProjectCulture();
      RrxResourceManagerProvider.setProjectCulture(this.ProjectCulture);

      ResultStatus res;
      RrxResourceManager resMgr = RrxResourceManagerProvider.getProjectResourceManager(Modules.kAreaCalculation, RrxUtil.getCommonAssembly());
     
      RrxResourceManagerProvider.setProjectCulture(prevProjectCulture);

      // The null checks come after the culture is restored, so an early return never leaves the
      // project culture switched.
      if (group == null)
        return ResultStatus.kError;

      if (resMgr == null)
        return ResultStatus.kError;

      string resName = resMgr.getString("ParamRoomGroupTagName");

      // Falls back to the built-in "Name" parameter when the localized tag parameter is missing;
      // the fallback result is not checked.
      if (RrxParametersManager.instance().getParameter(group, resName, ref name) != ResultStatus.kOk)
      {
        RrxParametersManager.instance().getParameter(group, "Name", ref name);
      }        

      string resNumber = resMgr.getString("ParamRoomGroupTagNumber");

      // Only the number lookup decides the result, so a missing name never makes this call fail.
      res = RrxParametersManager.instance().getParameter(group, resNumber, ref number);
      if (res != ResultStatus.kOk)
      {
        res = RrxParametersManager.instance().getParameter(group, "Nummer", ref number);
      }
      return res;
    }

    /**
     * Overwrites the cachedData to dummy data
     */
    public virtual void reset()
    {
      mRoomGroupFamily.reset();
      // Minus one marks the culture as unset; ProjectCulture then falls back to German on its next
      // read.
      mProjectCulture = (Culture)(-1);
    }

    /**
     * Get the current project culture. If not set yet, German is assumed as default fallback.
     */
    public Culture ProjectCulture
    {
      get
      {
        // The first read after a reset fixes the culture to German and stores it.
        if (mProjectCulture == (Culture)(-1))
        {
          mProjectCulture = Culture.kGerman;
        }
        return mProjectCulture;
      }
      set
      {
        mProjectCulture = value;
      }
    }

    /// <summary>
    /// The RoomGroup family name..
    /// </summary>
    protected readonly RrxFamily mRoomGroupFamily = new RrxFamily();

    protected Culture mProjectCulture;
    protected bool mbReadFromAreaCalculationInternational;

    protected static RrxRoomGroupManagerBase mpManager = null;

    public void initialize()
    {
    }

    /**
     * Release all resources.
     */
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Dispose managed resources.
        try
        {
          mRoomGroupFamily.Dispose();
        }
        finally
        {
        }
      }
    }

    /// <summary>
    /// datamanagers cleanup.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      // No finalizer work remains once managed resources are released here.
      System.GC.SuppressFinalize(this);
    }
  }
}
