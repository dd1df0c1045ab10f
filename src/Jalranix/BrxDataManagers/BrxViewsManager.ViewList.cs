using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxViewsManager
    {
        /// <summary>The views of the current document (no templates), in collector order.</summary>
        public List<BrxViewData> Views
        {
            get
            {
                List<BrxViewData> views = new List<BrxViewData>();
                Document document = BrxContext.currentContext() != null ? BrxContext.currentContext().document() : null;
                if (document == null)
                    return views;
                foreach (Element element in new FilteredElementCollector(document).OfClass(typeof(View)))
                {
                    View view = element as View;
                    if (view == null || view.IsTemplate)
                        continue;
                    BrxViewData viewData = new BrxViewData();
                    viewData.viewName = view.Name;
                    viewData.nameForUi = getViewNameForUi(view);
                    viewData.uniqueId = view.UniqueId;
                    viewData.viewType = view.ViewType;
                    viewData.elementId = view.Id;
                    viewData.displayStyle = view.DisplayStyle;
                    views.Add(viewData);
                }
                return views;
            }
        }

        /// <summary>
        /// kOk when the module can show its results in views of that type: plans for the area
        /// calculation, plans, sections, elevations and 3D views for the building book.
        /// </summary>
        public ResultStatus checkViewSupportByModule(ViewType viewType, Modules module)
        {
            switch (module)
            {
                case Modules.kAreaCalculation:
                case Modules.kAreaCalculationInternational:
                case Modules.kAreaCalculationInternational_Excel:
                    return (viewType == ViewType.FloorPlan || viewType == ViewType.AreaPlan) ? ResultStatus.kOk : ResultStatus.kNotCompatible;
                case Modules.kBuildingBookInternational:
                case Modules.kBuildingBookInternational_Excel:
                    return (viewType == ViewType.ThreeD || viewType == ViewType.FloorPlan || viewType == ViewType.CeilingPlan
                        || viewType == ViewType.Section || viewType == ViewType.Elevation) ? ResultStatus.kOk : ResultStatus.kNotCompatible;
            }
            return ResultStatus.kNotCompatible;
        }

        /// <summary>The UI name of the active view; empty without one.</summary>
        public string getActiveViewNameForUi()
        {
            Autodesk.Revit.UI.UIDocument uiDocument = BrxContext.currentContext() != null ? BrxContext.currentContext().uiDocument() : null;
            if (uiDocument == null || uiDocument.ActiveView == null)
                return string.Empty;
            return getViewNameForUi(uiDocument.ActiveView);
        }

        /// <summary>The name a view is listed under: its type and its name.</summary>
        protected static string getViewNameForUi(View view)
        {
            return string.Format("{0}: {1}", view.ViewType, view.Name);
        }
    }
}
