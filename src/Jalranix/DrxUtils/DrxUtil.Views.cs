/*
 * Maps a Revit view's ViewType to a display name read from the kDrxBase module's resources, and
 * maps a null view to an empty string.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    /// <summary>DrxUtil's view type names.</summary>
    public partial class DrxUtil
    {
        public static string getViewTypeAsString(View view)
        {
            if (null == view)
                return String.Empty;
            // The resource manager is fetched on every call, but only after the null check; the
            // text returned is whatever it yields for the key.
            DrxResourceManager resMan = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
            // Each listed ViewType maps to a key formed as ViewType_ plus a short name, and
            // several keys differ from the enum name, such as ViewType_Floor for FloorPlan and
            // ViewType_3d for ThreeD.
            switch (view.ViewType)
            {
                case ViewType.FloorPlan: return resMan.getString("ViewType_Floor");
                case ViewType.CeilingPlan: return resMan.getString("ViewType_Ceiling");
                case ViewType.Elevation: return resMan.getString("ViewType_Elevation");
                case ViewType.ThreeD: return resMan.getString("ViewType_3d");
                case ViewType.Schedule: return resMan.getString("ViewType_Schedule");
                case ViewType.DrawingSheet: return resMan.getString("ViewType_DrawingSheet");
                case ViewType.Report: return resMan.getString("ViewType_Report");
                case ViewType.DraftingView: return resMan.getString("ViewType_DraftingView");
                case ViewType.Legend: return resMan.getString("ViewType_Legend");
                case ViewType.EngineeringPlan: return resMan.getString("ViewType_EngineeringPlan");
                case ViewType.AreaPlan: return resMan.getString("ViewType_AreaPlan");
                case ViewType.Section: return resMan.getString("ViewType_Section");
                case ViewType.Detail: return resMan.getString("ViewType_Detail");
                case ViewType.CostReport: return resMan.getString("ViewType_CostReport");
                case ViewType.LoadsReport: return resMan.getString("ViewType_LoadsReport");
                case ViewType.PressureLossReport: return resMan.getString("ViewType_PressureLossReport");
                case ViewType.ColumnSchedule: return resMan.getString("ViewType_ColumnSchedule");
                case ViewType.PanelSchedule: return resMan.getString("ViewType_PanelSchedule");
                case ViewType.Walkthrough: return resMan.getString("ViewType_Walkthrough");
                case ViewType.Rendering: return resMan.getString("ViewType_Rendering");
                // Any other ViewType value returns this fixed literal, which is not read from the
                // resources.
                default: return "UnKnOwN ViEw TyPe";
            }
        }
    }
}
