/*
 * Wraps one Revit Solid together with caches derived from it: the face array, per-face curve
 * loops, an axis-aligned box and an oriented box. These caches are filled lazily and are dropped
 * whenever the solid is replaced or changed in place, through setSolidNoCheck, reset or boolOper2.
 * On top of that body the class offers interference tests, boolean operations, extrusions, curve
 * and plane queries, UV profiles and an oriented-bounding-box search. The interference tests are
 * layered: bodyInterfere3 calls bodyInterfere2, which calls bodyInterfere, and each level adds a
 * fallback check. setSolid is the shared entry point for new geometry: it turns zero-volume shells
 * into thin solids unless the static flag mSetMembraneSolid is cleared. Update tracking through
 * BrxIUpdater marks the body stale, passes staleness up to a parent and reloads the solid from an
 * element.
 */
using System;
using System.Collections.Generic;

using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxDataManagers;

using Autodesk.Revit.DB;

namespace Jalranix.BrxGeometry
{
  public partial class BrxSolid : IComparable, BrxIUpdater, IDisposable
  {
    /// <summary>
    /// Read back by getUpdateStatus; update sets it to kUpdated only when loading the element's
    /// solid succeeds.
    /// </summary>
    protected UpdateStatus mUpdateStatus;

    /// <summary>
    /// Parent that setUpdateStatus marks kNotUpdated when this body goes stale.
    /// </summary>
    protected BrxIUpdater mUpdateParent = null;

    /// <summary>
    /// The current body. Every cached field below is derived from it and is cleared whenever it is
    /// replaced.
    /// </summary>
    private Solid mSolid = null;

    /// <summary>
    /// Zero-volume shell handed to setSolid when it thickened a membrane; destroy disposes it.
    /// </summary>
    private Solid mMembraneSolid = null;

    /// <summary>
    /// Filled on demand by getFaceArray from mSolid.Faces and set back to null when the solid
    /// changes.
    /// </summary>
    private FaceArray mFaceArray = null;

    /// <summary>
    /// Readonly, so it is reset in place rather than replaced; Dispose(bool) releases it last.
    /// </summary>
    private readonly BrxBoundingBoxXYZ mBoundingBox;

    /// <summary>
    /// Built lazily by the OrientedBoundingBox getter; disposed and nulled whenever the solid
    /// changes.
    /// </summary>
    private BrxCurveVectorBox mOrientedBoundingBox = null;

    /// <summary>
    /// One CurveArrArray per face, in face-array order, built by getSolidCurves while the list is
    /// empty.
    /// </summary>
    private readonly List<CurveArrArray> mSolidCurves;

    /// <summary>
    /// Set to true by setSolid when it thickens a zero-volume shell into a solid.
    /// </summary>
    private bool mIsMembrane = false;

    /// <summary>
    /// Static, so it is shared by every instance. setSolid clears it while thickening, so any
    /// setSolid call made during that work, on any body, stores zero-volume input directly instead
    /// of starting another thickening.
    /// </summary>
    private static bool mSetMembraneSolid = true;

    /// <summary>
    /// Releases the membrane shell and the oriented box only; mSolid and the face array are
    /// released by reset, not here.
    /// </summary>
    private void destroy()
    {
      if(mMembraneSolid != null)
      {
        mMembraneSolid.Dispose();
        mMembraneSolid = null;
      }

      BrxCurveVectorBox oBox = mOrientedBoundingBox;
      if(null != oBox)
      {
        oBox.Dispose();

        mOrientedBoundingBox = null;
      }
    }

    virtual public UpdateStatus getUpdateStatus()
    {
      return mUpdateStatus;
    }

    /// <summary>
    /// Only kNotUpdated is passed upward, and only to a parent that isn't already kNotUpdated, so
    /// invalidating a body repeatedly doesn't keep re-notifying a stale parent. Any other status is
    /// stored locally only.
    /// </summary>
    virtual public void setUpdateStatus(UpdateStatus status)
    {
      mUpdateStatus = status;

      BrxIUpdater oUpdater = mUpdateParent;
      if ((null != oUpdater) && (status == UpdateStatus.kNotUpdated))
      {
        if (oUpdater.getUpdateStatus() != UpdateStatus.kNotUpdated)
        {
          mUpdateParent.setUpdateStatus(UpdateStatus.kNotUpdated);
        }
      }
    }

    /// <summary>
    /// Rejects a context without an element id. Otherwise it loads the element's solid through the
    /// getSolid(Element) overload and leaves mUpdateStatus unchanged when that returns anything but
    /// kOk.
    /// </summary>
    virtual public ResultStatus update(BrxUpdateContextData updateContext)
    {
      if (updateContext.ElementId == null)
        return ResultStatus.kInvalidInput;

      var oElem = BrxElementId.getElement(updateContext.ElementId);

      // The body is up to date once it holds the element's solid.
      ResultStatus status = getSolid(oElem);
      if (status == ResultStatus.kOk)
        mUpdateStatus = UpdateStatus.kUpdated;
      return status;
    }

    virtual public BrxIUpdater getUpdateParent()
    {
      return mUpdateParent;
    }

    virtual public void setUpdateParent(BrxIUpdater updater)
    {
      mUpdateParent = updater;
    }

    /// <summary>
    /// Returns 0 only when both bodies hold solids and Solid.Equals reports them equal; every other
    /// case, including nulls and other types, returns 1. It therefore works as an equality test,
    /// not an ordering, and op_Assign uses it that way.
    /// </summary>
    virtual public int CompareTo(object obj)
    {
      if (null == mSolid)
        return 1;
      if (null == obj)
        return 1;

      BrxSolid oSolid = obj as BrxSolid;
      if (null == oSolid)
        return 1;

      if (null == oSolid.mSolid)
        return 1;

      return !mSolid.Equals(oSolid.mSolid) ? 1 : 0;
    }

    /// <summary>
    /// The source must hold a solid. If it holds the same solid, nothing is copied and the result
    /// is kOk. Otherwise this body's solid is disposed first and a copy of the source, made with
    /// the source's bounding box, is stored through setSolid. If the copy fails or setSolid rejects
    /// it, mSolid stays null and the result is kInvalidInput.
    /// </summary>
    public ResultStatus op_Assign(BrxSolid solid)
    {
      if (null == solid)
        return ResultStatus.kInvalidInput;

      if (null == solid.mSolid)
        return ResultStatus.kInvalidInput;

      if (0 == CompareTo(solid))
        return ResultStatus.kOk;

      if (null != mSolid)
      {
        mSolid.Dispose();

        mSolid = null;
      }

      var oSolid = copySolid(solid.mSolid, solid.BoundingBox);
      setSolid(oSolid);

      return (null != mSolid) ? ResultStatus.kOk : ResultStatus.kInvalidInput;
    }

    /// <summary>
    /// Builds a new body around a copy of this solid; returns null when there is nothing to copy.
    /// </summary>
    public BrxSolid clone()
    {
      var oSolid = new BrxSolid();
      if (null == oSolid)
        return null;

      var oSolid2 = copySolid(mSolid, BoundingBox);
      if (null == oSolid2)
        return null;

      oSolid.setSolid(oSolid2);

      return oSolid;
    }

