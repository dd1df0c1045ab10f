// Revit API stand-in: Autodesk.Revit.UI.PreviewControl, here a Windows Forms control that draws
// the plan of a view: the location curves and room boundaries of the elements on the view's level.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using View = Autodesk.Revit.DB.View;

namespace Autodesk.Revit.UI
{
    public partial class PreviewControl : UserControl
    {
        public PreviewControl(Document document, ElementId viewId) { UIDocument = new UIDocument(document); ViewId = viewId; DoubleBuffered = true; BackColor = System.Drawing.Color.White; }
        public UIDocument UIDocument { get; }
        public ElementId ViewId { get; }
        public UIView UIView => new UIView(ViewId);
        /// <summary>
        /// Draws only black polylines of the location curves and room boundaries of the elements on
        /// the view's level, scaled to fit with a ten-pixel margin; Revit's control renders the
        /// view itself.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var doc = UIDocument.Document;
            var view = doc.GetElement(ViewId) as View;
            var lines = new FilteredElementCollector(doc).WhereElementIsNotElementType().ToElements()
                .Where(x => view?.LevelId == null || view.LevelId == ElementId.InvalidElementId || x.LevelId == view.LevelId)
                .SelectMany(x => x is SpatialElement s ? s.mBoundary.SelectMany(l => l.Select(b => b.GetCurve())) : x.Location is LocationCurve lc ? new[] { lc.Curve } : new Curve[0])
                .Select(c => c.Tessellate()).ToList();
            var pts = lines.SelectMany(l => l).ToList();
            if (pts.Count == 0) return;
            double minX = pts.Min(p => p.X), minY = pts.Min(p => p.Y), w = Math.Max(pts.Max(p => p.X) - minX, 1e-6), h = Math.Max(pts.Max(p => p.Y) - minY, 1e-6);
            double scale = Math.Min((Width - 20) / w, (Height - 20) / h);
            PointF P(XYZ p) => new PointF((float)(10 + (p.X - minX) * scale), (float)(Height - 10 - (p.Y - minY) * scale));
            foreach (var l in lines) if (l.Count > 1) e.Graphics.DrawLines(Pens.Black, l.Select(P).ToArray());
        }
    }
}
