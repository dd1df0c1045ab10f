/*
 * Holds a Revit view's names, id, type, elevation and display style. The style is kept as a
 * DisplayStyle and as a UI string, and each setter rebuilds the other through RrxViewsManager so
 * the two stay paired.
 */
using System;

using Autodesk.Revit.DB;

namespace Jalranix.RrxDataManagers
{
    public class RrxViewData
    {
        public string viewName = "";
        public string nameForUi = "";
        public string uniqueId = "";
        public ViewType viewType = ViewType.AreaPlan;
        public double elevation = 0.0;
        protected DisplayStyle mdisplayStyle = DisplayStyle.HLR;
        protected string mdisplayStyleForUi = "";
        public ElementId elementId = null;


        /// <summary>
        /// Derives the UI name from HLR so it matches the default mdisplayStyle before any setter
        /// runs.
        /// </summary>
        public RrxViewData()
        {
            mdisplayStyleForUi = RrxViewsManager.getDisplayStyleName(DisplayStyle.HLR);
        }

        public DisplayStyle displayStyle
        {
            get { return mdisplayStyle; }
            set
            {
                mdisplayStyle = value;
                mdisplayStyleForUi = RrxViewsManager.getDisplayStyleName(value);

            }
        }

        public String displayStyleForUi
        {
            get { return mdisplayStyleForUi; }
            // This also overwrites mdisplayStyle with whatever getDisplayStyleFromString maps the
            // string to.
            set
            { 
                mdisplayStyleForUi = value;
                mdisplayStyle = RrxViewsManager.getDisplayStyleFromString(value);
            }
        }




    }
}
