// Revit API stand-in: members part 014 calls.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public partial class UIDocument
    {
        public void ShowElements(Autodesk.Revit.DB.ElementSet elements)
        {
            var ids = new List<Autodesk.Revit.DB.ElementId>();
            foreach (Autodesk.Revit.DB.Element e in elements) ids.Add(e.Id);
            ShowElements(ids);
        }
    }
}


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

namespace Autodesk.Revit.DB
{
    public partial class Solid
    {
        /// <summary>The centre of the volume (from the same tetrahedra as Volume).</summary>
        public XYZ ComputeCentroid()
        {
            double v = 0; XYZ c = XYZ.Zero;
            foreach (var f in mFaces)
                foreach (var l in f.mLoops.GetRange(0, Math.Min(1, f.mLoops.Count)))
                    for (int i = 1; i + 1 < l.Count; i++)
                    {
                        double dv = l[0].DotProduct(l[i].CrossProduct(l[i + 1])) / 6;
                        v += dv; c = c + (l[0] + l[i] + l[i + 1]) * (dv / 4);
                    }
            if (Math.Abs(v) < 1e-12) { var b = GetBoundingBox(); return (b.Min + b.Max) / 2; }
            return c / v;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class RevitLinkInstance
    {
        /// <summary>The stand-in's models hold no linked models: a link is never loaded.</summary>
        public Document GetLinkDocument() => null;
    }
}
