using Autodesk.Revit.DB;
using Jalranix.RrxData;
namespace Jalranix.RrxDataManagers {
  #region ICustomManager
  /// <summary>
  /// Contract for custom data tied to one standard; a standard manager selects which instance is
  /// the working one.
  /// </summary>
  public interface RrxICustomManager {
    /// <summary>Creates a custom data class for a specific standard.</summary>
    /// <param name="standardData">The standard for the custom data.</param>
    /// <param name="data">The custom data for the custom standard.</param>
    /// <param name="dataType">The type of data to create.</param>
    /// <returns>RrxStatusCode.kSuccess if successful; else error.</returns>
    RrxEnums.ResultStatus createData(RrxStandardData standardData, ref RrxCustomData data, int dataType);
    /// <summary>Check for dependencies between custom data.</summary>
    /// <returns>RrxStatusCode.kSuccess if dependencies pass; else error code.</returns>
    RrxEnums.ResultStatus checkCustomDataDependencies ();
    /// <summary>Resets all of the data in the manager.</summary>
    void reset ();
  };
  #endregion // ICustomManager
}
