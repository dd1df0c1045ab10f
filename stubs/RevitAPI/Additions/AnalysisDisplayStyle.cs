// Revit API stand-in: a view's analysis display style, and making one.

namespace Autodesk.Revit.DB
{
    public partial class View
    {
        /// <summary>The analysis display style the view shows results with.</summary>
        public ElementId AnalysisDisplayStyleId { get; set; } = ElementId.InvalidElementId;
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    public partial class AnalysisDisplayColoredSurfaceSettings { }
    public partial class AnalysisDisplayColorSettings { }
    public partial class AnalysisDisplayLegendSettings { }

    public partial class AnalysisDisplayStyle : Element
    {
        public static AnalysisDisplayStyle CreateAnalysisDisplayStyle(Document doc, string name,
            AnalysisDisplayColoredSurfaceSettings surfaceSettings, AnalysisDisplayColorSettings colorSettings,
            AnalysisDisplayLegendSettings legendSettings)
        {
            var style = doc.Add(new AnalysisDisplayStyle(), BuiltInCategory.INVALID);
            style.Name = name;
            return style;
        }
    }
}
