// Revit API stand-in: Solid.ComputeCentroid.
using System;

namespace Autodesk.Revit.DB
{
    public partial class Solid
    {
        /// <summary>The centre of the volume (from the same tetrahedra as Volume).</summary>
        public XYZ ComputeCentroid()
        {
            double v = 0; XYZ c = XYZ.Zero;
            // Holes are skipped here (each face's first loop only), unlike Revit, whose centroid
            // counts them.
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
