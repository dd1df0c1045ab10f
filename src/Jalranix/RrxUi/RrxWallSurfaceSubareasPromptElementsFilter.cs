using System;
using Autodesk.Revit.DB;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxUi
{
  /// <summary>
  /// Wall subareas are drawn only with free lines or arcs that are not room boundaries or
  /// representation lines.
  /// </summary>
  public class RrxWallSurfaceSubareasPromptElementsFilter : RrxPromptElementsFilterNoReference
  {
    // this method is called by Revit API to specify whether a Revit element can be added to selection or not
    public override bool AllowElement(Element element)
    {
      if (element == null)
      {
        return false;
      }

      // CAD soft surface tag
      if (RrxDataManagers.RrxQuantityIdManager.instance().isCADSoftTag(element) == true)
      {
        return false;
      }

      // The type test uses the exact type, so derived line classes are rejected.
      Type _et = element.GetType();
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
