/*
 * Static helpers that work on Revit geometry: find a solid inside nested geometry, join two
 * collinear lines, regroup curve arrays into connected loops, cut curves at a normalized
 * parameter, turn faces into line pairs or extrusions, draw a plane marker, measure where two
 * coplanar faces overlap and build the boundary of an opening. Several helpers read the document,
 * view or application from BrxContext.currentContext(), so a context must be current before they
 * are called. Line pairs from ConvertFaceToLines and DrawPlane share one layout, two points per
 * segment, which DrawLines consumes. SortedPointMap keeps points and values in two parallel lists
 * ordered by BrxUtil.compare.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;

namespace Jalranix.BrxUtils
{
    public partial class BrxGeometryUtils
    {
        /// <summary>The first solid of a geometry object (itself, or inside an element or instance).</summary>
        public static Solid geometrySolid(GeometryObject pGeoObj)
        {
            // Any Solid is returned as it stands, even one with no faces or no volume, since
            // nothing here checks its content.
            if (pGeoObj is Solid solid)
                return solid;
            IEnumerable<GeometryObject> objects = null;
            if (pGeoObj is GeometryElement element)
                objects = element;
            else if (pGeoObj is GeometryInstance instance)
                objects = instance.GetInstanceGeometry();
            if (objects == null)
                return null;
            // The search is depth first, so a solid nested in an earlier object wins over a later
            // sibling.
            foreach (GeometryObject obj in objects)
            {
                Solid found = geometrySolid(obj);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Two collinear lines that share an end point become one line between their other ends;
        /// otherwise joined is null.
        /// </summary>
        public static ResultStatus joinCollinearLines(Line line1, Line line2, ref Line joined)
        {
            joined = null;
            if (line1 == null || line2 == null)
                return ResultStatus.kInvalidInput;
            bool bCollinear = false;
            // bCollinear stays false unless isCurvesCollinear sets it.
            isCurvesCollinear(line1, line2, ref bCollinear);
            if (!bCollinear)
                return ResultStatus.kNotImplementable;
            // All four pairings of end indexes are tried and the first shared end wins. Example:
            // line1 (0,0,0)-(1,0,0) and line2 (1,0,0)-(3,0,0) match at i=1, j=0, so a=(0,0,0),
            // b=(3,0,0) and joined runs (0,0,0)-(3,0,0).
            for (int i = 0; i < 2; i++)
                for (int j = 0; j < 2; j++)
                    if (equalPoints(line1.GetEndPoint(i), line2.GetEndPoint(j)))
                    {
                        XYZ a = line1.GetEndPoint(1 - i), b = line2.GetEndPoint(1 - j);
                        // Both ends equal means the lines cover the same segment, and the joined
                        // line would have zero length.
                        if (equalPoints(a, b))
                            return ResultStatus.kInvalidData;
                        joined = Line.CreateBound(a, b);
                        return ResultStatus.kOk;
                    }
            // Collinear lines with no shared end point, such as lines with a gap, are not joined.
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Regroups the curves into connected loops: every curve end goes into a point map, and
        /// getLoop walks each point not yet reached. Entry n of infoArray (when given) is the info
        /// of curve n in order: 2 or -2 marks a bridge.
        /// </summary>
        public static ResultStatus getCurveLoops(CurveArrArray curves, [MarshalAs(UnmanagedType.U1)] bool bConsiderBridges,
            [MarshalAs(UnmanagedType.U1)] bool bJoinCollinear, BrxArray infoArray)
        {
            if (curves == null)
                return ResultStatus.kInvalidInput;
            BrxMap curveMap = new BrxMap();
            int n = 0;
            foreach (CurveArray ca in curves)
            {
                if (ca == null)
                    continue;
                if (bJoinCollinear)
                    joinCollinearCurves(ca);
                foreach (Curve c in ca)
                {
                    if (c == null)
                        continue;
                    BrxCurve crv = new BrxCurve(c);
                    // n counts only non-null curves across all arrays, after any collinear join,
                    // so entry n refers to the joined curves. Missing or short infoArray gives
                    // info 1.
                    int info = (infoArray != null && n < infoArray.size()) ? Convert.ToInt32(infoArray.getAt(n)) : 1;
                    // 0 becomes 1 and negatives lose their sign, so -2 and 2 both end up as 2.
                    crv.Info = info == 0 ? 1 : Math.Abs(info);
                    n++;
                    for (int end = 0; end < 2; end++)
                    {
                        BrxPoint pnt = new BrxPoint(c.GetEndPoint(end));
                        int index = 0;
                        if (!curveMap.find(pnt, ref index))
                        {
                            // add gives back no index, so find is called again to get the slot of
                            // the new list.
                            curveMap.add(pnt, new BrxArray());
                            curveMap.find(pnt, ref index);
                        }
                        BrxArray list = curveMap.Values[index] as BrxArray;
                        int pos = 0;
                        // Each curve is listed under both of its end points, so a point shared by
                        // two curve ends holds both curves.
                        list.add(crv, ref pos);
                    }
                }
            }
            // The input is emptied and refilled in place with the loops, so on return curves holds
            // the regrouped result.
            curves.Clear();
            while (curveMap.size() > 0)
            {
                BrxPoint start = curveMap.getAt(0) as BrxPoint;
                CurveArray loop = new CurveArray();
                // When getLoop fails, the first point is dropped here so the next pass starts from
                // another point.
                if (getLoop(start, curveMap, loop, bConsiderBridges) != ResultStatus.kOk)
                    curveMap.removeAt(0);
                if (loop.Size > 0)
                    curves.Append(loop);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The piece of curve before (bStart) or after the normalized parameter; null when that
        /// piece is empty.
        /// </summary>
        public static Curve getSplitCurveAtParam(Curve curve, double normalizedParam, [MarshalAs(UnmanagedType.U1)] bool bStart)
        {
            if (curve == null)
                return null;
            // Asking for the piece before 0 or after 1 (within 1e-9) returns null rather than a
            // zero-length curve.
            if (bStart ? normalizedParam <= 1e-9 : normalizedParam >= 1 - 1e-9)
                return null;
            double s = curve.GetEndParameter(0), e = curve.GetEndParameter(1);
            // Example: end parameters 2 and 6 with normalizedParam 0.25 give p=3, so the start
            // piece spans [2,3] and the end piece [3,6].
            double p = s + (e - s) * normalizedParam;
            // MakeBound changes the curve it is called on, so the clone keeps the caller's curve
            // unchanged.
            Curve piece = curve.Clone();
            if (bStart)
                piece.MakeBound(s, p);
            else
                piece.MakeBound(p, e);
            return piece;
        }

        /// <summary>Points of the face's triangulation, two per edge (one line each).</summary>
        public static List<XYZ> ConvertFaceToLines(Face face, double levelOfDetail)
        {
            List<XYZ> points = new List<XYZ>();
            if (face == null)
                return points;
            // Each triangle adds its three edges as six points, so an edge shared by two triangles
            // appears twice. Two triangles give 12 points.
            Mesh mesh = face.Triangulate(levelOfDetail);
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                MeshTriangle t = mesh.get_Triangle(i);
                for (int k = 0; k < 3; k++)
                {
                    points.Add(t.get_Vertex(k));
                    points.Add(t.get_Vertex((k + 1) % 3));
                }
            }
            return points;
        }

        /// <summary>
        /// Each edge loop of the face becomes one CurveLoop in the face's edge order, moved by
        /// trans when one is given.
        /// </summary>
        static IList<CurveLoop> faceLoops(Face face, Transform trans)
        {
            List<CurveLoop> loops = new List<CurveLoop>();
            foreach (EdgeArray edges in face.EdgeLoops)
            {
                CurveLoop loop = new CurveLoop();
                foreach (Edge edge in edges)
                {
                    Curve c = edge.AsCurve();
                    loop.Append(trans == null ? c : c.CreateTransformed(trans));
                }
                loops.Add(loop);
            }
            return loops;
        }

        /// <summary>The face's loops (transformed by trans when given) swept along the direction by the length.</summary>
        public static Solid ExtrudeFace(Face faceToExtrude, XYZ extrusionDirection, double extrusionLength, Transform trans)
        {
            if (faceToExtrude == null || extrusionDirection == null)
                return null;
            // OfVector applies only the rotation part, matching the loops moved by trans.
            // Normalizing lets extrusionLength alone set the distance.
            XYZ dir = trans == null ? extrusionDirection : trans.OfVector(extrusionDirection);
            return GeometryCreationUtilities.CreateExtrusionGeometry(faceLoops(faceToExtrude, trans), dir.Normalize(), extrusionLength);
        }

        /// <summary>A square of side 2 in the plane through origin with that normal, and the normal from its centre.</summary>
        public static void DrawPlane(XYZ normal, XYZ origin, Colors drawingColor)
        {
            if (normal == null || origin == null)
                return;
            XYZ n = normal.Normalize();
            // The helper axis is chosen to be far from parallel to n, so the cross product never
            // nears zero. u and v are unit vectors, so the corners at ±u±v give a square of side
            // 2.
            XYZ u = Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(n).Normalize() : XYZ.BasisX.CrossProduct(n).Normalize();
            XYZ v = n.CrossProduct(u);
            // Corners run round the square, so each consecutive pair, with the last wrapping to
            // the first, is one side.
            XYZ[] corners = { origin + u + v, origin - u + v, origin - u - v, origin + u - v };
            List<XYZ> lines = new List<XYZ>();
            for (int i = 0; i < 4; i++)
            {
                lines.Add(corners[i]);
                lines.Add(corners[(i + 1) % 4]);
            }
            lines.Add(origin);
            lines.Add(origin + n);
            // Four sides plus the normal give 10 points, read as 5 segments.
            DrawLines(lines, drawingColor);
        }

        /// <summary>The analysis display style PaintSolid's results show in, set on the current view once.</summary>
        public static void CreateAVFDisplayStyle()
        {
            Document doc = BrxContext.currentContext().document();
            View view = BrxContext.currentContext().view();
            // A view that already has an analysis display style keeps it, and nothing is created.
            if (doc == null || view == null || view.AnalysisDisplayStyleId != ElementId.InvalidElementId)
                return;
            AnalysisDisplayStyle style = AnalysisDisplayStyle.CreateAnalysisDisplayStyle(doc, "PaintedSolid",
                new AnalysisDisplayColoredSurfaceSettings(), new AnalysisDisplayColorSettings(), new AnalysisDisplayLegendSettings());
            view.AnalysisDisplayStyleId = style.Id;
        }

        /// <summary>
        /// Tessellated edge points are projected into the 2D frame (origin, xv, yv). The last point
        /// of each edge is dropped because it repeats the next edge's first, so an edge of 3 points
        /// adds 2.
        /// </summary>
        static List<UV> planeLoop(EdgeArray edges, XYZ origin, XYZ xv, XYZ yv)
        {
            List<UV> pts = new List<UV>();
            foreach (Edge edge in edges)
            {
                IList<XYZ> tes = edge.AsCurve().Tessellate();
                for (int i = 0; i + 1 < tes.Count; i++)
                {
                    XYZ d = tes[i] - origin;
                    pts.Add(new UV(d.DotProduct(xv), d.DotProduct(yv)));
                }
            }
            return pts;
        }

        /// <summary>
        /// Where two planar faces lie in one plane facing each other (or, without bOpposite, the
        /// same way), the area of their overlap goes into touchingAreas and its outline into
        /// touchingProfiles (one entry per overlap piece).
        /// </summary>
        public static ResultStatus getTouchingAreaOfTwoFaces(Face face1, Face face2, [MarshalAs(UnmanagedType.U1)] bool bOpposite,
            IList<double> touchingAreas, IList<CurveArrArray> touchingProfiles)
        {
            PlanarFace f1 = face1 as PlanarFace, f2 = face2 as PlanarFace;
            if (f1 == null || f2 == null || touchingAreas == null || touchingProfiles == null)
                return ResultStatus.kInvalidInput;
            XYZ n1 = f1.FaceNormal, n2 = f2.FaceNormal;
            // Without bOpposite, normals pointing either the same way or opposite ways are
            // accepted.
            if (!(bOpposite ? n1.IsAlmostEqualTo(-n2, 1e-6) : (n1.IsAlmostEqualTo(n2, 1e-6) || n1.IsAlmostEqualTo(-n2, 1e-6))))
                return ResultStatus.kNotFound;
            // f2 counts as coplanar only if its origin lies within 1e-4 of f1's plane, measured
            // along n1.
            if (Math.Abs((f2.Origin - f1.Origin).DotProduct(n1)) > 1e-4)
                return ResultStatus.kNotFound;
            // yv = n1 × xv completes a frame in f1's plane, and both faces are projected into this
            // one frame so the clip works in a single 2D system.
            XYZ origin = f1.Origin, xv = f1.XVector, yv = n1.CrossProduct(xv);
            // Only loop 0 of each face is used below, so any further loops have no effect on the
            // result.
            if (f1.EdgeLoops.Size == 0 || f2.EdgeLoops.Size == 0)
                return ResultStatus.kNotFound;
            List<UV> a = planeLoop(f1.EdgeLoops.get_Item(0), origin, xv, yv);
            List<UV> b = planeLoop(f2.EdgeLoops.get_Item(0), origin, xv, yv);
            bool found = false;
            foreach (List<UV> piece in BrxGeProfile.clip(a, b, BrxGeProfile.kIntersect))
            {
                double area = 0;
                // Shoelace sum. Example: unit square (0,0),(1,0),(1,1),(0,1) sums to 2, giving
                // area 1.
                for (int i = 0; i < piece.Count; i++)
                {
                    UV p = piece[i], q = piece[(i + 1) % piece.Count];
                    area += p.U * q.V - q.U * p.V;
                }
                area = Math.Abs(area) / 2;
                // Pieces of almost no area, such as faces that meet only along an edge, add
                // nothing.
                if (area < 1e-9)
                    continue;
                CurveArray loop = new CurveArray();
                for (int i = 0; i < piece.Count; i++)
                {
                    UV p = piece[i], q = piece[(i + 1) % piece.Count];
                    // 2D vertices map back into f1's plane, and zero-length sides are left out of
                    // the loop.
                    XYZ p3 = origin + xv * p.U + yv * p.V, q3 = origin + xv * q.U + yv * q.V;
                    if (!p3.IsAlmostEqualTo(q3))
                        loop.Append(Line.CreateBound(p3, q3));
                }
                CurveArrArray profile = new CurveArrArray();
                profile.Append(loop);
                touchingAreas.Add(area);
                touchingProfiles.Add(profile);
                found = true;
            }
            return found ? ResultStatus.kOk : ResultStatus.kNotFound;
        }
    
		/// <summary>
		/// curves is replaced by a new array of bound curves outlining the opening. Anything that
		/// is not an Opening gives kFail.
		/// </summary>
		public static ResultStatus getOpeningBoundary(Element elem, ref CurveArray curves)
		{
			var rc = ResultStatus.kOk;
			Autodesk.Revit.DB.Opening opn = elem as Autodesk.Revit.DB.Opening;
			if (opn == null)
			{
				return ResultStatus.kFail;
			}
			curves = BrxContext.currentContext().application().Create.NewCurveArray();
			if (curves == null)
			{
				return ResultStatus.kFail;
			}
			// Rectangular openings give two or four corner points. Two points are spread into four
			// corners, two at each Z, and the edges are drawn between consecutive points. The
			// closing edge from the last point to the first is appended after the loop.
			if (opn.IsRectBoundary)
			{
				IList<XYZ> pts = null;
				int cntPts = opn.BoundaryRect.Count;
				if (cntPts == 2)
				{
					// Two could stand for only the top left hand corner and the bottom right hand corner!
					XYZ ptEnd = opn.BoundaryRect[0];
					XYZ ptStart = opn.BoundaryRect[1];
					if (ptEnd == null)
					{
						return ResultStatus.kFail;
					}
					if (ptStart == null)
					{
						return ResultStatus.kFail;
					}
					double zHgh, zLow;
					if (BrxUtilDb.isBigger(ptEnd.Z, ptStart.Z))
					{
						zHgh = ptStart.Z;
						zLow = ptEnd.Z;
					}
					else
					{
						zHgh = ptEnd.Z;
						zLow = ptStart.Z;
					}
					pts = new List<XYZ>();
					if (pts == null)
					{
						return ResultStatus.kFail;
					}
					// Order ptEnd, ptStart at zHgh, then ptStart, ptEnd at zLow, so each
					// consecutive pair differs only in plan position or only in Z, and the four
					// edges form a rectangle.
					pts.Add(new XYZ(ptEnd.X, ptEnd.Y, zHgh));
					pts.Add(new XYZ(ptStart.X, ptStart.Y, zHgh));
					pts.Add(new XYZ(ptStart.X, ptStart.Y, zLow));
					pts.Add(new XYZ(ptEnd.X, ptEnd.Y, zLow));
				}
				else if (cntPts == 4)
				{
					pts = opn.BoundaryRect;
				}
				// Any corner count other than 2 or 4 leaves pts null.
				if (pts == null)
				{
					return ResultStatus.kFail;
				}
				// Edges join consecutive points. A null point or a short edge is skipped, leaving
				// a gap without changing rc.
				for (int i = 0, cnt = pts.Count - 1; i < cnt; i += 1)
				{
					XYZ ptNext = pts[i + 1];
					XYZ ptCurr = pts[i];
					if (ptCurr == null || ptNext == null)
					{
						continue;
					}
					var bigLengthVar = ptCurr.DistanceTo(ptNext);
					// Edges shorter than Module1.shortCurveTolerance are skipped so Line.CreateBound is not given
					// a degenerate line.
					if (bigLengthVar < Module1.shortCurveTolerance)
					{
						continue;
					}
					Line line = Line.CreateBound(ptCurr, ptNext);
					if (line == null)
					{
						continue;
					}
					curves.Append(line);
				}
				XYZ start = pts[0];
				XYZ endv = pts[pts.Count - 1];
				if (endv == null)
				{
					rc = ResultStatus.kFail;
				}
				else if (start == null)
				{
					rc = ResultStatus.kFail;
				}
				else
				{
					var bigLengthVar = endv.DistanceTo(start);
					// A too-short closing edge gives kInvalidData, but the edges already appended
					// stay in curves.
					if (bigLengthVar < Module1.shortCurveTolerance)
					{
						rc = ResultStatus.kInvalidData;
					}
					else
					{
						var line = Line.CreateBound(endv, start);
						rc = ResultStatus.kOk;
						if (line != null)
						{
							curves.Append(line);
						}
					}
				}

			}
			else
			{
				// On this path rc stays kOk whatever the curves are.
				foreach (Curve c in opn.BoundaryCurves)
				{
					if (c == null)
					{
						continue;
					}
					// An unbound circle is split into two half arcs, and an unbound ellipse is
					// tessellated into lines, so the loop holds only bound curves.
					if (!c.IsBound)
					{
						// The exact type is compared, so only an Arc instance itself takes this
						// path.
						if (c.GetType() == typeof(Arc))
						{
							Arc arc = c as Arc;
							if (arc != null)
							{
								// The halves are built only from the arc's centre, normal and
								// radius. Their angles are measured from the x direction of the
								// new plane.
								Plane arcPln = Plane.CreateByNormalAndOrigin(arc.Normal, arc.Center);
								Arc arc1 = Arc.Create(arcPln, arc.Radius, 0, Math.PI);
								Arc arc2 = Arc.Create(arcPln, arc.Radius, Math.PI, 2 * Math.PI);
								curves.Append(arc1);
								curves.Append(arc2);
								continue;
							}
						}
						if (c.GetType() == typeof(Ellipse))
						{
							// n tessellated points give n-1 lines between consecutive points.
							IList<XYZ> tPoints = c.Tessellate();
							XYZ prevPoint = null;
							foreach (XYZ t in tPoints)
							{
								if (prevPoint != null)
								{
									var line = Line.CreateBound(prevPoint, t);
									curves.Append(line);
								}
								prevPoint = t;
							}
							continue;
						}
					}
					// Splines are replaced by tessellated lines.
					if (c.GetType() == typeof(HermiteSpline) || c.GetType() == typeof(NurbSpline))
					{
						IList<XYZ> tPoints = c.Tessellate();
						XYZ prevPoint = null;
						foreach (XYZ t in tPoints)
						{
							if (prevPoint != null)
							{
								var line = Line.CreateBound(prevPoint, t);
								curves.Append(line);
							}
							prevPoint = t;
						}
						continue;
					}
					// Cloning hands out a copy rather than the opening's own curve.
					curves.Append(c.Clone());
				}
			}
			return rc;
		}
    }

    /// <summary>
    /// The point cache joinCollinearCurves keeps: points (equal within the length tolerance)
    /// sorted by X, Y, Z, each with a value.
    /// </summary>
    class SortedPointMap : IDisposable
    {
        /// <summary>
        /// Entry i of mPoints pairs with entry i of mValues. insertSorted and Dispose change both
        /// lists together, so they keep one length.
        /// </summary>
        readonly List<XYZ> mPoints = new List<XYZ>();
        readonly List<object> mValues = new List<object>();

        public int size() { return mPoints.Count; }

        /// <summary>
        /// An index out of range leaves point and value untouched.
        /// </summary>
        public ResultStatus getAt(int index, ref XYZ point, ref object value)
        {
            if (index < 0 || index >= mPoints.Count)
                return ResultStatus.kInvalidInput;
            point = mPoints[index];
            value = mValues[index];
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Linear scan for the first equal point. null means either no match or a stored null
        /// value.
        /// </summary>
        public object getAt(XYZ point)
        {
            for (int i = 0; i < mPoints.Count; i++)
                if (BrxUtil.compare(mPoints[i], point) == CompareStatus.kEquals)
                    return mValues[i];
            return null;
        }

        public void insertSorted(XYZ point, object value)
        {
            int i = 0;
            // Stops at the first point not smaller than the new one, so an equal point is inserted
            // in front of the existing one, and getAt(XYZ) then finds the newer value. Each insert
            // is linear in the size.
            while (i < mPoints.Count && BrxUtil.compare(mPoints[i], point) == CompareStatus.kSmaller)
                i++;
            mPoints.Insert(i, point);
            mValues.Insert(i, value);
        }

        /// <summary>
        /// Only the lists are emptied, so the map stays usable after Dispose.
        /// </summary>
        public void Dispose()
        {
            mPoints.Clear();
            mValues.Clear();
        }
    }
}
