using Autodesk.Revit.DB;

namespace Jalranix.BrxUi
{
  /// <summary>
  /// Class to store view orientation information.
  /// </summary>
  public class BrxHighlightViewData
  {
    public ViewOrientation3D mViewOrientation3D;

    public BrxHighlightViewData()
    {
      // Null means no view orientation has been stored yet.
      mViewOrientation3D = null;
    }
  }
}
