// Revit API stand-in: moving an element's location, the room boundaries following a moved wall.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract partial class Location
    {
        /// <summary>Shifts the location by translation (a geometry change of its element). As Revit
        /// regenerates after a wall is moved, its doors and windows go with it and the room
        /// boundaries along it follow it across.</summary>
        public bool Move(XYZ translation)
        {
            if (this is LocationPoint lp) { var old = lp.Point; mOwner?.Document?.GeometryChanged(mOwner, () => lp.Point = old); lp.Point = lp.Point + translation; }
            else if (this is LocationCurve lc) { var old = lc.Curve; mOwner?.Document?.GeometryChanged(mOwner, () => lc.Curve = old); lc.Curve = lc.Curve.CreateTransformed(Transform.CreateTranslation(translation)); }
            else return false;
            if (mOwner is Wall wall && wall.Document != null)
            {
                foreach (ElementId id in wall.FindInserts(true, false, false, false)) wall.Document.GetElement(id)?.Location?.Move(translation);
                foreach (SpatialElement room in wall.Document.mElements.Values.OfType<SpatialElement>().ToList()) room.Follow(wall.Id, translation);
            }
            return true;
        }
    }

    public partial class SpatialElement
    {
        /// <summary>The boundary segments along the wall shift by the part of the translation across
        /// them; a line either side keeps its line, its end sliding along it to meet them again.</summary>
        internal void Follow(ElementId wall, XYZ translation)
        {
            var old = mBoundary.Select(l => l.ToList()).ToList();
            bool moved = false;
            foreach (List<BoundarySegment> loop in mBoundary)
                for (int i = 0; i < loop.Count; i++)
                {
                    if (loop[i].ElementId != wall) continue;
                    Curve c = loop[i].GetCurve();
                    XYZ d = (c.GetEndPoint(1) - c.GetEndPoint(0)).Normalize(), t = new XYZ(translation.X, translation.Y, 0);
                    XYZ shift = t - d * t.DotProduct(d);
                    if (shift.GetLength() < 1e-9) continue;
                    moved = true;
                    int p = (i + loop.Count - 1) % loop.Count, n = (i + 1) % loop.Count;
                    XYZ before = Slide(loop[p], shift), after = Slide(loop[n], shift);
                    if (loop[p].GetCurve() is Line lp) loop[p] = new BoundarySegment(Line.CreateBound(lp.GetEndPoint(0), lp.GetEndPoint(1) + before), loop[p].ElementId) { mDoc = mDoc };
                    if (loop[n].GetCurve() is Line ln) loop[n] = new BoundarySegment(Line.CreateBound(ln.GetEndPoint(0) + after, ln.GetEndPoint(1)), loop[n].ElementId) { mDoc = mDoc };
                    loop[i] = new BoundarySegment(c is Line ? Line.CreateBound(c.GetEndPoint(0) + before, c.GetEndPoint(1) + after) : c.CreateTransformed(Transform.CreateTranslation(shift)), wall) { mDoc = mDoc };
                }
            if (moved) mDoc.Changed(this, () => { mBoundary.Clear(); mBoundary.AddRange(old); });
        }

        /// <summary>How far a line's end slides along it to meet a segment shifted across by shift.</summary>
        static XYZ Slide(BoundarySegment s, XYZ shift)
        {
            if (!(s.GetCurve() is Line line)) return shift;
            XYZ d = line.Direction.Normalize();
            double across = d.DotProduct(shift.Normalize());
            return System.Math.Abs(across) < 1e-9 ? shift : d * (shift.GetLength() / across);
        }
    }
}
