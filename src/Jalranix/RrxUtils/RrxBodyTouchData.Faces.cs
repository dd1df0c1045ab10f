using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;

namespace Jalranix.RrxUtils
{
	public partial class RrxBodyTouchData
	{
		/// <summary>Sets the plane of the touch data (and its modeler copy) through origin with normal.</summary>
		public unsafe ResultStatus setPlane(XYZ normal, XYZ origin)
		{
			if (normal == null || origin == null)
				return ResultStatus.kInvalidInput;
			mPlane = Plane.CreateByNormalAndOrigin(normal, origin);
			// The plane point is the data id the faces are merged by (CompareTo): the plane's
			// point nearest a fixed point off the model's planes, the same for every face in the
			// plane, whichever way its normal points, and another for every other plane.
			XYZ reference = new XYZ(14142.1356, 17320.5081, 22360.6798);
			XYZ n = mPlane.Normal;
			XYZ p = reference - n * n.DotProduct(reference - origin);
			mPlanePoint = new XYZ(Math.Round(p.X, 6), Math.Round(p.Y, 6), Math.Round(p.Z, 6));
			if (mAPlane == null)
				mAPlane = (AModeler.Plane*)Marshal.AllocHGlobal(sizeof(AModeler.Plane));
			mAPlane->mPoint.set(origin.X, origin.Y, origin.Z);
			mAPlane->mNormal.set(mPlane.Normal.X, mPlane.Normal.Y, mPlane.Normal.Z);
			return ResultStatus.kOk;
		}

		/// <summary>Turns the plane's normal round.</summary>
		public void negatePlane()
		{
			if (mPlane != null)
				setPlane(-mPlane.Normal, mPlane.Origin);
		}

		/// <summary>Frees the modeler copy of the plane.</summary>
		unsafe void releasePlane()
		{
			if (mAPlane != null)
				Marshal.FreeHGlobal((IntPtr)mAPlane);
			mAPlane = null;
		}

		/// <summary>The loop's curves put onto the plane: each end point dropped onto it, an arc parallel to it moved onto it, other curves by their tessellation.</summary>
		static unsafe void convertCurveArrayToGeometryFace(CurveArray curves, AModeler.Plane* pPlane, ref CurveArray result)
		{
			result = null;
			if (curves == null || pPlane == null)
				return;
			XYZ o = new XYZ(pPlane->mPoint.x, pPlane->mPoint.y, pPlane->mPoint.z);
			XYZ n = new XYZ(pPlane->mNormal.x, pPlane->mNormal.y, pPlane->mNormal.z).Normalize();
			result = new CurveArray();
			foreach (Curve c in curves)
			{
				if (c == null)
					continue;
				if (c is Arc && ((Arc)c).Normal.CrossProduct(n).IsZeroLength())
				{
					result.Append(c.CreateTransformed(Transform.CreateTranslation(-n * (((Arc)c).Center - o).DotProduct(n))));
					continue;
				}
				System.Collections.Generic.IList<XYZ> pts = c is Line ? new XYZ[] { c.GetEndPoint(0), c.GetEndPoint(1) } : c.Tessellate();
				for (int i = 0; i + 1 < pts.Count; i++)
				{
					XYZ a = pts[i] - n * (pts[i] - o).DotProduct(n), b = pts[i + 1] - n * (pts[i + 1] - o).DotProduct(n);
					if (a.DistanceTo(b) > 1e-9)
						result.Append(Line.CreateBound(a, b));
				}
			}
		}

		/// <summary>A face's outer loop, merged into arr as addFace(CurveArray, ...) does.</summary>
		public static unsafe ResultStatus addFace(AModeler.Face* pFace, RrxArray arr, bool bFirstBody, bool ignoreInsideFace)
		{
			if (pFace == null)
				return ResultStatus.kInvalidInput;
			CurveArray curves = new CurveArray();
			System.Collections.Generic.List<XYZ> pts = RrxBody.facePoints(pFace);
			for (int i = 0; i < pts.Count; i++)
				if (pts[i].DistanceTo(pts[(i + 1) % pts.Count]) > 1e-9)
					curves.Append(Line.CreateBound(pts[i], pts[(i + 1) % pts.Count]));
			return addFace(curves, arr, bFirstBody, ignoreInsideFace);
		}

