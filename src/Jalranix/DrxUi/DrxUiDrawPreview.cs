using System;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit.DB;
using Jalranix.DrxGeometry;
using Jalranix.DrxUtils;

namespace Jalranix.DrxUi
{
    /// <summary>
    /// Draws a subarea's outlines into a bitmap for the offset dialog's preview: fitted to every
    /// outline it was shown (checkScale), zoomed in steps around a point of the canvas and panned
    /// by the dialog's scroll bars (0 to 100, 50 in the middle). The edges of an outline are
    /// counted across its rings; the selected ones are drawn highlighted.
    /// </summary>
    public class DrxUiDrawPreview
    {
        private const int Margin = 10;
        private const double ZoomStep = 1.25;

        private Bitmap mBitmap;
        private double mMinX = double.MaxValue, mMinY = double.MaxValue, mMaxX = double.MinValue, mMaxY = double.MinValue;
        private double mZoom = 1.0;
        private PointF mOffset = PointF.Empty;
        private int mScrollH = 50, mScrollV = 50;

        public Pen DrawPen { get; set; } = Pens.Black;

        public Bitmap Bitmap => mBitmap;

        /// <summary>
        /// A new canvas of the given size filled with the background.
        /// </summary>
        public void createCanvas(Size size, Brush background)
        {
            mBitmap = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
            using (Graphics g = Graphics.FromImage(mBitmap))
                g.FillRectangle(background, 0, 0, mBitmap.Width, mBitmap.Height);
        }

        /// <summary>
        /// Takes the scroll positions (kept within 0 to 100) and, where a point is given, zooms by
        /// scale steps (positive in, negative out) keeping what lies under the point in place.
        /// </summary>
        public void canvasTransformation(int scale, ref int scrollH, ref int scrollV, Point point)
        {
            scrollH = Math.Max(0, Math.Min(100, scrollH));
            scrollV = Math.Max(0, Math.Min(100, scrollV));
            mScrollH = scrollH;
            mScrollV = scrollV;
            if (point.IsEmpty || scale == 0 || mBitmap == null)
                return;

            double ratio = Math.Pow(ZoomStep, scale);
            Size step = getScrollStep();
            PointF pan = new PointF((mScrollH - 50) * step.Width, (mScrollV - 50) * step.Height);
            float cx = mBitmap.Width / 2f, cy = mBitmap.Height / 2f;
            float ox = mOffset.X - pan.X, oy = mOffset.Y - pan.Y;
            ox = (float)(point.X - cx - (point.X - cx - ox) * ratio);
            oy = (float)(point.Y - cy - (point.Y - cy - oy) * ratio);
            mOffset = new PointF(ox + pan.X, oy + pan.Y);
            mZoom *= ratio;
        }

        /// <summary>
        /// Widens the drawn extent so that the outline fits.
        /// </summary>
        public void checkScale(ref DrxGeProfile profile)
        {
            foreach (XYZ p in points(profile))
            {
                mMinX = Math.Min(mMinX, p.X);
                mMinY = Math.Min(mMinY, p.Y);
                mMaxX = Math.Max(mMaxX, p.X);
                mMaxY = Math.Max(mMaxY, p.Y);
            }
        }

        /// <summary>
        /// Draws the outline's edges with DrawPen, those whose index is in selection highlighted.
        /// </summary>
        public void drawProfile(ref DrxGeProfile profile, DrxArray selection)
        {
            if (mBitmap == null || profile == null)
                return;
            checkScale(ref profile);
            using (Graphics g = Graphics.FromImage(mBitmap))
            using (Pen highlight = new Pen(System.Drawing.Color.Red, DrawPen.Width + 1.0f))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                int edge = 0;
                foreach (Curve curve in curves(profile))
                {
                    IList<XYZ> pts = curve.Tessellate();
                    PointF[] canvas = new PointF[pts.Count];
                    for (int i = 0; i < pts.Count; i++)
                        canvas[i] = toCanvas(pts[i]);
                    bool selected = selection != null && selection.find(edge);
                    if (canvas.Length > 1)
                        g.DrawLines(selected ? highlight : DrawPen, canvas);
                    ++edge;
                }
            }
        }

        /// <summary>
        /// The canvas pixels that one scroll unit moves.
        /// </summary>
        public Size getScrollStep()
        {
            if (mBitmap == null)
                return new Size(1, 1);
            return new Size(Math.Max(1, mBitmap.Width / 50), Math.Max(1, mBitmap.Height / 50));
        }

        private PointF toCanvas(XYZ p)
        {
            double width = Math.Max(mMaxX - mMinX, 1e-9), height = Math.Max(mMaxY - mMinY, 1e-9);
            double fit = Math.Min((mBitmap.Width - 2 * Margin) / width, (mBitmap.Height - 2 * Margin) / height);
            double s = Math.Max(fit, 1e-9) * mZoom;
            Size step = getScrollStep();
            double x = mBitmap.Width / 2.0 + mOffset.X - (mScrollH - 50) * step.Width + (p.X - (mMinX + mMaxX) / 2) * s;
            double y = mBitmap.Height / 2.0 + mOffset.Y - (mScrollV - 50) * step.Height - (p.Y - (mMinY + mMaxY) / 2) * s;
            return new PointF((float)x, (float)y);
        }

        private static IEnumerable<Curve> curves(DrxGeProfile profile)
        {
            if (profile == null)
                yield break;
            CurveArrArray rings = new CurveArrArray();
            profile.getCurves(rings);
            foreach (CurveArray ringCurves in rings)
                foreach (Curve curve in ringCurves)
                    yield return curve;
        }

        private static IEnumerable<XYZ> points(DrxGeProfile profile)
        {
            foreach (Curve curve in curves(profile))
                foreach (XYZ p in curve.Tessellate())
                    yield return p;
        }
    }
}
