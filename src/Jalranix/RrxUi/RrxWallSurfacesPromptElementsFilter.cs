using Autodesk.Revit.DB;

namespace Jalranix.RrxUi
{
  // filters the wall elements. Excludes the CAD-soft tag and the other elements.
  public class RrxWallSurfacesPromptElementsFilter : RrxPromptElementsFilterNoReference
  {
    // this method is called by Revit API to specify whether a Revit element can be added to selection or not
    public override bool AllowElement(Element element)
    {
      // Walls, columns and room boundaries only. CAD-soft tags are always rejected first.
      if (element == null)
      {
        return false;
      }

      // CAD soft surface tag
      if (RrxDataManagers.RrxQuantityIdManager.instance().isCADSoftTag(element) == true)
      {
        return false;
      }

      // for surfaces only accepts walls, columns and room boundaries
      if (RrxUtils.RrxUtil.isWall(element) || RrxUtils.RrxUtil.isColumnorStructColumn(element) || RrxUtils.RrxUtil.isRoomBoundary(element))
      {
        return true;
      }

      return false;
    }
  }
}
