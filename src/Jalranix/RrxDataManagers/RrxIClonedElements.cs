using System.Collections.Generic;
using Jalranix.RrxData;
using Jalranix.RrxUtils;
namespace Jalranix.RrxDataManagers {
  #region RrxClonedElements
  /// <summary>
  /// Contract for mapping cloned element ids back to working ids; implementations report
  /// kNoActionTaken rather than an error when the data or element has no cloned ids to fix.
  /// </summary>
  public interface RrxIClonedElements {
    /// <summary>
    /// If any of the ids in the data are an updated cloned Id, then it fixes up the
    /// data so all values have the new working id values instead of the previous cloned Id values.
    /// </summary>
    /// <param name="data">Data to evaluate and fix up.</param>
    /// <returns>RrxEnums.ResultStatus.kOk if data is fixed up based on cloned element; else error or
    /// RrxEnums.ResultStatus.kNotModified if the data does not need to be updated.</returns>
    RrxEnums.ResultStatus fixClonedElementData(RrxParametersData data);
    /// <summary>Query the list of elements that are attached to the project as working elements vs. cloned elements.</summary>
    /// <returns>List of working elements by Ids.</returns>
    RrxIElementDataArray getWorkingElementData();
    /// <summary>
    /// Get the data for a specific element.
    /// </summary>
    /// <param name="elem">Element to query.</param>
    /// <param name="data">Element data for the specific element.</param>
    /// <returns>RrxStatusCode.kSuccess if successful; else error or RrxEnums.ResultStatus.kNotModified if
    /// the element is not cloned.</returns>
    RrxEnums.ResultStatus getData (Autodesk.Revit.DB.Element elem, ref RrxParametersData data);
  };
  #endregion // IClonedElements

}