		/// <summary>
		/// A host face's outer loop (in the solid's frame), merged into arr as addFace(CurveArray, ...)
		/// does; a curved face by the triangles of its mesh, each with the plane it lies in.
		/// </summary>
		public static ResultStatus addFace(Face face, RrxArray arr, bool bFirstBody, bool ignoreInsideFace, BodyTouchComputeMode computeMode, Solid solid)
		{
			if (face == null)
				return ResultStatus.kInvalidInput;
			if (!(face is PlanarFace))
			{
				// Coplanar triangles that follow each other across a shared edge make one polygon (a facet).
				Mesh mesh = face.Triangulate();
				System.Collections.Generic.List<XYZ> poly = new System.Collections.Generic.List<XYZ>();
				XYZ normal = null;
				for (int i = 0; mesh != null && i <= mesh.NumTriangles; i++)
				{
					MeshTriangle t = i < mesh.NumTriangles ? mesh.get_Triangle(i) : null;
					XYZ n = t == null ? null : (t.get_Vertex(1) - t.get_Vertex(0)).CrossProduct(t.get_Vertex(2) - t.get_Vertex(0));
					if (n != null && n.IsZeroLength())
						continue;
					int at = -1;
					XYZ third = null;
					for (int k = 0; n != null && normal != null && n.Normalize().IsAlmostEqualTo(normal) && at < 0 && k < 3; k++)
						for (int j = 0; j < poly.Count && at < 0; j++)
							if (poly[j].IsAlmostEqualTo(t.get_Vertex((k + 1) % 3)) && poly[(j + 1) % poly.Count].IsAlmostEqualTo(t.get_Vertex(k)))
							{
								at = j + 1;
								third = t.get_Vertex((k + 2) % 3);
							}
					if (at >= 0)
					{
						poly.Insert(at, third);
						continue;
					}
					CurveArray loop = new CurveArray();
					for (int j = 0; j < poly.Count; j++)
						loop.Append(Line.CreateBound(poly[j], poly[(j + 1) % poly.Count]));
					if (loop.Size > 2)
						addFace(loop, arr, bFirstBody, ignoreInsideFace);
					if (t != null)
						poly = new System.Collections.Generic.List<XYZ> { t.get_Vertex(0), t.get_Vertex(1), t.get_Vertex(2) };
					normal = n == null ? null : n.Normalize();
				}
				return ResultStatus.kOk;
			}
			EdgeArrayArray loops = face.EdgeLoops;
			if (loops == null || loops.Size == 0)
				return ResultStatus.kInvalidData;
			CurveArray curves = new CurveArray();
			foreach (Edge edge in loops[0])
			{
				Curve c = edge.AsCurve();
				if (c != null)
					curves.Append(c);
			}
			return addFace(curves, arr, bFirstBody, ignoreInsideFace);
		}

		/// <summary>
		/// Collects the faces of the curve arrays into touch data, projects each onto its plane and
		/// puts the 3D curves of the resulting profiles back in place of the input.
		/// </summary>
		public static ResultStatus getTouchingProfiles(CurveArrArray curveArrArray)
		{
			ResultStatus status = ResultStatus.kOk;
			if (curveArrArray == null)
				return ResultStatus.kInvalidInput;
			using (RrxArray arr = new RrxArray())
			{
				foreach (CurveArray curveArray in curveArrArray)
				{
					if (curveArray == null)
						continue;
					status = addFace(curveArray, arr, false, false);
				}
				using (CurveArrArray profileCurves = new CurveArrArray())
				{
					curveArrArray.Clear();
					for (int i = arr.size() - 1; i >= 0; --i)
					{
						RrxBodyTouchData pData = arr.getAt(i) as RrxBodyTouchData;
						if (pData == null || pData.mPlane == null)
							continue;
						XYZ planePlanePoint = null;
						using (RrxTolerance normalTolerance = new RrxTolerance(0.0001))
						{
							// The transform turns the face's plane into the XY plane about the
							// plane's direction (its line with XY, or X for a horizontal face).
							pData.mTransform = Transform.Identity;
							double dAngle = XYZ.BasisZ.AngleTo(pData.mPlane.Normal);
							if (RrxUtilDb.isEqual(pData.mPlane.Normal.Z, 0.0))
							{
								Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
								pData.mPlaneDirection = RrxBody.getPlanesIntersectionVector(pData.mPlane, plane, ref planePlanePoint);
							}
							else if (RrxUtilDb.isEqual(Math.Abs(pData.mPlane.Normal.Z), 1.0))
							{
								pData.mPlaneDirection = XYZ.BasisX;
							}
							if (!RrxUtilDb.isEqual(dAngle, 0.0) && !RrxUtilDb.isEqual(dAngle, Math.PI))
							{
								if (pData.mPlaneDirection != null && RrxUtil.compare(pData.mPlaneDirection, XYZ.Zero) != CompareStatus.kEquals)
									pData.mTransform = Transform.CreateRotationAtPoint(pData.mPlaneDirection, dAngle, XYZ.Zero);
							}
							// All curves of the profiles are coplanar, so one end point gives the elevation.
							if (pData.mCurves1.Size > 0 && pData.mCurves1[0].Size > 0 && pData.mCurves1[0][0] != null)
								pData.mdProjectedElevation = pData.mCurves1[0][0].GetEndPoint(0).Z;
							double dProjectedElevation = 0.0;
							pData.getProjectedGeometry(ref dProjectedElevation, ref pData.mProfile);
						}
						if (pData.mProfile != null)
						{
							pData.mProfile.makeAllExteriorRingsNonVoid();
							if (pData.mProfile.isSelfIntersecting())
								pData.mProfile.validateSelfIntersecting2();
						}
						status = pData.get3DCurves(profileCurves);
						foreach (CurveArray curveArray in profileCurves)
						{
							if (curveArray != null)
								curveArrArray.Append(curveArray);
						}
						profileCurves.Clear();
					}
				}
				arr.deleteAll();
			}
			return status;
		}
	}
}
