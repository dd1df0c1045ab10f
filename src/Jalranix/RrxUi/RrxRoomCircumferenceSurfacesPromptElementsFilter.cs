using System;
using Autodesk.Revit.DB;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxUi
{
  /// <summary>
  /// Only free model or detail lines and arcs are allowed. Unlike the other filters, there is no
  /// CAD-soft tag check.
  /// </summary>
  public class RrxRoomCircumferenceSurfacesPromptElementsFilter : RrxPromptElementsFilterNoReference
  {
    // this method is called by Revit API to specify whether a Revit element can be added to selection or not
    public override bool AllowElement(Element element)
    {
      if (element == null)
      {
        return false;
      }

      Type _et = element.GetType();

      // for surfaces only accepts model lines, detail lines and arcs
      if ((_et == typeof(ModelLine) || _et == typeof(ModelArc) || _et == typeof(DetailLine) || _et == typeof(DetailArc))  // revit types allowed
          &&
         (RrxUtils.RrxUtil.isRoomBoundary(element) == false  // room boundary line excluded
          &&
          RrxRoomManagerBase.instanceBase().isRepresentationLineOrPartOfRepresentationGroup(element) == false)) // representation line excluded
      {
        return true;
      }

      return false;
    }
  }
}
