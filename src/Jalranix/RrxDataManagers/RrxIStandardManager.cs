using System;
using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxUtils;
namespace Jalranix.RrxDataManagers {
  #region IStandardManager
  /// <summary>
  /// Contract for creating standard data and choosing the custom manager that later operations use.
  /// </summary>
  public interface RrxIStandardManager  {
    /// <summary>Creates a standard data class for the project.</summary>
    /// <param name="standardData">The data to create.</param>
    /// <param name="dataType">Type of data to create.</param>
    /// <returns>RrxStatusCode.kSuccess if successful; else error.</returns>
    RrxEnums.ResultStatus createData (ref RrxStandardData standardData, int dataType);
    /// <summary>Queries the currently active custom data manager.
    /// Useful for processing part or all of the custom manager's data for a special purpose.</summary>
    /// <returns>The working custom manager that has been selected by the standard manager.</returns>
    RrxICustomManager getWorkingCustomManager ();
    /// <summary>Sets the working custom manager. This provides a way to make sure the desired
    /// custom manager is the one that is used in operations.</summary>
    /// <param name="mgr">The working custom manager.</param>
    void setWorkingCustomManager (RrxICustomManager mgr);
  };
  #endregion // IStandardManager
}
