//============================================================================//
// The curve helpers of RrxGeometryUtils.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;

namespace Jalranix.RrxUtils
{
	public partial class RrxGeometryUtils
	{
		/// <summary>The marks getLoop puts on the points of the curve map.</summary>
		public enum PointStatus
		{
			UNPROCESSED = 0,
			PROCESSING_2 = 2
		}

		/// <summary>The marks on the curves of the curve map: positive until a curve is emitted.</summary>
		public enum CurveStatus
		{
			UNPROCESSED = 1,
			BRIDGED = 2
		}

		public static ResultStatus transformCurves(CurveArrArray curves, Transform trans)
		{
			foreach (CurveArray curveArr in curves)
			{
				if (curveArr == null)
					continue;
				int sizeOfCurveArr = curveArr.Size;
				for (int index = 0; index < sizeOfCurveArr; ++index)
				{
					Curve curve = curveArr[index];
					if (curve == null)
						continue;
					Curve newCurve = curve.CreateTransformed(trans);
					if (newCurve != null)
						curveArr[index] = newCurve;
				}
			}
			return ResultStatus.kOk;
		}

		public static ResultStatus sortCurves(ref CurveArray curves, ref double tolerance, List<int> infoArray)
		{
			if (curves == null)
				return ResultStatus.kInvalidInput;
			int nonLineCount = 0;
			foreach (Curve curve in curves)
			{
				if (curve == null)
					return ResultStatus.kInvalidInput;
				if (curve.GetType() != typeof(Line))
					++nonLineCount;
			}
			if (curves.Size < 2 || (curves.Size < 3 && nonLineCount == 0))
				return ResultStatus.kInvalidData;

			double maxDistance = double.MinValue;
			foreach (Curve c1 in curves)
			{
				if (c1 == null)
					continue;
				double d2 = double.MaxValue;
				double d3 = double.MaxValue;
				foreach (Curve c2 in curves)
				{
					if (c2 == null || c1.Equals(c2))
						continue;
					double s1P0s2P0 = Math.Min(c1.GetEndPoint(0).DistanceTo(c2.GetEndPoint(0)), c1.GetEndPoint(0).DistanceTo(c2.GetEndPoint(1)));
					double s1P1s2P0 = Math.Min(c1.GetEndPoint(1).DistanceTo(c2.GetEndPoint(0)), c1.GetEndPoint(1).DistanceTo(c2.GetEndPoint(1)));
					if (s1P0s2P0 < d2)
						d2 = s1P0s2P0;
					if (s1P1s2P0 < d3)
						d3 = s1P1s2P0;
				}
				if (d2 > maxDistance)
					maxDistance = d2;
				if (d3 > maxDistance)
					maxDistance = d3;
			}
			// The tolerance is the largest gap from any curve end to its nearest neighbouring end,
			// plus 0.01%. The floor is 1e-8.
			tolerance = maxDistance < 1E-08 ? 1E-08 : maxDistance * 1.0001;

			CurveArray curveArray = new CurveArray();
			List<int> newInfo = null;
			if (infoArray != null)
				newInfo = new List<int>();
			curveArray.Append(curves[0]);
			if (newInfo != null)
				newInfo.Add(infoArray[0]);
			XYZ vecCP = curves[0].GetEndPoint(1);
			curves[0] = null;
			int idx = 1;
			if (curveArray.Size != curves.Size)
			{
				while (idx < curves.Size)
				{
					Curve cCandidate1 = curves[idx];
					if (cCandidate1 == null)
						++idx;
					else
					{
						double distTestP0P1 = Math.Min(cCandidate1.GetEndPoint(0).DistanceTo(vecCP), cCandidate1.GetEndPoint(1).DistanceTo(vecCP));
						if (RrxUtilDb.compare(distTestP0P1, tolerance) != CompareStatus.kBigger)
						{
							curveArray.Append(cCandidate1);
							if (newInfo != null)
								newInfo.Add(infoArray[idx]);
							if (RrxUtilDb.compare(cCandidate1.GetEndPoint(0).DistanceTo(vecCP), tolerance) != CompareStatus.kBigger)
								vecCP = cCandidate1.GetEndPoint(1);
							else
								vecCP = cCandidate1.GetEndPoint(0);
							curves[idx] = null;
							idx = 1;
						}
						else
							++idx;
					}
					if (curveArray.Size == curves.Size)
						break;
				}
			}
			int prvSz = curveArray.Size;
			// The chain must close: some end of the first curve must lie within the tolerance of
			// some end of the last. Otherwise the input is left unchanged.
			if (RrxUtilDb.compare(curveArray[0].GetEndPoint(0).DistanceTo(curveArray[prvSz - 1].GetEndPoint(0)), tolerance) == CompareStatus.kBigger
				&& RrxUtilDb.compare(curveArray[0].GetEndPoint(1).DistanceTo(curveArray[prvSz - 1].GetEndPoint(0)), tolerance) == CompareStatus.kBigger
				&& RrxUtilDb.compare(curveArray[0].GetEndPoint(0).DistanceTo(curveArray[prvSz - 1].GetEndPoint(1)), tolerance) == CompareStatus.kBigger
				&& RrxUtilDb.compare(curveArray[0].GetEndPoint(1).DistanceTo(curveArray[prvSz - 1].GetEndPoint(1)), tolerance) == CompareStatus.kBigger)
				return ResultStatus.kInvalidData;
			curves.Clear();
			if (infoArray != null)
				infoArray.Clear();
			for (int index = 0; index < prvSz; ++index)
			{
				Curve curve = curveArray[index];
				if (curve == null)
					continue;
				curves.Append(curve);
				if (newInfo != null)
					infoArray.Add(newInfo[index]);
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Regroups the curves into connected loops: every curve end goes into a point map, and
		/// getLoop walks each point not yet reached. loops, when given, also receives each loop.
		/// </summary>
		public static ResultStatus getCurveLoops(CurveArrArray curves, bool bConsiderBridges, bool bJoinCollinear, List<CurveArray> loops)
		{
			if (curves == null)
				return ResultStatus.kInvalidInput;
			using (RrxMap curveMap = new RrxMap())
			{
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
						RrxCurve crv = new RrxCurve(c);
						crv.Info = (int)CurveStatus.UNPROCESSED;
						for (int end = 0; end < 2; end++)
						{
							RrxPoint pnt = new RrxPoint(c.GetEndPoint(end));
							int index = 0;
							if (!curveMap.find(pnt, ref index))
							{
								curveMap.add(pnt, new RrxArray());
								curveMap.find(pnt, ref index);
							}
							RrxArray list = curveMap.Values[index] as RrxArray;
							int pos = 0;
							list.add(crv, ref pos);
						}
					}
				}
				curves.Clear();
				while (curveMap.size() > 0)
				{
					RrxPoint start = curveMap.getAt(0) as RrxPoint;
					CurveArray loop = new CurveArray();
					if (getLoop(start, curveMap, loop, bConsiderBridges) != ResultStatus.kOk)
						curveMap.removeAt(0);
					if (loop.Size == 0)
						continue;
					curves.Append(loop);
					if (loops != null)
						loops.Add(loop);
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>The solid a geometry object is, or the first solid it holds.</summary>
		public static Solid geometrySolid(GeometryObject pGeoObj)
		{
			Solid solid = pGeoObj as Solid;
			if (solid != null)
				return solid;
			GeometryElement elem = pGeoObj as GeometryElement;
			GeometryInstance inst = pGeoObj as GeometryInstance;
			if (inst != null)
				elem = inst.GetInstanceGeometry();
			if (elem != null)
				foreach (GeometryObject obj in elem)
				{
					solid = geometrySolid(obj);
					if (solid != null)
						return solid;
				}
			return null;
		}

		/// <summary>
		/// Joins two lines that lie on one line and touch or overlap into one, from the farthest
		/// ends; joined is null when they can't be joined.
		/// </summary>
		public static ResultStatus joinCollinearLines(Line line1, Line line2, ref Line joined)
		{
			joined = null;
			if (line1 == null || line2 == null)
				return ResultStatus.kInvalidInput;
			XYZ a0 = line1.GetEndPoint(0), a1 = line1.GetEndPoint(1), b0 = line2.GetEndPoint(0), b1 = line2.GetEndPoint(1);
			XYZ dir = (a1 - a0).Normalize();
			if (!isVectorsParallel(dir, (b1 - b0).Normalize()))
				return ResultStatus.kFail;
			if (line1.Distance(b0) > 1e-6 && line1.Distance(b1) > 1e-6 && line2.Distance(a0) > 1e-6 && line2.Distance(a1) > 1e-6)
				return ResultStatus.kFail;
			if ((b0 - a0).CrossProduct(dir).GetLength() > 1e-6 || (b1 - a0).CrossProduct(dir).GetLength() > 1e-6)
				return ResultStatus.kFail;
			XYZ lo = a0, hi = a0;
			foreach (XYZ p in new XYZ[] { a1, b0, b1 })
			{
				if ((p - a0).DotProduct(dir) < (lo - a0).DotProduct(dir)) lo = p;
				if ((p - a0).DotProduct(dir) > (hi - a0).DotProduct(dir)) hi = p;
			}
			joined = Line.CreateBound(lo, hi);
			return ResultStatus.kOk;
		}

		/// <summary>The normal of a face: a planar face's own, otherwise the one in the middle of its bounds.</summary>
		public static ResultStatus getFaceNormal(Face face, ref XYZ normal)
		{
			if (face == null)
				return ResultStatus.kInvalidInput;
			PlanarFace planar = face as PlanarFace;
			if (planar != null)
			{
				normal = planar.FaceNormal;
				return ResultStatus.kOk;
			}
			BoundingBoxUV box = face.GetBoundingBox();
			normal = face.ComputeNormal(box == null ? new UV(0, 0) : (box.Min + box.Max) / 2);
			return normal == null ? ResultStatus.kFail : ResultStatus.kOk;
		}

		/// <summary>The profile of the curve loops.</summary>
		public static ResultStatus createProfile(CurveArrArray curves, ref RrxGeProfile profile)
		{
			if (curves == null)
				return ResultStatus.kInvalidInput;
			profile = RrxGeProfile.createFromCurves(curves);
			return profile == null ? ResultStatus.kFail : ResultStatus.kOk;
		}

		/// <summary>
		/// bInside: the loops of curves (with pnt inside them) lie in profile2, the profile of
		/// curves2: pnt is in it and no end of curves lies outside it.
		/// </summary>
		public static ResultStatus isCurveLoopInsideCurveLoop(CurveArrArray curves, UV pnt, CurveArrArray curves2, RrxGeProfile profile2, ref bool bInside)
		{
			bInside = false;
			if (curves == null || pnt == null || profile2 == null)
				return ResultStatus.kInvalidInput;
			if (!profile2.isPointInsideContour(pnt))
				return ResultStatus.kOk;
			foreach (CurveArray ca in curves)
				foreach (Curve c in ca)
					for (int end = 0; end < 2; end++)
					{
						XYZ p = c.GetEndPoint(end);
						UV uv = new UV(p.X, p.Y);
						if (!profile2.isPointInsideContour(uv) && profile2.distanceFromPointToProfile(uv) > 1e-6)
							return ResultStatus.kOk;
					}
			bInside = true;
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Files the line under a plane that holds it (vertical through it, or for a vertical
		/// line, parallel to Y), so lines of one plane are drawn together.
		/// </summary>
		public static ResultStatus addLineToPlaneToCurveArrayMap(Line line, RrxMap plnMap)
		{
			if (line == null || plnMap == null)
				return ResultStatus.kInvalidInput;
			XYZ dir = line.Direction;
			XYZ normal = dir.CrossProduct(XYZ.BasisZ);
			if (normal.GetLength() < 1e-9)
				normal = dir.CrossProduct(XYZ.BasisX);
			return RrxUtil.addCurveToPlanesMap(line, normal.Normalize(), plnMap);
		}

		/// <summary>Model curves on a sketch plane of plane; their ids go into elemIds.</summary>
		public static ResultStatus addPlanarCurvesToProject(CurveArray curves, Plane plane, List<ElementId> elemIds)
		{
			if (curves == null || plane == null)
				return ResultStatus.kInvalidInput;
			Document doc = RrxContext.currentContext().document();
			SketchPlane sketchPlane = SketchPlane.Create(doc, plane);
			foreach (Curve c in curves)
			{
				ModelCurve mc = doc.Create.NewModelCurve(c, sketchPlane);
				if (mc != null && elemIds != null)
					elemIds.Add(mc.Id);
			}
			return ResultStatus.kOk;
		}
	}
}
