/*
 * Plain holder for one view's names, unique id, view type and elevation; a new instance starts
 * with empty strings, an AreaPlan view type and zero elevation.
 */
using Jalranix.DrxDataManagers;
using Jalranix.DrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.DrxDataManagers
{
	public class DrxViewData
	{
		public string              viewName;
		public string              nameForUi;
		public string              uniqueId;
		public ViewType            viewType;
		public double              elevation;

		public DrxViewData()
		{
			viewName   = string.Empty;
			uniqueId   = string.Empty;
			viewType   = ViewType.AreaPlan;
			nameForUi  = string.Empty;
			elevation  = 0.0;
		}
	}
}
