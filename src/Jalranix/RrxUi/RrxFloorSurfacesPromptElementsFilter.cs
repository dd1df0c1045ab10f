using System;
using Autodesk.Revit.DB;

namespace Jalranix.RrxUi
{
  // filters the floor elements. Excludes the CAD-soft tag and the other elements.
  public class RrxFloorSurfacesPromptElementsFilter : RrxPromptElementsFilterNoReference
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

      // Because && binds tighter than ||, a floor is accepted whatever its type, while lines and
      // arcs are accepted only if they are neither room boundaries nor representation lines.
      Type _et = element.GetType();

      // for surfaces only accepts model lines, detail lines, arcs, floor...
      if ((_et == typeof(ModelLine) || _et == typeof(ModelArc) || _et == typeof(DetailLine) || _et == typeof(DetailArc))  // revit types allowed
          &&
         (RrxUtils.RrxUtil.isRoomBoundary(element) == false  // room boundary line excluded
          &&
          RrxDataManagers.RrxRoomManagerBase.instanceBase().isRepresentationLineOrPartOfRepresentationGroup(element) == false) // representation line excluded
         ||
          RrxUtils.RrxUtil.isFloor(element))
      {
        return true;
      }

      return false;
    }
  }
}
