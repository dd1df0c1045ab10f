using Autodesk.Revit.DB;

namespace Jalranix.RrxUi
{
  /// <summary>
  /// Accepts furniture, component or group elements that are not CAD-soft tags.
  /// </summary>
  public class RrxFurnitureObjectsSurfacesPromptElementsFilter : RrxPromptElementsFilterNoReference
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

      // furniture, group, component
      if (!RrxUtils.RrxUtil.isFurnitureElement(element) && !RrxUtils.RrxUtil.isComponentElement(element) && !RrxUtils.RrxUtil.isGroupElement(element))
      {
        return false;
      }

      return true;
    }
  }
}
