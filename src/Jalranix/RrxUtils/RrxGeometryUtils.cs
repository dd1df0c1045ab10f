/*
 * Provides static geometry helpers on Revit API types: point and box tests, collecting elements
 * referenced by boundary segments or solid faces, turning boundaries and opening outlines into
 * CurveArrays, cleaning curve loops, and deriving planes, centroids, elevations, containment
 * tests, arcs and touching areas. Most methods report through ResultStatus and write their results
 * into caller-supplied arrays or ref parameters. The document and application come from
 * RrxContext.currentContext(), so element lookups and array creation need that context. Before
 * Line.CreateBound, endpoints are screened against Module1.shortCurveTolerance. The loop-cleanup
 * methods rewrite the passed CurveArray in place by clearing and refilling it, so callers keep
 * their own array reference.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;

namespace Jalranix.RrxUtils
{
	public partial class RrxGeometryUtils
	{
		/// <summary>
		/// Each coordinate is compared separately with an absolute tolerance of 1e-10, so the test
		/// is a tiny box around pt1, not a distance. A 1e-9 difference on one axis makes the points
		/// unequal, and a null argument throws on the property access.
		/// </summary>
		public static bool equalPoints(XYZ pt1, XYZ pt2)
		{
			return Math.Abs(pt1.X - pt2.X) < 1e-10 && Math.Abs(pt1.Y - pt2.Y) < 1e-10 &&
			Math.Abs(pt1.Z - pt2.Z) < 1e-10;
		}


		
		public static bool boxesIntersectUV(BoundingBoxUV bBox1, BoundingBoxUV bBox2)
		{
			// The boxes are disjoint only when one box's minimum exceeds the other's maximum on
			// some axis. Touching boxes count as intersecting: U ranges [0,1] and [1,2] give 1 > 1
			// false on both sides, so the result is true.
			if (bBox1.Min.U > bBox2.Max.U || bBox1.Min.V > bBox2.Max.V || bBox2.Min.U > bBox1.Max.U || bBox2.Min.V > bBox1.Max.V)
			{
				return false;
			}
			return true;
		}

		
		/// <summary>
		/// Same separation test as boxesIntersectUV on X and Y only, so boxes at different heights
		/// still overlap in plan. Min and Max are compared as stored, without applying the box's
		/// Transform.
		/// </summary>
		public static bool boxesIntersectXYZnoZ(BoundingBoxXYZ bBox1, BoundingBoxXYZ bBox2)
		{
			if (bBox1.Min.X > bBox2.Max.X || bBox1.Min.Y > bBox2.Max.Y || bBox2.Min.X > bBox1.Max.X || bBox2.Min.Y > bBox1.Max.Y)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Grows bBox in place to hold both points, taking the per-axis max and min with the
		/// current extents. The box must already hold meaningful Min and Max, because they always
		/// take part. With Min (0,0,0), Max (1,1,1), pts (2,-1,0.5) and pte (0,0,3), the box
		/// becomes Min (0,-1,0), Max (2,1,3).
		/// </summary>
		public static void addToBBox(BoundingBoxXYZ bBox, XYZ pts, XYZ pte)
		{
			bBox.Max = new XYZ(Math.Max(bBox.Max.X, Math.Max(pts.X, pte.X)), Math.Max(bBox.Max.Y, Math.Max(pts.Y, pte.Y)),
			Math.Max(bBox.Max.Z, Math.Max(pts.Z, pte.Z)));
			bBox.Min = new XYZ(Math.Min(bBox.Min.X, Math.Min(pts.X, pte.X)), Math.Min(bBox.Min.Y, Math.Min(pts.Y, pte.Y)),
			Math.Min(bBox.Min.Z, Math.Min(pts.Z, pte.Z)));
		}

		/// <summary>
		/// Adds each boundary element to references. With a referenceType, only elements of that
		/// type or a subclass of it are added. Null loops, segments and missing elements are
		/// skipped.
		/// </summary>
		public static Jalranix.RrxEnums.ResultStatus getReferences(IList<IList<BoundarySegment>> boundary, System.Type referenceType, RrxElementIdArray references)
		{
			// With no active document there is nothing to resolve ids against, so the method fails
			// before reading boundary.
			Document doc = RrxContext.currentContext().document();
			if (doc == null)
			{
				return ResultStatus.kFail;
			}
			if (boundary == null)
			{
				return ResultStatus.kFail;
			}
			if (references == null)
			{
				return ResultStatus.kFail;
			}
			foreach (IList<BoundarySegment> loop in boundary)
			{
				if (loop == null)
				{
					continue;
				}
				foreach (BoundarySegment segment in loop)
				{
					if (segment == null)
					{
						continue;
					}
					// Each segment's ElementId is resolved in the current document; the same
					// element met on several segments is passed to add once per segment.
					Element elem = doc.GetElement(segment.ElementId);
					if (elem == null)
					{
						continue;
					}
					bool isRefernceValid = true;
					if (referenceType != null && !referenceType.IsInstanceOfType(elem))
					{
						isRefernceValid = false;
					}
					else
					{
						// Whatever add returns, the loop goes on and the method still ends with
						// kOk.
						ResultStatus rc = references.add(elem);
					}
				}
			}
			// kOk is also returned when nothing was added, for example for an empty boundary or
			// one whose elements all fail the type test.
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Collects the elements behind the solid's face references, with the same type filter as
		/// the boundary version.
		/// </summary>
		public static Jalranix.RrxEnums.ResultStatus getReferences(GeometryObject pGeoObj, System.Type referenceType, RrxElementIdArray references)
		{
			// geometrySolid must produce a Solid from pGeoObj; if it gives none the call fails
			// before references is checked.
			Solid solid = geometrySolid(pGeoObj);
			if (solid == null)
			{
				return ResultStatus.kFail;
			}
			if (references == null)
			{
				return ResultStatus.kFail;
			}
			foreach (Face face in solid.Faces)
			{
				if (face == null)
				{
					continue;
				}
				// Faces without a Reference have no element to look up and are skipped.
				if (face.Reference != null)
				{
					// The face reference is resolved in the current context's document. An element
					// that owns several faces is passed to add once per face.
					Element elem = RrxContext.currentContext().document().GetElement(face.Reference.ElementId);
					if (elem != null)
					{
						Jalranix.RrxEnums.ResultStatus rc;
						bool isRefernceValid = true;
						if (referenceType != null && !referenceType.IsInstanceOfType(elem))
						{
							isRefernceValid = false;
							// A filtered-out element only skips this face; later faces of the
							// solid are still examined.
							continue;
						}
						else
						{
							rc = references.add(elem);
						}
					}
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Clears curves and copies each segment's curve in boundary order. A null segment or curve
		/// aborts with kFail, leaving curves holding only the segments before it.
		/// </summary>
		public static ResultStatus convert(IList<BoundarySegment> boundary, CurveArray curves)
		{
			if (boundary == null)
			{
				return ResultStatus.kFail;
			}
			if (curves == null)
			{
				return ResultStatus.kFail;
			}
			curves.Clear();
			foreach (BoundarySegment seg in boundary)
			{
				if (seg == null)
				{
					return ResultStatus.kFail;
				}
				Curve crv = seg.GetCurve();
				if (crv == null)
				{
					return ResultStatus.kFail;
				}
				curves.Append(crv);
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Builds one CurveArray per boundary loop, keeping the loop order, and clears curves
		/// first.
		/// </summary>
		public static ResultStatus convert(IList<IList<BoundarySegment>> boundary, CurveArrArray curves)
		{
			if (boundary == null)
			{
				return ResultStatus.kFail;
			}
			if (curves == null)
			{
				return ResultStatus.kFail;
			}
			curves.Clear();
			foreach (IList<BoundarySegment> loop in boundary)
			{
				// A null loop aborts the whole conversion; the loops converted before it remain in
				// curves.
				if (loop == null)
				{
					return ResultStatus.kFail;
				}
				CurveArray loopCrvs = new CurveArray();
				if (loopCrvs == null)
				{
					return ResultStatus.kFail;
				}
				// The inner status is not examined, so a loop that stops partway is still appended
				// with whatever curves it gathered.
				ResultStatus rc = convert(loop, loopCrvs);
				curves.Append(loopCrvs);
			}
			return ResultStatus.kOk;
		}

		public static ResultStatus getOpeningBoundary(Element elem, ref CurveArray curves)
		{
			var rc = ResultStatus.kOk;
			Autodesk.Revit.DB.Opening opn = elem as Autodesk.Revit.DB.Opening;
			if (opn == null)
			{
				return ResultStatus.kFail;
			}
			// curves is replaced by a new array from the application's creation object, so any
			// array the caller passed in is dropped.
			curves = RrxContext.currentContext().application().Create.NewCurveArray();
			if (curves == null)
			{
				return ResultStatus.kFail;
			}
			// Rectangular openings keep two or four points in BoundaryRect; any other count leaves
			// pts null and ends in kFail below.
			if (opn.IsRectBoundary)
			{
				IList<XYZ> pts = null;
				int cntPts = opn.BoundaryRect.Count;
				if (cntPts == 2)
				{
					// Two could stand for only the top left hand corner and the bottom right hand corner!
					XYZ ptEnd = opn.BoundaryRect[0];
					// The two corners give four points: each corner's X and Y at two Z levels, a
					// rectangle in the vertical plane through both corners. With ptEnd (0,0,3) and
					// ptStart (2,0,0), isBigger(3,0) sets zHgh to 0 and zLow to 3, giving (0,0,0),
					// (2,0,0), (2,0,3), (0,0,3).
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
					if (RrxUtilDb.isBigger(ptEnd.Z, ptStart.Z))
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
					pts.Add(new XYZ(ptEnd.X, ptEnd.Y, zHgh));
					pts.Add(new XYZ(ptStart.X, ptStart.Y, zHgh));
					pts.Add(new XYZ(ptStart.X, ptStart.Y, zLow));
					pts.Add(new XYZ(ptEnd.X, ptEnd.Y, zLow));
				}
				else if (cntPts == 4)
				{
					pts = opn.BoundaryRect;
				}
				if (pts == null)
				{
					return ResultStatus.kFail;
				}
				// Edges join consecutive points; the closing edge from the last point back to the
				// first is added after the loop.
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
				// A closing edge shorter than the tolerance yields kInvalidData, but the edges
				// already appended stay in curves.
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
				// Non-rectangular openings copy their boundary curves one by one, replacing the
				// kinds handled below.
				foreach (Curve c in opn.BoundaryCurves)
				{
					if (c == null)
					{
						continue;
					}
					if (!c.IsBound)
					{
						// An unbound arc is a full circle; it is replaced by two bound half arcs,
						// 0..π and π..2π, on a plane through its center with its normal.
						if (c.GetType() == typeof(Arc))
						{
							Arc arc = c as Arc;
							if (arc != null)
							{
								Plane arcPln = Plane.CreateByNormalAndOrigin(arc.Normal, arc.Center);
								Arc arc1 = Arc.Create(arcPln, arc.Radius, 0, Math.PI);
								Arc arc2 = Arc.Create(arcPln, arc.Radius, Math.PI, 2 * Math.PI);
								curves.Append(arc1);
								curves.Append(arc2);
								continue;
							}
						}
						// Unbound ellipses, like the splines below, become chains of lines between
						// consecutive tessellation points.
						if (c.GetType() == typeof(Ellipse))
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
					}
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
					// Remaining curves, such as bound lines, arcs and ellipses, are cloned so the
					// output does not hold the opening's own curve objects.
					curves.Append(c.Clone());
				}
			}
			// On the non-rectangular path rc is still kOk here; on the rectangular path it
			// reflects the closing edge.
			return rc;
		}

		/// <summary>
		/// Merges lines that share an endpoint and lie on one line. Non-line curves are set aside.
		/// Each line's two endpoints are indexed in a SortedPointMap whose values are lists of line
		/// indices. At each shared point, pairs are handed to joinCollinearLines, and a merged
		/// result replaces both lines. Afterwards curves holds the non-line curves first and the
		/// surviving lines after them, so the original order is not kept.
		/// </summary>
		public static Jalranix.RrxEnums.ResultStatus joinCollinearCurves(CurveArray curves)
		{
			int i, j, cnt1, cnt;
			XYZ prevPt = null;
			Line prevLine = null;
			Jalranix.RrxEnums.ResultStatus rc = ResultStatus.kOk;
			SortedPointMap ptCrvIdxMap = null;
			object obj = null;
			CurveArray otherCurves = null;
			CurveArray arrLines = null;
			List<int> listPrev = null;
			List<int> listNext = null;
			if (curves == null)
			{
				return ResultStatus.kFail;
			}
			// An empty array gives kNotFound rather than kOk.
			if (curves.Size == 0)
			{
				return ResultStatus.kNotFound;
			}

			cnt = curves.Size;
			// The point map and the two scratch arrays are disposed when the using blocks end.
			using (ptCrvIdxMap = new SortedPointMap())
			{
				using (otherCurves = new CurveArray())
				{
					using (arrLines = new CurveArray())
					{
						List<List<int>> prevIdxMap = new List<List<int>>();
						List<List<int>> nextIdxMap = new List<List<int>>();
						for (i = 0; i < cnt; i += 1)
						{
							Curve crv = curves[i];
							if (crv == null)
							{
								continue;
							}
							// The exact type must be Line; arcs and other curves go straight to
							// otherCurves untouched.
							if (crv.GetType() != typeof(Line))
							{
								otherCurves.Append(crv);
								continue;
							}
							arrLines.Append(crv);
						}
						for (i = 0, cnt1 = arrLines.Size; i < cnt1; i += 1)
						{
							// Null placeholders keep prevIdxMap and nextIdxMap aligned with
							// arrLines indices, even for skipped entries.
							prevIdxMap.Add(null);
							nextIdxMap.Add(null);
							List<int> list = null;
							Line line = arrLines[i] as Line;
							if (line == null)
							{
								continue;
							}
							// addLineToPointCache hands back the index list for the start point
							// (created if new) and the line's index is added; the same is then
							// done for the end point. Afterwards each point's list names every
							// line touching it.
							rc = addLineToPointCache(line, 0, ptCrvIdxMap, ref list);
							if (list != null)
							{
								list.Add(i);
								prevIdxMap[i] = list;
								rc = addLineToPointCache(line, 1, ptCrvIdxMap, ref list);
								if (list != null)
								{
									list.Add(i);
									nextIdxMap[i] = list;
								}
							}
						}
						for (i = 0, cnt = ptCrvIdxMap.Size(); i < cnt; i += 1)
						{
							rc = ptCrvIdxMap.getAt(i, ref prevPt, ref obj);
							List<int> pairIdx = obj as List<int>;
							// Only points touched by at least two lines can give a merge; pairs
							// are tried in list order.
							if (pairIdx != null && pairIdx.Count >= 2)
							{
								for (j = 0, cnt1 = pairIdx.Count; j < cnt1 - 1; j += 1)
								{
									// An index of -1 marks a line already consumed by an earlier
									// merge at this point.
									if (pairIdx[j] < 0)
									{
										continue;
									}
									Line line1 = arrLines[pairIdx[j]] as Line;
									if (line1 == null)
									{
										continue;
									}
									for (int k = j + 1; k < cnt1; k += 1)
									{
										if (pairIdx[k] < 0)
										{
											continue;
										}
										Line line2 = arrLines[pairIdx[k]] as Line;
										if (line2 == null)
										{
											continue;
										}
										// When joinCollinearLines returns a line in prevLine, the
										// pair is treated as merged.
										rc = joinCollinearLines(line1, line2, ref prevLine);
										if (prevLine != null)
										{
											// Both source lines are nulled instead of removed, so
											// the indices stored in the point lists stay valid.
											arrLines[pairIdx[j]] = null;
											arrLines[pairIdx[k]] = null;
											pairIdx[j] = -1;
											pairIdx[k] = -1;
											// The merged line is appended and its endpoints
											// registered like the originals, so its entries can
											// take part in merges at points visited later.
											arrLines.Append(prevLine);
											int lineIdx = arrLines.Size - 1;
											rc = addLineToPointCache(prevLine, 0, ptCrvIdxMap, ref listPrev);
											if (listPrev != null)
											{
												listPrev.Add(lineIdx);
												prevIdxMap.Add(listPrev);
												rc = addLineToPointCache(prevLine, 1, ptCrvIdxMap, ref listNext);
												if (listNext != null)
												{
													listNext.Add(lineIdx);
													nextIdxMap.Add(listNext);
													// Setting k to cnt1 ends the inner loop, because
													// line1 has been consumed; the outer loop moves on
													// to the next j.
													k = cnt1;
												}
											}
										}
									}
								}
							}
						}
						// Lines that survived, original or merged, follow the non-line curves.
						for (i = 0, cnt = arrLines.Size; i < cnt; i += 1)
						{
							if (arrLines[i] != null)
							{
								otherCurves.Append(arrLines[i]);
							}
						}
						//Clear curves and refill with all new joined curves
						curves.Clear();
						// Null entries left by merges or by null input curves are dropped during
						// the refill.
						for (i = 0, cnt = otherCurves.Size; i < cnt; i += 1)
						{
							Curve crv = otherCurves[i];
							if (crv == null)
							{
								continue;
							}
							curves.Append(crv);
						}
					}
				}
			}
			return rc;
		}

		//Determines whether two curves are collinear
		public static Jalranix.RrxEnums.ResultStatus isCurvesCollinear(Curve curve1, Curve curve2, ref Boolean isCollinear)
		{
			isCollinear = false;
			if (curve1 == null)
			{
				return ResultStatus.kFail;
			}
			if (curve2 == null)
			{
				return ResultStatus.kFail;
			}
			Line line1 = curve1 as Line;
			Line line2 = curve2 as Line;
			if (line1 != null && line2 != null)
			{
				// ComputeDerivatives at parameter 0 without normalization gives the line's start
				// point as Origin and its direction as BasisX.
				Transform T1 = line1.ComputeDerivatives(0, false);
				if (T1 == null)
				{
					return ResultStatus.kFail;
				}
				Transform T2 = line2.ComputeDerivatives(0, false);
				if (T2 == null)
				{
					return ResultStatus.kFail;
				}
				// The directions must be equal or opposite. The vector between the two origins
				// must then point along line1's direction in either sense, which places line2's
				// origin on line1's infinite extension. For line1 (0,0,0)-(1,0,0) and line2
				// (3,0,0)-(5,0,0), T2.Origin - T1.Origin normalizes to (1,0,0), so they are
				// collinear even though they do not overlap.
				if (RrxUtil.compare(T1.BasisX.Normalize(), T2.BasisX.Normalize()) != 0 &&
					RrxUtil.compare(T1.BasisX.Normalize(), -T2.BasisX.Normalize()) != 0)
				{
					isCollinear = false;
				}
				else if (RrxUtil.compare((T1.Origin - T2.Origin).Normalize(), T1.BasisX.Normalize()) != 0 &&
					RrxUtil.compare((T2.Origin - T1.Origin).Normalize(), T1.BasisX.Normalize()) != 0)
				{
					isCollinear = false;
				}
				else
				{
					isCollinear = true;
				}
			}
			else
			{
				// Arcs count as collinear with the same center and an equal radius; normals are
				// not compared. A line paired with an arc gives false.
				Arc ac1 = curve1 as Arc;
				Arc ac2 = curve2 as Arc;
				if (ac1 != null && ac2 != null && RrxUtil.compare(ac1.Center, ac2.Center) == CompareStatus.kEquals && RrxUtilDb.isEqual(ac1.Radius, ac2.Radius))
				{
					isCollinear = true;
				}
				else
				{
					isCollinear = false;
				}
			}
			// Whenever both curves are non-null, the status is kOk and the answer is in
			// isCollinear.
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Each loop is processed on its own; the returned status is only the last loop's.
		/// </summary>
		public static Jalranix.RrxEnums.ResultStatus cutOverlapingSegmentsFromCurves(CurveArrArray curves)
		{
			Jalranix.RrxEnums.ResultStatus rc = ResultStatus.kOk;
			if (curves == null)
			{
				return ResultStatus.kFail;
			}
			foreach (CurveArray curvelist in curves)
			{
				if (curvelist == null)
				{
					continue;
				}
				rc = cutOverlapingSegmentsFromCurves(curvelist);
			}
			return rc;
		}

		/// <summary>
		/// Treats the array as a closed loop: each curve is paired with the next and the last with
		/// the first. Only pairs of two lines are changed. Null and zero-length curves are dropped
		/// first and are absent from the rewritten array.
		/// </summary>
		public static Jalranix.RrxEnums.ResultStatus cutOverlapingSegmentsFromCurves(CurveArray curves)
		{
			int i, cnt;
			List<Curve> curveStore = new List<Curve>();

			if (curves == null)
			{
				return ResultStatus.kFail;
			}
			if (curves.Size < 2)
			{
				return ResultStatus.kOk;
			}
			foreach (Curve cIter in curves)
			{
				if (cIter == null)
				{
					continue;
				}
				double length = cIter.Length;
				if (RrxUtilDb.isEqual(length, 0))
				{
					continue;
				}
				curveStore.Add(cIter);
			}
			for (i = 0, cnt = curveStore.Count; i < cnt; i += 1)
			{
				int nextIdx = i + 1;
				if (i == cnt - 1) //Last shape
				{
					if (i == 0)//only one shape so no more work
					{
						break;
					}
					else //Circular from the last shape to the first shape!
					{
						nextIdx = 0;
					}

				}
				Curve cNext = curveStore[nextIdx];
				// Any pair involving a non-line is left as it is.
				if (cNext == null) continue;
				if (cNext.GetType() != typeof(Line)) continue;
				Curve cCurr = curveStore[i];

				if (cCurr == null) continue;
				if (cCurr.GetType() != typeof(Line)) continue;

				double lengthCurr = cCurr.Length;
				double lengthNext = cNext.Length;

				int idxEndCrrCrvWithOther = 0;
				int idxEndNextCrvWithOther = 0;

				// Finds which ends the two lines share so that the distance below is measured
				// between the two unshared ends. Next start on current end uses next end 1 and
				// current end 0; next end on current start uses next end 0 and current end 1; two
				// shared starts use both ends 1. Otherwise both ends 0 are used, which are the far
				// ends when the lines share their end points.
				if (RrxUtil.compare(cNext.GetEndPoint(0), cCurr.GetEndPoint(1)) == 0)
				{
					idxEndCrrCrvWithOther = 1;
				}
				else if (RrxUtil.compare(cNext.GetEndPoint(1), cCurr.GetEndPoint(0)) == 0)
				{
					idxEndNextCrvWithOther = 1;
				}
				else if (RrxUtil.compare(cNext.GetEndPoint(0), cCurr.GetEndPoint(0)) == 0)
				{
					idxEndNextCrvWithOther = 1;
					idxEndCrrCrvWithOther = 1;
				}

				Double distBetWeenlineEndPoints = cNext.GetEndPoint(idxEndCrrCrvWithOther).DistanceTo(cCurr.GetEndPoint(idxEndNextCrvWithOther));

				// Equal lengths with coinciding far ends mean the two lines retrace each other, so
				// both are removed.
				if (RrxUtilDb.isEqual(lengthNext, lengthCurr) && RrxUtilDb.isEqual(distBetWeenlineEndPoints, 0))
				{
					curveStore.RemoveAt(i);
					int rmvIdx = nextIdx != 0 ? i : 0;
					// After removing i, the next line has shifted down to i. When the pair
					// wrapped, the partner is the first element: with [A,B,C] and i = 2, removing
					// index 2 and then index 0 leaves [B].
					curveStore.RemoveAt(rmvIdx);
					i=i+(-1);
					cnt=cnt+(-2);
				}
				else if ((RrxUtilDb.isBigger(lengthNext, lengthCurr) ? RrxUtilDb.isEqual(lengthNext, distBetWeenlineEndPoints + lengthCurr) : RrxUtilDb.isEqual(lengthCurr, distBetWeenlineEndPoints + lengthNext)) ||
						 RrxUtilDb.isEqual(distBetWeenlineEndPoints, lengthNext + lengthCurr))
				{

					// Reached when the longer line equals the shorter plus the far-end distance,
					// so one line folds back along the other, or when the far-end distance equals
					// both lengths added, so they continue straight. By the triangle equality,
					// either case puts the three points on one line. With current (0,0)-(4,0) and
					// next (4,0)-(1,0), 4 = 1 + 3, and the pair becomes (0,0)-(1,0).
					XYZ pt1 = cCurr.GetEndPoint(idxEndNextCrvWithOther);
					XYZ pt2 = cNext.GetEndPoint(idxEndCrrCrvWithOther);
					if (pt1 != null && pt2 != null)
					{
						var dist = pt1.DistanceTo(pt2);
						// A merged line shorter than Module1.shortCurveTolerance cannot be created, so the pair
						// stays as it is.
						if (dist < Module1.shortCurveTolerance)
						{
							// The pair stays unchanged when the resulting line would be too short
							// for Line.CreateBound.
							continue;
						}
						Line line = Line.CreateBound(pt1, pt2);
						// The merged line takes the current slot and the next line is removed.
						// Stepping i back makes the merged line be compared with its new
						// neighbour.
						curveStore[i] = line;
						curveStore.RemoveAt(nextIdx);
						i = i + (-1);
						cnt = cnt + (-1);
					}
				}
			}
			// curves is rebuilt from the surviving list, keeping its order.
			curves.Clear();
			for (i = 0, cnt = curveStore.Count; i < cnt; i += 1)
			{
				if (curveStore[i] != null)
				{
					curves.Append(curveStore[i]);
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Each loop is processed independently; a kInvalidData from one loop does not stop the
		/// others, and only the last loop's status is returned.
		/// </summary>
		public static Jalranix.RrxEnums.ResultStatus setConsecutiveLinesPointsEqual(CurveArrArray curves, double tol)
		{
			Jalranix.RrxEnums.ResultStatus rc = ResultStatus.kOk;
			if (curves == null)
			{
				return ResultStatus.kFail;
			}
			foreach (CurveArray curvelist in curves)
			{
				if (curvelist == null)
				{
					continue;
				}
				rc = setConsecutiveLinesPointsEqual(curvelist, tol);
			}
			return rc;
		}

		/// <summary>
		/// Walks a closed loop of lines. When a line's start lies within tol of the previous
		/// line's end, the line is rebuilt to start there, so the two ends coincide. Any
		/// non-line curve aborts with FAIL_INVALID_DATA and leaves the array unchanged.
		/// </summary>
		public static Jalranix.RrxEnums.ResultStatus setConsecutiveLinesPointsEqual(CurveArray curves, double tol)
		{
			List<Curve> newLines = new List<Curve>();
			int i, cnt;
			Line newLine = null;
			if (curves == null)
			{
				return ResultStatus.kFail;
			}

			if (curves.Size < 2)
			{
				return ResultStatus.kOk;
			}
			// Starting from the last curve makes the first line be compared with the end of the
			// loop, so the closing joint is handled too.
			Curve prevCurve = curves[curves.Size - 1];
			if (prevCurve == null)
			{
				return ResultStatus.kFail;
			}
			if (prevCurve.GetType() != typeof(Line))
			{
				return ResultStatus.kInvalidData;
			}
			foreach (Curve crv in curves)
			{
				if (crv == null)
				{
					continue;
				}
				if (crv.GetType() != typeof(Line))
				{
					return ResultStatus.kInvalidData;
				}

				Line currLine = crv as Line;
				Line prevLine = prevCurve as Line;

				if (Math.Abs(prevLine.GetEndPoint(1).DistanceTo(currLine.GetEndPoint(0))) <= tol)
				{
					// The replacement runs from the previous line's end to the current line's own
					// end. With a previous end (1,0,0), a current line (1.0005,0,0)-(1,2,0) and
					// tol 0.001, the line becomes (1,0,0)-(1,2,0).
					createNewLine(prevLine.GetEndPoint(1), currLine.GetEndPoint(1), ref newLine);
					newLines.Add(newLine);
				}
				else
				{
					newLines.Add(crv);
				}
				// prevCurve is the original curve, not its replacement, so each joint is judged
				// with the input endpoints.
				prevCurve = crv;
			}
			// Null curves were skipped above and are absent after the refill.
			curves.Clear();
			for (i = 0, cnt = newLines.Count; i < cnt; i += 1)
			{
				if (newLines[i] != null)
				{
					curves.Append(newLines[i]);
				}
			}
			return ResultStatus.kOk;
		}

		public static Jalranix.RrxEnums.ResultStatus setFirstAndLastLinesPointsEqual(CurveArray curves, double tol)
		{
			if (curves == null)
			{
				return ResultStatus.kFail;
			}
			// With fewer than three curves the loop is not treated as closable, and kInvalidData
			// is returned without changes.
			if (curves.Size < 3)
			{
				return ResultStatus.kInvalidData;
			}
			// Starting from the last curve makes the first curve be checked against the loop's
			// closing end.
			Curve prevCurve = curves[curves.Size - 1];
			int i, cnt;
			for (i = 0, cnt = curves.Size; i < cnt; i += 1)
			{
				// Entries are read without a null check, so the array must hold no null curves.
				Curve currCurve = curves[i];
				// A non-line keeps its shape but still becomes the previous curve for the next
				// iteration.
				if (currCurve.GetType() != typeof(Line))
				{
					continue;
				}
				// Only real gaps, wider than 1e-10 but narrower than tol, are closed; exact joins
				// and wide gaps stay as they are.
				if ((prevCurve.GetEndPoint(1).DistanceTo(currCurve.GetEndPoint(0))) > 1e-10 &&
					(prevCurve.GetEndPoint(1).DistanceTo(currCurve.GetEndPoint(0))) < tol)
				{
					XYZ pts = currCurve.GetEndPoint(1);
					XYZ pte = prevCurve.GetEndPoint(1);

					if (pts != null && pte != null)
					{
						var dist = pte.DistanceTo(pts);
						// The current line is rebuilt from the previous end to its own end only if
						// that stays at least Module1.shortCurveTolerance long.
						if (dist >= Module1.shortCurveTolerance)
						{
							Line linen = Line.CreateBound(pte, pts);
							curves[i] = linen;
						}
					}
				}
				// prevCurve is read back from the array, so a rebuilt line is the one used at the
				// next joint.
				prevCurve = curves[i];
			}
			return ResultStatus.kOk;
		}

		//Should work both for normalized or non-normalized points
		public static Jalranix.RrxEnums.ResultStatus isPointsCollinear(List<XYZ> points, ref Boolean isCollinear)
		{
			// The first point and the first later point clearly apart from it define a reference
			// pair. Each further point apart from both is collinear when one of the three
			// distances equals the sum of the other two. For (0,0,0), (1,0,0), (3,0,0) the
			// distances are 1, 3 and 2, and 3 = 2 + 1.
			XYZ pointBegin = null, pointEnd = null;
			double distBetween, distFromEndPoint, distFromBeginPt;
			int i;
			distBetween = 0;
			if (points == null)
			{
				return ResultStatus.kFail;
			}
			// isCollinear is reset only after the null check, so a null list leaves the caller's
			// value as it was.
			isCollinear = false;
			int cnt = points.Count;
			for (i = 0; i < cnt; i += 1)
			{
				XYZ pointCurr = points[i];
				if (pointCurr != null)
				{
					if (pointBegin == null)
					{
						pointBegin = pointCurr;
					}
					else if (pointEnd == null)
					{
						distBetween = pointBegin.DistanceTo(pointCurr);
						if (!RrxUtilDb.isEqual(distBetween, 0))
						{
							pointEnd = pointCurr;
						}
					}
					else
					{
						distFromBeginPt = pointBegin.DistanceTo(pointCurr);
						if (!RrxUtilDb.isEqual(distFromBeginPt, 0))
						{
							distFromEndPoint = pointEnd.DistanceTo(pointCurr);

							if (!RrxUtilDb.isEqual(distFromEndPoint, 0))
							{
								if (RrxUtilDb.isEqual(distBetween, distFromEndPoint + distFromBeginPt) ||
									RrxUtilDb.isEqual(distFromBeginPt, distFromEndPoint + distBetween) ||
									RrxUtilDb.isEqual(distFromEndPoint, distFromBeginPt + distBetween))
								{
									// The first collinear third point sets the result to true;
									// non-collinear points met before that leave it false and are
									// passed over.
									if (!isCollinear)
									{
										isCollinear = true;
									}
								}
								else
								{
									if (isCollinear)
									{
										// Once a collinear point has been found, any later point
										// off the line ends the scan with kInvalidInput.
										return ResultStatus.kInvalidInput;
									}
								}
							}
						}
					}
				}
			}
			// With fewer than three distinct points, isCollinear stays false and the status is
			// kOk.
			return ResultStatus.kOk;
		}

		public static Jalranix.RrxEnums.ResultStatus getPointsFromCurves(CurveArray curves, List<XYZ> points)
		{
			if (curves == null)
			{
				return ResultStatus.kFail;
			}
			if (points == null)
			{
				return ResultStatus.kFail;
			}
			// points is cleared first; a null curve or tessellation aborts with kFail, leaving the
			// points gathered from earlier curves.
			points.Clear();
			foreach (Curve curve in curves)
			{
				if (curve == null)
				{
					return ResultStatus.kFail;
				}
				IList<XYZ> pnts = curve.Tessellate();
				if (pnts == null)
				{
					return ResultStatus.kFail;
				}
				foreach (XYZ p in pnts)
				{
					if (p == null)
					{
						continue;
					}
					// Each tessellated point is handed to RrxUtil.appendUnique with tolerance
					// 1e-6, in curve order.
					RrxUtil.appendUnique(p, points, 1e-6);
				}
			}
			return ResultStatus.kOk;
		}

		public static Jalranix.RrxEnums.ResultStatus getPlaneFromCurves(CurveArray curves, ref Plane plane)
		{
			XYZ normal = null;
			XYZ ctr = null;
			if (curves == null)
			{
				return ResultStatus.kFail;
			}
			XYZ normalStore = null;
			foreach (Curve crv in curves)
			{
				if (crv == null)
				{
					return ResultStatus.kFail;
				}
				// Zero-length curves carry no direction and are skipped.
				if (RrxUtilDb.isEqual(crv.Length, 0))
				{
					continue;
				}
				// An unbound arc or ellipse gives the plane immediately from its own normal and
				// center. An unbound line falls through without contributing.
				if (!crv.IsBound)
				{
					if (crv.GetType() != typeof(Line))
					{
						Arc arc = crv as Arc;

						if (arc != null)
						{
							normal = arc.Normal;
							ctr = arc.Center;
						}
						else
						{
							Ellipse ell = crv as Ellipse;
							if (ell != null)
							{
								normal = ell.Normal;
								ctr = ell.Center;
							}
						}
						if(normal!=null && ctr!=null)
						{
							Plane genPlane = Plane.CreateByNormalAndOrigin(normal,ctr);
							plane = genPlane;
							if(genPlane==null)
							{
								continue;
							}
							return ResultStatus.kOk;
						}
					}
				}
				else if (normalStore == null)//Beginning a new plane
				{
					// The first bound curve fixes the plane origin at its start point and the
					// first direction from its end toward its start.
					ctr = crv.GetEndPoint(0);//Just take the start point for now
					if (ctr == null)
					{
						continue;
					}
					normalStore = crv.GetEndPoint(0) - crv.GetEndPoint(1);
					normalStore = normalStore.Normalize();//STart normal vector
					// For two curves that are not lines, such as two arcs forming one closed loop,
					// both chords join the same two points and would be parallel. So the direction
					// is taken from the midpoint instead.
					if (curves.Size == 2) //Ensure non-co-linear normal
					{
						if (crv.GetType() != typeof(Line))
						{
							normalStore = (crv.Evaluate(0.5, true) - crv.GetEndPoint(1)).Normalize();

						}
					}
				}
				else  //else found normal store so get second vector for cross product
				{
					// Each later bound curve gives a second direction from its start to its end;
					// the first non-parallel one decides the normal. For lines (0,0,0)-(1,0,0) and
					// (1,0,0)-(1,1,0), (-1,0,0) × (0,1,0) gives the normal (0,0,-1).
					XYZ normalNext = crv.GetEndPoint(1) - crv.GetEndPoint(0);
					normalNext = normalNext.Normalize(); //Second vector
					if (curves.Size == 2) // Ensure correct normal if 2 arcs!
					{
						if (crv.GetType() != typeof(Line))
						{
							normalNext = (crv.Evaluate(0.5, true) - crv.GetEndPoint(0)).Normalize();
						}
					}
					if (normalNext == null)
					{
						continue;
					}
					// Avoid cross products of parallel vectors:
					if (RrxUtil.compare(normalStore, normalNext) != 0 &&
						RrxUtil.compare(normalStore, -normalNext) != 0)
					{
						normal = normalStore.CrossProduct(normalNext).Normalize();
					}
					else
					{
						continue;
					}
					if (normal == null)
					{
						continue;
					}
					if (normal.IsZeroLength())
					{
						continue;
					}
					Plane genPlane = Plane.CreateByNormalAndOrigin(normal, ctr);
					plane = genPlane;
					if (genPlane == null)
					{
						continue;
					}
					return ResultStatus.kOk;
				}
			}
			// kNotFound means no usable pair of directions was found, for example when all curves
			// lie on one line.
			return ResultStatus.kNotFound;
		}

		public static Jalranix.RrxEnums.ResultStatus getCentroidFromCurves(CurveArray curves, ref XYZ point)
		{
			XYZ tempPoint;
			int pointCnt = 0;
			if (curves == null)
			{
				return ResultStatus.kFail;
			}
			// point is cleared only after the null check, and stays null with kOk if every curve
			// has zero length.
			point = null;
			foreach (Curve crv in curves)
			{
				if (crv == null)
				{
					return ResultStatus.kFail;
				}
				if (RrxUtilDb.isEqual(crv.Length, 0))
				{
					continue;
				}
				// Only end points are summed; in a closed loop each vertex is some curve's end
				// exactly once. For the unit square's four lines, the ends add to (2,2), and
				// dividing by 4 gives (0.5,0.5). This is a vertex average, not an area centroid.
				tempPoint = crv.GetEndPoint(1);
				if (tempPoint == null)
				{
					continue;
				}
				if (point == null)
				{
					point = tempPoint;
				}
				else
				{
					point = point + tempPoint;
				}
				pointCnt++;
				if (crv.GetType() != typeof(Line)) //Add two points for the same arc otherwise start and end would get same weight points
				{
					// A non-line curve also adds its midpoint, so an arc counts with two samples
					// instead of one.
					tempPoint = crv.Evaluate(0.5, true);
					if (tempPoint == null)
					{
						continue;
					}
					point = point + tempPoint;
					pointCnt++;
				}
			}
			XYZ pt = point;
			if (pt != null && pointCnt > 0)
			{
				double d = pointCnt;
				point = new XYZ(point.X / d, point.Y / d, pt.Z / d);
			}
			return ResultStatus.kOk;
		}

		public static Jalranix.RrxEnums.ResultStatus getLoop(RrxPoint point, RrxMap curveMap, CurveArray ca, bool bConsiderBridges)
		{
			if (point == null)
			{
				return ResultStatus.kFail;
			}
			if (ca == null)
			{
				return ResultStatus.kFail;
			}
			if (curveMap == null)
			{
				return ResultStatus.kFail;
			}
			// Marks the point as being processed before any recursion, so the walk does not start
			// again from it through a neighbour.
			point.setInfo((int)PointStatus.PROCESSING_2);
			int index = 0;
			if (!curveMap.find(point, ref index))
			{
				return ResultStatus.kNotFound;
			}
			// The value stored for this point is the RrxArray of RrxCurve entries touching it.
			RrxArray valueCrvAryPnts = curveMap.Values[index] as RrxArray;
			if (valueCrvAryPnts == null)
			{
				return ResultStatus.kFail;
			}
			for (int i = 0, cnt = valueCrvAryPnts.size(); i < cnt; i += 1)
			{
				RrxCurve crv = valueCrvAryPnts.getAt(i) as RrxCurve;
				if (crv == null || crv.Curve == null)
				{
					continue;
				}
				// With bConsiderBridges, curves whose Info magnitude is BRIDGED are not followed;
				// the magnitude is used because a used curve has a negated Info.
				if (!bConsiderBridges || Math.Abs(crv.Info) != (int)CurveStatus.BRIDGED)
				{
					using (RrxPoint searchPoint = new RrxPoint(crv.getOtherEndPoint(point.Point)))
					{
						// The opposite end is looked up in the map. If that lookup gives no
						// RrxPoint, that end has already been removed or is absent, and the curve
						// is skipped.
						RrxPoint tempPoint = curveMap.get(searchPoint) as RrxPoint;
						if (tempPoint == null)
						{
							continue;
						}
						// A positive Info means the curve has not yet been emitted. Lines are
						// rebuilt from the current point to the reached point, so their direction
						// follows the walk; other curves are appended as stored.
						if (crv.Info > 0)
						{
							Line line = null;
							if (crv.Curve.GetType() == typeof(Line))
							{
								XYZ goToPoint = tempPoint.Point;
								XYZ firstPt = point.Point;
								if (goToPoint != null && firstPt != null)
								{
									var distanceVar = firstPt.DistanceTo(goToPoint);
									if (distanceVar >= Module1.shortCurveTolerance) line = Line.CreateBound(firstPt, goToPoint);
								}
							}
							if (line != null)
							{
								ca.Append(line);
							}
							else
							{
								ca.Append(crv.Curve);
							}
							// Negating Info marks the curve as used, so reaching it again from its
							// other end does not append it twice.
							crv.Info = -crv.Info;
						}
						if (tempPoint.getInfo() == (int)PointStatus.UNPROCESSED)
						{
							// The walk continues depth-first into points not yet processed; the
							// returned status is not examined.
							getLoop(tempPoint, curveMap, ca, bConsiderBridges);
						}
					}
				}

			}
			// The point is found again because the recursive calls removed other entries, which
			// can move this point's index.
			if (!curveMap.find(point, ref index))
			{
				return ResultStatus.kNotFound;
			}
			curveMap.removeAt(index);
			return ResultStatus.kOk;

		}

		public static Jalranix.RrxEnums.ResultStatus getCurveLoops(CurveArrArray curves, bool bConsiderBridges)
		{
			// Delegates to the wider overload with false and null for its extra arguments.
			return getCurveLoops(curves, bConsiderBridges, false, null);
		}

		public static Jalranix.RrxEnums.ResultStatus getProfileElevation(CurveArrArray curves, ref XYZ elevation)
		{
			Jalranix.RrxEnums.ResultStatus rc = ResultStatus.kOk;
			if (curves == null)
			{
				return ResultStatus.kFail;
			}
			// The first loop must hold at least one curve; otherwise kInvalidData is returned and
			// elevation is left unchanged.
			if (curves.Size > 0 && curves[0].Size > 0)
			{
				XYZ highestPoint = curves[0][0].GetEndPoint(0);
				foreach (CurveArray ca in curves)
				{
					foreach (Curve c in ca)
					{
						// Only curve end points are compared, so an arc rising above its ends is
						// not sampled. With a strict comparison, the first point met keeps a tie.
						if (highestPoint.Z < c.GetEndPoint(0).Z)
						{
							highestPoint = c.GetEndPoint(0);
						}
						if (highestPoint.Z < c.GetEndPoint(1).Z)
						{
							highestPoint = c.GetEndPoint(1);
						}
					}
				}
				elevation = highestPoint;
			}
			else
			{
				rc = ResultStatus.kInvalidData;
			}


			return rc;
		}

		public static bool isGeometryInstanceValid(GeometryInstance geometryInstance)
		{
			if (geometryInstance == null)
			{
				return false;
			}
			// Symbol geometry is examined, not transformed instance geometry. Non-solid objects
			// are skipped, and the first solid passing isValidSolid gives true.
			if (geometryInstance.SymbolGeometry == null)
			{
				return false;
			}
			IEnumerator<GeometryObject> iter = geometryInstance.SymbolGeometry.GetEnumerator();
			if (iter == null)
			{
				return false;
			}
			if (iter.MoveNext())
			{
				do
				{
					Solid solid = iter.Current as Solid;
					if (isValidSolid(solid))
					{
						return true;
					}
				} while (iter.MoveNext());
			}
			return false;
		}

		public static Jalranix.RrxEnums.ResultStatus createNewLine(XYZ pt1, XYZ pt2, ref Line line)
		{
			if (pt1 == null)
			{
				return ResultStatus.kFail;
			}
			if (pt2 == null)
			{
				return ResultStatus.kFail;
			}
			// Too-short or null input returns early and leaves line unchanged.
			var length = pt1.DistanceTo(pt2);
			if (length < Module1.shortCurveTolerance)
			{
				return ResultStatus.kInvalidData;
			}
			line = Line.CreateBound(pt1, pt2);
			return ResultStatus.kOk;
		}

		public static Jalranix.RrxEnums.ResultStatus createNewArc(
			XYZ pointStart, XYZ pointEnd, XYZ pointOnCurve, XYZ normal, bool bPointOnCurveIsInTheMiddleOfCurve, ref Arc arc)
		{
			XYZ xAxis, yAxis;
			ResultStatus rc = ResultStatus.kOk;
			if (pointStart == null)
			{
				return ResultStatus.kFail;
			}
			if (pointEnd == null)
			{
				return ResultStatus.kFail;
			}
			if (pointOnCurve == null)
			{
				return ResultStatus.kFail;
			}
			try
			{

				// Equal start and end points describe a full circle whose diameter runs from
				// pointStart to pointOnCurve. This needs the middle flag, a distance of at least
				// 1.2e-3 and a normal. Start (0,0,0), on-curve point (2,0,0) and normal (0,0,1)
				// give center (1,0,0), radius 1, xAxis (-1,0,0) and yAxis (0,1,0).
				if (RrxUtil.compare(pointStart, pointEnd) == 0)
				{
					double radius = pointStart.DistanceTo(pointOnCurve);
					if (bPointOnCurveIsInTheMiddleOfCurve && !RrxUtilDb.isSmaller(radius, 2 * 0.6e-3))
					{
						if (normal == null)
						{
							return ResultStatus.kFail;
						}
						XYZ center = ((pointStart + pointOnCurve) / 2);
						xAxis = (pointStart - pointOnCurve).Normalize();
						yAxis = xAxis.CrossProduct(normal);
						arc = Arc.Create(center, radius * 0.5, 0, 2 * Math.PI, xAxis, yAxis);
					}
					else
					{
						// These early returns leave arc unchanged; only the catch below sets it to
						// null.
						return ResultStatus.kInvalidData;
					}
				}
				else
				{
					// Otherwise the arc passes through the three given points.
					arc = Arc.Create(pointStart, pointEnd, pointOnCurve);
				}
			}

			catch (Exception e)
			{
				// Exceptions from Arc.Create are logged through dbgMessage and reported as kFail
				// with arc set to null.
				RrxUtil.dbgMessage(e.ToString());
				arc = null;
				rc = ResultStatus.kFail;
			}



			return rc;
		}

		public static Jalranix.RrxEnums.ResultStatus createNewArc(
			XYZ center, double radius, double startAngle,
			double endAngle, XYZ xAxis, XYZ yAxis, ref Arc arc)
		{
			ResultStatus rc = ResultStatus.kOk;
			if (center == null)
			{
				return ResultStatus.kFail;
			}
			// Requires a radius of at least 1e-5 and an increasing angle range at least 1e-5 wide.
			// Anything else, including reversed angles, gives kInvalidData with arc unchanged.
			if (radius >= 1e-5 && startAngle <= endAngle && Math.Abs(startAngle - endAngle) >= 1e-5)
			{
				if (xAxis == null)
				{
					// Null axes default to the world X and Y axes, placing the arc in a plane
					// parallel to XY.
					xAxis = XYZ.BasisX;
				}
				if (yAxis == null)
				{
					yAxis = XYZ.BasisY;
				}
				try
				{
					arc = Arc.Create(center, radius, startAngle, endAngle, xAxis, yAxis);
				}
				catch (Exception e)
				{
					RrxUtil.dbgMessage(e.ToString());
					arc = null;
					rc = ResultStatus.kFail;
				}
				return rc;
			}
			return ResultStatus.kInvalidData;
		}

		public static Jalranix.RrxEnums.ResultStatus createNewArc(XYZ center, double radius, double startAngle, double endAngle, ref Arc arc)
		{
			return createNewArc(center, radius, startAngle, endAngle, XYZ.BasisX, XYZ.BasisY, ref arc);
		}

		public static Jalranix.RrxEnums.ResultStatus createNewArc(XYZ center, double radius, ref Arc arc)
		{
			// A full circle from 0 to 2π in the world XY orientation.
			return createNewArc(center, radius, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY, ref arc);
		}

		public static Jalranix.RrxEnums.CompareStatus compare(CurveArray curves1, CurveArray curves2)
		{
			// A null first array ranks smaller even when the second is null too.
			if (curves1 == null)
			{
				return CompareStatus.kSmaller;
			}
			if (curves2 == null)
			{
				return CompareStatus.kBigger;
			}
			CompareStatus rc;
			int cnt1 = curves1.Size;
			// Arrays are ranked first by curve count, then by total length, then by curve-by-curve
			// matching.
			rc = (CompareStatus)cnt1.CompareTo(curves2.Size);
			if (rc != CompareStatus.kEquals)
			{
				return rc;
			}
			double length1 = getLength(curves1);
			double length2 = getLength(curves2);
			rc = RrxUtilDb.compare(length1, length2);
			if (rc != CompareStatus.kEquals)
			{
				return rc;
			}
			// Every curve of curves1 must equal some curve of curves2 under RrxUtil.compare.
			// Matches are not consumed, so duplicates in curves1 can all match one curve of
			// curves2. Any unmatched curve makes the result kSmaller, never kBigger.
			foreach (Curve crv1 in curves1)
			{
				if (crv1 == null)
				{
					return CompareStatus.kSmaller;
				}
				bool found = false;
				foreach (Curve crv2 in curves2)
				{
					if (crv2 == null)
					{
						return CompareStatus.kBigger;
					}
					rc = RrxUtil.compare(crv1, crv2);
					if (rc == CompareStatus.kEquals)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					return CompareStatus.kSmaller;
				}
			}
			return CompareStatus.kEquals;
		}

		/// <summary>
		/// Null curves are skipped and a null array sums to 0.
		/// </summary>
		public static double getLength(CurveArray curves)
		{
			double length = 0.0;
			if (curves == null)
			{
				return 0.0;
			}
			foreach (Curve crv in curves)
			{
				if (crv == null)
				{
					continue;
				}
				length = crv.Length + length;
			}
			return length;
		}

		public static bool isVectorsParallel(XYZ vector1, XYZ vector2, double dAngleTolerance)
		{
			if (vector1 == null)
			{
				return false;
			}
			if (vector2 == null)
			{
				return false;
			}
			double angle = vector1.AngleTo(vector2);
			// AngleTo returns a value between 0 and π, so vectors pointing either way count as
			// parallel. With a tolerance of 0.01, an angle of 3.135 is 0.0066 from π and passes.
			return Math.Abs(angle) < dAngleTolerance || Math.Abs(angle - Math.PI) < dAngleTolerance;
		}

		public static bool isVectorsParallel(XYZ vector1, XYZ vector2)
		{
			if (vector1 == null)
			{
				return false;
			}
			if (vector2 == null)
			{
				return false;
			}
			double angle = vector1.AngleTo(vector2);
			// Same test as the overload above, with RrxUtilDb.isEqual's tolerance in place of an
			// explicit angle.
			return RrxUtilDb.isEqual(angle, 0) || RrxUtilDb.isEqual(angle, Math.PI);
		}

		public static bool isCurvesParallel(Curve curve1, Curve curve2)
		{
			bool rc = false;
			if (curve1 == null)
			{
				return false;
			}
			if (curve2 == null)
			{
				return false;
			}
			if (curve1.GetType() == typeof(Line))
			{
				if (curve2.GetType() == typeof(Line))
				{
					// Lines are compared through their start-to-end vectors; a line paired with
					// any other type stays false.
					rc = isVectorsParallel(curve1.GetEndPoint(1) - curve1.GetEndPoint(0), curve2.GetEndPoint(1) - curve2.GetEndPoint(0));
				}
			}
			else if (curve1.GetType() == typeof(Arc) && curve2.GetType() == typeof(Arc))
			{
				Arc arc1 = curve1 as Arc;
				Arc arc2 = curve2 as Arc;
				if (arc1 == null)
				{
					return false;
				}
				if (arc2 == null)
				{
					return false;
				}
				// Arcs with parallel normals qualify if their centers coincide. Otherwise their
				// radii must be within 0.05 and the center offset must lie along the normal within
				// 0.05 radians, which describes coaxial arcs stacked along their axis.
				if (isVectorsParallel(arc1.Normal, arc2.Normal))
				{
					if (RrxUtil.compare(arc1.Center, arc2.Center) == CompareStatus.kEquals)
					{
						rc = true;
					}
					else
					{
						XYZ vector = arc1.Center - arc2.Center;
						if (vector != null && Math.Abs(arc1.Radius - arc2.Radius) < 0.05)
						{
							double angle = vector.AngleTo(arc1.Normal);
							if (Math.Abs(angle) < 0.05)
							{
								rc = true;
							}
							if (!rc && Math.Abs(angle - Math.PI) < 0.05)
							{
								rc = true;
							}
						}
					}
				}
			}
			return rc;
		}

		public static Jalranix.RrxEnums.ResultStatus sortCurves(ref CurveArray curves, ref double tolerance)
		{
			// Delegates to the three-argument overload with null as the last argument.
			return sortCurves(ref curves, ref tolerance, null);
		}

		public static Jalranix.RrxEnums.ResultStatus reverseCurve(ref Curve curve)
		{
			var rc = ResultStatus.kOk;
			if (curve == null)
			{
				return ResultStatus.kFail;
			}
			// Unbound curves cannot be reversed here and give kFail.
			if (!curve.IsBound)
			{
				return ResultStatus.kFail;
			}
			if (curve.GetType() == typeof(Line))
			{
				var endPoint = curve.GetEndPoint(0);
				var endPoint2 = curve.GetEndPoint(1);
				if (endPoint2 == null)
				{
					rc = ResultStatus.kFail;
				}
				else if (endPoint == null)
				{
					rc = ResultStatus.kFail;
				}
				else
				{
					var bigLengthVar = endPoint2.DistanceTo(endPoint);
					if (bigLengthVar < Module1.shortCurveTolerance)
					{
						rc = ResultStatus.kInvalidData;
					}
					else
					{
						// A line is rebuilt with its ends swapped; one shorter than the tolerance
						// gives kInvalidData and curve keeps its value.
						var line = Line.CreateBound(endPoint2, endPoint);
						rc = ResultStatus.kOk;
						curve = line;
					}
				}
			}
			else
			{
				if (!(curve.GetType() == typeof(Arc)))
				{
					return ResultStatus.kFail;
				}
				XYZ endPoint3 = curve.GetEndPoint(0);
				if (endPoint3 == null)
				{
					return ResultStatus.kFail;
				}
				XYZ endPoint4 = curve.GetEndPoint(1);
				if (endPoint4 == null)
				{
					return ResultStatus.kFail;
				}
				XYZ midPoint = curve.Evaluate(0.5, true);
				if (midPoint == null)
				{
					return ResultStatus.kFail;
				}
				// An arc is rebuilt through the same three points from end to start, giving the
				// same geometry in the opposite direction. Types other than Line and Arc give
				// kFail.
				var arc = Arc.Create(endPoint4, endPoint3, midPoint);
				curve = arc;
			}
			return rc;
		}

		/// <summary>
		/// Adds one loop's shoelace terms for the area centroid to u and v, using each edge's start
		/// at parameter 0 as a polygon vertex in the face's UV space. Curved edges therefore count
		/// as their chords. u and v are accumulated, not reset, so the caller can sum several loops
		/// before dividing.
		/// </summary>
		public static Jalranix.RrxEnums.ResultStatus centroid(EdgeArray loop, Face face, ref double u, ref double v)
		{
			UV uvLast = null;
			UV uvCur = null;
			UV uvStart = null;
			double a;
			int i = 0;
			if (loop == null)
			{
				return ResultStatus.kFail;
			}
			if (face == null)
			{
				return ResultStatus.kFail;
			}
			for (int cnt = loop.Size; i < cnt; i += 1)
			{
				Edge edge = loop[i];
				if (edge == null)
				{
					continue;
				}
				uvLast = uvCur;
				uvCur = edge.EvaluateOnFace(0, face);
				if (uvCur == null)
				{
					continue;
				}
				if (i == 0)
				{
					uvStart = uvCur;
				}
				else
				{
					// a is the cross term U_last·V_cur − U_cur·V_last for the edge from the
					// previous vertex to this one; the sums collect (U_last+U_cur)·a and
					// (V_last+V_cur)·a.
					a = uvCur.V * uvLast.U - uvCur.U * uvLast.V;
					u = u + (uvCur.U + uvLast.U) * a;
					v = (uvCur.V + uvLast.V) * a + v;
				}
			}
			// The closing term joins the last vertex back to the first. For the UV unit square
			// (0,0), (1,0), (1,1), (0,1), both sums come to 3.
			var b = uvCur.U * uvStart.V - uvCur.V * uvStart.U;
			var a2 = (uvCur.U + uvStart.U) * b;
			u = u + a2;
			var b2 = (uvCur.V + uvStart.V) * b;
			v = b2 + v;
			return ResultStatus.kOk;
		}

		public static XYZ centroid(Face face)
		{
			double u = 0, v = 0;
			if (face == null)
			{
				return null;
			}
			foreach (EdgeArray loop in face.EdgeLoops)
			{
				if (loop == null)
				{
					continue;
				}
				Jalranix.RrxEnums.ResultStatus rc = centroid(loop, face, ref u, ref v);
			}
			// The sums from all loops are divided by six times the face area; the unit square
			// gives 3/6 = 0.5 on each axis. A zero area gives null.
			double area = face.Area;
			if (RrxUtilDb.isEqual(area, 0))
			{
				return null;
			}
			double a = 1 / (area * 6.0);
			u = a * u;
			v = a * v;
			UV uv = new UV(u, v);
			if (uv == null)
			{
				return null;
			}
			// The UV centroid is mapped back onto the face to give a model point.
			return face.Evaluate(uv);
		}

		/// <summary>
		/// Even-odd ray test: the mean of testedLoops' sample points is counted as inside regionLoops when a
		/// ray from it crosses regionLoops' curves an odd number of times. An empty regionLoops always gives
		/// false.
		/// </summary>
		public static bool isCenterInside(CurveArrArray regionLoops, CurveArrArray testedLoops, bool projectCurvesToPlan)
		{
			List<XYZ> allcurvePoints;
			XYZ centerBBoxPoint;
			bool retVal = false;
			if (regionLoops.Size != 0)
			{
				allcurvePoints = new List<XYZ>();
				centerBBoxPoint = null;

				// Samples are each curve's start point plus the midpoint of each arc. The first
				// curve's midpoint is kept as the point the ray is aimed through.
				foreach (CurveArray cura2 in testedLoops)
				{
					foreach (Curve crv in cura2)
					{
						allcurvePoints.Add(crv.GetEndPoint(0));
						if (crv.GetType() == typeof(Arc))
						{
							allcurvePoints.Add(crv.Evaluate(0.5, true));
						}
						if (centerBBoxPoint == null)
						{
							centerBBoxPoint = crv.Evaluate(0.5, true);
							if (projectCurvesToPlan)
							{
								centerBBoxPoint = new XYZ(centerBBoxPoint.X, centerBBoxPoint.Y, 0);
							}
						}
					}
				}
				int numberOfPoints = allcurvePoints.Count;
				if (numberOfPoints <= 0)
				{
					return false;
				}
				// A tested loop made of one arc yields one start sample. The point opposite it
				// across the center is added so the mean becomes the center: center (0,0,0) and
				// start (1,0,0) add (-1,0,0).
				if (numberOfPoints == 1 && testedLoops.Size == 1 && testedLoops[0].Size == 1 && testedLoops[0][0].GetType() == typeof(Arc))
				{
					Arc arc = testedLoops[0][0] as Arc;
					if (arc != null)
					{
						allcurvePoints.Add(2 * arc.Center - allcurvePoints[0]);
						numberOfPoints = 2;

					}

				}

				double sumX = 0, sumY = 0, sumZ = 0;
				foreach (XYZ p in allcurvePoints)
				{
					sumX = p.X + sumX;
					sumY = p.Y + sumY;
					sumZ = p.Z + sumZ;
				}
				double centerZ;
				if (projectCurvesToPlan)
				{
					centerZ = 0;
				}
				else
				{
					centerZ = sumZ / (1.0 * numberOfPoints);
				}
				XYZ centerPointVar = new XYZ(sumX / (1.0 * numberOfPoints), sumY / (1.0 * numberOfPoints), centerZ);
				// The ray runs from the mean point through the first curve's midpoint and on 10000
				// times that distance. Its far end should then lie well outside regionLoops.
				XYZ outPoint = centerBBoxPoint + 10000 * (centerBBoxPoint - centerPointVar);


				// When the mean coincides with the first midpoint, no ray direction exists and the
				// result is false.
				if (centerPointVar.DistanceTo(outPoint) < 0.001)
				{
					return false;
				}
				Line line = Line.CreateBound(centerPointVar, outPoint);
				int intersectionCounter = 0;
				foreach (CurveArray cura in regionLoops)
				{
					foreach (Curve curve in cura)
					{
						// Without projection, regionLoops' curves are intersected in 3D with the ray.
						// With projection, each curve is tessellated, flattened to Z=0, and tested
						// as a chain of short lines, because the ray is also at Z=0.
						if (!projectCurvesToPlan)
						{

							// Each curve reported as Overlap with the ray counts as one crossing.
							if (curve.Intersect(line) == SetComparisonResult.Overlap)
							{
								intersectionCounter += 1;
							}
						}
						else
						{
							IList<XYZ> p = curve.Tessellate();
							// Only a tessellation returned as a List<XYZ> is examined; any other
							// IList implementation skips that curve.
							List<XYZ> pc = p as List<XYZ>;
							if (pc == null)
							{
								continue;
							}
							for (int i = 0, iCnt = pc.Count - 1; i < iCnt; i += 1)
							{
								if (pc[i] == null)
								{
									continue;
								}
								if (pc[i + 1] == null)
								{
									continue;
								}
								XYZ segmentStart = new XYZ(pc[i].X, pc[i].Y, 0);
								XYZ segmentEnd;
								// Following points within 0.001 of the segment start in plan are
								// skipped, so vertical or tiny pieces do not make degenerate
								// lines. Stepping i back afterwards makes the for loop resume at
								// the segment's end point.
								do
								{
									segmentEnd = new XYZ(pc[i + 1].X, pc[i + 1].Y, 0);
									++i;
								} while (segmentStart.DistanceTo(segmentEnd) < 0.001 && i < iCnt);
								--i;
								// If all remaining points collapse onto the start in plan, no
								// segment is built for it.
								if (segmentStart.DistanceTo(segmentEnd) < 0.001)
								{
									continue;
								}
								Line pline = Line.CreateBound(segmentStart, segmentEnd);



								if (pline.Intersect(line) == SetComparisonResult.Overlap)
								{
									intersectionCounter += 1;
								}

							}
						}
					}

				}

				// An odd crossing count puts the mean point inside.
				if (intersectionCounter % 2 == 1)
				{
					retVal = true;
				}
			}
			return retVal;
		}

		public static bool isCenterInside(CurveArrArray regionLoops, CurveArrArray testedLoops)
		{
			// Uses the 3D intersection path, without projecting to plan.
			return isCenterInside(regionLoops, testedLoops, false);
		}




		public static XYZ projectPointOnPlane(XYZ point, Plane plane)
		{
			if (point == null)
			{
				return null;
			}
			if (plane == null)
			{
				return null;
			}
			// The unbound line runs through the plane origin along its normal; projecting the
			// point onto it gives the foot of the normal through the point.
			Line line = Line.CreateUnbound(plane.Origin, plane.Normal);
			if (line == null)
			{
				return null;
			}
			IntersectionResult result = line.Project(point);
			if (result == null)
			{
				return null;
			}
			// Adding origin minus foot removes the point's offset along the normal. Plane origin
			// (0,0,1) with normal Z and point (3,4,5) give foot (0,0,5), and the result is
			// (3,4,1).
			return (point + (plane.Origin - result.XYZPoint));
		}






		public static bool isFaceInsideFace(Face destFace, Face inFace)
		{
			if (destFace == null)
			{
				return false;
			}
			if (inFace == null)
			{
				return false;
			}
			// match starts true, so an inFace with no edge loops counts as inside.
			bool match = true;
			bool endsMatch = false;
			foreach (EdgeArray inFaceLoop in inFace.EdgeLoops)
			{
				if (inFaceLoop == null)
				{
					continue;
				}
				// Each inFace loop needs a single destFace loop that covers all its edges; if none
				// does, the scan stops with false.
				match = false;
				foreach (EdgeArray destFaceLoop in destFace.EdgeLoops)
				{
					if (destFaceLoop == null)
					{
						continue;
					}
					match = true;
					foreach (Edge inFaceEdge in inFaceLoop)
					{
						if (inFaceEdge == null)
						{
							continue;
						}
						Curve inFaceCurve = inFaceEdge.AsCurve();
						if (inFaceCurve == null)
						{
							continue;
						}
						// Each inFace edge needs a destFace edge of the same curve type with both
						// its endpoints at distance 0 from that edge.
						match = false;
						foreach (Edge destFaceEdge in destFaceLoop)
						{
							if (destFaceEdge == null)
							{
								continue;
							}
							Curve destFaceCurve = destFaceEdge.AsCurve();
							if (destFaceCurve == null)
							{
								continue;
							}
							if (inFaceCurve.GetType() == destFaceCurve.GetType())
							{
								if (inFaceCurve.GetType() == typeof(Arc))
								{
									try
									{
										endsMatch = RrxUtilDb.isEqual(destFaceCurve.Distance(inFaceCurve.GetEndPoint(0)), 0) && RrxUtilDb.isEqual(destFaceCurve.Distance(inFaceCurve.GetEndPoint(1)), 0);
									}
									catch (Exception )
									{
										// Any exception from Distance while testing arcs counts as
										// no match for that edge.
										endsMatch = false;
									}

								}
								else
								{
									endsMatch = RrxUtilDb.isEqual(destFaceCurve.Distance(inFaceCurve.GetEndPoint(0)), 0) && RrxUtilDb.isEqual(destFaceCurve.Distance(inFaceCurve.GetEndPoint(1)), 0);
								}
								if (endsMatch)
								{
									// For lines the end test is enough; arcs must also have their
									// midpoint on the destFace edge.
									if (inFaceCurve.GetType() == typeof(Line))
									{
										match = true;
										break;
									}
									else if (inFaceCurve.GetType() == typeof(Arc))
									{
										if (!RrxUtilDb.isEqual(destFaceCurve.Distance(inFaceCurve.Evaluate(0.5, true)), 0))
										{
											continue;
										}
										match = true;
										break;
									}
									else
									{
										// Other curve types match only when every tessellated
										// point lies on the destFace edge.
										IList<XYZ> tessellatedPoints = inFaceCurve.Tessellate();
										if (tessellatedPoints != null)
										{
											match = true;
											foreach (XYZ tessellatedPoint in tessellatedPoints)
											{
												if (tessellatedPoint != null && RrxUtilDb.isEqual(destFaceCurve.Distance(tessellatedPoint), 0))
												{
													continue;
												}
												match = false;
												break;
											}
										}
									}
								}
							}

							if (match)
							{
								break;
							}
						}
						if (!match)
						{
							break;
						}
					}
					if (match)
					{
						break;
					}
				}
				if (!match)
				{
					break;
				}
			}
			return match;
		}

		//Should work both for normalized or non-normalized points
		public static Jalranix.RrxEnums.ResultStatus getPlaneFromPoints(IList<XYZ> points, ref Plane plane)
		{
			XYZ normal;
			if (points == null)
			{
				return ResultStatus.kFail;
			}
			XYZ pointPrev = null;
			XYZ pointNext = null;
			XYZ normalPrev = null;
			foreach (XYZ pointCurr in points)
			{
				if (pointCurr == null)
				{
					return ResultStatus.kFail;
				}
				// The first point becomes the origin reference, and the first later point more
				// than 0.001 away gives the first direction.
				if (pointPrev == null)
				{
					pointPrev = pointCurr;

				}
				else if (pointNext == null)//Beginning a new plane
				{
					Double distBetween = pointPrev.DistanceTo(pointCurr);
					if (RrxUtilDb.isBigger(distBetween, 0.001))
					{
						normalPrev = pointCurr - pointPrev;
						if (normalPrev == null)
						{
							continue;
						}
						pointNext = pointCurr;
					}
				}
				else
				{
					double distBetween = pointPrev.DistanceTo(pointCurr);//Ensure two input points are not coincident
					double distBetween2 = pointNext.DistanceTo(pointCurr);
					// Each further point apart from both earlier points gives a second direction
					// from the first point. The first non-parallel pair decides the normal, and
					// the plane passes through the current point. For (0,0,0), (1,0,0), (0,1,0),
					// the normal is (0,0,1) and the origin (0,1,0).
					if (RrxUtilDb.isBigger(distBetween, 0.001) && RrxUtilDb.isBigger(distBetween2, 0.001))
					{
						XYZ normalNext = pointCurr - pointPrev;
						if (normalNext == null)
						{
							continue;
						}
						// Next Line Tests Whether Collinear
						if (RrxUtil.compare(normalPrev.Normalize(), normalNext.Normalize()) != 0 && RrxUtil.compare(normalPrev.Normalize(), -normalNext.Normalize()) != 0)
						{
							normal = normalPrev.CrossProduct(normalNext).Normalize();
							Plane genPlane = Plane.CreateByNormalAndOrigin(normal, pointCurr);
							plane = genPlane;
							if (genPlane == null)
							{
								continue;
							}
							else
							{
								return ResultStatus.kOk;
							}
						}
						continue;
					}

				}
			}
			// kNotFound means every point was coincident or collinear with the first two distinct
			// ones.
			return ResultStatus.kNotFound;
		}






		public static Solid createSolid(RrxBoundingBoxXYZ bBox)
		{
			// A box thinner than 1e-6 in any reported dimension yields no solid.
			if (bBox == null || bBox.Width < 1e-6 || bBox.Depth < 1e-6 || bBox.Height < 1e-6)
			{
				return null;
			}
			CurveLoop baseLoop;
			IList<CurveLoop> loops = new List<CurveLoop>();
			baseLoop = new CurveLoop();

			loops.Add(baseLoop);

			// The base rectangle lies at Min.Z, and its corners run (minX,minY), (minX,maxY),
			// (maxX,maxY), (maxX,minY).
			XYZ p0 = new XYZ(bBox.Min.X, bBox.Min.Y, bBox.Min.Z);
			XYZ p1 = new XYZ(bBox.Min.X, bBox.Max.Y, bBox.Min.Z);
			XYZ p2 = new XYZ(bBox.Max.X, bBox.Max.Y, bBox.Min.Z);
			XYZ p3 = new XYZ(bBox.Max.X, bBox.Min.Y, bBox.Min.Z);

			baseLoop.Append(Line.CreateBound(p0, p1));
			baseLoop.Append(Line.CreateBound(p1, p2));
			baseLoop.Append(Line.CreateBound(p2, p3));
			baseLoop.Append(Line.CreateBound(p3, p0));

			// The rectangle is extruded along +Z by bBox.RangeZ.Distance.
			return GeometryCreationUtilities.CreateExtrusionGeometry(loops, XYZ.BasisZ, bBox.RangeZ.Distance);
		}

		public static bool isValidSolid(Solid pSolid)
		{
			if (pSolid == null)
			{
				return false;
			}
			// A solid is rejected only when both its surface area and its absolute volume are
			// below 1e-7, so a zero-volume surface-only solid with area passes.
			if (pSolid.SurfaceArea < 1e-7 && Math.Abs(pSolid.Volume) < 1e-7)
			{
				return false;
			}
			return true;
		}

		public static bool isValidSolid(RrxBody pSolid)
		{
			if (pSolid == null)
			{
				return false;
			}
			// Same thresholds as the Solid overload, applied to an RrxBody.
			if (pSolid.SurfaceArea < 1e-7 && Math.Abs(pSolid.Volume) < 1e-7)
			{
				return false;
			}
			return true;
		}

		public static Jalranix.RrxEnums.ResultStatus findTouchingAreaOfPlanarFaces(List<PlanarFace> faces1, List<PlanarFace> faces2, RrxPlane plane)
		{
			int i, j, cnt, cnt2;
			double date = 0.0;
			if (faces1 == null)
			{
				return ResultStatus.kFail;
			}
			if (faces2 == null)
			{
				return ResultStatus.kFail;
			}
			if (plane == null)
			{
				return ResultStatus.kFail;
			}
			for (i = 0, cnt = faces1.Count; i < cnt; i += 1)
			{
				PlanarFace planarFace1 = faces1[i];
				if (planarFace1 == null)
				{
					continue;
				}
				for (j = 0, cnt2 = faces2.Count; j < cnt2; j += 1)
				{
					PlanarFace planarFace2 = faces2[j];
					if (planarFace2 == null)
					{
						continue;
					}
					// kFail is returned both for null input and as soon as any pair's touching
					// area exceeds 3e-3; kNotFound means no pair touched that much.
					if (getTouchingAreaOfPlanarFaces(planarFace1, planarFace2, plane, ref date) == ResultStatus.kOk && RrxUtilDb.isBigger(date, 3e-3))
					{
						return ResultStatus.kFail;
					}
				}
			}
			return ResultStatus.kNotFound;
		}

		//Should work for normalised non-normalised points
		public static Jalranix.RrxEnums.ResultStatus getTouchingAreaOfPlanarFaces(PlanarFace planarFace1, PlanarFace planarFace2, RrxPlane plane, ref double dTouchingArea)
		{
			CurveArrArray cca1;
			cca1 = null;
			Transform trans;
			RrxGeProfile poly1;
			RrxGeProfile poly2;
			RrxObjectInstance profile1;
			RrxObjectInstance profile2;
			RrxObjectInstance intPoly;
			CurveArrArray cca11;

			intPoly = null;
			profile2 = null;
			profile1 = null;
			// The area is reset first, so the additions below set it from one intersection.
			dTouchingArea = 0;
			if (planarFace1 == null)
			{
				return ResultStatus.kFail;
			}
			if (planarFace2 == null)
			{
				return ResultStatus.kFail;
			}
			if (plane == null)
			{
				return ResultStatus.kFail;
			}
			cca1 = new CurveArrArray();
			cca11 = new CurveArrArray();
			if (cca1 == null)
			{
				return ResultStatus.kFail;
			}

			poly2 = new RrxGeProfile();
			poly1 = new RrxGeProfile();
			using (profile1 = new RrxObjectInstance(poly1))
			{
				using (profile2 = new RrxObjectInstance(poly2))
				{
					// Builds a rotation that turns the plane normal onto +Z. A normal already on
					// +Z needs none, a normal on −Z turns by π about X, and any other normal turns
					// by its angle to Z about normal × Z.
					if (plane.Normal.IsAlmostEqualTo(XYZ.BasisZ))
					{
						trans = Transform.Identity;
					}
					else if (plane.Normal.IsAlmostEqualTo(-XYZ.BasisZ))
					{
						trans = Transform.CreateRotationAtPoint(XYZ.BasisX, plane.Normal.AngleTo(XYZ.BasisZ), XYZ.Zero);
					}
					else
					{
						trans = Transform.CreateRotationAtPoint(plane.Normal.CrossProduct(XYZ.BasisZ), plane.Normal.AngleTo(XYZ.BasisZ), XYZ.Zero);
					}

					cca1 = new CurveArrArray();
					RrxUtil.convertEdgeArrayArrayToCurveArrayArray(planarFace1.EdgeLoops, planarFace1, ref cca1);
					projectOnPlane(cca1, trans, poly1);
					if (cca1.Size > 0 && cca1[0].Size != 0)
					{
						// After face1 is projected, the translation is composed after the rotation
						// for face2, shifting it by minus the Z read from cca1's first point.
						trans = Transform.CreateTranslation(-cca1[0][0].GetEndPoint(0).Z * XYZ.BasisZ) * trans;
					}
					cca11 = new CurveArrArray();
					RrxUtil.convertEdgeArrayArrayToCurveArrayArray(planarFace2.EdgeLoops, planarFace2, ref cca11);
					projectOnPlane(cca11, trans, poly2);
					// Both faces become profiles and their intersection's area is the touching
					// area; a null intersection leaves 0 with kOk.
					RrxGeProfile polyIntersectTemp = poly1.intersectWith(poly2);    //So as the profile gets keyed automatically
					using (intPoly = new RrxObjectInstance(polyIntersectTemp))
					{
						if (polyIntersectTemp != null)
						{
							dTouchingArea = polyIntersectTemp.Area + dTouchingArea;
						}
					}
				}
			}
			return ResultStatus.kOk;
		}

		public static Jalranix.RrxEnums.ResultStatus projectOnPlane(CurveArrArray curveArrArray, Transform transform, RrxGeProfile profile)
		{
			RrxGeProfile projectedPoly = null;
			RrxObjectInstance poly = null;
			if (transform == null)
			{
				return ResultStatus.kFail;
			}
			if (curveArrArray == null)
			{
				return ResultStatus.kFail;
			}
			if (profile == null)
			{
				return ResultStatus.kFail;
			}
			// profile loses its old rings first, then receives the rings built from the
			// transformed curves.
			profile.removeAllRings();
			transformCurves(curveArrArray, transform);

			projectedPoly = RrxGeProfile.createFromCurves(curveArrArray);
			using (poly = new RrxObjectInstance(projectedPoly))
			{
				if (projectedPoly == null)
				{
					return ResultStatus.kFail;
				}
				// Exterior rings are set non-void before the rings are moved into profile; the
				// temporary profile is then disposed.
				projectedPoly.makeAllExteriorRingsNonVoid();

				profile.transferRingsFrom(ref projectedPoly);
				if (projectedPoly != null)
				{
					((IDisposable)projectedPoly).Dispose();
					projectedPoly = null;
				}
			}
			return ResultStatus.kOk;
		}

		public static Jalranix.RrxEnums.ResultStatus intersectCurveWithCurveArray(Curve curve, CurveArrArray curves, ref XYZ point1, ref XYZ point2)
		{
			bool first = true;
			IntersectionResultArray iraResults = null;
			if (curve == null)
			{
				return ResultStatus.kFail;
			}
			if (curves == null)
			{
				return ResultStatus.kFail;
			}
			// Both outputs are cleared first, so with no intersection they stay null and the
			// status is still kOk.
			point1 = null;
			point2 = null;
			foreach (CurveArray cLoop in curves)
			{
				if (cLoop == null)
				{
					continue;
				}
				foreach (Curve cCurv in cLoop)
				{
					if (cCurv == null)
					{
						continue;
					}
					XYZ tempPt = null;
					if (curve.Intersect(cCurv, out iraResults) != SetComparisonResult.Disjoint)
					{
						if (iraResults == null)
						{
							continue;
						}
						if (iraResults.Size >= 1)
						{
							// Only the first intersection point of each curve pair is used.
							tempPt = iraResults[0].XYZPoint;
						}
					}
					if (tempPt != null)
					{
						if (first)
						{
							point1 = tempPt;
							first = false;
						}
						else if (point1.DistanceTo(tempPt) > 1e-7)
						{
							point2 = tempPt;
							// break leaves only the current loop; a later loop with a distinct hit
							// can still replace point2.
							break;
						}
					}
				}
			}
			return ResultStatus.kOk;
		}

		public static void drawSolid(Solid solid, Colors color)
		{
			int i, cnt;

			//Define container for solid to add the arcs and lines to
			using (CurveArray curves = new CurveArray())
			{
				Element elem = null;
				ResultStatus rc = ResultStatus.kOk;
				List<ElementId> elemIds = new List<ElementId>();
				RrxMap plnMap = null;
				if (solid == null || curves == null)
				{
					return;
				}
				// Every solid edge is collected as a curve, and collinear lines are merged before
				// drawing.
				foreach (Edge edge in solid.Edges)
				{
					if (edge == null)
					{
						continue;
					}
					Curve c = edge.AsCurve();
					if (c == null)
					{
						continue;
					}
					curves.Append(c);
				}
				joinCollinearCurves(curves);
				cnt = curves.Size;
				using (plnMap = new RrxMap())
				{
					for (i = 0; i < cnt; i += 1)
					{
						Curve c = curves[i];
						Line line = c as Line;
						if (line != null)
						{
							// Lines are grouped by plane through addLineToPlaneToCurveArrayMap;
							// arcs go to the project one by one through RrxUtil.addArcToProject.
							rc = addLineToPlaneToCurveArrayMap(line, plnMap);
						}
						else
						{
							Arc arc = c as Arc;
							if (arc != null)
							{
								rc = RrxUtil.addArcToProject(arc, color, false, ref elem);
							}
						}
						if (rc == ResultStatus.kOk)
						{
							if (elem != null)
							{
								elemIds.Add(elem.Id);
							}
						}
					}
					IComparable key = null;
					object value = null;

					cnt = plnMap.size();
					for (i = 0; i < cnt; i += 1)
					{
						plnMap.getAt(i, ref key, ref value);
						RrxPlane rrPlane = key as RrxPlane;
						CurveArray crvAry = value as CurveArray;
						if (rrPlane != null && crvAry != null)
						{
							try
							{
								// Each plane's curve group is added on a plane rebuilt from the
								// stored normal and origin; an exception there skips only that
								// plane.
								addPlanarCurvesToProject(crvAry, Plane.CreateByNormalAndOrigin(rrPlane.Normal, rrPlane.Origin), elemIds);
							}
							catch (System.Exception)
							{
							}
						}
					}
					if (elemIds.Count > 0)
					{
						// All created elements are coloured in the current view and then gathered
						// into one group.
						RrxUtil.setElementsColor(elemIds, color, RrxContext.currentContext().view());
						RrxContext.currentContext().document().Create.NewGroup(elemIds);
					}
				}
			}
		}

		public static bool isPointInTriangle(XYZ point, XYZ pointA, XYZ pointB, XYZ pointC)
		{
			if (point == null)
			{
				return false;
			}
			if (pointA == null)
			{
				return false;
			}
			if (pointB == null)
			{
				return false;
			}
			if (pointC == null)
			{
				return false;
			}
			XYZ edgeAB = pointB - pointA;
			XYZ edgeAC = pointC - pointA;
			XYZ edgeAP = point - pointA;
			if (edgeAB == null)
			{
				return false;
			}
			if (edgeAC == null)
			{
				return false;
			}
			if (edgeAP == null)
			{
				return false;
			}
			// The point must lie on the same side of each edge as that edge's opposite vertex.
			// Points on an edge pass, because same-side accepts zero.
			if (isPointsOnSameSide(point, pointA, pointB, pointC) &&
				isPointsOnSameSide(point, pointB, pointA, pointC) &&
				isPointsOnSameSide(point, pointC, pointA, pointB))
			{

				//Compute cross product of vectors AB and AC
				XYZ normal = edgeAB.CrossProduct(edgeAC);
				if (normal == null)
				{
					return false;
				}
				//Compute dot product AB . normal to check if point in plane
				if (Math.Abs(edgeAP.DotProduct(normal)) <= 0.01)
				{
					return true;
				}
			}
			return false;
		}

		public static bool isPointsOnSameSide(XYZ point1, XYZ point2, XYZ pointA, XYZ pointB)
		{
			if (point1 == null)
			{
				return false;
			}
			if (point2 == null)
			{
				return false;
			}
			if (pointA == null)
			{
				return false;
			}
			if (pointB == null)
			{
				return false;
			}
			XYZ edgeAB = pointA - pointB;
			XYZ edgeAPoint1 = pointA - point1;
			XYZ edgeAPoint2 = pointA - point2;
			if (edgeAB == null)
			{
				return false;
			}
			if (edgeAPoint1 == null)
			{
				return false;
			}
			if (edgeAPoint2 == null)
			{
				return false;
			}
			// The edge vector is crossed with the vector toward each point. Both crosses point the
			// same way when the points lie on the same side of line AB, so their dot product is
			// non-negative.
			XYZ v0 = edgeAB.CrossProduct(edgeAPoint1);

			if (v0 == null)
			{
				return false;
			}
			XYZ v1 = edgeAB.CrossProduct(edgeAPoint2);


			if (v1 == null)
			{
				return false;
			}
			//Compute dot product v0 . v1 to check same side
			return RrxUtilDb.isBiggerOrEqual(v0.DotProduct(v1), 0);
		}

		


		public static Jalranix.RrxEnums.ResultStatus getWallLocationCurve(Element elemWall, ref Curve pLocationCurve)
		{
			XYZ originTest;
			RrxBody body;
			BoundingBoxXYZ boundWall;
			RrxGeProfile profile = null;
			Curve temp;
			Transform translate;
			if (elemWall == null)
			{
				return ResultStatus.kFail;
			}
			LocationCurve locWallCurve = elemWall.Location as LocationCurve;
			if (locWallCurve != null && locWallCurve.Curve != null)
			{
				// A wall with a location curve uses a clone of it.
				pLocationCurve = locWallCurve.Curve.Clone();
			}
			else
			{
				// Without one, the wall body is projected onto the XY plane through the origin and
				// the profile's middle curve is used.
				body = RrxBodyManager.instance().getBody(elemWall);
				if (body == null || body.SurfaceArea < 1e-7 && Math.Abs(body.Volume) < 1e-7)
				{
					return ResultStatus.kFail;
				}
				Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
				if (plane == null)
				{
					return ResultStatus.kFail;
				}
				profile = null;

				body.projectOnPlane(plane, true, ref profile);
				if (profile == null)
				{
					return ResultStatus.kFail;
				}
				pLocationCurve = profile.getMiddleCurve();
			}
			if (pLocationCurve == null)
			{
				return ResultStatus.kFail;
			}
			// get_BoundingBox(null) gives the model box; without it the curve is returned without
			// any vertical shift.
			boundWall = elemWall.get_BoundingBox(null);
			if (boundWall == null) return ResultStatus.kOk;
			originTest = pLocationCurve.Evaluate(0, true);
			if (originTest == null)
			{
				if (pLocationCurve.IsBound)
				{
					originTest = pLocationCurve.GetEndPoint(0);
				}
				if (originTest == null) return ResultStatus.kOk;
			}
			// The curve is moved vertically so its start at parameter 0 sits at the box's lowest
			// Z. A curve at Z 0 in a box whose Min.Z is 3 is moved up by 3.
			var difVar = boundWall.Min.Z - originTest.Z;

			if (RrxUtilDb.isEqual(boundWall.Min.Z, originTest.Z)) return ResultStatus.kOk;
			translate = Transform.CreateTranslation(new XYZ(0, 0, difVar));
			if (translate == null)
			{
				return ResultStatus.kOk;
			}
			temp = pLocationCurve.CreateTransformed(translate);
			pLocationCurve = temp;
			if (temp == null)
			{
				return ResultStatus.kFail;
			}
			return ResultStatus.kOk;
		}
		public static Jalranix.RrxEnums.ResultStatus getPlanesIntersectionVector(Plane pPlane1, Plane pPlane2, ref XYZ pDir, ref XYZ pPoint)
		{
			XYZ pt;
			XYZ vector2;
			XYZ normalCross;
			double dist;
			XYZ point;
			pDir = null;
			pPoint = null;
			if (pPlane1 == null)
			{
				return ResultStatus.kFail;
			}
			if (pPlane2 == null)
			{
				return ResultStatus.kFail;
			}
			// The line direction is n1 × n2; a length below 1e-7 means the planes are parallel and
			// gives kFail with both outputs null.
			normalCross = pPlane1.Normal.CrossProduct(pPlane2.Normal);
			pDir = normalCross;

			if ((pDir != null)&&!(pDir.GetLength() < 1e-07))
			{
				pDir = pDir.Normalize();
				pt = pPlane1.Origin;
				// From plane1's origin, a unit step perpendicular to the line inside plane1 is
				// scaled to reach plane2. Plane z=0 with plane x=2 gives direction (0,1,0), step
				// (-1,0,0), scale 2/−1 = −2 and point (2,0,0).
				vector2 = pt + pPlane1.Normal.CrossProduct(
					pDir).Normalize();
				point = pt;
				dist = pPlane2.Normal.DotProduct(
					pPlane2.Origin - pPlane1.Origin) /
				pPlane2.Normal.DotProduct(vector2 - point);
				pPoint = pt + dist * (vector2 - point);
				return ResultStatus.kOk;
			}
			return ResultStatus.kFail;
		}

		public static Jalranix.RrxEnums.ResultStatus getSolidsOrdered(GeometryObject pGeoObj, bool keepZeroVolumeSolids, double dZeroVolumeTolerance, Transform trans, IList<Solid> solids)
		{
			IEnumerator<GeometryObject> iter;
			GeometryObject geoObj;
			Solid solid;
			ResultStatus rc = ResultStatus.kOk;
			if (pGeoObj != null)
			{

				if (pGeoObj.GetType() == typeof(Solid))
				{
					// A solid is kept when zero-volume solids are allowed or its volume is not
					// smaller than dZeroVolumeTolerance. The type test is exact.
					if (keepZeroVolumeSolids || !RrxUtilDb.isSmaller(((Solid)pGeoObj).Volume, dZeroVolumeTolerance))
					{
						solids.Add((Solid)pGeoObj);
					}
				}
				else
				{
					if (pGeoObj.GetType() == typeof(GeometryElement))
					{
						// A GeometryElement is walked twice: first its direct solids, then its
						// other objects. Solids at each level therefore precede those from nested
						// instances.
						iter = ((GeometryElement)pGeoObj).GetEnumerator();
						if (iter != null)
						{
							iter.Reset();
							if (iter.MoveNext())
							{
								do
								{
									geoObj = iter.Current;

									if (geoObj != null)
									{
										solid = geoObj as Solid;
										if (solid != null)
										{
											rc = getSolidsOrdered(geoObj, keepZeroVolumeSolids, dZeroVolumeTolerance, trans, solids);
										}
									}
								} while (iter.MoveNext());
							}

							iter.Reset();
							if (iter.MoveNext())
							{
								do
								{
									geoObj = iter.Current;
									if (geoObj != null)
									{
										solid = geoObj as Solid;
										if (solid == null)
										{
											rc = getSolidsOrdered(geoObj, keepZeroVolumeSolids, dZeroVolumeTolerance, trans, solids);
										}
									}
								} while (iter.MoveNext());
							}
						}
					}
					else if (pGeoObj.GetType() == typeof(GeometryInstance))
						{
							// An instance is expanded into its instance geometry, with trans when
							// one is given. Types other than Solid, GeometryElement and
							// GeometryInstance add nothing, and rc is the last recursive call's
							// status.
							if (trans != null)
							{
								rc = getSolidsOrdered(((GeometryInstance)pGeoObj).GetInstanceGeometry(trans), keepZeroVolumeSolids, dZeroVolumeTolerance, trans, solids);
							}
							else
							{
								rc = getSolidsOrdered(((GeometryInstance)pGeoObj).GetInstanceGeometry(), keepZeroVolumeSolids, dZeroVolumeTolerance, trans, solids);
							}
						}
				}
			}
			return rc;

		}

		/// <summary>
		/// Finds the index list stored for the line's chosen endpoint, creating and inserting an
		/// empty one if the point is new, and returns it in curveIndexes. The caller adds the
		/// line's index. A map argument that is not a SortedPointMap gives kFail.
		/// </summary>
		static Jalranix.RrxEnums.ResultStatus addLineToPointCache(Line line, int endPoint, object objSortedCurves, ref List<int> curveIndexes)
		{
			SortedPointMap ptCrvIdxMap = objSortedCurves as SortedPointMap;
			if (ptCrvIdxMap == null)
			{
				return ResultStatus.kFail;
			}
			if (line == null)
			{
				return ResultStatus.kFail;
			}
			XYZ pt = line.GetEndPoint(endPoint);
			if (pt == null)
			{
				return ResultStatus.kFail;
			}
			object arr = ptCrvIdxMap.getAt(pt);
			if (arr == null)
			{
				List<int> pList = new List<int>();
				curveIndexes = pList;
				if (pList == null)
				{
					return ResultStatus.kFail;
				}
				ptCrvIdxMap.insertSorted(pt, pList);
			}
			else
			{
				List<int> pList = arr as List<int>;
				curveIndexes = pList;
				if (pList == null)
				{
					return ResultStatus.kFail;
				}
			}
			return ResultStatus.kOk;
		}
	}
}
