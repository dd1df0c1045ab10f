using System.Linq;
using Autodesk.Revit.DB;
using Jalranix.RrxData;

namespace Jalranix.RrxData {
  /// <summary>
  /// Contract for reading and writing add-in data in the base project's persisted storage through a
  /// shared context.
  /// </summary>
  public interface RrxIPersistency  {
    /// <summary>Called to read data from persisted storage on the base project.</summary>
    /// <param name="context">Context to retrieve parameters in.</param>
    /// <returns>RrxStatusCode.kSuccess if successful; else error.</returns>
    RrxEnums.ResultStatus getParameters (RrxPersistencyContext context);
    /// <summary>Called to write data to persisted storage on the base project.</summary>
    /// <param name="context">Context to retrieve parameters in.</param>
    /// <returns>RrxStatusCode.kSuccess if successful; else error.</returns>
    RrxEnums.ResultStatus setParameters (RrxPersistencyContext context);
  };
}
