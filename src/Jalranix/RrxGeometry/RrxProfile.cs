/*
 * Keeps an ordered chain of Revit curves and treats it as a polyline whose vertices are found by
 * matching the shared ends of neighbouring curves, so each curve may be stored in either
 * direction. The chain is filled by copying another profile, reading elements or boundary
 * segments, or taking a curve array, and each of these replaces the previous curves.
 * getStartPoint, getPointAt and getOtherPointAt turn the chain into numbered vertices. Most other
 * methods build on them to measure lengths and angles, place points along the chain, intersect it
 * with other curves and move its end segments; the alignment methods work through offset. All
 * methods share the one curve array, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxGeometry
{
  /// <summary>
  /// Object to store the coordinates of the polygon or array of lines 
  /// of the window curtain wall. 
  /// </summary>
  public partial class RrxProfile : IDisposable
  {
    /// <summary>
    /// The only state is the ordered curves of the chain. Every init and copy method clears it
    /// before filling it, getCurves hands it out directly, and Dispose disposes it, so the profile
    /// should not be used after disposal.
    /// </summary>
    private readonly CurveArray mCurves = new CurveArray();

    /// <summary>
    /// Copies the data from another profile
    /// </summary>
    /// <param name="profile">Source profile</param>
    public ResultStatus copyFrom(RrxProfile profile)
    {
      // A null source returns kInvalidInput before anything is cleared, so the current curves
      // survive. Otherwise each source curve is cloned, so later edits to either profile don't
      // reach the other. Null curves and failed clones are dropped, which can leave this profile
      // with fewer curves than the source.
      if (profile == null)
      {
        return ResultStatus.kInvalidInput;
      }
      mCurves.Clear();
      foreach (Curve curve in profile.mCurves)
      {
        if (curve == null)
        {
          continue;
        }
        Curve curveToAdd = curve.Clone();
        if (curveToAdd == null)
        {
          continue;
        }
        mCurves.Append(curveToAdd);
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Get the profile from the given element array
    /// </summary>
    public ResultStatus initFromElements(ElementArray elArray)
    {
      // The same crv variable is passed by reference for every element. The returned status is
      // whatever the last non-null element's lookup gave, so a failure on an earlier element is
      // not reported. Elements whose lookup yields no curve are skipped.
      ResultStatus status = ResultStatus.kOk;
      Curve crv = null;
      mCurves.Clear();
      foreach (Element element in elArray)
      {
        if (element == null)
        {
          continue;
        }
        status = RrxUtil.getCurveFromElement(element, ref crv);
        if (crv == null)
        {
          continue;
        }
        mCurves.Append(crv);
      }
      return status;
    }

    /// <summary>
    /// Sets the profile from the given CurveArray
    /// </summary>
    public ResultStatus setCurves(CurveArray curveArray)
    {
      // Unlike copyFrom, the given curve objects are appended as they are, not cloned, so they
      // stay shared with the caller's array. Null entries are dropped and kOk is always returned.
      ResultStatus status = ResultStatus.kOk;
      mCurves.Clear();
      foreach (Curve crv in curveArray)
      {
        if (crv == null)
        {
          continue;
        }
        mCurves.Append(crv);
      }
      return status;
    }

    /// <summary>
    /// Get the profile from the given boundary segments
    /// </summary>
    public ResultStatus initFromBoundarySegments(IList<BoundarySegment> bsa)
    {
      //error guards
      if (bsa == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // Each segment's curve is appended in list order with no check that consecutive segments
      // touch, although the vertex queries further down depend on neighbouring curves sharing an
      // end.
      mCurves.Clear();
      foreach (BoundarySegment bs in bsa)
      {
        if (bs == null)
        {
          continue;
        }
        mCurves.Append(bs.GetCurve());
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Creates the middle profile of the current profile and the given profile
    /// </summary>
    public ResultStatus getMiddleProfile(RrxProfile exteriorProfile, ref RrxProfile middleProfile)
    {
      ////error guards
      if (exteriorProfile == null)
      {
        return ResultStatus.kInvalidInput;
      }
      // Both profiles must have the same nonzero number of curves, because curve ctr of one
      // profile is paired with curve ctr of the other.
      if (this.mCurves.Size != exteriorProfile.mCurves.Size || this.mCurves.Size <= 0)
      {
        return ResultStatus.kFail;
      }

      // The result is appended to and not cleared, so a passed-in profile keeps its existing
      // curves ahead of the new ones.
      if (middleProfile == null)
      {
        middleProfile = new RrxProfile();
      }
      if (middleProfile == null)
      {
        return ResultStatus.kInvalidInput;
      }
                 
      // point and pointExt hold the current vertex on each profile. The loop walks both chains in
      // step, each time moving to the far end of the current curve with getNextPoint, and joins
      // the midpoints of matching vertices.
      XYZ startPoint = null;
      XYZ point = null;
      XYZ pointExt = null;
      XYZ prevPoint = null;
      XYZ prevPointExt = null;
      int ctr = 0;
      ResultStatus status = ResultStatus.kOk;

      foreach (Curve thisProfileCurve in this.mCurves)
      {
        Curve exteriorProfileCurve = exteriorProfile.mCurves[ctr];
        if (thisProfileCurve == null || exteriorProfileCurve == null)
        {
          continue;
        }

        // On the first curve the walk is seeded with each profile's free start vertex and their
        // midpoint. Example: this profile's line (0,0,0)-(10,0,0) and an exterior line
        // (0,2,0)-(10,2,0) give a middle line (0,1,0)-(10,1,0).
        if (ctr == 0)
        {
          exteriorProfile.getStartPoint(ref pointExt);
          status = this.getStartPoint(ref point);
          startPoint = RrxUtil.midPoint(pointExt, point);
        }

        exteriorProfile.getNextPoint(pointExt, ctr, ref prevPointExt);
        status = this.getNextPoint(point, ctr, ref prevPoint);
        XYZ endPoint = RrxUtil.midPoint(prevPointExt, prevPoint);

        Curve curveExt = exteriorProfileCurve.Clone();
        if (curveExt == null)
        {
          continue;
        }

        // Only pairs whose exterior curve is a Line produce a segment. For other curve types
        // nothing is appended, but startPoint still advances, so the next line begins at this
        // pair's end midpoint.
        if (curveExt.GetType() == typeof(Line))
        {
          middleProfile.mCurves.Append(Line.CreateBound(startPoint, endPoint));
        }

        startPoint = endPoint;
        pointExt = prevPointExt;
        point = prevPoint;
        ctr++;
      }

      // The status comes from this profile's vertex lookups only; the exterior profile's results
      // are not checked.
      return status;
    }

    /// <summary>
    /// Returns the internal profile curve CurveArray
    /// </summary>
    public CurveArray getCurves()
    {
      // The live array is returned, not a copy, so changes made through it change this profile.
      return mCurves;
    }

    /// <summary>
    /// Gets the start point of the profile polygon
    /// </summary>
    public ResultStatus getStartPoint(ref XYZ point)
    {
      // An empty profile returns kNotImplementable and leaves point unchanged. With one curve, its
      // parameter-0 end is taken.
      if (mCurves.Size <= 0)
      {
        return ResultStatus.kNotImplementable;
      }
      else if (mCurves.Size == 1)
      {
        point = mCurves[0].GetEndPoint(0);
      }
      else
      {
        // With two or more curves, the start is the end of the first curve that is not shared with
        // the second, so this works whichever way the curves point. Example: first
        // (5,0,0)-(0,0,0), second (5,0,0)-(5,3,0): the end (0,0,0) meets neither end of the second
        // curve, so it is the start.
        if (RrxUtil.compare(mCurves[0].GetEndPoint(1), mCurves[1].GetEndPoint(0)) != CompareStatus.kEquals &&
          RrxUtil.compare(mCurves[0].GetEndPoint(1), mCurves[1].GetEndPoint(1)) != CompareStatus.kEquals)
        {
          point = mCurves[0].GetEndPoint(1);
        }
        else
        {
          point = mCurves[0].GetEndPoint(0);
        }
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Gets the next point of the profile polygon, when currentPoint is at currentCurve
    /// </summary>
    public ResultStatus getNextPoint(XYZ currentPoint, int currentCurve, ref XYZ point)
    {
      // Returns the end of curve currentCurve opposite currentPoint. If currentPoint matches
      // neither end, the parameter-0 end is returned. A null point or an index outside 0..Size-1
      // gives kFail with point unchanged.
      if (currentPoint != null && currentCurve >= 0 && currentCurve < mCurves.Size)
      {
        if (RrxUtil.compare(currentPoint, mCurves[currentCurve].GetEndPoint(0)) == CompareStatus.kEquals)
        {
          point = mCurves[currentCurve].GetEndPoint(1);
        }
        else
        {
          point = mCurves[currentCurve].GetEndPoint(0);
        }

        return ResultStatus.kOk;
      }
      else
      {
        return ResultStatus.kFail;
      }
    }

    /// <summary>
    /// Adds the profile to the model, so it can be displayed graphically
    /// </summary>
    public void debugAddToProject(Colors color, ElementArray elements)
    {
      Element ele = null;
      XYZ startIntersection = null;
      XYZ endIntersection = null;

      // Each line is drawn between vertices index and index+1 from getPointAt, so it follows the
      // chain order rather than the line's own direction. Arcs are passed as they are, and other
      // curve types add nothing. Each created element is appended to the caller's array.
      int index = 0;
      foreach (Curve crv in mCurves)
      {
        if (crv == null)
        {
          continue;
        }
        ele = null;
        this.getPointAt(index, ref startIntersection);
        this.getPointAt(index + 1, ref endIntersection);

        if (crv.GetType() == typeof(Line))
        {
          RrxUtil.addLineToProject(startIntersection, endIntersection, color, null, false, ref ele);
        }
        else if (crv.GetType() == typeof(Arc))
        {
          Arc arc = (Arc)crv;
          if (arc == null)
          {
            continue;
          }
          RrxUtil.addArcToProject(arc, color, false, ref ele);
        }

        if (ele != null)
        {
          elements.Append(ele);
        }

        index++;
      }
    }

    /// <summary>
    /// Gets the coordinates of the profile at the given index
    /// </summary>
    public ResultStatus getPointAt(int index, ref XYZ point)
    {
      // Vertices are numbered 0..Size. Vertex 0 is the free start, vertex k with 0<k<Size is the
      // point shared by curves k-1 and k, and vertex Size is the free end. Any index outside that
      // range gives kFail.
      if (index < 0 || index > mCurves.Size)
      {
        return ResultStatus.kFail;
      }
      ResultStatus status = ResultStatus.kOk;
      // A single curve has just its two ends, so index 0 or 1 is used directly as the end
      // parameter.
      if (mCurves.Size == 1)
      {
        point = mCurves[0].GetEndPoint(index);
      }
      else
      {
        // The outer vertices 0 and Size have a neighbour on one side only. They are found from the
        // nearest joint (between curves 0 and 1, or between the last two curves) by then taking
        // the other end of the outer curve.
        int i = index;
        if (index == 0)
        {
          i = 1;
        }
        else if (index == mCurves.Size)
        {
          i = mCurves.Size - 1;
        }

        // If end 1 of curve i-1 touches neither end of curve i, the joint is its end 0. Example:
        // A=(0,0,0)-(1,0,0), B=(1,1,0)-(1,0,0): A's end (1,0,0) equals B's end 1, so vertex 1 is
        // (1,0,0), and for vertex 2 the other end of B gives (1,1,0).
        if (RrxUtil.compare(mCurves[i - 1].GetEndPoint(1), mCurves[i].GetEndPoint(0)) != CompareStatus.kEquals &&
          RrxUtil.compare(mCurves[i - 1].GetEndPoint(1), mCurves[i].GetEndPoint(1)) != CompareStatus.kEquals)
        {
          point = mCurves[i - 1].GetEndPoint(0);
        }
        else
        {
          point = mCurves[i - 1].GetEndPoint(1);
        }

        if (index == 0)
        {
          status = getOtherPointAt(0, point, ref point);
        }
        else if (index == mCurves.Size)
        {
          status = getOtherPointAt(mCurves.Size - 1, point, ref point);
        }
      }
      return status;
    }

    /// <summary>
    /// Calculates the angle between three subsequent points of the profile
    /// </summary>
    public unsafe ResultStatus getAngleAt(int index, double* angle)
    {
      // Only the interior vertices 1..Size-1 have a neighbour on both sides; any other index gives
      // kFail.
      if (index < 1 || index >= mCurves.Size)
      {
        return ResultStatus.kFail;
      }


      XYZ p1 = null;
      XYZ p2 = null;
      XYZ p3 = null;
      XYZ v1 = null;
      XYZ v2 = null;

      getPointAt(index - 1, ref p1);
      getPointAt(index, ref p2);
      ResultStatus status = getPointAt(index + 1, ref p3);

      
      // The angle is between the directions from the vertex to its two neighbours and lies in
      // 0..π. Example: vertices (0,0,0),(1,0,0),(1,1,0) give v1=(-1,0,0) and v2=(0,1,0), for an
      // angle of π/2; a straight run gives π. The status returned is only that of the third
      // lookup.
      v1 = (p1 - p2).Normalize();
      v2 = (p3 - p2).Normalize();
      *angle = v2.AngleTo(v1);


      return status;
    }

    /// <summary>
    /// Gets the other point of a profile curve
    /// </summary>
    public ResultStatus getOtherPointAt(int index, XYZ refPoint, ref XYZ point)
    {
      if (index < 0 || index >= mCurves.Size)
      {
        return ResultStatus.kFail;
      }
      // If refPoint equals end 0 the result is end 1; otherwise it is end 0, even when refPoint
      // lies on neither end.
      if (RrxUtil.compare(mCurves[index].GetEndPoint(0), refPoint) == CompareStatus.kEquals)
      {
        point = mCurves[index].GetEndPoint(1);
      }
      else
      {
        point = mCurves[index].GetEndPoint(0);
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Gets the length of the profile polygon
    /// </summary>
    public double length()
    {
      // Sums the lengths of all curves, skipping null ones; an empty profile gives 0.
      double profileLength = 0.0;
      foreach (Curve crv in mCurves)
      {
        if (crv == null)
        {
          continue;
        }

        profileLength = crv.Length + profileLength;
      }

      return profileLength;
    }

    /// <summary>
    /// Get the number of steps, subsequent to the distance equal circles
    /// </summary>
    public unsafe double stepNumber(double offset, double distance, double* distLastStepPointToProfileEndPoint)
    {
      // points2 refers to the same list as points, so the count read afterwards is what getPoints
      // filled in.
      var points = new List<XYZ>();
      XYZ p = null;
      points = new List<XYZ>();
      p = null;
      List<XYZ> points2 = points;
      getPoints(offset, distance, ref points2);
      // The count includes the first point at offset, so it is one more than the number of steps
      // taken. The status of getPoints is not checked, and a failed start leaves the count at 0.
      double stepNum = points.Count;

      // The distance from the last step point to the profile's end vertex is written only when
      // both exist; otherwise the target keeps its previous value.
      getPointAt(mCurves.Size, ref p);
      if (p != null && points.Count > 0)
      {
        *distLastStepPointToProfileEndPoint = points[points.Count - 1].DistanceTo(p);
      }

      return stepNum;
    }

    public ResultStatus setLength(double offset, double distance, int distanceNumber)
    {
      double length = this.length();
      RrxUtilDb.compare(length, offset);

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Gets the arc array points around the profile
    /// </summary>
    public ResultStatus getPoints(double offset, double distance, ref List<XYZ> points)
    {
      XYZ point = null;
      IntersectionResultArray intersectionResults = null;
      List<double> distanceArray = new List<double>();
      
      int iterations = 0;
      ResultStatus status = ResultStatus.kOk;

      // The first point lies at arc length offset from the profile's start. An offset at or beyond
      // the total length finds no point and returns kInvalidInput before the list is cleared.
      this.getPointAtParam(offset, ref point);
      if (point == null)
      {
        return ResultStatus.kInvalidInput;
      }

      points.Clear();
      points.Add(point);

      // Each pass draws a full circle of radius distance around the current point, in the plane
      // through it spanned by the X and Y axes, and steps to a place where that circle crosses the
      // profile. Steps are therefore straight-line distances, not lengths along the curves. The
      // loop stops after 1000 steps, so the list holds at most 1001 points.
      do
      {
        Arc arc = Arc.Create(point, distance, 0.0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
        if (arc == null)
        {
          status = ResultStatus.kInvalidInput;
          break;
        }

        status = this.intersect(arc, ref intersectionResults, distanceArray);
        if (status != ResultStatus.kOk)
        {
          break;
        }

        if (intersectionResults == null)
        {
          status = ResultStatus.kInvalidInput;
          break;
        }
        else if (intersectionResults.Size <= 0)
        {
          break;
        }
        else if (intersectionResults.Size == 1)
        {
          // A single crossing is accepted only on the first step. On later steps the one crossing
          // is taken to be the point just left, so the walk ends.
          if (points.Count == 1)
          {
            point = intersectionResults[0].XYZPoint;
          }
          else
          {
            point = null;
          }
        }
        else
        {
          // After the first step, the first crossing is used unless it equals the point before the
          // current one, in which case the second crossing is used. Only the first two crossings
          // are looked at.
          if (points.Count > 1)
          {
            point = intersectionResults[0].XYZPoint;
            if (RrxUtil.compare(points[(points.Count - 2)], point) == CompareStatus.kEquals)
            {
              point = intersectionResults[1].XYZPoint;
            }
          }
          else
          {
            // On the first step there is no previous point, so the crossing further along the
            // profile is chosen, using the arc-length distances from intersect, so that the walk
            // moves forward.
            if (RrxUtilDb.compare(distanceArray[0], distanceArray[1]) == CompareStatus.kSmaller)
            {
              point = intersectionResults[1].XYZPoint;
            }
            else
            {
              point = intersectionResults[0].XYZPoint;
            }
          }
        }

        // Example: for a single line (0,0,0)-(10,0,0) with offset 1 and distance 3, the start is
        // (1,0,0). The first circle meets the line only at (4,0,0), and later circles give (7,0,0)
        // and (10,0,0). The circle around (10,0,0) meets only (7,0,0), so the walk stops with four
        // points.
        if (point == null)
        {
          break;
        }

        points.Add(point);
        ++iterations;
      }
      while (iterations < 1000);
      
      return status;
    }

    /// <summary>
    /// Gets the points according to the given number
    /// </summary>
    public ResultStatus getPoints(int pointNumber, ref List<XYZ> points)
    {
      // step is the total length divided by pointNumber, so points fall at arc lengths 0, step,
      // 2·step and so on up to the end, usually pointNumber+1 of them.
      double step = this.length() / pointNumber;
      double profileLengthSoFar = 0.0;
			int i = 0;
      points.Clear();

      // profileLengthSoFar holds the distance from the current curve's start to the next point,
      // and what is left past a curve's end is carried into the next curve. Example: lines of
      // length 4 and 6 with pointNumber 5 give step 2. The first curve gets distances 0, 2 and 4,
      // the carry is 6-4=2, and the second curve gets 2, 4 and 6, for six points in all.
      while (i < mCurves.Size)
      {
        double crvLen = mCurves[i].Length;
        GeometryType geomType = mCurves[i].GetType() == typeof(Line) ? GeometryType.kLine : GeometryType.kArc;

        CompareStatus compareStatus;
        double param;
        do
        {
          // Positions are normalized parameters measured from each curve's own parameter-0 end. A
          // carry larger than the whole curve puts no point on it and passes the remainder on.
          param = profileLengthSoFar / crvLen;
          compareStatus = RrxUtilDb.compare(param, 1.0);
          if (compareStatus == CompareStatus.kBigger)
          {
            break;
          }

          // When RrxUtilDb.compare reports the parameter equal to 1, it is set to exactly 1 so
          // that the curve's end point itself is evaluated.
          if (compareStatus == CompareStatus.kEquals)
          {
            param = 1.0;
          }

          var point = new RrxPoint(mCurves[i].Evaluate(param, true));
          point.setInfo((int)geomType);
          points.Add(point.Point);
          profileLengthSoFar += step;
          compareStatus = RrxUtilDb.compare(profileLengthSoFar, crvLen);
        }
        while (compareStatus == CompareStatus.kSmaller || compareStatus == CompareStatus.kEquals);

        profileLengthSoFar = profileLengthSoFar - crvLen;
        i += 1;
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// The points where curve meets the profile's curves, in the profile's order; distances,
    /// when given, gets for each point its length along the profile from the profile's start.
    /// </summary>
    public ResultStatus intersect(Curve curve, ref IntersectionResultArray result, List<double> distances)
    {
      if (curve == null)
        return ResultStatus.kInvalidInput;
      // A fresh result array is created on every call, and distances is cleared when given, so
      // nothing from earlier calls is kept.
      result = new IntersectionResultArray();
      if (distances != null)
        distances.Clear();
      double lengthSoFar = 0.0;
      foreach (Curve crv in mCurves)
      {
        IntersectionResultArray hits;
        if (crv.Intersect(curve, out hits) == SetComparisonResult.Overlap && hits != null)
        {
          foreach (IntersectionResult hit in hits)
          {
            result.Append(hit);
            if (distances != null)
            {
              // Each hit is projected back onto the profile curve to get its parameter. The
              // distance is the length of all earlier curves plus the normalized parameter times
              // this curve's length, measured from the curve's parameter-0 end.
              IntersectionResult onCurve = crv.Project(hit.XYZPoint);
              distances.Add(lengthSoFar + crv.ComputeNormalizedParameter(onCurve.Parameter) * crv.Length);
            }
          }
        }
        lengthSoFar += crv.Length;
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Interesect with one curve
    /// </summary>
    public ResultStatus intersect(Curve curve, ref IntersectionResultArray result)
    {
      return this.intersect(curve, ref result, null);
    }

    /// <summary>
    /// Get the profiles direction at the given point
    /// </summary>
    public ResultStatus getPointDirection(XYZ point, ref XYZ direction)
    {
      if (point == null)
      {
        return ResultStatus.kInvalidInput;
      }

      foreach (Curve crv in mCurves)
      {
        if (crv == null)
        {
          continue;
        }

        //project point on curve
        IntersectionResult proj = crv.Project(point);
        // The first curve the point lies on wins, so at a joint the earlier curve's direction is
        // returned. The direction is the first derivative in the curve's own parameter direction;
        // it is not normalized and not turned to follow the chain. A point on no curve gives
        // kFail.
        if (proj != null && RrxUtilDb.compare(proj.Distance, 0.0) == CompareStatus.kEquals)
        {
          Transform transform = crv.ComputeDerivatives(proj.Parameter, false);
          if (transform == null)
          {
            return ResultStatus.kInvalidInput;
          }
          direction = transform.BasisX;
          return ResultStatus.kOk;
        }
      }

      return ResultStatus.kFail;
    }

    /// <summary>
    /// Get the segment direction at the given index
    /// </summary>
    public ResultStatus getSegmentDirection(int index, ref XYZ direction)
    {
      if (index < 0 || index >= mCurves.Size)
      {
        return ResultStatus.kFail;
      }

      // For a line, the direction runs from vertex index to vertex index+1, so it follows the
      // chain even when the line is stored reversed. Other curves use the normalized tangent at
      // their parameter-0 end, in their own direction.
      if (mCurves[index].GetType() == typeof(Line))
      {
        XYZ first = null;
        getPointAt(index, ref first);
        XYZ point = null;
        getPointAt(index + 1, ref point);
        direction = (point - first).Normalize();
      }
      else
      {
        Transform transform = mCurves[index].ComputeDerivatives(0.0, true);
        if (transform == null)
        {
          return ResultStatus.kInvalidInput;
        }
        direction = transform.BasisX.Normalize();
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Gets the lenght of the profile till the given point
    /// </summary>
    public unsafe ResultStatus getPointParameter(XYZ point, double* param)
    {
      if (point == null)
      {
        return ResultStatus.kInvalidInput;
      }

      *param = 0.0;
      // The result is the sum of the lengths of the curves before the one the point lies on, plus
      // the point's distance along that curve from its parameter-0 end. If the point lies on no
      // curve, kFail is returned and the target holds the total length.
      foreach (Curve crv in this.mCurves)
      {
        if (crv == null)
        {
          continue;
        }

        //project point on curve
        IntersectionResult proj = crv.Project(point);
        if (proj != null && RrxUtilDb.compare(proj.Distance, 0.0) == CompareStatus.kEquals)
        {
          double parameterAdd = crv.ComputeNormalizedParameter(proj.Parameter) * crv.Length;
          *param = *param + parameterAdd;
          return ResultStatus.kOk;
        }

        *param = crv.Length + *param;
      }

      return ResultStatus.kFail;
    }

    /// <summary>
    /// Gets the closest point on the profile from the given one
    /// </summary>
    public ResultStatus getClosestPoint(XYZ point, ref XYZ closestPoint)
    {
      // 1E+99 is a starting value above any real distance, and the nearest projection over all
      // curves wins. With no curves, closestPoint is left as it was, yet kOk is still returned.
      double distance = 1E+99;
      foreach (Curve crv in mCurves)
      {
        if (crv == null)
        {
          continue;
        }

        //project point on curve
        IntersectionResult proj = crv.Project(point);
        if (proj != null && proj.Distance < distance)
        {
          distance = proj.Distance;
          closestPoint = proj.XYZPoint;
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Gets the bounding box with min and max U and V values of the profile, 
    /// according to its curves
    /// </summary>
    public RrxBoundingBoxUV getBox()
    {
      // The box grows to include each non-null curve; the status for each curve is not checked.
      RrxBoundingBoxUV box = new RrxBoundingBoxUV();
      if (box == null)
      {
        return null;
      }

      foreach (Curve crv in mCurves)
      {
        if (crv == null)
        {
          continue;
        }
        ResultStatus status = box.Include(crv);
      }
      return box;
    }

    /// <summary>
    /// Finds the intersection points of the passed in curves
    /// </summary>
    public static ResultStatus intersectCurves(Curve curve1, Curve curve2, List<XYZ> intersectionPoints)
    {
      if (curve1 == null)
      {
        return ResultStatus.kInvalidInput;
      }
      if (curve2 == null)
      {
        return ResultStatus.kInvalidInput;
      }
      if (intersectionPoints == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // Lines are extended to unbounded lines and arcs to full circles, so the points found can
      // lie outside the given pieces. A curve that is neither a Line nor an Arc returns
      // kInvalidInput.
      Curve curve1Unbound = RrxProfile.getUnboundCurve(curve1);
      Curve curve2Unbound = RrxProfile.getUnboundCurve(curve2);
      IntersectionResultArray intResultArray = null;
      intResultArray = null;
      if (curve1Unbound == null)
      {
        return ResultStatus.kInvalidInput;
      }
      if (curve2Unbound == null)
      {
        return ResultStatus.kInvalidInput;
      }
      curve1Unbound.Intersect(curve2Unbound, out intResultArray);
      // A null result array returns kInvalidInput and leaves the list untouched; otherwise the
      // list is cleared and refilled.
      if (intResultArray == null)
      {
        return ResultStatus.kInvalidInput;
      }

      intersectionPoints.Clear();
      foreach (IntersectionResult intResult in intResultArray)
      {
        if (intResult == null)
        {
          continue;
        }
        intersectionPoints.Add(intResult.XYZPoint);
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Offset one of the segments by the given value. The other segment is connnected with a perpendicular line.
    /// </summary>
    public ResultStatus offset(double distance, [MarshalAs(UnmanagedType.U1)] bool atStart)
    {
      // With atStart, the first curve is changed: its free end is vertex 0 and its other end is
      // vertex 1. Otherwise the last curve is changed: its free end is vertex Size and its other
      // end is vertex Size-1. Only a Line can be changed.
      int index = 0;
      Line line = null;
      XYZ endPoint = null;
      XYZ startPoint = null;
      index = 0;
      int index2;
      int i = 0;
      
      index2 = 1;
      if(mCurves.Size <= 0)
      {
        return ResultStatus.kNotImplementable;
      }
      if(!atStart)
      {
        index = mCurves.Size - 1;
        i = index + 1;
        index2 = index;
      }

      if(mCurves[index].GetType() != typeof(Line))
      {
        return ResultStatus.kNotThatKindOfElement;
      }
      line = (Line)mCurves[index];
      if(line == null)
      {
        return ResultStatus.kInvalidInput;
      }

      getPointAt(i, ref endPoint);
      ResultStatus status = getPointAt(index2, ref startPoint);

      // vector points from the kept joint out through the free end, so a positive distance
      // lengthens the segment and a negative one shortens it. Example: the last line
      // (0,0,0)-(5,0,0) with distance 2 becomes (0,0,0)-(7,0,0); with distance -5 the new end
      // lands on the joint and nothing changes.
      XYZ vector = (endPoint - startPoint).Normalize();

      // A shortening longer than the line would push the end past the joint, so kFail is returned.
      if(RrxUtilDb.isSmaller(line.Length + distance, 0.0))
      {
        return ResultStatus.kFail;
      }
      endPoint = endPoint + vector * distance;

      if (endPoint.DistanceTo(startPoint) < 0.001)
      {
        return ResultStatus.kOk;
      }

      // The new line always runs in chain order (starting at vertex 0 when atStart, ending at
      // vertex Size otherwise), and the joint stays where it was, so the neighbouring curve stays
      // connected.
      if(atStart)
      {
        line = Line.CreateBound(endPoint, startPoint);
      }
      else
      {
        line = Line.CreateBound(startPoint, endPoint);
      }
      
      if(line == null)
      {
        return ResultStatus.kInvalidInput;
      }

      mCurves[index] = line;

      return status;
    }

    /// <summary>
    /// Takes the direction from the start vertex to vertex 1, and the vector from the start vertex
    /// to the centre of the UV bounding box with z set to 0. Reports true when, by
    /// RrxUtil.getLocation, that vector lies on the same side of the first segment as
    /// RrxUtil.perpendicular of the direction. The status returned is only that of the vertex 1
    /// lookup.
    /// </summary>
    public unsafe ResultStatus isNormalTowardsInside(bool* bIsInside)
    {
      XYZ p0 = null;
      XYZ p1 = null;

      this.getStartPoint(ref p0);
      ResultStatus status = this.getPointAt(1, ref p1);

      p1 = (p1 - p0).Normalize();
      RrxBoundingBoxUV box = this.getBox();
      if (box == null)
      {
        return ResultStatus.kInvalidInput;
      }

      UV middle = box.middle();
      XYZ v = new XYZ(middle.U, middle.V, 0.0) - p0;
      XYZ v2 = v.Normalize();
      Jalranix.RrxEnums.Location location = RrxUtil.getLocation(v2, p1);
      XYZ v4 = RrxUtil.perpendicular(p1).Normalize();
      Jalranix.RrxEnums.Location perpendicularLocation = RrxUtil.getLocation(v4, p1);
      *bIsInside = location == perpendicularLocation;

      return status;
    }

    /// <summary>
    /// Alligns the profile at its start point with another profile with the same number of points
    /// </summary>
    public ResultStatus allignAtStartWith(RrxProfile referenceProfile, [MarshalAs(UnmanagedType.U1)] bool atStart)
    {
      if (referenceProfile == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // At the start, vertex 0 and segment 0 of both profiles are used; at the end, vertex Size
      // and the last segment are used.
      int index0 = atStart? 0 : referenceProfile.mCurves.Size;
      XYZ refPoint0 = null;
      referenceProfile.getPointAt(index0, ref refPoint0);

      int index = atStart ? 0 : this.mCurves.Size;
      XYZ point0 = null;
      this.getPointAt(index, ref point0);
            
      int index1 = atStart ? 0 : referenceProfile.mCurves.Size - 1;
      XYZ refDirction0 = null;
      referenceProfile.getSegmentDirection(index1, ref refDirction0);

      int index2 = atStart ? 0 : this.mCurves.Size - 1;
      XYZ direction0 = null;
      this.getSegmentDirection(index2, ref direction0);
      
      // line passes through the reference profile's end vertex at right angles to its end segment,
      // and line2 extends this profile's end segment. Their crossing is where this profile's end
      // is moved to.
      Line line = Line.CreateUnbound(refPoint0, RrxUtil.perpendicular(refDirction0));
      if (line == null)
      {
        return ResultStatus.kInvalidInput;
      }

      Line line2 = Line.CreateUnbound(point0, direction0);
      if (line2 == null)
      {
        return ResultStatus.kInvalidInput;
      }

      IntersectionResultArray intersections = null;
      line2.Intersect(line, out intersections);
      XYZ intersect = null;  
      ResultStatus status = RrxUtil.getPoint(intersections, ref intersect);
      if (status != ResultStatus.kOk)
      {
        return status;
      }

      if (intersect == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // When the end is already on the target, nothing changes.
      if (RrxUtil.compare(intersect, point0) == CompareStatus.kEquals)
      {
        return ResultStatus.kOk;
      }

      XYZ vector = (intersect - point0).Normalize();
      double distance = intersect.DistanceTo(point0);

      // offset lengthens when distance is positive. At the start, outward is against the segment
      // direction, so a target lying along direction0 means shortening and the sign flips. At the
      // end, outward is along direction0, so the sign flips when the target lies the other way.
      if (atStart)
      {
        if (RrxUtil.compare(vector, direction0) == CompareStatus.kEquals)
          distance *= -1;
      }
      else
      {
        if (RrxUtil.compare(vector, direction0) != CompareStatus.kEquals)
          distance *= -1;
      }

      // offset handles only Line end segments, so any other kind returns kNotThatKindOfElement.
      return this.offset(distance, atStart);
    }

    /// <summary>
    /// Alligns the profile with another profile with the same number of points, so that they line up
    /// </summary>
    public ResultStatus allignAtStartWith(RrxProfile referenceProfile)
    {
      // The start is aligned first and its status is discarded; the returned status is that of the
      // end alignment only.
      this.allignAtStartWith(referenceProfile, true);
      return this.allignAtStartWith(referenceProfile, false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool op_Equality(RrxProfile referenceProfile)
    {
      // A null reference or a different curve count gives false. Curves are paired either in the
      // same order or with the reference read backwards, and each pair matches when their ends
      // agree within 1E-06 in either direction. Two empty profiles compare equal.
      if (referenceProfile != null)
      {
        CurveArray curveArray = referenceProfile.mCurves;
        if (curveArray != null)
        {
          CurveArray profileCurveArr = curveArray;
          if (mCurves.Size == profileCurveArr.Size)
          {
            int size = mCurves.Size;
            bool bSameOrderMatch = true;
            int i = 0;
            if (0 < size)
            {
              do
              {
                Curve curve = mCurves[i];
                Curve reference = referenceProfile.mCurves[i];
                if (curve.GetEndPoint(0).DistanceTo(reference.GetEndPoint(0)) >= 1E-06 || curve.GetEndPoint(1).DistanceTo(reference.GetEndPoint(1)) >= 1E-06)
                {
                  if (curve.GetEndPoint(0).DistanceTo(reference.GetEndPoint(1)) >= 1E-06 || curve.GetEndPoint(1).DistanceTo(reference.GetEndPoint(0)) >= 1E-06)
                  {
                    bSameOrderMatch = false;
                    break;
                  }
                }

                i++;
              }
              while (i < size);
            }

            // Example: this profile with A=(0,0,0)-(1,0,0), B=(1,0,0)-(1,1,0) and a reference with
            // B'=(1,1,0)-(1,0,0), A'=(1,0,0)-(0,0,0). The same-order pass fails at A against B',
            // while the reversed pass pairs A with A' and B with B' with swapped ends, so the
            // result is true.
            bool bReversedMatch = true;
            int j = 0;
            if (0 < size)
            {
              int ii = size - 1;
              do
              {
                Curve curve = mCurves[j];
                Curve reversedReference = referenceProfile.mCurves[ii];
                if (curve.GetEndPoint(0).DistanceTo(reversedReference.GetEndPoint(0)) >= 1E-06 || curve.GetEndPoint(1).DistanceTo(reversedReference.GetEndPoint(1)) >= 1E-06)
                {
                  if (curve.GetEndPoint(0).DistanceTo(reversedReference.GetEndPoint(1)) >= 1E-06 || curve.GetEndPoint(1).DistanceTo(reversedReference.GetEndPoint(0)) >= 1E-06)
                  {
                    bReversedMatch = false;
                    break;
                  }
                }

                j++;
                ii += -1;
              }
              while (j < size);
            }

            if (!bSameOrderMatch && !bReversedMatch)
              return false;
            else
              return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Checks if the profile intersects with itself
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool hasLoops()
    {
      int i = 0;
      int size = mCurves.Size;
      IntersectionResultArray intersectionResults = null;
      // Neighbouring curves share a vertex and would always touch, so each curve is tested only
      // against curves at least two places later. Any null curve ends the check with false.
      for (i = 0; i < size - 1; i++)
      {
        if (mCurves[i] == null)
        {
          return false;
        }

        for (int j = i + 2; j < size; j++)
        {
          if (mCurves[j] == null)
          {
            return false;
          }

          mCurves[i].Intersect(mCurves[j], out intersectionResults);
          if (intersectionResults != null && intersectionResults.Size > 0)
          {
            return true;
          }
        }
      }

      return false;
    }

    public void debugDisplayPoints(List<XYZ> points)
    {
    }

    /// <summary>
    /// Checks if the profiles curve diagonals intersect each other
    /// </summary>
    private ResultStatus curvesDiagonalsIntersect(Curve curve1, Curve curve2, ref bool result)
    {
      // Joins the start of curve1 to the end of curve2 and the end of curve1 to the start of
      // curve2, and reports whether those two lines cross. Example: curve1 (0,0,0)-(1,0,0) and
      // curve2 (0,1,0)-(1,1,0) give crossing diagonals (true); with curve2 as (1,1,0)-(0,1,0) the
      // lines are parallel sides (false).
      if (curve1 == null)
      {
        return ResultStatus.kInvalidInput;
      }
      if (curve2 == null)
      {
        return ResultStatus.kInvalidInput;
      }

      Curve curve = Line.CreateBound(curve1.GetEndPoint(0), curve2.GetEndPoint(1));
      Curve otherCurve = Line.CreateBound(curve1.GetEndPoint(1), curve2.GetEndPoint(0));
      if (curve == null)
      {
        return ResultStatus.kInvalidInput;
      }
      if (otherCurve == null)
      {
        return ResultStatus.kInvalidInput;
      }
      IntersectionResultArray intersectionResultArray = null;    
      int flag = (curve.Intersect(otherCurve, out intersectionResultArray) == SetComparisonResult.Overlap) ? 1 : 0;
      result = (flag != 0);

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Gets the point in the profile at the passed in parameter
    /// </summary>
    private ResultStatus getPointAtParam(double param, ref XYZ point)
    {
      // param is arc length from the profile's start. The point comes from the first curve whose
      // end lies beyond param, evaluated from that curve's parameter-0 end. The comparison is
      // strict, so a param at or past the total length gives kFail with point unchanged. Example:
      // curves of length 4 and 6 with param 5 give normalized parameter 0.1 on the second curve.
      ResultStatus status = ResultStatus.kFail;
      double crvsLen = 0.0;

      foreach (Curve curve in mCurves)
      {
        if (curve == null)
        {
          continue;
        }

        if (RrxUtilDb.compare(param, curve.Length + crvsLen) == CompareStatus.kSmaller)
        {
          point = curve.Evaluate((param - crvsLen) / curve.Length, true);
          status = ResultStatus.kOk;
          break;
        }
        crvsLen = curve.Length + crvsLen;
      }

      return status;
    }

    /// <summary>
    /// Gets the segments, resulting from an offset operation from the curves
    /// </summary>
    private ResultStatus getOffsetSegments(double distance, List<Curve> segments)
    {
      if (segments == null)
      {
        return ResultStatus.kInvalidInput;
      }

      ResultStatus status = ResultStatus.kOk;
      XYZ startPoint = null;
      XYZ endPoint = null;
      segments.Clear();
      int i = 0;

      // Each line is shifted sideways by distance along RrxUtil.perpendicular of its chain
      // direction (vertex i to vertex i+1), so the side depends on the chain order and on the sign
      // of distance. Only lines produce segments, and the returned status is that of the last
      // vertex lookup.
      foreach (Curve curve in mCurves)
      {
        if (curve == null)
        {
          continue;
        }


        status = getPointAt(i, ref startPoint);
        status = getPointAt(i + 1, ref endPoint);

        if (curve.GetType() == typeof(Line))
        {
          XYZ vector = RrxUtil.perpendicular((endPoint - startPoint).Normalize());
          Line line = Line.CreateBound(startPoint + vector * distance, endPoint + vector * distance);
          if (line == null)
          {
            continue;
          }
          segments.Add(line);
        }

        i++;
      }

      return status;
    }
    
    /// <summary>
    /// Concentrates the line and line segments at their intersection points
    /// </summary>
    private unsafe ResultStatus connectLineLineSegments(List<Curve> segments, double distance, int* index, int* index2, List<XYZ> intersectionPoints)
    {
      if (segments == null)
      {
        return ResultStatus.kInvalidInput;
      }

      if (intersectionPoints == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // The segments at *index-1 and *index are cast to Line, so both must be lines. The earlier
      // segment gets its end moved and the later one its start moved to intersectionPoints[0],
      // which joins them at that point.
      Line line = (Line)segments[*index - 1];
      Line line2 = (Line)segments[*index];

      if (line == null)
      {
        return ResultStatus.kError;
      }

      if (line2 == null)
      {
        return ResultStatus.kError;
      }

      if (intersectionPoints.Count <= 0)
      {
        return ResultStatus.kError;
      }

      XYZ v = (line.GetEndPoint(0) - line.GetEndPoint(1)).Normalize();

      Curve earlierCurve = segments[*index - 1];
      // setCurveEndPoint replaces the curve object rather than changing it, so each result is
      // written back into the list.
      ResultStatus status1 = setCurveEndPoint(intersectionPoints[0], false, ref earlierCurve);
      if (status1 != ResultStatus.kOk)
      {
        return status1;
      }
      segments[*index - 1] = earlierCurve;

      Curve laterCurve = segments[*index];
      ResultStatus status2 = setCurveEndPoint(intersectionPoints[0], true, ref laterCurve);
      if (status2 != ResultStatus.kOk)
      {
        return status2;
      }
      segments[*index] = laterCurve;

      ResultStatus status3 = ResultStatus.kOk;
      if ((object)v == (object)(line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize())
      {
        status3 = ResultStatus.kError;
      }

      return status3;
    }

    private unsafe ResultStatus connectLineArcSegments(List<Curve> segments, double distance, int* index, int* index2, List<XYZ> intersectionPoints)
    {
      return ResultStatus.kFail;
    }

    private unsafe ResultStatus connectArcArcSegments(List<Curve> segments, double distance, int* index, int* index2, List<XYZ> intersectionPoints)
    {
      return ResultStatus.kFail;
    }

    /// <summary>
    /// Creates the profile offset segments into the passed in profile
    /// </summary>
    private ResultStatus createOffset(List<Curve> segments, RrxProfile profile)
    {
      if (profile == null)
      {
        return ResultStatus.kInvalidInput;
      }
      if (segments == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // The target's curves are cleared, and the non-null segments are appended in list order as
      // the same objects, not copies.
      profile.mCurves.Clear();
      int index = 0;
      int size = segments.Count;

      if (0 < size)
      {
        do
        {
          if (segments[index] != null)
          {
            profile.mCurves.Append(segments[index]);
          }
          index = index + 1;
        }
        while (index < size);
      }

      return ResultStatus.kOk;
    }

    /// <summary>
		/// Converts the bounded curve to an unbounded one
		/// </summary>
		private static Curve getUnboundCurve(Curve curve)
    {
      if (curve == null)
      {
        return null;
      }

      if (curve.GetType() == typeof(Line))
      {
        // A line becomes an unbounded line through its first end, pointing toward its second end.
        return Line.CreateUnbound(curve.GetEndPoint(0), curve.GetEndPoint(1) - curve.GetEndPoint(0));
      }
      else if (curve.GetType() == typeof(Arc))
      {
        Arc crvArc = (Arc)curve;

        if (crvArc == null)
        {
          return null;
        }

        // An arc becomes a full circle with the same centre and radius but built on the X and Y
        // axes, so the arc's own plane is not kept. Other curve types give null.
        return Arc.Create(crvArc.Center, crvArc.Radius, 0, 2.0 * Math.PI, XYZ.BasisX, XYZ.BasisY);
      }

      return null;
    }

    /// <summary>
    /// Sets the end point of a line. It is assumed that the curve is a bounded one
    /// </summary>
    private static ResultStatus setCurveEndPoint(XYZ point, [MarshalAs(UnmanagedType.U1)]bool startPoint, ref Curve curve)
    {
      if (curve == null)
      {
        return ResultStatus.kInvalidInput;
      }

      if (point == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // Only lines are changed; any other curve is returned as it is with kOk. When startPoint is
      // true, end 0 is replaced and end 1 kept; otherwise end 1 is replaced. If the new point lies
      // within 0.001 of the kept end, kError is returned because the line would collapse.
      if (curve.GetType() == typeof(Line))
      {
        int index;
        if (!startPoint)
        {
          index = 0;
        }
        else
        {
          index = 1;
        }
        int index2 = index;

        if (point.DistanceTo(curve.GetEndPoint(index2)) < 0.001)
        {
          return ResultStatus.kError;
        }

        if (startPoint)
        {
          curve = Line.CreateBound(point, curve.GetEndPoint(1));
          return ResultStatus.kOk;
        }
        curve = Line.CreateBound(curve.GetEndPoint(0), point);
      }

      return ResultStatus.kOk;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Only the explicit Dispose path disposes the curve array.
      if (disposing)
      {
        this.mCurves.Dispose();
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
