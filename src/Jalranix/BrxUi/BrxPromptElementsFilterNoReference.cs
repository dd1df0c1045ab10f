using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Jalranix.BrxUi
{
  /// <summary>
  /// A class to use as a simple method to prompt for elements with no element reference.
  /// </summary>
  public class BrxPromptElementsFilterNoReference : ISelectionFilter
  {
    /// <summary>
    /// Allow everything to be selected.
    /// </summary>
    /// <param name="element">[in] The element to consider selecting.</param>
    /// <returns>Upon success, true is returned.</returns>
    virtual public bool AllowElement(Element element)
    {
      // Any element can be picked whole, but the reference method below returns false, so picks of
      // faces, edges or points are refused.
      return true;
    }

    /// <summary>
    /// Do not allow reference selection.
    /// </summary>
    /// <param name="reference">[in] The reference to consider selecting.</param>
    /// <param name="point">[in] The intersection point for the element selected.</param>
    /// <returns>Upon success, true is returned.</returns>
    virtual public bool AllowReference(Reference reference, XYZ point)
    {
      return false;
    }
  }
}
