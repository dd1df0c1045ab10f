/*
 * Holds a planar profile as an ordered list of rings, each flagged solid or void (hole), built
 * from Revit curve arrays, room boundary segments or other profiles. Rings enter through addRing,
 * which drops null and near-zero-area rings, or are appended directly by some builders.
 * Containment, measuring, transform and split/mirror/offset methods loop over the rings and pass
 * the work to each ring. Ring ownership moves between profiles through transferRingsFrom, which
 * empties the source. Dispose and the delete* methods dispose rings, while the remove* methods
 * only drop references, so a ring held by two profiles must leave one of them before that one is
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;


namespace Jalranix.BrxGeometry
{
    [Guid("B724B551-96F0-4bdb-AF88-C703D2A293C0")]
    public partial class BrxGeProfile : IDisposable
    {
        /// <summary>
        /// Ring order matters: ring 0 alone is checked by isSelfIntersecting, alone gives
        /// getOrientation, is the seed of uniteAllRings, and keeps the original sign in offset when
        /// signs alternate.
        /// </summary>
        private readonly List<BrxGeRing> mRings = new List<BrxGeRing>();
        #region Con- and destructor
        public BrxGeProfile()
        {
        }
        #endregion

        #region Element methods and methods needed to store data between the calls
        /// <summary>
        /// Shared static instance, visible to every caller and thread in the process.
        /// </summary>
        public static BrxGeProfile mDefaultData = new BrxGeProfile();

        /// <summary>
        /// Disposes every non-null ring and then empties the list, so this profile ends up holding
        /// no disposed references.
        /// </summary>
        private void disposeRings()
        {
            foreach (var ring in mRings)
            {
                ring?.Dispose();
            }

            mRings.Clear();
        }

        /// <summary>
        /// Returns null for null input or a null iterator, but otherwise always returns a profile,
        /// which may be empty. Each CurveArray goes through addRing, so arrays that yield a null or
        /// near-zero-area ring are skipped without any signal.
        /// </summary>
        public static BrxGeProfile createFromCurves(CurveArrArray curves)
        {
            if (curves == null)
                return null;
            CurveArrArrayIterator iter = curves.ForwardIterator();
            if (iter == null)
                return null;
            iter.Reset();
            BrxGeProfile profile = new BrxGeProfile();
            if (iter.MoveNext())
            {
                do
                {
                    profile.addRing(BrxGeRing.createFromCurves((CurveArray)iter.Current));
                }
                while (iter.MoveNext());
            }
            return profile;
        }

        public void dbgDisplayProfile()
        {
        }

        public void dbgDisplayProfile([MarshalAs(UnmanagedType.U1)] bool bDetailLines)
        {
        }

        public void dbgDisplayProfile(
            Colors ringColor,
            Colors voidColor,
            double height,
            [MarshalAs(UnmanagedType.U1)] bool bDetailLines)
        {
        }

        public void dbgDisplayProfile(
            Colors ringColor,
            Colors voidColor,
            double height)
        {
        }

        public void dbgDisplayProfileWithInfo()
        {
        }

        public UV pointInsideProfile()
        {
            return pointInsideProfile(null);
        }

        /// <summary>
        /// A point passes only if it lies inside every solid ring and outside every void ring; null
        /// rings are ignored and a null point gives false. With two disjoint solid rings, a point
        /// inside one of them is outside the other and so gives false. With no rings the result is
        /// true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isPointInsideContour(
            UV pnt)
        {
            if (pnt == null)
                return false;
            foreach (var ring in mRings)
            {
                if (ring != null)
                {
                    bool bInside = ring.isPointInsideRing(pnt);
                    if (!ring.IsVoid && !bInside || ring.IsVoid && bInside)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Counts the solid rings and the void rings that contain the point, and returns true when
        /// more solid rings than void rings contain it. Example: inside one solid and one void ring
        /// gives 1 against 1, so false; inside two solid rings and one void ring gives 2 against 1,
        /// so true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isPointInsideContour2(
            UV pnt)
        {
            int iInnerRings = 0;
            int iInsideRings = 0;
            if (pnt == null)
                return false;
            foreach (var ring in mRings)
            {
                if (!ring.isPointInsideRing(pnt))
                    continue;
                if (ring.IsVoid)
                {
                    ++iInnerRings;
                    continue;
                }

                ++iInsideRings;
            }

            if (iInnerRings == iInsideRings)
                return false;
            return iInsideRings > iInnerRings;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isClosed()
        {
            return mRings.TrueForAll(ring => ring.isClosed());
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isValid()
        {
            return mRings.TrueForAll(ring => ring.isValidRing());
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isContinuous()
        {
            return mRings.TrueForAll(ring => ring.isContinuous());
        }

        /// <summary>
        /// The area test uses the absolute value, so a ring with negative signed area such as -0.5
        /// is accepted while one of 0.00005 is refused. Callers that ignore the returned status
        /// lose refused rings without notice.
        /// </summary>
        public ResultStatus addRing(BrxGeRing ring)
        {
            if (ring == null)
                return ResultStatus.kInvalidInput;
            const double E = 0.0001;
            if (System.Math.Abs(ring.Area) < E)
                return ResultStatus.kASmallerThanB;
            mRings.Add(ring);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Stops at the first list whose conversion fails and returns that status; rings added
        /// before the failure stay in the profile. After all lists are added, the rings are united
        /// with their void flags kept. When the result self-intersects, the status of
        /// validateSelfIntersecting is returned.
        /// </summary>
        public ResultStatus addRingsFrom(IList<IList<BoundarySegment>> boundary)
        {
            ResultStatus res = ResultStatus.kOk;

            if (boundary == null)
                return ResultStatus.kInvalidInput;

            foreach (var arr in boundary)
            {
                if (arr == null)
                    continue;

                res = addRingFrom(arr);
                if (res != ResultStatus.kOk)
                    return res;
            }

            uniteAllRings(false);
            if (isSelfIntersecting())
                res = validateSelfIntersecting();

            return res;
        }

        /// <summary>
        /// Unlike addRing, this appends rings straight to the list with no null or area check and
        /// always reports kOk for non-null input.
        /// </summary>
        public ResultStatus addRingsFrom(CurveArrArray curves)
        {
            if (curves == null)
            {
                return ResultStatus.kInvalidInput;
            }

            foreach (CurveArray curve in curves)
            {
                mRings.Add(BrxGeRing.createFromCurves(curve));
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Builds a new ring for each source ring from that ring's segments, so the source keeps
        /// its own rings. The status from addRing is ignored, so copies with tiny area are dropped
        /// and kOk is still returned.
        /// </summary>
        public ResultStatus addRingsFrom(BrxGeProfile profile)
        {
            BrxGeRing sourceRing = null;
            foreach (var ring in profile.mRings)
            {
                sourceRing = ring;
                var newRing = new BrxGeRing();
                newRing.addSegmentsFrom(ref sourceRing);
                addRing(newRing);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Collects one curve and one element id for each non-null segment, so entry k of the id
        /// array always belongs to curve k. The ring is closed and appended directly, with no area
        /// check.
        /// </summary>
        public ResultStatus addRingFrom(IList<BoundarySegment> arr)
        {
            Element currElement = null;
            BrxGeRing BGRing = new BrxGeRing();
            ResultStatus retEnt;
            int iElemId;

            using (CurveArray curves = new CurveArray())
            {
                BrxIntArray BrxIntArray = new BrxIntArray();
                Document doc = BrxContext.currentContext().document();

                if (doc == null)
                    return ResultStatus.kInvalidInput;

                if (arr == null)
                    return ResultStatus.kInvalidInput;

                if (BrxIntArray == null)
                    return ResultStatus.kInvalidInput;

                foreach (BoundarySegment seg in arr)
                {
                    if (seg == null)
                        continue;
                    curves.Append(seg.GetCurve());
                    // When the segment's element id does not resolve in the current document,
                    // BrxUtil looks for an element through the rest of the boundary; -1 marks a
                    // segment for which none is found.
                    if ((currElement = doc.GetElement(seg.ElementId)) == null)
                    {
                        BrxUtil.getBoundarySegmentElement(seg, arr, ref currElement);
                        if (currElement == null)
                            iElemId = -1;
                        else
                            iElemId = currElement.Id.IntegerValue;
                    }
                    else
                        iElemId = currElement.Id.IntegerValue;

                    BrxIntArray.Add(iElemId);
                }

                if ((retEnt = BGRing.addSegmentsFrom(curves, BrxIntArray)) != ResultStatus.kOk)
                    return retEnt;

                BGRing.closeRing();
                mRings.Add(BGRing);

                object curvesObj = curves;
                BrxUtil.clearObject(ref curvesObj);
                return ResultStatus.kOk;
            }
        }

        public int indexOf(BrxGeRing ringPtr)
        {
            if (ringPtr == null)
                return -1;
            return mRings.IndexOf(ringPtr);
        }

        /// <summary>
        /// Moves the ring references rather than copying them, then empties the source list. The
        /// source therefore no longer owns these rings, and disposing it later does not dispose
        /// them.
        /// </summary>
        public ResultStatus transferRingsFrom(ref BrxGeProfile profile)
        {
            // Add rings of the profile
            BrxGeProfile profilePtr = profile;
            if (profilePtr == null)
                return ResultStatus.kInvalidInput;
            int i = 0;
            int count = profilePtr.mRings.Count;
            for (; i < count; ++i)
            {
                BrxGeRing ring = profile.mRings[i];
                mRings.Add(ring);
            }
            // Clear rings of the profile
            profile.mRings.Clear();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The box is not reset here; each ring's getBox works on the same box in turn, so the
        /// caller chooses its starting state and transform, as getHeightAndWidth does.
        /// </summary>
        public ResultStatus getBox(BrxBoundingBoxUV box)
        {
            if (box == null)
                return ResultStatus.kInvalidInput;
            foreach (BrxGeRing ring in mRings)
            {
                ring.getBox(box);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Only drops the references without disposing; use this when the rings are still held
        /// elsewhere.
        /// </summary>
        public void removeAllRings()
        {
            mRings.Clear();
        }

        /// <summary>
        /// Disposes the rings before clearing; any other holder of these rings is left with
        /// disposed objects.
        /// </summary>
        public void deleteAllRings()
        {
            for (int i = mRings.Count - 1; i >= 0; --i)
            {
                BrxGeRing ringPtr = mRings[i];
                ringPtr?.Dispose();
            }
            mRings.Clear();
        }

        /// <summary>
        /// Throws the usual List out-of-range exception for a bad index. The ring is not disposed.
        /// </summary>
        public void removeRingAt(int index)
        {
            mRings.RemoveAt(index);
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift rings that have not been visited yet.
        /// </summary>
        public void removeAllVoidRings()
        {
            for (int index = mRings.Count - 1; index >= 0; --index)
            {
                var ring = mRings[index];
                if (ring != null && ring.IsVoid)
                    mRings.RemoveAt(index);
            }
        }

        /// <summary>
        /// Same backward walk as removeAllVoidRings, but each removed void ring is disposed as
        /// well.
        /// </summary>
        public void deleteAllVoidRings()
        {
            for (int index = mRings.Count - 1; index >= 0; --index)
            {
                var ring = mRings[index];
                if (ring != null && ring.IsVoid)
                {
                    ring.Dispose();
                    mRings.RemoveAt(index);
                }
            }
        }

        public int ringCount()
        {
            return mRings.Count;
        }

        public BrxGeRing ring(int index)
        {
            return mRings[index];
        }

        public void joinCollinearSegments([MarshalAs(UnmanagedType.U1)] bool bCheckInfo)
        {
            foreach (BrxGeRing ring in mRings)
            {
                ring.joinCollinearSegments(bCheckInfo);
            }
        }

        /// <summary>
        /// Does nothing when there are fewer than two rings. Ring 0 is put in one temporary profile
        /// and the rest in another, these are united, and the union result replaces this profile's
        /// rings. Because the temporary profiles are filled through addRing, near-zero-area rings
        /// do not take part in the union and are gone once the list is cleared.
        /// </summary>
        public void uniteAllRings([MarshalAs(UnmanagedType.U1)] bool setToNonVoid)
        {
            int i;
            BrxGeProfile unitedRingPtr;
            BrxGeProfile ringsToUnitePtr;
            BrxGeProfile result = null;
            if (mRings.Count < 2)
                return;
            // Clearing the void flags first makes holes take part in the union as solid areas
            // instead of being carried through as voids.
            if (setToNonVoid)
            {
                i = 0;
                int count = mRings.Count;
                for (; i < count; ++i)
                    mRings[i].IsVoid = false;
            }
            unitedRingPtr = new BrxGeProfile();
            unitedRingPtr.addRing(mRings[0]);
            ringsToUnitePtr = new BrxGeProfile();
            i = 1;
            for (int count = mRings.Count; i < count; ++i)
            {
                ringsToUnitePtr.addRing(mRings[i]);
            }
            result = unitedRingPtr.unionWith(ringsToUnitePtr);
            mRings.Clear();
            transferRingsFrom(ref result);
            unitedRingPtr?.Dispose();
            ringsToUnitePtr?.Dispose();
            result?.Dispose();
        }

        /// <summary>
        /// Collinear segments are joined first so that the middle curve and the stretch work on
        /// merged segments instead of fragments.
        /// </summary>
        public void stretchProfile(double dist)
        {
            joinCollinearSegments(false);
            var middleCurve = getMiddleCurve();
            if (middleCurve != null)
                stretchAlongCurve(middleCurve, dist);
        }

        public void stretchAlongCurve(Curve curve, double dist)
        {
            if (curve != null)
            {
                foreach (BrxGeRing ring in mRings)
                {
                    ring.stretchAlongCurve(curve, dist);
                }
            }
        }

        public void stretchProfileToCurve(Curve curve)
        {
            if (curve != null)
            {
                foreach (BrxGeRing ring in mRings)
                {
                    ring.stretchToCurve(curve);
                }
            }
        }

        /// <summary>
        /// The middle curve is taken from the other profile, while the collinear joining happens on
        /// this one.
        /// </summary>
        public void stretchProfileToProfile(BrxGeProfile profile)
        {
            if (profile != null)
            {
                joinCollinearSegments(false);
                Curve middleCurve = profile.getMiddleCurve();
                if (middleCurve != null)
                    stretchProfileToCurve(middleCurve);
            }
        }

        public void translateBy(UV vector)
        {
            if (vector != null)
            {
                foreach (BrxGeRing ring in mRings)
                {
                    ring.translateBy(vector);
                }
            }
        }

        /// <summary>
        /// Each ring turns about its own centroid, so rings keep their places but their relative
        /// layout changes; use the overload with a center to rotate the profile as one piece.
        /// </summary>
        public void rotateBy(double angle)
        {
            foreach (BrxGeRing ring in mRings)
            {
                ring.rotateBy(ring.Centroid, angle);
            }
        }

        public void rotateBy(UV center, double angle)
        {
            if (center != null)
            {
                foreach (BrxGeRing ring in mRings)
                {
                    ring.rotateBy(center, angle);
                }
            }
        }

        public void transformBy(Transform transf)
        {
            if (transf != null)
            {
                foreach (BrxGeRing ring in mRings)
                {
                    ring.transformBy(transf);
                }
            }
        }

        /// <summary>
        /// Output profiles are created when null, otherwise their lists are cleared without
        /// disposing. Each ring is split by the line; solid pieces are added to their side, while
        /// void pieces are made solid and subtracted from that side as built so far. A void ring
        /// therefore cuts only solid pieces from rings that come before it in the list.
        /// </summary>
        public void split(Line line, ref BrxGeProfile profileLeft, ref BrxGeProfile profileRight)
        {
            BrxGeRing rightNextPtr;
            BrxGeRing leftNextPtr;
            BrxGeProfile tempProfileRightPtr;
            BrxGeProfile tempProfileLeftPtr;
            BrxGeProfile leftProfilePtr;
            BrxGeProfile rightProfilePtr;
            List<BrxGeRing> leftRingsArrayPtr = null;
            List<BrxGeRing> rightRingsArrayPtr = null;
            if (!(line == null))
            {
                leftProfilePtr = profileLeft;
                if (leftProfilePtr == null)
                {
                    profileLeft = new BrxGeProfile();
                }
                else
                {
                    leftProfilePtr.mRings.Clear();
                }

                rightProfilePtr = profileRight;
                if (rightProfilePtr == null)
                {
                    profileRight = new BrxGeProfile();
                }
                else
                {
                    rightProfilePtr.mRings.Clear();
                }

                foreach (var ring in mRings)
                {
                    bool isVoid = ring.IsVoid;
                    leftRingsArrayPtr = null;
                    rightRingsArrayPtr = null;
                    ring.split(line, ref leftRingsArrayPtr, ref rightRingsArrayPtr);
                    foreach (var ring1 in leftRingsArrayPtr)
                    {
                        leftNextPtr = ring1;
                        if (isVoid)
                        {
                            tempProfileRightPtr = new BrxGeProfile();
                            leftNextPtr.IsVoid = false;
                            tempProfileRightPtr.addRing(leftNextPtr);
                            // subtractProfile returns a new profile that replaces the output
                            // reference, so the reference the caller passed in can be swapped
                            // during the loop.
                            profileLeft = profileLeft.subtractProfile(tempProfileRightPtr);
                        }
                        else
                        {
                            profileLeft.addRing(leftNextPtr);
                        }
                    }

                    foreach (var ring1 in rightRingsArrayPtr)
                    {
                        rightNextPtr = ring1;
                        if (isVoid)
                        {
                            tempProfileLeftPtr = new BrxGeProfile();
                            rightNextPtr.IsVoid = false;
                            tempProfileLeftPtr.addRing(rightNextPtr);
                            profileRight = profileRight.subtractProfile(tempProfileLeftPtr);
                        }
                        else
                        {
                            profileRight.addRing(rightNextPtr);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The output profile is created or emptied, and each mirrored ring goes through addRing,
        /// so rings with tiny area are left out of it.
        /// </summary>
        public void mirror(Line line, ref BrxGeProfile profileMirrored)
        {
            BrxGeRing mirroredRing = null;
            if (line != null)
            {
                var profileMirroredPtr = profileMirrored;
                if (profileMirroredPtr == null)
                {
                    profileMirrored = new BrxGeProfile();
                }
                else
                {
                    profileMirroredPtr.mRings.Clear();
                }
                foreach (var ring in mRings)
                {
                    mirroredRing = null;
                    ring.mirror(line, ref mirroredRing);
                    profileMirrored.addRing(mirroredRing);
                }
            }
        }

        /// <summary>
        /// Gives the smallest distance to any ring, or double.MaxValue when the profile has no
        /// rings.
        /// </summary>
        public double distanceFromPointToProfile(UV point)
        {
            double dist_min = double.MaxValue;
            foreach (var ring in mRings)
            {
                double distToRing = ring.distanceFromPointToRing(point);
                if (distToRing < dist_min)
                    dist_min = distToRing;
            }
            return dist_min;
        }

        /// <summary>
        /// The point is reduced to UV before measuring.
        /// </summary>
        public double distanceFromPointToProfile(XYZ point)
        {
            return distanceFromPointToProfile(BrxUtil.XYZtoUV(point));
        }

        /// <summary>
        /// Every ring is made solid first, then any ring that lies inside some other ring is marked
        /// void. Example: rings A containing B containing C make B void and C void too, since C is
        /// also inside A. A single ring is simply made solid.
        /// </summary>
        public ResultStatus makeAllExteriorRingsNonVoid()
        {
            bool isVoid = true;
            int i;
            int j;
            Dictionary<int, bool> isExterior = new Dictionary<int, bool>();
            if (mRings.Count < 2)
            {
                if (mRings.Count == 1 && mRings[0].IsVoid == isVoid)
                {
                    mRings[0].IsVoid = false;
                }

                return ResultStatus.kOk;
            }

            i = 0;
            int count = mRings.Count;
            for (; i < count; ++i)
            {
                if (mRings[i].IsVoid == isVoid)
                    mRings[i].IsVoid = false;
                isExterior.Add(i, true);
            }

            i = 0;
            count = mRings.Count;
            for (; i < count; ++i)
            {
                j = 0;
                for (int n = mRings.Count; j < n; ++j)
                {
                    if (i != j)
                    {
                        if (mRings[i].isInsideOf(mRings[j]))
                        {
                            isExterior[i] = false;
                            // Setting j to n ends the inner loop once one enclosing ring is found.
                            j = n;
                        }
                    }
                }
            }

            i = 0;
            count = mRings.Count;
            for (; i < count; ++i)
            {
                if (!isExterior[i])
                    mRings[i].IsVoid = true;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Uses the outer contour from getOuterContour when it has rings; otherwise removes, pair
        /// by pair, every ring lying inside another ring. Removed or replaced rings are not
        /// disposed.
        /// </summary>
        public ResultStatus removeInteriorRings()
        {
            BrxGeProfile clonedProfilePtr = null;

            clonedProfilePtr = getOuterContour();
            if (clonedProfilePtr != null && clonedProfilePtr.mRings.Count > 0)
            {
                mRings.Clear();
                transferRingsFrom(ref clonedProfilePtr);
            }
            else
            {
                int i = 0;
                for(; i < mRings.Count; ++i)
                {
                    int j = 0;
                    for (; j < mRings.Count; ++j)
                    {
                        if (i != j)
                        {
                            BrxGeRing ringI = mRings[i];
                            if (mRings[j].isInsideOf(ringI))
                            {
                                mRings.RemoveAt(j);
                                // Removing an index below i shifts ring i down by one, so i
                                // follows it; j steps back so the ring that moved into slot j is
                                // checked too.
                                int temp = j < i ? 1 : 0;
                                i = i - temp;
                                j = j - 1;
                            }

                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Each ring is aligned to every ring before it, in order. Example with three rings: ring 1
        /// to ring 0, then ring 2 to ring 0, then ring 2 to ring 1.
        /// </summary>
        public void fixNearbyRings()
        {
            int i = 0;
            int count;
            for (int max = mRings.Count; i < max; ++i)
            {
                var ring1 = mRings[i];
                count = i + 1;
                if (i + 1 < max)
                {
                    do
                    {
                        mRings[count].alignTo(ring1);
                        ++count;
                    }
                    while (count < max);
                }
            }

        }

        /// <summary>
        /// A zero offset, by the tolerance compare, or an empty profile returns kASmallerThanB and
        /// leaves profile untouched. Otherwise profile is replaced with a new one. If any ring
        /// fails to offset, or its result is refused by addRing, the output is emptied without
        /// disposing and kFail is returned.
        /// </summary>
        public ResultStatus offset(double dOffset, ref BrxGeProfile profile, [MarshalAs(UnmanagedType.U1)] bool bOffsetSignSameForAllRings)
        {
            BrxGeRing offsetRing = null;
            if (BrxUtilDb.compare(dOffset, 0.0) == CompareStatus.kEquals)
                return ResultStatus.kASmallerThanB;
            if (mRings.Count == 0)
                return ResultStatus.kASmallerThanB;
            profile = new BrxGeProfile();
            int i = 0;
            int count = mRings.Count;
            for (; i < count; ++i)
            {
                offsetRing = null;
                // The sign flips once, at ring 1, and stays flipped: with 0.5 and alternating
                // signs, ring 0 uses 0.5 and every later ring uses -0.5.
                if (i == 1 && !bOffsetSignSameForAllRings)
                    dOffset = dOffset * -1.0;
                if (mRings[i].offset(dOffset, ref offsetRing) != ResultStatus.kOk ||
                    profile.addRing(offsetRing) != ResultStatus.kOk)
                {
                    profile.mRings.Clear();
                    return ResultStatus.kFail;
                }
            }

            return ResultStatus.kOk;
        }

        public ResultStatus offset(double dOffset, ref BrxGeProfile profile)
        {
            return offset(dOffset, ref profile, true);
        }

        /// <summary>
        /// Only the first ring's segments are passed to the native test, which reports
        /// self-intersection as 1; the other rings are not examined.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isSelfIntersecting()
        {
            unsafe
            {
                int retInt;
                if (mRings.Count > 0 && mRings[0] != null && mRings[0].Segments != null &&
                    NativeGeometry.isContourSelfIntersecting((contour2d*)mRings[0].Segments) == 1)
                    retInt = 1;
                else
                    retInt = 0;
                return retInt != 0;
            }
        }

        #endregion

        #region Derived element methods
        public int RingCount => mRings.Count;

        [IndexerName("Ring")]
        public BrxGeRing this[int index] => mRings[index];

        /// <summary>
        /// Sums the signed ring areas, unlike addRing and sortRingsByArea, which compare absolute
        /// values.
        /// </summary>
        public double Area
        {
            get
            {
                double area = 0.0;
                foreach (var ring in mRings)
                    area += ring.Area;
                return area;
            }
        }

        public double Perimeter
        {
            get
            {
                double perimeter = 0.0;
                foreach (var ring in mRings)
                    perimeter += ring.Perimeter;
                return perimeter;
            }
        }

        /// <summary>
        /// Appends one CurveArray for each non-null ring; null rings are skipped, so positions in
        /// arr can differ from ring indices.
        /// </summary>
        public ResultStatus getCurves(CurveArrArray arr)
        {
            int i;
            if (arr == null)
                return ResultStatus.kInvalidInput;

            i = 0;
            int count = mRings.Count;
            for (; i < count; ++i)
            {
                BrxGeRing ring = mRings[i];
                if (ring != null)
                {
                    CurveArray brxCurveArr = new CurveArray();
                    if (brxCurveArr != null)
                    {
                        ring.getCurves(brxCurveArr);
                        arr.Append(brxCurveArr);
                    }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// The box is rotated about Z by the angle from verticalAxis to the Y axis on the XY plane,
        /// so the V extent is measured along the given axis and gives the height, and the U extent
        /// gives the width. The status from getBox is ignored.
        /// </summary>
        public ResultStatus getHeightAndWidth(XYZ verticalAxis, ref double dHeight, ref double dWidth)
        {
            BrxBoundingBoxUV box = new BrxBoundingBoxUV();
            if (verticalAxis == null)
                return ResultStatus.kInvalidInput;
            if (box == null)
                return ResultStatus.kInvalidInput;
            box.Transform = Transform.CreateRotationAtPoint(XYZ.BasisZ, verticalAxis.AngleOnPlaneTo(XYZ.BasisY, XYZ.BasisZ), XYZ.Zero);
            getBox(box);
            dHeight = box.LengthV;
            dWidth = box.LengthU;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The diameter is reset to 0 in every case. When the profile is a single circular ring,
        /// the value written by isCircle is doubled and depth and width are set to 0. The status
        /// from getHeightAndWidth is returned either way.
        /// </summary>
        public ResultStatus getDepthWidthDiameter(XYZ orientation, ref double dDepth, ref double dWidth, ref double dDiameter)
        {
            ResultStatus retValue = getHeightAndWidth(orientation, ref dDepth, ref dWidth);

            dDiameter = 0;
            if (mRings.Count == 1 && mRings[0].isCircle(ref dDiameter))
            {
                dDiameter *= 2;
                dWidth = 0;
                dDepth = 0;
                return retValue;
            }

            return retValue;
        }
        /// <summary>
        /// The first ring decides the orientation; an empty profile falls back to the Y axis.
        /// </summary>
        public XYZ getOrientation()
        {
            if (mRings.Count > 0)
                return mRings[0].getOrientation();
            return XYZ.BasisY;
        }


        public void untessellate()
        {
            foreach (BrxGeRing ring in mRings)
            {
                ring.untessellate();
            }
        }

        /// <summary>
        /// Sorts by insertion into a temporary profile in descending absolute area. A ring is
        /// inserted before the first ring with a strictly smaller area, so rings of equal area keep
        /// their original order. Example: areas 2, -5, 3 become -5, 3, 2. Null rings are dropped.
        /// </summary>
        public void sortRingsByArea()
        {
            BrxGeRing currBGRingPtr;
            BrxGeProfile arrRings = null;
            if (mRings.Count > 1)
            {
                int i;
                var arrRings1 = new BrxGeProfile();
                try
                {
                    arrRings = arrRings1;
                    i = 0;
                    int iRingCount = mRings.Count;
                    for (; i < iRingCount; ++i)
                    {
                        var BGRingPtr = mRings[i];
                        if (BGRingPtr != null)
                        {
                            int j = 0;
                            int arrRingCnt = arrRings.mRings.Count;
                            if (0 < arrRingCnt)
                            {
                                do
                                {
                                    currBGRingPtr = arrRings.mRings[j];
                                    if (System.Math.Abs(BGRingPtr.Area) > System.Math.Abs(currBGRingPtr.Area))
                                        break;
                                    ++j;
                                } while (j < arrRingCnt);
                            }
                            arrRings.mRings.Insert(j, BGRingPtr);
                        }
                    }

                    mRings.Clear();
                    var temp = arrRings;
                    // The transfer empties the temporary profile, so its Dispose in the finally
                    // block disposes none of the sorted rings.
                    transferRingsFrom(ref temp);
                }
                finally
                {
                    arrRings?.Dispose();
                }
            }
        }

        /// <summary>
        /// Rings are disposed only when disposing is true.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                disposeRings();
        }

        public void printInfo()
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Global 2D length tolerance held by Module1 and shared by all profiles; the setter keeps
        /// the current angle tolerance and changes only the length.
        /// </summary>
        public static double Engine2DTolLen {
            get => (double)Module1.getTolLen();
            set => Module1.setTolerance(value, Module1.getTolAng());
        }
        #endregion
    }
}