    public Solid getSolid()
    {
      return mSolid;
    }

    /// <summary>
    /// Transforms mSolid by reusing the element's own GeometryElement. The element's geometry is
    /// fetched with the manager's options, its contents are replaced with mSolid alone, and
    /// GetTransformed then yields a transformed copy whose first Solid becomes the new body.
    /// </summary>
    public ResultStatus applyTransform(Element elem, Transform transform)
    {
      if (null == mSolid)
        return ResultStatus.kInvalidInput;

      if (null == transform)
        return ResultStatus.kInvalidInput;

      if (null == elem)
        return ResultStatus.kInvalidInput;

      Options oGeoOptions = BrxBodyManager.instance().getGeometryOptions();
      if (null == oGeoOptions)
        return ResultStatus.kInvalidInput;

      GeometryElement oGeometryElement = elem.get_Geometry(oGeoOptions);
      if (null == oGeometryElement)
        return ResultStatus.kInvalidInput;

      IEnumerator<GeometryObject> oIt = oGeometryElement.GetEnumerator();
      if (null == oIt)
        return ResultStatus.kInvalidInput;

      Type oType = oIt.GetType();
      if (null == oType)
        return ResultStatus.kInvalidInput;

      // Reaches the enumerator's non-public instance field "list" by reflection. The cast yields
      // null, and so kInvalidInput, when that field isn't a List<GeometryObject>.
      var oList = oType.InvokeMember("list", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetField, null, oIt, null) as List<GeometryObject>;
      if (null == oList)
        return ResultStatus.kInvalidInput;

      // Clearing and refilling the list changes the GeometryElement itself, so GetTransformed sees
      // only this solid and none of the element's other geometry.
      oList.Clear();
      oList.Add(mSolid);
      oGeometryElement = oGeometryElement.GetTransformed(transform);

      if (null == oGeometryElement)
        return ResultStatus.kInvalidInput;

      oIt = oGeometryElement.GetEnumerator();
      if (null == oIt)
        return ResultStatus.kInvalidInput;

      // Takes the first object whose exact type is Solid. If there is none, mSolid is left
      // unchanged and the method still returns kOk.
      oIt.Reset();
      while (oIt.MoveNext())
      {
        var oItem = oIt.Current;

        if (null == oItem)
          continue;

        if (oItem.GetType() != typeof(Solid))
          continue;

        setSolid(oItem as Solid);

        break;
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Slices with the flag set to true and discards the second output body.
    /// </summary>
    public ResultStatus slice(Curve curve, XYZ normal, ref BrxSolid solid)
    {
      BrxSolid oSolid2 = null;
      return slice(curve, normal, true, ref solid, ref oSolid2);
    }

    /// <summary>
    /// Copies a null body as null; otherwise copies its solid using its cached bounding box.
    /// </summary>
    public static Solid copySolid(BrxSolid solid)
    {
      if (null == solid)
        return null;

      return copySolid(solid.mSolid, solid.BoundingBox);
    }

    /// <summary>
    /// Passes a null bounding box to the two-argument copy.
    /// </summary>
    public static Solid copySolid(Solid pSolid)
    {
      BrxBoundingBoxXYZ oBox = null;
      return copySolid(pSolid, oBox);
    }

    /// <summary>
    /// Overload that throws away the vertices where the minimum distance occurs.
    /// </summary>
    public ResultStatus getMinimumDistance(BrxSolid body, ref double dMinDistance)
    {
      var oVertices = new List<XYZ>();
      return getMinimumDistance(body, ref dMinDistance, oVertices);
    }

    /// <summary>
    /// Intersects the two solids. A result with volume above 1e-9 counts as interfering. A result
    /// with almost no volume counts as touching when the minimum distance is below 1e-6. If there
    /// is no intersection solid at all, including when this body has no solid, the result is
    /// kBodiesDoNotInterfere. An exception from the boolean, for example from a null body, is
    /// returned as kNotExecutable.
    /// </summary>
    public ResultStatus bodyInterfere(BrxSolid body, ref BrxBodyInterferenceType intType)
    {
      Solid oSolid = null;
      try
      {
        Solid oSolid2 = mSolid;
        if (null != oSolid2)
        {
          oSolid = BooleanOperationsUtils.ExecuteBooleanOperation(oSolid2, body.mSolid, BooleanOperationsType.Intersect);
        }
      }
      catch (Exception)
      {
        return ResultStatus.kNotExecutable;
      }

      if (null != oSolid)
      {
        if (oSolid.Volume > 1e-9)
        {
          intType = BrxBodyInterferenceType.kBodiesInterfere;
          return ResultStatus.kOk;
        }

        var oVertices = new List<XYZ>();

        double dist = 0;
        // Only the distance is used; the returned status and the collected vertices are ignored.
        getMinimumDistance(body, ref dist, oVertices);
        if (dist < 1e-06)
        {
          intType = BrxBodyInterferenceType.kBodiesTouch;
          return ResultStatus.kOk;
        }
      }

      intType = BrxBodyInterferenceType.kBodiesDoNotInterfere;
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Same thresholds as the ref overload, but an exception from the boolean is swallowed and the
    /// result falls through to kBodiesDoNotInterfere.
    /// </summary>
    public BrxBodyInterferenceType bodyInterfere(BrxSolid body)
    {
      Solid os = null;

      try
      {
        if (mSolid != null)
        {
          os = BooleanOperationsUtils.ExecuteBooleanOperation(mSolid, body.mSolid, BooleanOperationsType.Intersect);
        }
      }
      catch (Exception)
      {
      }

      if (os != null)
      {
        if (os.Volume > 1e-09)
        {
          return BrxBodyInterferenceType.kBodiesInterfere;
        }

        var list = new List<XYZ>();

        double distance = 0;

        getMinimumDistance(body, ref distance, list);

        if (distance < 1e-06)
        {
          return BrxBodyInterferenceType.kBodiesTouch;
        }
      }

      return BrxBodyInterferenceType.kBodiesDoNotInterfere;
    }

    /// <summary>
    /// Fallback check for two bodies that bodyInterfere reports as separate. It applies only when
    /// both volumes exceed 1e-6 and the centroids are less than 1.0 apart, for example 0.4 apart.
    /// </summary>
    public BrxBodyInterferenceType bodyInterfere2(BrxSolid body)
    {
      BrxBodyInterferenceType oRes = bodyInterfere(body);

      if (oRes == BrxBodyInterferenceType.kBodiesDoNotInterfere)
      {
        if ((null != this) && BrxUtilDb.isBigger(Volume, 1e-06) && (null != body) && BrxUtilDb.isBigger(body.Volume, 1e-06))
        {
          var pt1 = Centroid;
          var pt2 = body.Centroid;

          if ((null != pt1) && (null != pt2))
          {
            bool equal2 = pt1.DistanceTo(pt2) < 1.0;

            if (equal2)
            {
              // The larger body by volume becomes oSolid1; on equal volumes the argument body is
              // chosen.
              BrxSolid oSolid1, oSolid2;
              if (Volume > body.Volume)
              {
                oSolid1 = this;
                oSolid2 = body;
              }
              else
              {
                oSolid1 = body;
                oSolid2 = this;
              }

              var oBox = oSolid2.BoundingBox;

              BrxSolid tempSolid = null;

              BrxSolid oRemSolid = null;

              Line line;

              // Cuts the larger body along a line in X through the smaller body's box Max with
              // normal -Y. The remainder is then cut again through Min with normal +Y, which
              // confines it to the smaller body's Y span.
              line = Line.CreateBound(oBox.Max, oBox.Max + XYZ.BasisX);

              oSolid1.slice(line, -XYZ.BasisY, false, ref oRemSolid, ref tempSolid);

              if (null != oRemSolid)
              {
                if (BrxUtilDb.isBigger(oRemSolid.Volume, 1e-06))
                {
                  line = Line.CreateBound(oBox.Min, oBox.Min + XYZ.BasisX);

                  oRemSolid.slice(line, XYZ.BasisY, false, ref oRemSolid, ref tempSolid);

                  if (null != oRemSolid)
                  {
                    // The remainder counts as the smaller body when its centroid is within 1e-2 of
                    // the smaller body's centroid and its volume and surface area are each within
                    // 0.1 of the smaller body's values.
                    if (BrxUtilDb.isBigger(oRemSolid.Volume, 1e-06) && (oRemSolid.Centroid.DistanceTo(oSolid2.Centroid) < 1e-02) && (Math.Abs(oRemSolid.Volume - oSolid2.Volume) < 1e-01) && (Math.Abs(oRemSolid.SurfaceArea - oSolid2.SurfaceArea) < 1e-01))
                    {
                      return BrxBodyInterferenceType.kBodiesInterfere;
                    }
                  }
                }
              }
            }
          }
        }
      }

      return oRes;
    }

    /// <summary>
    /// Second fallback on top of bodyInterfere2. When still no interference is found and both
    /// volumes exceed 1e-6, it reports interference if either centroid lies inside the other body.
    /// A kBodiesTouch result passes through unchanged.
    /// </summary>
    public BrxBodyInterferenceType bodyInterfere3(BrxSolid body)
    {
      BrxBodyInterferenceType oRes = bodyInterfere2(body);

      if (oRes == BrxBodyInterferenceType.kBodiesDoNotInterfere)
      {
        if ((null != this) && BrxUtilDb.isBigger(Volume, 1e-06) && (null != body) && BrxUtilDb.isBigger(body.Volume, 1e-06))
        {
          if (isPointInsideSolid(body.Centroid) || body.isPointInsideSolid(Centroid))
          {
            return BrxBodyInterferenceType.kBodiesInterfere;
          }

          return BrxBodyInterferenceType.kBodiesDoNotInterfere;
        }
      }

      return oRes;
    }

    /// <summary>
    /// True as soon as one face's Intersect result with the curve is anything but Disjoint; false
    /// for a null curve or when there are no faces.
    /// </summary>
    public bool intersectsCurve(Curve curve)
    {
      var oFaceArray = getFaceArray();

      if (null == curve)
        return false;

      if (null == oFaceArray)
        return false;

      foreach (Face item in oFaceArray)
      {
        if (null == item)
          continue;

        if (item.Intersect(curve) != SetComparisonResult.Disjoint)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Collects every face-curve intersection point and keeps two of them, trying to hold the pair
    /// that lies farthest apart. Both outputs are null when nothing intersects, and point2 stays
    /// null when only one point is found; the result is kOk either way.
    /// </summary>
    public ResultStatus intersectWithCurve(Curve curve, ref XYZ point1, ref XYZ point2)
    {
      var oFaceArray = getFaceArray();

      var oResultArray = (IntersectionResultArray) null;

      var dist = 0.00;

      if (null == curve)
        return ResultStatus.kInvalidInput;

      if (null == oFaceArray)
        return ResultStatus.kInvalidInput;

      point1 = null;
      point2 = null;

      foreach (Face item in oFaceArray)
      {
        if (null == item)
          continue;

        oResultArray = null;

        item.Intersect(curve, out oResultArray);

        if (null == oResultArray)
          continue;

        foreach (IntersectionResult intersection in oResultArray)
        {
          if (null == intersection)
            continue;

          if (null == intersection.XYZPoint)
            continue;

          if (null == point1)
          {
            point1 = intersection.XYZPoint;
          }
          else if (null == point2)
          {
            var tempP = intersection.XYZPoint;
            point2 = tempP;

            dist = point1.DistanceTo(tempP);
          }
          else
          {
            // Example: point1 = (0,0,0) and point2 = (1,0,0), so dist = 1. A new point (3,0,0)
            // gives dist1 = 3 and dist2 = 2. Their sum of 5 exceeds 1 and dist1 is larger, so
            // point2 becomes (3,0,0) and dist becomes 3. A point lying on the segment between the
            // pair has dist1 + dist2 equal to dist and is skipped.
            var dist1 = point1.DistanceTo(intersection.XYZPoint);
            var dist2 = point2.DistanceTo(intersection.XYZPoint);

            if (BrxUtilDb.isBigger(dist2 + dist1, dist))
            {
              if (BrxUtilDb.isBigger(dist1, dist2))
              {
                dist = dist1;
                point2 = intersection.XYZPoint;
              }
              else
              {
                dist = dist2;
                point1 = intersection.XYZPoint;
              }
            }
          }
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Finds the edge endpoints with the smallest distance to the plane, measured from each point
    /// to its projection. Points within tolerance of the current minimum are appended, and a
    /// strictly smaller distance clears the list first. A vertex shared by several edges can
    /// therefore appear more than once. dDist is written only when the list is empty or a smaller
    /// distance is found, so a caller that passes a non-empty list must also pass its matching
    /// distance.
    /// </summary>
    public ResultStatus closestPointsToPlane(Plane plane, ref double dDist, ref List<XYZ> verticesAtMinDistance)
    {
      if (null == plane)
        return ResultStatus.kInvalidInput;

      XYZ pt;

      double dTemp, t;

      foreach (Edge item in mSolid.Edges)
      {
        if (null == item)
          continue;

        // The double counter takes only the values 0 and 1, so each edge is evaluated at its two
        // ends of the normalized parameter range.
        for (t = 0; t <= 1; t++)
        {
          pt = item.Evaluate(t);

          var ptProj = BrxGeometryUtils.projectPointOnPlane(pt, plane);

          dTemp = pt.DistanceTo(ptProj);

          if (verticesAtMinDistance.Count == 0)
          {
            verticesAtMinDistance.Add(pt);

            dDist = dTemp;
          }
          else if (BrxUtilDb.isEqual(dTemp, dDist))
          {
            verticesAtMinDistance.Add(pt);
          }
          else if (BrxUtilDb.isSmaller(dTemp, dDist))
          {
            verticesAtMinDistance.Clear();

            verticesAtMinDistance.Add(pt);

            dDist = dTemp;
          }
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Casts a vertical line through pt, of total length BoundingBox.MinMaxDistance and centred on
    /// pt, and keeps one face hit with that face's normal. bIsUp is constant, so the test reduces
    /// to bTop == (Z &gt; zFarLim). For bTop the limit starts 1 below the box bottom and rises with
    /// each accepted hit, so the highest hit is kept. Otherwise the limit starts 1 above the box
    /// top and falls, so the lowest hit is kept. Example, bTop with hits at Z=2 and Z=5: 5 wins in
    /// either order. Both outputs stay null when pt is null or the line hits nothing.
    /// </summary>
    public void getVerticalProjection(bool bTop, XYZ pt, ref XYZ projPt, ref XYZ projNorm)
    {
      bool bIsUp = true;

      double zLim;

      if (bTop)
        zLim = BoundingBox.Min.Z - 1;
      else
        zLim = BoundingBox.Max.Z + 1;

      double zFarLim = zLim;

      var oResultArray = (IntersectionResultArray) null;

      projPt = null;

      projNorm = null;

      if (null != pt)
      {
        double height = BoundingBox.MinMaxDistance * 0.5;

        var oLine = (Line) null;

        BrxGeometryUtils.createNewLine(pt + XYZ.BasisZ * height, pt - XYZ.BasisZ * height, ref oLine);

        foreach (Face item in getFaceArray())
        {
          if (null == item)
            continue;

          oResultArray = null;

          item.Intersect(oLine, out oResultArray);

          if (null == oResultArray)
            continue;

          foreach (IntersectionResult intersection in oResultArray)
          {
            if (null == intersection)
              continue;

            if (null == intersection.XYZPoint)
              continue;

            if (null == intersection.UVPoint)
              continue;

            if ((bTop == bIsUp) == (intersection.XYZPoint.Z > zFarLim))
            {
              var deriv = item.ComputeDerivatives(intersection.UVPoint);

              if (null != deriv)
              {
                projPt = intersection.XYZPoint;

                // The third basis vector of the face derivatives at the hit is returned as the
                // normal.
                projNorm = deriv.BasisZ;

                zFarLim = projPt.Z;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Applies a boolean to mSolid in place. BrxBoolOperType is cast straight to
    /// BooleanOperationsType, so their numeric values must match.
    /// </summary>
    public ResultStatus boolOper2(BrxSolid solid, BrxBoolOperType boolOper)
    {
      if (null == solid)
        return ResultStatus.kInvalidInput;

      try
      {
        if ((null != mSolid) && (null != solid.mSolid))
        {
          // Element geometry is replaced by a copy first, so the in-place operation works on a
          // free-standing solid rather than the element's own geometry.
          if (mSolid.IsElementGeometry)
            setSolid(null != this ? copySolid(mSolid, BoundingBox) : null);

          BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(mSolid, solid.mSolid, (BooleanOperationsType) boolOper);
        }
      }
      catch (Exception)
      {
        // A failed unite is ignored and handled below like a success. Any other failed operation
        // clears the caches and returns kNotExecutable.
        if (boolOper != BrxBoolOperType.kBoolOperUnite)
        {
          var oFaceArray = mFaceArray;

          if (null != oFaceArray)
          {
            oFaceArray.Dispose();
            mFaceArray = null;
          }

          mBoundingBox.reset();

          var oOBB = mOrientedBoundingBox;
          if (null != oOBB)
          {
            oOBB.Dispose();
            mOrientedBoundingBox = null;
          }

          mSolidCurves.Clear();

          return ResultStatus.kNotExecutable;
        }
      }

      // Uniting into an empty body adopts a copy of the other solid. In every other case the solid
      // may have changed in place, so all derived caches are dropped.
      if ((null == mSolid) && (boolOper == BrxBoolOperType.kBoolOperUnite) && (null != solid.mSolid))
      {
        setSolid(null != solid ? copySolid(solid.mSolid, solid.BoundingBox) : null);
      }
      else
      {
        var oFaceArray = mFaceArray;
        if (null != oFaceArray)
        {
          oFaceArray.Dispose();
          mFaceArray = null;
        }

        mBoundingBox.reset();

        var oOBB = mOrientedBoundingBox;
        if (null != oOBB)
        {
          oOBB.Dispose();
          mOrientedBoundingBox = null;
        }

        mSolidCurves.Clear();
      }

      return ResultStatus.kOk;
    }

    public ResultStatus extrude(BrxGeRing ring, XYZ extrusionVector, double elevation)
    {
      var oArr = new CurveArray();

      if (null == ring)
        return ResultStatus.kInvalidInput;

      if (null == oArr)
        return ResultStatus.kInvalidInput;

      // Converts the ring to one curve array and extrudes it.
      var oRes = ring.getCurves(oArr);
      if (oRes != ResultStatus.kOk)
        return oRes;

      return extrude(oArr, extrusionVector, elevation);
    }

    public ResultStatus extrude(BrxGeProfile profile, XYZ extrusionVector, double elevation)
    {
      var oArrArr = new CurveArrArray();

      if (null == profile)
        return ResultStatus.kInvalidInput;

      if (null == oArrArr)
        return ResultStatus.kInvalidInput;

      // Converts every ring of the profile into a CurveArrArray and extrudes them together.
      var oRes = profile.getCurves(oArrArr);
      if (oRes != ResultStatus.kOk)
        return oRes;

      return extrude(oArrArr, extrusionVector, elevation);
    }

    public ResultStatus extrude(CurveArrArray arr, XYZ extrusionVector, double zOffset)
    {
      return extrude(arr, extrusionVector, zOffset, true, false);
    }

    public ResultStatus extrude(List<XYZ> xyzArray, XYZ extrusionVector)
    {
      return extrude(xyzArray, extrusionVector, true);
    }

    public ResultStatus extrude(CurveArray arr, XYZ extrusionVector, double zOffset)
    {
      return extrude(arr, extrusionVector, zOffset, true, false);
    }

    /// <summary>
    /// Extrudes each boundary loop into its own temporary body and unites it into this one. The
    /// returned status is that of the last loop processed, so an earlier failure can be overwritten
    /// by a later success. An empty list returns kOk and changes nothing.
    /// </summary>
    public ResultStatus extrude(IList<IList<BoundarySegment>> bsaa, XYZ extrusionVector, double zOffset)
    {
      var oRes = ResultStatus.kOk;

      foreach (IList<BoundarySegment> item in bsaa)
      {
        if (null == item)
          continue;

        var oSolid = new BrxSolid();

        oRes = oSolid.extrude(item, extrusionVector, zOffset);

        if (null == oSolid)
          continue;

        if (oRes == ResultStatus.kOk)
          oRes = boolOper2(oSolid, BrxBoolOperType.kBoolOperUnite);

        oSolid.Dispose();
      }

      return oRes;
    }

    /// <summary>
    /// Gathers the non-null curves of the segments into one CurveArray and extrudes them; the array
    /// is disposed on both the normal and the exceptional path.
    /// </summary>
    public ResultStatus extrude(IList<BoundarySegment> bsa, XYZ extrusionVector, double zOffset)
    {
      var oArr = null as CurveArray;

      var oRes = default(ResultStatus);

      var oCA = new CurveArray();

      var bDone = false;

      try
      {
        oArr = oCA;

        foreach (BoundarySegment item in bsa)
        {
          var oCurve = item.GetCurve();

          if (null != oCurve)
          {
            oArr.Append(oCurve);
          }
        }

        oRes = extrude(oArr, extrusionVector, zOffset);

        bDone = true;
      }
      finally
      {
        if (!bDone)
        {
          oArr.Dispose();
        }
      }

      oArr.Dispose();

      return oRes;
    }

    /// <summary>
    /// Extrudes each profile ring separately, adds each resulting solid to individualSolids when
    /// that list is given, and unites them in ring order into this body.
    /// </summary>
    public ResultStatus extrudeUnite(BrxGeProfile profile, XYZ extrusionVector, XYZ originalPosition, double elevation, List<Solid> individualSolids)
    {
      var oRes = ResultStatus.kOk;

      if (null == profile)
        return ResultStatus.kInvalidInput;

      Transform oTransform2 = null;

      // An elevation of 1e-7 or more in size becomes a translation along the normalized extrusion
      // direction, applied to every curve of each ring.
      if (Math.Abs(elevation) > 1e-07)
      {
        oTransform2 = Transform.CreateTranslation(extrusionVector.Normalize() * elevation);
      }

      var oArr = new List<Solid>();

      try
      {
        oArr.Clear();

        for (int i = 0; i < profile.RingCount; i++)
        {
          var oArr2 = new List<Curve>();

          profile[i].getCurves(oArr2);

          var pointZero = XYZ.Zero;

          XYZ center = null;

          var cnt = 0;

          var count = oArr2.Count;

          for (int j = 0; j < count; j++)
          {
            var oCurve = oArr2[j];

            if (null != oTransform2)
            {
              oCurve = oCurve.CreateTransformed(oTransform2);

              oArr2[j] = oCurve;
            }

            // The ring centre is an arc's centre when the ring has fewer than three curves and the
            // first curve is an arc. Otherwise it is the mean of the bound curves' start points.
            // Example: a square with corners (0,0), (2,0), (2,2) and (0,2) sums to (4,4) over 4
            // points, giving (1,1).
            if (null == center)
            {
              if (count < 3)
              {
                var oArc = oCurve as Arc;
                if (null != oArc)
                {
                  center = oArc.Center;
                }
              }

              if (oCurve.IsBound)
              {
                pointZero += oCurve.GetEndPoint(0);
                cnt++;
              }
            }
          }

          if ((null == center) && (cnt > 0))
          {
            center = pointZero / cnt;
          }

          // For a non-vertical extrusion, the ring is rotated about the axis extrusionVector × Z
          // through its centre by the angle between the two directions. It is then moved so its
          // centre lands on originalPosition, and the elevation shift is applied again.
          if (!BrxGeometryUtils.isVectorsParallel(XYZ.BasisZ, extrusionVector))
          {
            var oTransform = (Transform) null;

            oTransform = Transform.CreateRotationAtPoint(extrusionVector.CrossProduct(XYZ.BasisZ), -extrusionVector.AngleTo(XYZ.BasisZ), center);

            if (null == oTransform)
              continue;

            oTransform = Transform.CreateTranslation(originalPosition - center) * oTransform;

            var oArr3 = new CurveArray();

            var bOK = false;
            try
            {
              for (int j = 0, size = oArr2.Count; j < size; j++)
              {
                var oCurve = oArr2[j];

                if (null == oCurve)
                  continue;

                oCurve = oCurve.CreateTransformed(oTransform);

                if (null == oCurve)
                  continue;

                if (null != oTransform2)
                {
                  oCurve = oCurve.CreateTransformed(oTransform2);
                }

                if (null != oCurve)
                {
                  oArr2[j] = oCurve;
                }
              }

              bOK = true;
            }
            finally
            {
              if (!bOK)
              {
                oArr3.Dispose();
              }
            }

            oArr3.Dispose();
          }

          var oCurveLoop = CurveLoop.Create(oArr2);

          var oArrArr = new List<CurveLoop>();

          oArrArr.Add(oCurveLoop);

          // Extrudes the closed loop along extrusionVector for a distance equal to that vector's
          // length.
          var oSolid = GeometryCreationUtilities.CreateExtrusionGeometry(oArrArr, extrusionVector, extrusionVector.GetLength());

          oArr.Add(oSolid);
        }

        if (null != individualSolids)
        {
          individualSolids.AddRange(oArr);
        }

        // A profile with no rings reaches oArr[0] on an empty list; the exception is caught below,
        // logged and returned as kNotExecutable.
        Solid oSolid2 = oArr[0];

        for (int k = 1; k < oArr.Count; k++)
        {
          var oSolid = oArr[k];

          oSolid2 = BooleanOperationsUtils.ExecuteBooleanOperation(oSolid2, oSolid, BooleanOperationsType.Union);
        }

        setSolid(oSolid2);
      }
      catch (Exception ex)
      {
        BrxUtil.dbgMessage(ex.ToString());

        return ResultStatus.kNotExecutable;
      }

      return oRes;
    }

    /// <summary>
    /// Maps the face's edge loops into the face's UV space as planar curves with U as X, V as Y and
    /// Z = 0. Lines become a single line between their projected endpoints. Any other curve becomes
    /// a polyline through up to 11 projected samples at normalized parameters 0, 0.1, … 1.0. Points
    /// that fail to project are skipped. The loops then form a profile with collinear segments
    /// joined and exterior rings made non-void.
    /// </summary>
    public ResultStatus getUVProfile(Face face, ref BrxGeProfile profile)
    {
      CurveArrArray oArrArr2 = null;

      BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, true, ref oArrArr2);

      var oArrArr = new CurveArrArray();

      foreach (CurveArray item in oArrArr2)
      {
        var oArr2 = new CurveArray();

        foreach (Curve curve in item)
        {
          if (curve.GetType() == typeof(Line))
          {
            var point2 = curve.GetEndPoint(0);
            var oXYZ = curve.GetEndPoint(1);

            var oResult2 = face.Project(point2);

            if (null == oResult2)
              continue;

            var uv2 = oResult2.UVPoint;

            if (null == uv2)
              continue;

            var oResult1 = face.Project(oXYZ);

            if (null == oResult1)
              continue;

            var uv1 = oResult1.UVPoint;

            if (null == uv1)
              continue;

            var p = new XYZ(uv2.U, uv2.V, 0);
            var p2 = new XYZ(uv1.U, uv1.V, 0);

            Line oLine = null;

            BrxGeometryUtils.createNewLine(p, p2, ref oLine);

            if (null == oLine)
              continue;

            oArr2.Append(oLine);
          }

          else
          {
            var oOld = (XYZ) null;

            var step = 0.1;

            for (double tt = 0; tt <= 10; tt++)
            {
              var xyz = curve.Evaluate(tt * step, true);

              var result = face.Project(xyz);

              if (null == result)
                continue;

              var uv = result.UVPoint;

              if (null == uv)
                continue;

              var p = new XYZ(uv.U, uv.V, 0);

              if (null != oOld)
              {
                Line line2 = null;

                BrxGeometryUtils.createNewLine(oOld, p, ref line2);

                if (null == line2)
                  continue;

                oArr2.Append(line2);
              }

              oOld = p;
            }
          }
        }

        oArrArr.Append(oArr2);
      }

      var oProfile = BrxGeProfile.createFromCurves(oArrArr);

      profile = oProfile;

      oProfile.joinCollinearSegments(false);

      profile.makeAllExteriorRingsNonVoid();

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Sums the touching area reported by getTouchingAreaOfFaces with the extra areas and the areas
    /// of extraFaces. A pair of area and curve lists is used only when both have the same length.
    /// The returned status is the one from getTouchingAreaOfFaces.
    /// </summary>
    public ResultStatus getTouchingArea(BrxSolid solid, HatchDetailLevel hatchDetails, ref double dArea, IList<CurveArrArray> faceCurvesTouching, IList<Curve> faceCurves, IList<XYZ> faceNormals, IList<CurveArrArray> extraCurves, FaceArray extraFaces)
    {
      dArea = 0;

      if (null == solid)
        return ResultStatus.kInvalidInput;

      if (null == faceCurvesTouching)
        return ResultStatus.kInvalidInput;

      if (null == faceCurves)
        return ResultStatus.kInvalidInput;

      if (null == faceNormals)
        return ResultStatus.kInvalidInput;

      if (null == extraCurves)
        return ResultStatus.kInvalidInput;

      faceCurvesTouching.Clear();
      faceCurves.Clear();
      faceNormals.Clear();
      extraCurves.Clear();

      var oAreas = new List<double>();

      var oEA = new List<double>();

      var oFC2 = new List<CurveArrArray>();

      var oEC = new List<CurveArrArray>();

      var oDL = getTouchingAreaOfFaces(solid, hatchDetails, false, oAreas, oFC2, oEA, oEC, extraFaces);

      if (oAreas.Count == oFC2.Count)
      {
        for (int i = 0; i < oFC2.Count; i++)
        {
          dArea += oAreas[i];

          faceCurvesTouching.Add(oFC2[i]);
        }
      }

      if (oEA.Count == oEC.Count)
      {
        for (int i = 0; i < oEC.Count; i++)
        {
          dArea += oEA[i];

          extraCurves.Add(oEC[i]);
        }
      }

      foreach (Face item in extraFaces)
      {
        dArea += item.Area;
      }

      XYZ pNormal = null;

      foreach (CurveArrArray item in faceCurvesTouching)
      {
        Curve oCurve = null;

        pNormal = null;

        // Gives the in-plane direction perpendicular to the first curve: its direction crossed
        // with the loop's plane normal. Example: a curve from (0,0,0) to (1,0,0) on a plane with
        // normal (0,0,1) gives (0,-1,0). Empty entries add a null curve and a null normal, so
        // faceCurves and faceNormals stay index-aligned with faceCurvesTouching.
        if (null != item && item.Size > 0 && item[0].Size > 1)
        {
          BrxGeometryUtils.getPlaneNormalFromCurves(item, ref pNormal);

          oCurve = item[0][0];

          pNormal = ((oCurve.GetEndPoint(1) - oCurve.GetEndPoint(0)).Normalize().CrossProduct(pNormal)).Normalize();
        }

        faceCurves.Add(oCurve);

        faceNormals.Add(pNormal);
      }

      return oDL;
    }

    /// <summary>
    /// Returns null when the volume is not above 1e-6. It first keeps the faces of largest area,
    /// with ties within 1e-7; for example, areas 4, 6, 6 leave both faces of area 6. Each kept face
    /// supplies candidate pairs of a curve and a normal. A box is built from each candidate and the
    /// solid, and the candidate with the smallest Height × Width × Depth is kept. The final box is
    /// rebuilt from that winning pair.
    /// </summary>
    public BrxCurveVectorBox ComputeOrientedBoundingBox2()
    {
      if (!BrxUtilDb.isBigger(Volume, 1e-06))
        return null;

      var oFaceArray = getFaceArray();

      var oFaceArr2 = new FaceArray();

      double dArea = double.MinValue;

      for (uint ii = 0; ii < oFaceArray.Size; ii++)
      {
        var oFace = oFaceArray[(int) ii];

        if (null != oFace)
        {
          if ((oFace.Area - dArea) > 1e-7)
          {
            oFaceArr2.Clear();
            oFaceArr2.Append(oFace);
            dArea = oFace.Area;
          }
          else if (Math.Abs(dArea - oFace.Area) < 1e-7)
          {
            oFaceArr2.Append(oFace);
          }
        }
      }

      double minVol = double.MaxValue;

      XYZ horizNorm = null;

      Curve longestEdge = null;

      for (uint ii = 0; ii < oFaceArr2.Size; ii++)
      {
        var oFace = oFaceArr2[(int) ii];

        if (null != oFace)
        {
          XYZ oplaneNormal = null;

          Curve oCurve = null;

          var oPFace = oFace as PlanarFace;

          if (null != oPFace)
          {
            XYZ pf_FaceNormal = oPFace.FaceNormal;

            foreach (EdgeArray edgeLoop in oFace.EdgeLoops)
            {
              foreach (Edge item in edgeLoop)
              {
                Curve curve = null;

                var oResult = BrxUtil.convertEdgeToCurve(item, oFace, ref curve);

                // A bound edge becomes a straight chord between its endpoints, with the edge
                // direction crossed with the face normal as the candidate normal.
                if (curve.IsBound)
                {
                  Line oNewLine = null;

                  BrxGeometryUtils.createNewLine(curve.GetEndPoint(0), curve.GetEndPoint(1), ref oNewLine);

                  if (null == oNewLine)
                    continue;

                  oCurve = oNewLine;

                  oplaneNormal = ((curve.GetEndPoint(1) - curve.GetEndPoint(0)).CrossProduct(pf_FaceNormal)).Normalize();
                }
                else
                {
                  var oArc = curve as Arc;

                  if (null != oArc)
                  {
                    // An unbound arc becomes a diameter through its centre along the tangent at
                    // mid-parameter, of length twice the radius, with the derivative transform's
                    // BasisY as the normal.
                    var t = curve.ComputeDerivatives(0.5, true);

                    if (null == t)
                      continue;

                    XYZ oPointTo = null;

                    var oPoint = oArc.Center + t.BasisX.Normalize() * oArc.Radius;

                    oPointTo = oArc.Center - t.BasisX.Normalize() * oArc.Radius;

                    Line oNewLine = null;

                    BrxGeometryUtils.createNewLine(oPoint, oPointTo, ref oNewLine);

                    if (null == oNewLine)
                      continue;

                    oCurve = oNewLine;

                    oplaneNormal = t.BasisY;
                  }
                }

                if (null == oplaneNormal)
                  continue;

                if (null == oCurve)
                  continue;

                var oBox = new BrxCurveVectorBox();
                bool oDone = false;
                try
                {
                  var prelimOBB = oBox;

                  prelimOBB.init(oCurve, oplaneNormal);

                  prelimOBB.add(mSolid);

                  var fBoxVol = prelimOBB.Height * prelimOBB.Width;

                  var vol = prelimOBB.Depth * fBoxVol;

                  if (minVol > vol)
                  {
                    minVol = vol;

                    longestEdge = oCurve.Clone();

                    horizNorm = oplaneNormal;
                  }

                  oDone = true;
                }
                finally
                {
                  if (!oDone)
                  {
                    oBox.Dispose();
                  }
                }

                oBox.Dispose();
              }
            }

            // Planar faces are fully handled by their edge loop, so the curved-face branches below
            // are skipped.
            continue;
          }

          var oCylindFace = oFace as CylindricalFace;

          if (null != oCylindFace)
          {
            // A cylindrical face uses its axis as the normal. The curve is a circle at the face
            // origin when both radius vectors have the same length within 1e-7, and an ellipse
            // otherwise. An ellipse that fails to build leaves oCurve null, so the candidate is
            // skipped.
            oplaneNormal = oCylindFace.Axis.Normalize();

            var v = oCylindFace.get_Radius(0);

            var firstRadius = v.GetLength();

            v = v.Normalize();

            var v2 = oCylindFace.get_Radius(1);

            var secondRadius = v2.GetLength();

            v2 = v2.Normalize();

            if (Math.Abs(firstRadius - secondRadius) < 1e-07)
            {
              var oArc = (Arc) null;

              BrxGeometryUtils.createNewArc(oCylindFace.Origin, firstRadius, 0, 2 * Math.PI, ref oArc);

              if (null == oArc)
                continue;

              oCurve = oArc;
            }
            else
            {
              var oEllipse = (Curve) null;

              try
              {
                oEllipse = Ellipse.CreateCurve(oCylindFace.Origin, firstRadius, secondRadius, v, v2, 0, 2 * Math.PI);
              }
              catch (Exception)
              {
                oEllipse = null;
              }

              oCurve = oEllipse;
            }
          }

          var oConFace = oFace as ConicalFace;

          // A conical face yields a full circle in a plane through the face origin, with normal
          // and radius derived from the half angle and the first radius vector; a failed arc skips
          // the face.
          if (null != oConFace)
          {
            var origin = oConFace.Origin;

            var axisDir = oConFace.Axis.Normalize();

            var halfAngle = oConFace.HalfAngle;

            var v = oConFace.get_Radius(0);

            var firstRadius = v.GetLength();

            var secondPoint = origin + v;

            var apex = origin + (axisDir * (Math.Tan(halfAngle) * (1 / firstRadius)));

            var height = apex.GetLength();

            var oDir = secondPoint - apex;

            var oLength = Math.Tan(halfAngle) * firstRadius;

            oDir = oDir * (oLength / (Math.Sqrt(height * height + firstRadius * firstRadius) * Math.Cos(halfAngle)));

            var tempPoint = apex + oDir;

            var planeRadius = tempPoint.GetLength();

            oDir = oDir.Negate().Normalize();

            oplaneNormal = oDir;

            var tempPlane = Plane.CreateByNormalAndOrigin(oDir, origin);

            var oArc = (Arc) null;
            try
            {
              oArc = Arc.Create(tempPlane, planeRadius, 0, 2 * Math.PI);
            }
            catch (Exception)
            {
              oArc = null;
            }

            if (null == oArc)
              continue;

            oCurve = oArc;
          }

          if (null != oplaneNormal && null != oCurve)
          {
            var box = new BrxCurveVectorBox();

            BrxCurveVectorBox prelimOBB2 = null;
            bool oDone = false;
            try
            {
              prelimOBB2 = box;

              prelimOBB2.init(oCurve, oplaneNormal);

              prelimOBB2.add(mSolid);

              var boxVol = prelimOBB2.Height * prelimOBB2.Width;

              var prodDepthHW = prelimOBB2.Depth * boxVol;

              if (minVol > prodDepthHW)
              {
                minVol = prodDepthHW;

                longestEdge = oCurve.Clone();

                horizNorm = oplaneNormal;
              }

              oDone = true;
            }
            finally
            {
              if (!oDone)
              {
                prelimOBB2.Dispose();
              }
            }

            prelimOBB2.Dispose();
          }
        }
      }

      if (null == horizNorm)
        return null;

      if (null == longestEdge)
        return null;

      var oBox2 = new BrxCurveVectorBox();

      if (null == oBox2)
        return null;

      oBox2.init(longestEdge, horizNorm);

      oBox2.add(mSolid);

      return oBox2;
    }

    /// <summary>
    /// Decides whether an element's geometry needs its transform applied. Exact type Panel or
    /// Mullion returns true at once, and exact type FamilyInstance or the structural-column
    /// category sets true. For the column, structural-framing and other-framing categories the
    /// answer is recomputed: it is true only when the geometry is a GeometryElement holding a
    /// GeometryInstance whose SymbolGeometry contains at least one object.
    /// </summary>
    public static bool getApplyTransform(Element pElem, GeometryObject geometry)
    {
      var bRes = false;

      if (null == pElem)
        return false;

      if (pElem.GetType() == typeof(Panel) || pElem.GetType() == typeof(Mullion))
      {
        return true;
      }
      else if (pElem.GetType() == typeof(FamilyInstance) || pElem.Category.Id.IntegerValue == (int) BuiltInCategory.OST_StructuralColumns)
      {
        bRes = true;
      }

      if (pElem.Category.Id.IntegerValue == (int) BuiltInCategory.OST_Columns || pElem.Category.Id.IntegerValue == (int) BuiltInCategory.OST_StructuralFraming || pElem.Category.Id.IntegerValue == (int) BuiltInCategory.OST_StructuralFramingOther)
      {
        var oGeo = geometry as GeometryElement;

        bRes = false;

        if (null == oGeo)
          return false;

        var oIt = oGeo.GetEnumerator();

        var bMatched = false;

        if (oIt.MoveNext())
        {
          while (!bMatched)
          {
            var oGeoInst = oIt.Current as GeometryInstance;

            if ((null != oGeoInst) && (null != oGeoInst.SymbolGeometry))
            {
              oGeo = oGeoInst.SymbolGeometry;

              if (null != oGeo)
              {
                var oIt2 = oGeo.GetEnumerator();

                if (oIt2.MoveNext())
                {
                  while (!bMatched)
                  {
                    bRes = true;

                    bMatched = true;

                    if (!oIt2.MoveNext())
                      break;
                  }
                }
              }
            }

            if (!oIt.MoveNext())
              break;
          }
        }
      }

      return bRes;
    }

    /// <summary>
    /// A Panel returns its own Transform. For a Mullion the transform is taken from the last valid
    /// GeometryInstance in the geometry. Then, for an element whose location yields a point (curve
    /// midpoint or location point) and that is a FamilyInstance, the last valid GeometryInstance's
    /// transform is taken again and replaces any earlier value. Other elements get null.
    /// </summary>
    public static Transform getTransform(Element pElem, GeometryElement geometry)
    {
      Transform oTransformage = null;

      if (null == pElem)
        return null;

      if (pElem.GetType() == typeof(Panel))
      {
        return ((Panel) pElem).Transform;
      }
      else if (pElem.GetType() == typeof(Mullion))
      {
        if (null == geometry)
          return null;

        var oIt = geometry.GetEnumerator();

        if (oIt.MoveNext())
        {
          GeometryInstance oGeoInst = null;

          do
          {
            oGeoInst = oIt.Current as GeometryInstance;

            if ((null != oGeoInst) && BrxGeometryUtils.isGeometryInstanceValid(oGeoInst))
            {
              oTransformage = oGeoInst.Transform;
            }
          }
          while (oIt.MoveNext());
        }
      }

      var point = (XYZ) null;

      if (null != pElem.Location)
      {
        if (pElem.Location.GetType() == typeof(LocationCurve))
        {
          var oCurve = ((LocationCurve) pElem.Location).Curve;

          if (null != oCurve)
          {
            point = oCurve.Evaluate(0.5, true);
          }
        }
        else if (pElem.Location.GetType() == typeof(LocationPoint))
        {
          var oLoc = (LocationPoint) pElem.Location;

          if (null != oLoc)
          {
            point = oLoc.Point;
          }
        }
      }

      if (null != point)
      {
        FamilyInstance oFI = pElem as FamilyInstance;

        if (null != oFI)
        {
          if (null == geometry)
            return null;

          var oIt = geometry.GetEnumerator();

          if (oIt.MoveNext())
          {
            var oGeoInst = (GeometryInstance) null;

            do
            {
              oGeoInst = oIt.Current as GeometryInstance;

              if ((null != oGeoInst) && BrxGeometryUtils.isGeometryInstanceValid(oGeoInst))
              {
                oTransformage = oGeoInst.Transform;
              }
            }
            while (oIt.MoveNext());
          }
        }
      }

      return oTransformage;
    }

    /// <summary>
    /// A body counts as valid only when it exists and its volume exceeds 1e-6.
    /// </summary>
    public static bool isValid(BrxSolid solid)
    {
      if (null == solid)
        return false;

      return BrxUtilDb.isBigger(solid.Volume, 1e-06);
    }

    /// <summary>
    /// Null input is ignored, and so is a solid with neither volume above 1e-7 nor surface area of
    /// at least 1e-7; in both cases mSolid keeps its old value. A solid with volume above 1e-7 is
    /// stored as given. A zero-volume shell is stored as given while the static flag is cleared.
    /// Otherwise it is thickened: each planar face is extruded along its normal and the pieces are
    /// united. The result is stored only if its volume exceeds 1e-6; if not, the body is still
    /// marked as a membrane but keeps its previous solid.
    /// </summary>
    public void setSolid(Solid solid)
    {
      if (null == solid)
        return;

      if (solid.Volume > 1e-07)
      {
        setSolidNoCheck(solid);
      }
      else if (!(solid.SurfaceArea < 1e-07))
      {
        if (!mSetMembraneSolid)
        {
          setSolidNoCheck(solid);
        }
        else
        {
          mSetMembraneSolid = false;

          mIsMembrane = true;

          // The original zero-thickness shape is kept so it can be released later by destroy().
          mMembraneSolid = solid;

          var thickness = 0.00328084;

          var oBody = (BrxSolid) null;

          foreach (Face face in solid.Faces)
          {
            if (null == face)
              continue;

            var item = face as PlanarFace;

            if (null == item)
              continue;

            var oTempBody = new BrxSolid();

            // Each planar face is pushed along its own normal by the fixed thickness, with no
            // offset, into a separate temporary body.
            oTempBody.extrude(face, item.FaceNormal * thickness, 0);

            if (null == oBody)
              oBody = oTempBody;
            else
              oBody.boolOper2(oTempBody, BrxBoolOperType.kBoolOperUnite);
          }

          if (null != oBody)
          {
            if (BrxUtilDb.isBigger(oBody.Volume, 1e-06))
            {
              setSolidNoCheck(oBody.mSolid);
            }
          }

          mSetMembraneSolid = true;
        }
      }
    }

    /// <summary>
    /// Stores the reference as given and drops the face array, per-face curves, axis box and
    /// oriented box. The previous solid is not disposed here; op_Assign and reset dispose it where
    /// they replace it.
    /// </summary>
    public void setSolidNoCheck(Solid solid)
    {
      if (null == solid)
        return;

      mSolid = solid;

      mFaceArray = null;

      mSolidCurves.Clear();

      mBoundingBox.reset();

      var oOBB = mOrientedBoundingBox;
      if (null != oOBB)
      {
        oOBB.Dispose();
        mOrientedBoundingBox = null;
      }
    }

    /// <summary>
    /// Caches mSolid.Faces on first use; returns null while there is no solid.
    /// </summary>
    public FaceArray getFaceArray()
    {
      if (null == mFaceArray)
      {
        var oSolid = mSolid;
        if (null != oSolid)
        {
          mFaceArray = oSolid.Faces;
        }
      }

      return mFaceArray;
    }

    /// <summary>
    /// Built only while the list is empty and a solid exists. A null face still adds an empty
    /// CurveArrArray, so index i matches face i of getFaceArray.
    /// </summary>
    public List<CurveArrArray> getSolidCurves()
    {
      if ((mSolidCurves.Count == 0) && (null != mSolid))
      {
        var oArr = getFaceArray();

        CurveArrArray curveArrArray = null;

        if (null == oArr)
          return null;

        for (int i = 0, size = oArr.Size; i < size; i++)
        {
          var oFace = oArr[i];

          curveArrArray = new CurveArrArray();

          if (null != oFace)
          {
            BrxUtil.convertEdgeArrayArrayToCurveArrayArray(oFace.EdgeLoops, oFace, true, ref curveArrArray);
          }

          mSolidCurves.Add(curveArrArray);
        }
      }

      return mSolidCurves;
    }

    /// <summary>
    /// Disposes the solid, face array and oriented box and resets the axis box and curve cache; it
    /// returns kOk in every case. The membrane shell is left for destroy.
    /// </summary>
    public ResultStatus reset()
    {
      var oOBB = mOrientedBoundingBox;

      if (null != mSolid)
      {
        mSolid.Dispose();
        mSolid = null;
      }

      var oFaceArray = mFaceArray;

      if (null != oFaceArray)
      {
        oFaceArray.Dispose();

        mFaceArray = null;
      }

      mBoundingBox.reset();

      if (null != oOBB)
      {
        oOBB.Dispose();
        mOrientedBoundingBox = null;
      }

      mSolidCurves.Clear();

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Changes the static flag for every instance; false makes setSolid keep zero-volume shells as
    /// they are.
    /// </summary>
    public static void setSetMembraneSolid(bool val)
    {
      mSetMembraneSolid = val;
    }

    /// <summary>
    /// Computed on first access. When ComputeOrientedBoundingBox2 returns null, for example for a
    /// body of volume 1e-6 or less, the computation is repeated on every access.
    /// </summary>
    public BrxCurveVectorBox OrientedBoundingBox
    {
      get
      {
        if (null == mOrientedBoundingBox)
        {
          mOrientedBoundingBox = ComputeOrientedBoundingBox2();
        }

        return mOrientedBoundingBox;
      }
    }

    public bool IsMembrane
    {
      get { return mIsMembrane; }
    }

    /// <summary>
    /// The axis-aligned box is disposed in finally, so it is released even if destroy throws.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          destroy();
        }
        finally
        {
          mBoundingBox.Dispose();
        }
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
