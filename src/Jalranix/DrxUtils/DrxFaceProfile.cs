/*
 * Couples a Revit face with its plan profiles, boundary curves, normal and origin, and answers
 * geometric questions between such faces. Overlap between profiles is decided by taking one point
 * inside each candidate ring of one profile and testing it against the rings of the other.
 * getOverlapingProfile applies this to the faces stored for one element in a DrxMap and records
 * the merged void profile on the face it returns. isParallelTo compares two faces at a shared plan
 * point to tell which one is on top. It uses plane heights for planar pairs and vertical-line
 * intersection helpers otherwise.
 */
using Jalranix.DrxGeometry;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;
using System;
using System.Linq;

using Jalranix.DrxData;
using Jalranix.DrxDataManagers;

using Jalranix.PrilavelGeometry;

namespace Jalranix.DrxUtils
{
    public class DrxFaceProfile : System.IDisposable
    {
        readonly public DrxElementId mElement = null;
        /// <summary>
        /// mProfile is the plan profile tested for overlap. mProfileVoid is filled by the instance
        /// isOverlapingProfile when void rings match.
        /// </summary>
        public DrxGeProfile mProfile = null;
        public DrxGeProfile mProfileVoid = null;
        public DrxGeProfile mProfileFinal = null;
        public PrilavelBoundingBoxUV mProfileBox = null;
        public Autodesk.Revit.DB.Face mFace = null;
        public int mIndex = 0;
        public bool mbFindParalelFace = false;
        readonly public CurveArrArray mCurveArrArray = null;
        /// <summary>
        /// For planar faces, mNormal and mOrigin define the face's plane and feed getProjectedPoint
        /// in isParallelTo.
        /// </summary>
        public XYZ mNormal = null;
        public XYZ mOrigin = null;
        public enum Type
        {
            kNone = -1,
            kInterior = 0,
            kOpening = 1,
        }
        public Type mType = Type.kNone;
        
        /// <summary>
        /// Returns null on any null argument, when the map holds no entries for the element, or
        /// when none of them overlaps.
        /// </summary>
        public static DrxFaceProfile getOverlapingProfile(Element element, DrxMap faces, DrxGeProfile geProfile)
        {
            if(null == element)
            {
                return null;
            }
            if(null == faces)
            {
                return null;
            }

            if(null == geProfile)
            {
                return null;
            }
            
            int minIndex = 0;
            int maxIndex = 0;
            DrxFaceProfile faceProfile = null;

            // getInterval gives the index range of entries keyed by the element's integer id. The
            // loop treats both ends as included.
            if(ResultStatus.kOk == faces.getInterval(element.Id.IntegerValue, ref minIndex, ref maxIndex) && minIndex <= maxIndex)
            {
                for(int i = minIndex; i <= maxIndex; i++)
                {
                    System.IComparable key = null;
                    object val = null;

                    faces.getAt(i, ref key, ref val);
                    faceProfile = val as DrxFaceProfile;

                    if(null != faceProfile)
                    {
                        if(null != faceProfile.mProfile)
                        {
                            // Only void rings of geProfile are considered. The first overlapping
                            // face is returned after this call has set its mProfileVoid.
                            if(faceProfile.isOverlapingProfile(geProfile, true))
                            {
                                return faceProfile;
                            }
                        }
                    }
                }
            }

            return null;
        }//getOverlapingProfile

        /// <summary>
        /// For each ring of profile2 that is non-null, passes the void filter and yields an
        /// interior point, that point is tested against each eligible ring of profile. The first
        /// hit returns true. On true, ringIndex and ringIndex2 name the matching rings; on false
        /// they are left at the ring counts.
        /// </summary>
        public static bool isOverlapingProfile(DrxGeProfile profile, DrxGeProfile profile2, ref int ringIndex, ref int ringIndex2, bool bOnlyVoidRings, bool bOnlyVoidRings2)
        {
            if(null == profile)
            {
                return false;
            }
            if(null == profile2)
            {
                return false;
            }

            //Go trough all rings in profile 1 and test all points in profile 2
            //Try with all rings in profile2
            for(ringIndex2 = 0; ringIndex2 < profile2.RingCount; ringIndex2++)
            {
                DrxGeRing ring2 = profile2[ringIndex2];
                if (null == ring2)
                {
                    continue;
                }

                //We need only void rings from profile2 ?
                if(bOnlyVoidRings2 && !ring2.IsVoid)
                {
                    continue;
                }

                // Rings for which no interior point is found are skipped.
                Autodesk.Revit.DB.UV point = ring2.pointInsideRing();
                if (null == point)
                {
                    continue;
                }

                for (ringIndex = 0; ringIndex < profile.RingCount; ringIndex++)
                {
                    DrxGeRing ring = profile[ringIndex];
                    if (null == ring)
                    {
                        continue;
                    }

                    //We need only void rings from profile1?
                    if(bOnlyVoidRings && !ring.IsVoid)
                    {
                        continue;
                    }

                    //Test one point inside ring2 against this ring of profile1
                    if (ring.isPointInsideRing(point))
                    {
                        return true;
                    }
                }//for
            }//for
            return false;
        }//isOverlapingProfile

