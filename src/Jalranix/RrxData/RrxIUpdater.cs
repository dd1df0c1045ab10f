using Autodesk.Revit.DB;
using Jalranix.RrxGeometry;
namespace Jalranix.RrxData {
  /// <summary>Interface to handle post-processing after an API operation has been committed to the database.</summary>
  public interface RrxIUpdater{
    /// <summary>Get the update status (do we need to update or not).</summary>
    RrxEnums.UpdateStatus getUpdateStatus ();
    /// <summary>Set the update status.</summary>
    void setUpdateStatus (RrxEnums.UpdateStatus status);
    /// <summary>
    /// Notifies an updated has occurred with an element.
    /// </summary>
    /// <param name="updateContext">Context of the update applied to the element.</param>
    RrxEnums.ResultStatus update(RrxUpdateContextData updateContext);
    /// <summary>Queries the update parent for the updater.</summary>
    /// <returns>RrxIUpdater of the update parent of this objcet.</returns>
    RrxIUpdater getUpdateParent ();
    /// <summary>Sets the update parent for the updater.</summary>
    /// <param name="updater">RrxIUpdater the updater for updates to this object.</param>
    void setUpdateParent (RrxIUpdater updater);
  };

}
