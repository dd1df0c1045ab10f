using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Jalranix.BrxUi
{
  /// <summary>
  /// A class to use as a simple method to select each Wall and LinesModelCurved and LinesDetailCurve.
  /// </summary>
  public class BrxWallsLinesFilter : ISelectionFilter
  {
    /// <summary>
    /// Allow the Wall and LinesModelCurved and LinesDetailCurve elements to be selected.
    /// </summary>
    /// <param name="element">[in] The element to consider selecting.</param>
    /// <returns>Upon success, true is returned.</returns>
    virtual public bool AllowElement(Element element)
    {
      // A null element is refused before any of its members are read.
      if (element == null)
      {
        return false;
      }

      System.Type elementType = element.GetType();

      // Walls are matched by category, while lines must be exactly ModelLine or DetailLine, so
      // subclasses of these line types are refused. The category is read without a null check.
      if (element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_Walls && elementType != typeof(ModelLine) && elementType != typeof(DetailLine))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Not used on elements.
    /// </summary>
    /// <param name="reference">[in] The reference to consider selecting.</param>
    /// <param name="point">[in] The intersection point for the element selected.</param>
    /// <returns>Upon success, true is returned.</returns>
    virtual public bool AllowReference(Reference reference, XYZ point)
    {
      // References are refused, so only whole elements can be picked.
      return false;
    }
  }
}