        /// <summary>
        /// All rings of the first profile are considered. The flag here is passed on as the second
        /// profile's void-only filter.
        /// </summary>
        public static bool isOverlapingProfile(DrxGeProfile profile, DrxGeProfile profile2, ref int ringIndex, ref int ringIndex2, bool bOnlyVoidRings)
        {
          return isOverlapingProfile(profile, profile2, ref ringIndex, ref ringIndex2, false, bOnlyVoidRings);
        }//isOverlapingProfile

        /// <summary>
        /// Tests mProfile against geProfile. When void rings were asked for and an overlap is
        /// found, mProfileVoid is rebuilt from the two matched rings, both marked non-void, and
        /// united into one profile. It is replaced on every such match, and the return value
        /// depends only on the overlap test.
        /// </summary>
        public bool isOverlapingProfile(DrxGeProfile geProfile, bool bOnlyVoidRings)
        {
            int ringIndex = 0, ringIndex2 = 0;
            
            bool bIsOverlaping = isOverlapingProfile(mProfile, geProfile, ref ringIndex, ref ringIndex2, false, bOnlyVoidRings);
            if (bIsOverlaping && bOnlyVoidRings)
            {
                mProfileVoid = new DrxGeProfile();
                if (null == mProfileVoid)
                {
                    return bIsOverlaping;
                }

                DrxGeRing ring = mProfile[ringIndex];
                if (null == ring)
                {
                    return bIsOverlaping;
                }

                mProfileVoid.addRing(ring);
                mProfileVoid.makeAllExteriorRingsNonVoid(); //Non-void now

                DrxGeProfile profileTemp = new DrxGeProfile();
                if (null == profileTemp)
                {
                    return bIsOverlaping;
                }

                DrxGeRing ring2 = geProfile[ringIndex2];
                if (null == ring2)
                {
                    return bIsOverlaping;
                }

                profileTemp.addRing(ring2);
                profileTemp.makeAllExteriorRingsNonVoid(); //Non-void now

                //All Rings are exterior rings now (because their exterior side is facing up)
                mProfileVoid = mProfileVoid.unionWith(profileTemp);
            }
            return bIsOverlaping;
        }//isOverlapingProfile

        /// <summary>
        /// Same test as the overloads above, without returning ring indices.
        /// </summary>
        public static bool isOverlapingProfile(DrxGeProfile profile, DrxGeProfile profile2, bool bOnlyVoidRings)
        {
            int ringIndex = 0, ringIndex2 = 0;
            return isOverlapingProfile(profile, profile2, ref ringIndex, ref ringIndex2, false, bOnlyVoidRings);
        }//isOverlapingProfile

        /// <summary>
        /// Solves the plane equation n·(p − o) = 0 for Z at (U, V): z = o.Z − (n.X·(U − o.X) +
        /// n.Y·(V − o.Y)) / n.Z. Example: origin (0, 0, 10), normal (0, 1, 1) and point (5, 2) give
        /// 10 − 2 = 8. Null inputs, and a normal whose Z is within tolerance of zero (a vertical
        /// plane), give 0.0.
        /// </summary>
        public static double getProjectedPoint(Autodesk.Revit.DB.UV pointUV, XYZ planeOrigin, XYZ planeNormal)
        {
            if(null == pointUV)
            {
                return 0.0;
            }
            if(null == planeOrigin)
            {
                return 0.0;
            }
            if(null == planeNormal)
            {
                return 0.0;
            }
            if(DrxUtilDb.isEqual(planeNormal.Z, 0.0))
            {
                return 0.0;
            }

            double deltaX = pointUV.U - planeOrigin.X;
            double temp = planeNormal.X * deltaX;
        
            double deltaY = pointUV.V - planeOrigin.Y;
            double valueY = planeNormal.Y * deltaY;

            double valueXY = temp + valueY;
            return planeOrigin.Z - valueXY / planeNormal.Z;
        } //getProjectedPoint
        
