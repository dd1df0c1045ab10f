using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.RrxGeometry;
namespace Jalranix.RrxDataManagers {
  #region IContourDetection
  /// <summary>
  /// Contract for telling representation lines, or elements inside a representation group, apart
  /// from ordinary model elements.
  /// </summary>
  public interface RrxIContourDetection {
    /// <summary>Checks whether the element is a line that is part of an element group.</summary>
    /// <param name="elem">The element.</param>
    /// <returns>True if the element is a representation line or part of a representation group.</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    bool isRepresentationLineOrPartOfRepresentationGroup (Element elem);
  };
  #endregion // IContourDetection
}
