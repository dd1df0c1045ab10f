/*
 * Declares one call that takes a caller's element array and returns a status.
 */
using Autodesk.Revit.DB;

namespace Jalranix.RrxUtils {
  public interface RrxIElementData {
    RrxEnums.ResultStatus getAllElementsInProject (ElementArray elements);
  };

}