        /// <summary>
        /// PlanarFace is matched by exact runtime type. Returns kNotFound when this face is planar
        /// and the other is not, or when both are planar with normals neither equal nor opposite.
        /// Returns kFail for null arguments or when neither fallback below yields a result.
        /// </summary>
        public Jalranix.DrxEnums.ResultStatus isParallelTo(DrxFaceProfile faceProfile, Autodesk.Revit.DB.UV commonPoint, ref bool bIsOnTop)
        {
            IntersectionResult firstIntersectResult = null;

            if(null == faceProfile)
            {
                return ResultStatus.kFail;
            }
            
            if(null == commonPoint)
            {
                return ResultStatus.kFail;
            }

            if(typeof(PlanarFace) == mFace.GetType())
            {
                if(typeof(PlanarFace) != faceProfile.mFace.GetType())
                {
                    return ResultStatus.kNotFound;
                }

                //Get face normals
                XYZ newFNormal = mNormal ;
                if(null == newFNormal)
                {
                    return ResultStatus.kFail;
                }

                XYZ otherFNormal = faceProfile.mNormal;
                if(null == otherFNormal)
                {
                    return ResultStatus.kFail;
                }

                if(CompareStatus.kEquals != DrxUtil.compare(newFNormal, otherFNormal) && CompareStatus.kEquals != DrxUtil.compare(-mNormal, faceProfile.mNormal))
                {
                    return ResultStatus.kNotFound;
                }

                // Reversing a normal flips both numerator and denominator, so opposite normals
                // give the same height. Example: with both faces horizontal, this one at Z 10 and
                // the other at Z 8, bIsOnTop is set true.
                double newProjected = DrxFaceProfile.getProjectedPoint(commonPoint, mOrigin, mNormal);
                double otherProjected = DrxFaceProfile.getProjectedPoint(commonPoint, faceProfile.mOrigin, faceProfile.mNormal);

                bIsOnTop = DrxUtilDb.isBigger(newProjected, otherProjected);
                return ResultStatus.kOk;
            }//same type is PlanarFace

            // For a non-planar face, a vertical line through commonPoint is intersected with this
            // face, and the helper compares the faces from that hit point.
            if(ResultStatus.kOk == DrxAlgorithmHeightLinesUnderRoof.intersectFaceWithVerticalLine(mFace, commonPoint, ref firstIntersectResult) && null != firstIntersectResult)
            {
                double zSecond = 0.0;
                if(DrxAlgorithmHeightLinesUnderRoof.areFacesParalel(firstIntersectResult.XYZPoint, firstIntersectResult.UVPoint, mFace, faceProfile.mFace, ref bIsOnTop, ref zSecond))
                {
                    return ResultStatus.kOk;
                }
            }

            // Otherwise the roles are swapped, so the helper's answer is about the other face and
            // is inverted before returning.
            if(ResultStatus.kOk == DrxAlgorithmHeightLinesUnderRoof.intersectFaceWithVerticalLine(faceProfile.mFace, commonPoint, ref firstIntersectResult) && null != firstIntersectResult)
            {
                double zSecond = 0.0;
                if(DrxAlgorithmHeightLinesUnderRoof.areFacesParalel(firstIntersectResult.XYZPoint, firstIntersectResult.UVPoint, faceProfile.mFace, mFace, ref bIsOnTop, ref zSecond))
                {
                    bool bNotOnTop = !bIsOnTop;
                    bIsOnTop = bNotOnTop;
                    return ResultStatus.kOk;
                }
            }

            return ResultStatus.kFail;
        }//isParallelTo

        /// <summary>
        /// Appends, without clearing, every boundary curve whose start, end and midpoint all have Z
        /// equal to height within isEqual's tolerance; parameters 0, 0.5 and 1 are normalized.
        /// Returns kFail only for a null target array.
        /// </summary>
        public ResultStatus getAllCurvesInHorizontalPlan(double height, CurveArray curves)
        {
            ResultStatus status = ResultStatus.kOk;
            if(null == curves)
            {
                return ResultStatus.kFail;
            }
            
            foreach(CurveArray curveArray in mCurveArrArray)
            {
                if(null == curveArray)
                {
                    continue;
                }
                foreach(Curve curve in curveArray)
                {
                    if(GeometryObject.ReferenceEquals(curve, null))
                    {
                        continue;
                    }

                    //Test if point is not on the height
                    XYZ point = null;
                    point = curve.Evaluate(0, true);

                    if(null == point)
                    {
                        continue;
                    }

                    if(!DrxUtilDb.isEqual(point.Z, height))
                    {
                        continue;
                    }

                    point = curve.Evaluate(1, true);
                    if(null == point)
                    {
                        continue;
                    }

                    if(!DrxUtilDb.isEqual(point.Z, height))
                    {
                        continue;
                    }

                    point = curve.Evaluate(0.5, true);
                    if(null == point)
                    {
                        continue;
                    }

                    if(!DrxUtilDb.isEqual(point.Z, height))
                    {
                        continue;
                    }

                    curves.Append(curve);
                    
                }//foreach curve
            }//foreach curveArray
            return status;
        }//getAllCurvesInHorizontalPlan

        /// <summary>
        /// True only for a planar face, matched by exact type, whose normal equals +Z or −Z within
        /// tolerance. Any other face returns false.
        /// </summary>
        public bool isNormalEqualToZAxis()
        {
            if (ReferenceEquals(mFace, null))
            {
                return false;
            }
            if (typeof(PlanarFace) == mFace.GetType())
            {
                if(null == mNormal)
                {
                    return false;
                }
                if (Jalranix.DrxEnums.CompareStatus.kEquals == DrxUtil.compare(mNormal, XYZ.BasisZ) || Jalranix.DrxEnums.CompareStatus.kEquals == DrxUtil.compare(mNormal, -XYZ.BasisZ))
                {
                    return true;
                }
            }
            return false;
        }

#region IDisposable

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Releases the element id wrapper and the curve arrays. The finalizer path releases
            // nothing.
            if (disposing)
            {
                mCurveArrArray.Dispose();
                mElement.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Use SupressFinalize in case a subclass 
            // of this type implements a finalizer.
            System.GC.SuppressFinalize(this);
        }

#endregion
    }
}
