using System;
using Autodesk.Revit.DB;

namespace Jalranix.RrxUi
{
  /// <summary>
  /// Ceiling picks: free lines and arcs, or any ceiling, roof or floor element. CAD-soft tags are
  /// rejected.
  /// </summary>
  public class RrxCeilingSurfacesPromptElementsFilter : RrxPromptElementsFilterNoReference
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

      // The type test uses the exact type, so subclasses of these line types are not accepted.
      Type _et = element.GetType();

      // for surfaces only accepts model lines, detail lines, arcs, ceiling, roof, floor
      if (((_et == typeof(ModelLine) || _et == typeof(ModelArc) || _et == typeof(DetailLine) || _et == typeof(DetailArc))  // revit types allowed
          &&
         (RrxUtils.RrxUtil.isRoomBoundary(element) == false  // room boundary line excluded
          &&
          RrxDataManagers.RrxRoomManagerBase.instanceBase().isRepresentationLineOrPartOfRepresentationGroup(element) == false)) // representation line excluded
         ||
          RrxUtils.RrxUtil.isCeiling(element) == true ||
          RrxUtils.RrxUtil.isRoof(element) == true ||
          RrxUtils.RrxUtil.isFloor(element) == true)
      {
        return true;
      }

      return false;
    }
  }
}
