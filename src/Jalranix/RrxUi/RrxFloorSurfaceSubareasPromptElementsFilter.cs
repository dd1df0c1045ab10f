using System;
using Autodesk.Revit.DB;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxUi
{
  /// <summary>
  /// Floor subareas accept only free model or detail lines and arcs. Room boundary and
  /// representation lines are excluded.
  /// </summary>
  public class RrxFloorSurfaceSubareasPromptElementsFilter : RrxPromptElementsFilterNoReference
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
