using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Jalranix.BrxUi
{
  /// <summary>
  /// A class to use as a simple method to select each 3dElements.
  /// </summary>
  public class BrxNoElementsFilter : ISelectionFilter
  {
    /// <summary>
    /// Allow no element to be selected.
    /// </summary>
    /// <param name="element">[in] The element to consider selecting.</param>
    /// <returns>Upon success, true is returned.</returns>
    virtual public bool AllowElement(Element element)
    {
      // Rejects every element and every reference, so nothing can be picked while this filter is
      // in use.
      return false;
    }

    /// <summary>
    /// Not used on elements.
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
