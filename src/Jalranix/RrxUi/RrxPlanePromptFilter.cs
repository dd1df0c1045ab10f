/*
 * Reference-level selection filter: the picked reference is resolved to its element and accepted
 * only when it carries a geometry object and passes filterElement. Lines, arcs, room boundaries,
 * representation lines and CAD-soft tags are always rejected. Other elements are judged by the
 * FilterType given at construction.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;
using Jalranix.RrxUtils;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxUi
{
  public class RrxPlanePromptFilter : RrxDefaultElementsFilter
  {
    public RrxPlanePromptFilter(RrxRoomQuantitiesPrompt.FilterType ft) : base()
    {
      mPromptFilter = ft;
    }

    public override bool AllowReference(Reference reference, XYZ point)
    {
      Element _pickedE = RrxContext.currentContext().document().GetElement(reference);
      GeometryObject _pickedG = _pickedE.GetGeometryObjectFromReference(reference);
      // A reference with no geometry object is rejected before the element is checked.
      return _pickedG != null ? filterElement(_pickedE) : false;
    }

    public bool filterElement(Element el)
    {
      Type _etype = el.GetType();
      // Rejects exactly the line and arc types that the surface filters in this namespace accept.
      if (_etype == typeof(ModelLine) ||
          _etype == typeof(ModelArc) ||
          _etype == typeof(DetailLine) ||
          _etype == typeof(DetailArc) ||
          RrxUtil.isRoomBoundary(el) == true ||
          RrxRoomManagerBase.instanceBase().isRepresentationLineOrPartOfRepresentationGroup(el) == true)
      {
        return false;
      }

      if (RrxQuantityIdManager.instance().isCADSoftTag(el) == true)
      {
        return false;
      }

      RrxRoomQuantitiesPrompt.FilterType ft = mPromptFilter;
      switch (ft)
      {
        case RrxRoomQuantitiesPrompt.FilterType.kAreaWallSurface:
        case RrxRoomQuantitiesPrompt.FilterType.kAreaFloorSurface:
        case RrxRoomQuantitiesPrompt.FilterType.kAreaCeilingSurface:
          // Whole-surface picks refuse windows, doors and openings; sub-area picks accept any
          // element left.
          if (RrxUtil.isWindow(el) == false &&
              RrxUtil.isDoor(el) == false &&
              RrxUtil.isOpening(el) == false)
          {
            return true;
          }
          else
          {
            return false;
          }
        case RrxRoomQuantitiesPrompt.FilterType.kSubAreaWall:
        case RrxRoomQuantitiesPrompt.FilterType.kSubAreaFloor:
        case RrxRoomQuantitiesPrompt.FilterType.kSubAreaCeiling:
          return true;
        // Any other FilterType value rejects every element.
        default:
          return false;
      }
    }

    private RrxRoomQuantitiesPrompt.FilterType mPromptFilter;
  }
}
