using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.DrxGeometry;

namespace Jalranix.PrilavelGeometry
{
    /// <summary>
    /// The plane section the area calculation's room bodies call.
    /// </summary>
    public partial class PrilavelSolid
    {
        /// <summary>
        /// The section of the solid by the plane, in plan, as a profile (one ring a closed loop of
        /// the section), with its box added to box. kFail when the plane misses the solid.
        /// </summary>
        public Jalranix.DrxEnums.ResultStatus slice(Plane plane, ref DrxGeProfile profile, DrxBoundingBoxXYZ box)
        {
            profile = null;
            if (mSolid == null || plane == null)
                return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            const double tol = 1e-9;
            // Each face cut by the plane gives one segment between the points where its edges
            // cross the plane.
            List<XYZ[]> segments = new List<XYZ[]>();
            foreach (Face face in mSolid.Faces)
            {
                List<XYZ> points = new List<XYZ>();
                foreach (EdgeArray loop in face.EdgeLoops)
                    foreach (Edge edge in loop)
                    {
                        IList<XYZ> pts = edge.AsCurve().Tessellate();
                        for (int i = 0; i + 1 < pts.Count; i++)
                        {
                            double d0 = (pts[i] - plane.Origin).DotProduct(plane.Normal), d1 = (pts[i + 1] - plane.Origin).DotProduct(plane.Normal);
                            if ((d0 < -tol && d1 > tol) || (d0 > tol && d1 < -tol) || (System.Math.Abs(d0) <= tol && System.Math.Abs(d1) > tol))
                            {
                                XYZ x = pts[i] + (pts[i + 1] - pts[i]) * (d0 / (d0 - d1));
                                if (!points.Exists(p => p.IsAlmostEqualTo(x)))
                                    points.Add(x);
                            }
                        }
                    }
                if (points.Count == 2)
                    segments.Add(new XYZ[] { points[0], points[1] });
            }
            // The segments are chained into closed loops.
            profile = new DrxGeProfile();
            while (segments.Count > 0)
            {
                List<UV> ring = new List<UV>();
                XYZ start = segments[0][0], current = segments[0][1];
                segments.RemoveAt(0);
                ring.Add(new UV(start.X, start.Y));
                while (!current.IsAlmostEqualTo(start))
                {
                    ring.Add(new UV(current.X, current.Y));
                    int next = segments.FindIndex(s => s[0].IsAlmostEqualTo(current) || s[1].IsAlmostEqualTo(current));
                    if (next < 0)
                        break;
                    current = segments[next][0].IsAlmostEqualTo(current) ? segments[next][1] : segments[next][0];
                    segments.RemoveAt(next);
                }
                if (ring.Count >= 3)
                    profile.addRing(DrxGeRing.fromPoints(ring, false));
            }
            if (profile.RingCount == 0)
            {
                profile = null;
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }
            box?.add(profile);
            return Jalranix.DrxEnums.ResultStatus.kOk;
        }
    }
}
